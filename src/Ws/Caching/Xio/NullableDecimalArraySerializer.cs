/*
 * Writes and reads arrays of nullable decimals as a varint element count followed by one slot per
 * element. A slot holds either a non-null decimal written by the decimal field serializer or the
 * null marker varint. Reading mirrors that layout and rebuilds the array in the same order, so the
 * two methods must stay in step.
 */
using System.Collections.Generic;
using System.IO;
using IBM.Ws.Caching.Serializer;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    internal class NullableDecimalArraySerializer : AbstractNullableArraySerializer<decimal?[]>
    {

        private XDFFieldSerializer decimalSerializer;

        public NullableDecimalArraySerializer(SerializerFactory factory)
            : base(factory, SerializerFactory.createXDFDescriptorKey(
                    135, 0))
        {

            this.decimalSerializer = new DecimalSerializer();
        }

        public override void writeNumElementsAndData(object input,
                OutputContext context)
        {
            decimal?[] input2 = (decimal?[])input;
            // The count is written first so the reader knows how many slots follow, null ones
            // included; an empty array writes only 0.
            context.OutputStream.writeVarInt(input2.Length);

            for (int i = 0; i < input2.Length; i++)
            {
                if (input2[i] != null)
                {
                    decimalSerializer.serializeObject(0, input2[i], context);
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
            if (numElements < 0)
            {
                throw new IOException("Invalid array length: " + numElements);
            }

            // Grow with the data actually read rather than trusting the declared length up front.
            List<decimal?> elements = new List<decimal?>();

            for (int i = 0; i < numElements; i++)
            {
                // The leading varint of each slot is read and compared with the null marker; a
                // null slot becomes a null element, which keeps positions aligned with the written
                // array.
                if (context.InputStream.readVarintAsInt() != XDFFieldSerializer.NULL_VALUE)
                {
                    elements.Add((decimal)this.decimalSerializer.deserializeObject<decimal>(context));
                }
                else
                {
                    elements.Add(null);
                }
            }

            decimal?[] generatedArray = elements.ToArray();

            return generatedArray;
        }
    }
}
