/*
 * Writes a float field as an optional field ID, the constant 11 and the float value, and reads
 * back only the float value itself.
 */
using System;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
    internal class FloatSerializer : XDFFieldSerializer
    {
        #region XDFFieldSerializer Members

        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            context.OutputStream.writeVarInt(11);
            context.OutputStream.writeFloat((float)input);
        }

        public override Object deserializeObject<TValue>(InputContext context)
        {
            return context.InputStream.readFloat();
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, deserializeObject<float>(context));
        }

        public override void skip(InputContext context)
        {
            // A float occupies 4 bytes, so skip advances past exactly the value that
            // deserializeObject would read.
            context.InputStream.skip(4);
        }

        #endregion
    }
}
