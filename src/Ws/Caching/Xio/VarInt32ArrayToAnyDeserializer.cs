/*
 * Reads an integer array written as a varint count followed by that many varint values. Each value
 * is converted with Convert.ChangeType to a target type: TValue, or the field's DefinedClass when
 * filling a field. An InvalidCastException is turned into an IOException with a localized message.
 * Writing comes unchanged from IntegerArraySerializer.
 */
using System;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    class VarInt32ArrayToAnyDeserializer : IntegerArraySerializer
    {

        public override Object deserializeObject<TValue>(InputContext context)
        {
            int length = context.InputStream.readVarintAsInt();
            // The result is an object array of boxed converted values, not a typed array. For
            // TValue long, the input 3, 1, 2, 3 gives three boxed longs.
            Object[] listOfInts = new Object[length];

            for (int index = 0; index < length; ++index)
            {
                int intVal = context.InputStream.readVarintAsInt();
                try
                {
                    // Only InvalidCastException is caught. An OverflowException from ChangeType,
                    // such as 300 converted to byte, propagates as it is.
                    Object convertedVal = Convert.ChangeType((Object)intVal, typeof(TValue)); // cast to TValue
                    listOfInts[index] = convertedVal;
                }
                catch (InvalidCastException ice)
                {
                    String exMsg = Messages.getMsg("XDF_TYPE_CONVERSION_FAILED_CWOBJ6339", new object[] { typeof(int).FullName, typeof(TValue).FullName });
                    throw new System.IO.IOException(exMsg);
                }
            }

            return listOfInts;
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {

            int length = context.InputStream.readVarintAsInt();
            // Uses the field's defined class as the target type; the error message names it by
            // ClassName.
            Object[] listOfInts = new Object[length]; ;
            for (int index = 0; index < length; ++index)
            {
                int intVal = context.InputStream.readVarintAsInt();
                try
                {
                    Object convertedVal = Convert.ChangeType((Object)intVal, field.DefinedClass); // cast to the field's defined type
                    listOfInts[index] = convertedVal;
                }
                catch (InvalidCastException ice)
                {
                    String exMsg = Messages.getMsg("XDF_TYPE_CONVERSION_FAILED_CWOBJ6339", new object[] { typeof(int).FullName, field.ClassName });
                    throw new System.IO.IOException(exMsg);
                }
            }

            field.setFieldValue(targetObject, listOfInts);
        }
    }
}
