/*
 * Writes and reads one boolean for the XDF stream. serializeObject writes an optional field id,
 * then the constant 9, then the value. The read methods read only the boolean itself, so whatever
 * comes before it is read elsewhere. skip moves past one byte.
 */
using System;
using System.Xml.Serialization;
using System.ServiceModel;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace IBM.Ws.Caching.Xio
{
    class BooleanSerializer : XDFFieldSerializer
    {

        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            // A field id of 0 or less is left out, which is how array serializers write elements
            // with no id of their own.
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }

            context.OutputStream.writeVarInt(9);
            context.OutputStream.writeBoolean((Boolean)input);
        }


        public override Object deserializeObject<TValue>(InputContext context)
        {
            return context.InputStream.readBoolean();
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, context.InputStream.readBoolean());
        }

        public override void skip(InputContext context)
        {
            context.InputStream.skip(1);
            return;
        }
    }
}
