/*
 * Serializes arrays of nullable signed bytes as an element count, followed for each element by
 * either the marker 60 and one byte, or NULL_VALUE on its own. Reading rebuilds the array from
 * that same layout.
 */
namespace IBM.Ws.Caching.Xio
{
    internal class NullableSByteArraySerializer : AbstractNullableArraySerializer<sbyte?[]>
    {
        public NullableSByteArraySerializer(SerializerFactory factory)
            : base(factory, SerializerFactory.createXDFDescriptorKey(142, 0))
        {
        }

        public override void writeNumElementsAndData(object input, OutputContext context)
        {
            sbyte?[] toWrite = (sbyte?[])input;
            context.OutputStream.writeVarInt(toWrite.Length);

            for (int i = 0; i < toWrite.Length; i++)
            {
                if (toWrite[i] != null)
                {
                    context.OutputStream.writeVarInt(60);
                    // The cast keeps the bit pattern, so -1 is written as byte 255, and the
                    // (sbyte) cast on the reading side turns it back into -1.
                    context.OutputStream.writeByte((byte)toWrite[i].Value);
                }
                else
                {
                    context.OutputStream.writeVarInt(NULL_VALUE);
                }
            }
        }

        public override object readNumElementsAndData(InputContext context)
        {
            int numElements = context.InputStream.readVarintAsInt();
            if (numElements < 0)
            {
                throw new System.IO.IOException("Invalid number of array elements: " + numElements);
            }

            System.Collections.Generic.List<sbyte?> returnList = new System.Collections.Generic.List<sbyte?>();

            for (int i = 0; i < numElements; i++)
            {
                // Any marker other than NULL_VALUE means a byte follows; for example, count 2
                // followed by 60, 5 and NULL_VALUE yields {5, null}.
                if (context.InputStream.readVarintAsInt() != NULL_VALUE)
                {
                    returnList.Add((sbyte)context.InputStream.readByte());
                }
                else
                {
                    returnList.Add(null);
                }
            }

            return returnList.ToArray();
        }
    }
}
