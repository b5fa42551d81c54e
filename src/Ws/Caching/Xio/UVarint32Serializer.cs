/*
 * Writes and reads unsigned 32-bit values as varints in the same layout as ShortSerializer: an
 * optional field id, then a fixed constant, then the value.
 */
using System;
using IBM.Ws.Caching.Xio.Plugins.Io;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    internal class UVarint32Serializer
        : XDFFieldSerializer
    {
        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            context.OutputStream.writeVarInt(33);
            // input must be a boxed UInt32; unboxing any other type, even an int, throws
            // InvalidCastException.
            context.OutputStream.writeVarInt((UInt32)input);
        }
        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, context.InputStream.readVarintToUint32());
        }
        public override Object deserializeObject<TValue>(InputContext context)
        {
            return context.InputStream.readVarintToUint32();
        }
        public override void skip(InputContext context)
        {
            context.InputStream.readVarintToUint32();
        }
        public override int hashCode(PartitionContext context)
        {
            UInt64 longValue = context.InputStream.readVarintToUint32();
            // For a value below 2^32 the shift yields zero, so the hash is just the value cast to
            // int: 5 gives 5, and 4294967295 gives -1.
            int result = (int)(longValue ^ (longValue >> 32));
            return result;
        }
    }
}
