/*
 * Writes and reads a single signed byte. Serialization writes the field id only when it is
 * positive, then a varint type marker, then the byte, while the read, skip and hash paths consume
 * only the byte, so the field id and marker must already have been read before they run. hashCode
 * returns the byte read as its sbyte value.
 */
namespace IBM.Ws.Caching.Xio
{
    class SByteSerializer : XDFFieldSerializer
    {
        public override void serializeObject(int fieldId, object input, OutputContext context)
        {
            // Root objects pass a field id of 0 and get no field id prefix.
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            context.OutputStream.writeVarInt(8);
            context.OutputStream.writeByte((sbyte)input);
        }

        public override void deserializeFieldToObject(XDFField field, object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, (sbyte)context.InputStream.readByte());
        }

        public override object deserializeObject<TValue>(InputContext context)
        {
            return (sbyte)context.InputStream.readByte();
        }

        public override void skip(InputContext context)
        {
            context.InputStream.readByte();
        }

        public override int hashCode(PartitionContext context)
        {
            return (sbyte)context.InputStream.readByte();
        }
    }
}
