/*
 * Overrides the Int16 read paths of ShortSerializer so that deserializeObject rejects values that
 * turn negative after the cast; writing, skipping and hashing are inherited unchanged.
 */
using System;
using IBM.Ws.Caching.Xio.Plugins.Io;
using IBM.Ws.Caching.Logging;
namespace IBM.Ws.Caching.Xio
{
    /* 
    Reads 16-bit values written as varints.
    deserializeObject only accepts values between 0 and 32767; a negative value makes it throw an IOException.
    */
    internal class UVarint16ToInt16Deserializer
        : ShortSerializer
    {
        public override Object deserializeObject<TValue>(InputContext context)
        {
            short value = (short)context.InputStream.readVarintAsInt();
            // A read of 40000 casts to -25536 and fails this test, while 32767 passes.
            if (value >= 0)
            {
                return value;
            }
            else
            {
                String logMsg = Messages.getMsg("XDF_VALUE_EXCEEDS_CAPACITY_OF_TARGET_TYPE_CWOBJ6342",
                        new object[] { value, typeof(Int16).FullName });
                throw new System.IO.IOException(logMsg);
            }
        }
        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            // Sets the field from the cast directly rather than through deserializeObject, so no
            // range check runs here and a read of 40000 is stored as -25536.
            field.setFieldValue(targetObject, (Int16)context.InputStream.readVarintAsInt());
        }
    }
}
