using System;
using IBM.VeltaNor.Caching;
using IBM.Ws.Caching.Logging;
using System.IO;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Reads an unsigned 64-bit varint into a signed long. It only succeeds when the top bit is
    /// clear.
    /// </summary>
    class UVarint64ToInt64Deserializer : LongSerializer
    {
        public override object deserializeObject<TValue>(InputContext context)
        {
            //  All 64 bits of a Varint64 can be used to store an unsigned 64-bit value. When de-serializing a value to a C# long
            //  Note that we could use a shift and convert this to a long, it would be equivalent but perf hit at this point
            long val = context.InputStream.readVarintAsLong();
            // Values from 0 up to long.MaxValue map unchanged.
            if ( val >= 0 )
                return val;
            else {
                // If bit 64 of a unsigned 64-bit value was set, it is stored as a negative value in a Varint64.  This is an expected scenario for databases
                // with unsigned numeric values.   We cannot convert these values properly to our signed 64-bit long value because
                // information will be lost.
                ulong unsignedValue = (ulong)val;
                String msg = Messages.getMsg("XDF_VALUE_EXCEEDS_CAPACITY_OF_TARGET_TYPE_CWOBJ6342", new object[] {  unsignedValue,  typeof(ulong).FullName } );
                throw new IOException (msg);
            }
        }

        // We must override this method because the typical long will check for a Varint32 upon 
        // fields that are typed as 64-bit integer.  This particular Varint64 could actually be a 
        // Varint32, if the value is small enough to hold it.  i.e. Our light weight client apps 
        // cannot handle a 64-bit unsigned integer with bit 64 set.
        public override void deserializeFieldToObject(XDFField field, object targetObject, InputContext context)
        {
            // The generic type argument is ignored by deserializeObject. The value set on the
            // field is always a long.
            field.setFieldValue(targetObject, deserializeObject<ulong>(context));
        }
    }
}
