/*
 * Writes an optional field id varint, then the type marker 35, then the ushort value as a varint.
 * Reading, skipping and hashing consume only the value varint, not the field id or the marker.
 */
using System;
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// IBM.Ws.Caching protocol serializable C# class representing unsigned shorts,
    /// i.e. uint16_t in c++ code. 
    /// </summary>
    class UVarint16Serializer : XDFFieldSerializer
    {

        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            context.OutputStream.writeVarInt(35);

            // Unboxing requires a boxed ushort; any other boxed type, such as an int, throws
            // InvalidCastException.
            context.OutputStream.writeVarInt((ushort)input);
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
        
            field.setFieldValue(targetObject, context.InputStream.readVarintToUint16());
        }

        public override Object deserializeObject<TValue>(InputContext context)
        {
            return context.InputStream.readVarintToUint16();
        }

        public override void skip(InputContext context)
        {
            // Reads and discards the value to advance past it.
            context.InputStream.readVarintToUint16();
        }

        public override int hashCode(PartitionContext context)
        {
            // Reads the same varint as an int, so the hash equals the value itself; for example,
            // 300 hashes to 300.
            return context.InputStream.readVarintAsInt();
        }
    }
}
