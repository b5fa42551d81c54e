/*
 * Writes Int16 values as varints, each preceded by an optional field id and a fixed constant, and
 * reads them back as a single varint that is narrowed to short.
 */
using System;
using IBM.Ws.Caching.Xio.Plugins.Io;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    internal class ShortSerializer
        : XDFFieldSerializer
    {
        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            // A field id of zero or less is left out, so the stream then starts directly with the
            // constant.
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            context.OutputStream.writeVarInt(4);
            context.OutputStream.writeVarInt((short)input);
        }
        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {

            field.setFieldValue(targetObject, deserializeObject<Int16>(context));
        }
        public override Object deserializeObject<TValue>(InputContext context)
        {
            // The int that is read is cut to its low 16 bits with no range check, so 70000 becomes
            // 4464.
            short value = (short)context.InputStream.readVarintAsInt();
            return value;
        }
        public override void skip(InputContext context)
        {
            context.InputStream.readVarintAsInt();
        }
        public override int hashCode(PartitionContext context)
        {
            // Returns the full int that was read, without the 16-bit cut that deserializeObject
            // applies.
            return context.InputStream.readVarintAsInt();
        }
    }
}
