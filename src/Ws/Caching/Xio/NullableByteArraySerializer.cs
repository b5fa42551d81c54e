/*
 * Writes and reads arrays of nullable bytes as a varint element count followed by one entry per
 * element: either a TypeUInt8 tag and the byte, or a NULL_VALUE tag alone. For example {7, null}
 * is written as count 2, TypeUInt8 tag, byte 7, then NULL_VALUE tag.
 */
using System;

using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
    internal class NullableByteArraySerializer : AbstractNullableArraySerializer<byte?[]>
    {
        public NullableByteArraySerializer(SerializerFactory factory)
            : base(factory, SerializerFactory.createXDFDescriptorKey((int)XDFTypeConstant.TypeNullableUInt8Array, 0)) { }

        public override void writeNumElementsAndData(Object input, OutputContext context)
        {
            byte?[] nullableByteArray = (byte?[])input;

            context.OutputStream.writeVarInt(nullableByteArray.Length);
            for (int i = 0; i < nullableByteArray.Length; i++)
            {
                if (nullableByteArray[i] != null)
                {
                    context.OutputStream.writeVarInt((int)XDFTypeConstant.TypeUInt8);
                    context.OutputStream.writeByte((byte)nullableByteArray[i]);
                }
                else
                {
                    context.OutputStream.writeVarInt(XDFFieldSerializer.NULL_VALUE);
                }
            }
        }

        public override Object readNumElementsAndData(InputContext context)
        {
            // Each element takes at least its one-byte tag varint, so a count above the remaining
            // bytes cannot be satisfied and is rejected before the array is allocated.
            int elements = context.InputStream.readVarintAsInt();
            // every element occupies at least one byte of the remaining input
            if (elements < 0 || elements > context.InputStream.available())
            {
                throw new System.IO.InvalidDataException("Invalid array element count: " + elements);
            }

            byte?[] nullableByteArray = new byte?[elements];
            for (int i = 0; i < nullableByteArray.Length; i++)
            {
                // Any tag other than NULL_VALUE is taken as a present value, and exactly one byte
                // is read after it.
                if (context.InputStream.readVarintAsInt() != XDFFieldSerializer.NULL_VALUE)
                {
                        nullableByteArray[i] = context.InputStream.readByte();
                }
                else
                {
                    nullableByteArray[i] = null;
                }
            }

            return nullableByteArray;
        }
    }
}
