/*
 * Writes and reads arrays of nullable longs as a varint element count followed by one entry per
 * element. A present value is written as the varint 3 followed by the value as a varint. A missing
 * value is written as the NULL_VALUE marker alone.
 */
namespace IBM.Ws.Caching.Xio
{
    using System.Collections.Generic;
    using System.IO;

    internal
 class NullableInt64ArraySerializer : AbstractNullableArraySerializer<long?[]>
    {
        public NullableInt64ArraySerializer(SerializerFactory factory)
            : base(factory, SerializerFactory.createXDFDescriptorKey(137, 0))
        {
        }

        public override void writeNumElementsAndData(object input, OutputContext context)
        {
            long?[] inputNullableLongArray = ((long?[])input);
            // For example, {5, null} is written as 2, then 3 and 5, then NULL_VALUE.
            context.OutputStream.writeVarInt(inputNullableLongArray.Length);
            for (int i = 0; i < inputNullableLongArray.Length; i++)
            {
                if (inputNullableLongArray[i].HasValue)
                {
                    context.OutputStream.writeVarInt(3);
                    context.OutputStream.writeVarInt((long)inputNullableLongArray[i]);
                }
                else
                {
                    context.OutputStream.writeVarInt(XDFFieldSerializer.NULL_VALUE);
                }
            }
        }

        public override object readNumElementsAndData(InputContext context)
        {
            int numElements = context.InputStream.readVarintAsInt();
            // A negative count cannot come from writeNumElementsAndData, so it is rejected before
            // any element is read.
            if (numElements < 0)
            {
                throw new InvalidDataException("Invalid number of array elements: " + numElements);
            }

            List<long?> longList = new List<long?>();
            for (int i = 0; i < numElements; i++)
            {
                // Any marker other than NULL_VALUE is taken to mean a value follows, so the 3 is
                // consumed here without being checked and the next varint is read as the long.
                if (context.InputStream.readVarintAsInt() == XDFFieldSerializer.NULL_VALUE)
                {
                    longList.Add(null);
                }
                else
                {
                    longList.Add(context.InputStream.readVarintAsLong());
                }
            }

            return longList.ToArray();
        }
    }
}
