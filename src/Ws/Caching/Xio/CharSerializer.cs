/*
 * Writes and reads one char value in the XDF field layout. The layout is an optional field-id
 * varint, then the type code 7, then the char. The readers assume the type code was consumed
 * already. deserializeFieldToObject reuses deserializeObject, and skip reads and discards the char
 * so the stream moves past it.
 */
using System;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    class CharSerializer : XDFFieldSerializer
    {
        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            // write type
            context.OutputStream.writeVarInt(7);
            context.OutputStream.writeChar((char)input);
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, deserializeObject<char>(context));
        }

        public override Object deserializeObject<TValue>(InputContext context)
        {   // assume type has been read already
            // read value

            return context.InputStream.readChar();

        }

        public override void skip(InputContext context)
        {
            context.InputStream.readChar();
        }
    }
}
