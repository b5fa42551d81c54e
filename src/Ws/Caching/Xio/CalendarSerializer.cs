/*
 * Provides a field serializer for calendar values that cannot be converted on this client.
 * Serializing and deserializing both throw an exception carrying a localized message. Field
 * deserialization and toString go through the same throwing deserializer. Only skip consumes
 * input, so a stream that contains such a field can still be read past it.
 */
using System;
using System.Text;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    internal class CalendarSerializer : XDFFieldSerializer
    {
        #region XDFFieldSerializer Members

        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            String ms = Messages.getMsg("XDF_CALENDAR_SERIALIZATION_FROM_C_SHARP_NOT_SUPPORTED_CWOBJ6336", input.GetType());
            throw new Exception(ms);
        }

        public override Object deserializeObject<TValue>(InputContext context)
        {
            String ms = Messages.getMsg("XDF_CALENDAR_DESERIALIZATION_FROM_C_SHARP_NOT_SUPPORTED_CWOBJ6337");
            throw new Exception(ms);
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            // Calendar deserialization is not supported, so this fails the same way deserializeObject does.
            Object obj = deserializeObject<Object>(context);
            field.setFieldValue(targetObject, obj);
        }

        public override void skip(InputContext context)
        {
            // Skip consumes a varint-encoded long and then a string, leaving the reader positioned
            // after the field without building any object.
            context.InputStream.readVarintAsLong();
            context.InputStream.readString();
        }

        public override void toString(InputContext context, StringBuilder stringBuilder)
        {
            try
            {
                // Because deserializeObject throws, this always reaches the catch block, which
                // appends the failure text and the exception message instead of letting the
                // exception escape.
                Object obj = deserializeObject<Object>(context);
                stringBuilder.Append(obj.ToString());
            }
            catch (Exception e)
            {
                stringBuilder.Append("Calendar class could not be pared : " + e.Message);
            }
        }

        #endregion
    }
}
