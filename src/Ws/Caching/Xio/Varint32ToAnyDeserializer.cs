/*
 * Reads a 32-bit varint and converts it with Convert.ChangeType to the field's declared type
 * before storing it, so an int on the stream can fill a field of another type. Only
 * InvalidCastException is turned into an IOException. An OverflowException for a value out of
 * range, such as 300 into a byte, propagates unchanged.
 */
using System;

namespace IBM.Ws.Caching.Xio
{

    internal class Varint32ToAnyDeserializer : IntegerSerializer
    {
        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            int value = context.InputStream.readVarintAsInt();
            try
            {
                Object convertedObject = Convert.ChangeType(value, field.DefinedClass);
                field.setFieldValue(targetObject, convertedObject);
            }
            catch (InvalidCastException)
            {
                string errorMsg = IBM.Ws.Caching.Logging.Messages.getMsg("XDF_TYPE_CONVERSION_FAILED_CWOBJ6339"
                                                                         , new Object[]{ typeof(int).FullName, field.ClassName });
                throw new System.IO.IOException(errorMsg);
            }

        }
    }
}
