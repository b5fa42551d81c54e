/*
 * Serializes arrays of nullable shorts. The output is a varint element count, then for each
 * element either the marker 4 followed by the value as a varint, or NULL_VALUE alone. Reading
 * mirrors this: any marker other than NULL_VALUE is taken to mean a value follows. The base class
 * receives the descriptor key built from 138 and 0.
 */
using System;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    class NullableInt16ArraySerializer : AbstractNullableArraySerializer<short?[]>
    {
        public NullableInt16ArraySerializer(SerializerFactory factory)
            : base(factory, SerializerFactory.createXDFDescriptorKey(138, 0))
        {
        }

        public override void writeNumElementsAndData(object input, OutputContext context)
        {
            short?[] a = (short?[])input;

            // For example, {5, null} is written as 2, 4, 5, NULL_VALUE.
            context.OutputStream.writeVarInt(a.Length);

            for (int arrayIndex = 0; arrayIndex < a.Length; ++arrayIndex)
            {
                short? e = a[arrayIndex];

                if (((int?)e).HasValue)
                {
                    context.OutputStream.writeVarInt(4); // serialize the array element's type.

                    // The short is widened to int for the varint and narrowed back to short on
                    // read, so values written here round-trip.
                    context.OutputStream.writeVarInt((int)(a[arrayIndex].Value));
                }
                else
                {
                    // input element being null is ok
                    context.OutputStream.writeVarInt(NULL_VALUE);
                }
            }
        }

        public override Object readNumElementsAndData(InputContext context)
        {
            int numElements = context.InputStream.readVarintAsInt();

            short?[] result = new short?[numElements];

            for (int arrayIndex = 0; arrayIndex < result.Length; ++arrayIndex)
            {
                // The marker is only compared with NULL_VALUE. Its value is not checked against 4.
                if (context.InputStream.readVarintAsInt() != NULL_VALUE)
                {
                    result[arrayIndex] = (short?)context.InputStream.readVarintAsInt();
                }
                else
                {
                    result[arrayIndex] = null;
                }
            }

            return result;
        }
    }
}
