/*
 * Serializes decimal arrays as a varint element count followed by each element through a
 * DecimalSerializer. The constructor registers with the factory under the descriptor key built
 * from 28. On read, a marker varint comes before every element and must differ from NULL_VALUE,
 * because a decimal element cannot be null.
 */
using System;
using System.Collections.Generic;

namespace IBM.Ws.Caching.Xio
{
    class DecimalArraySerializer : AbstractNullableArraySerializer<decimal[]>
    {
        private XDFFieldSerializer decimalSerializer;
        public DecimalArraySerializer(SerializerFactory factory)
            : base(factory, SerializerFactory.createXDFDescriptorKey(28, default(int?)))
        {
            decimalSerializer = new DecimalSerializer();
        }

        public override void writeNumElementsAndData(Object input, OutputContext context)
        {
            decimal[] data = (decimal[])input;

            context.OutputStream.writeVarInt(data.Length);

            for (int i = 0; i < data.Length; i++)
            {
                // Field id 0 is passed for every element, so no per-element field id is written
                // and the reader does not expect one.
                decimalSerializer.serializeObject(0, data[i], context);
            }
        }

        public override Object readNumElementsAndData(InputContext context)
        {
            int length = context.InputStream.readVarintAsInt();
            if (length < 0)
            {
                throw new System.IO.IOException("XDF Internal Error: invalid array length " + length);
            }
            List<decimal> value = new List<decimal>();

            for (int i = 0; i < length; i++)
            {
                // This varint is read before each element and only compared with NULL_VALUE;
                // DecimalSerializer then reads the element itself.
                if (context.InputStream.readVarintAsInt() != XDFFieldSerializer.NULL_VALUE)
                {
                    value.Add((Decimal)decimalSerializer.deserializeObject<decimal>(context));
                }
                else
                {
                    // Decimal cannot be nullable
                    throw new Exception("XDF Internal Error: a null value was found associated with the not-nullable decimal array type");
                }
            }
            // Elements are collected in a list and copied out, so a count of 0 gives an empty
            // array.
            return value.ToArray();
        }

    }
}
