/*
 * Writes and reads an unsigned 64-bit value as a varint. Serializing emits the field id when it is
 * positive, then the type marker, then the value. The read methods consume only the value varint,
 * so any header must already have been read.
 */
using System;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    class UVarint64Serializer : XDFFieldSerializer
    {
        static int UVARINT64_TYPE = 34;

        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            context.OutputStream.writeVarInt(UVARINT64_TYPE);
            // Unboxes the input, which must be a boxed UInt64 or the cast throws
            // InvalidCastException.
            context.OutputStream.writeVarInt((System.UInt64) input);
        }

        public override void deserializeFieldToObject(XDFField field, object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, context.InputStream.readVarintToUint64());
        }

        public override Object deserializeObject<TValue>(InputContext context)
        {
            return context.InputStream.readVarintToUint64();
        }

        public override void skip(InputContext context)
        {
            context.InputStream.readVarintToUint64();
        }

        public override int hashCode(PartitionContext context)
        {
            System.UInt64 i = context.InputStream.readVarintToUint64();
            // Folds the high 32 bits into the low ones, and the int cast keeps the low 32. For
            // example, 0x1_00000002 gives 2 ^ 1 = 3.
            return (int)(i ^ (i >> 32));
        }


    }
}
