/*
 * Serializes arrays of nullable chars under the descriptor key built from 146 and 0. The format is
 * a varint element count, then for each element either a varint marker followed by the char when a
 * value is present, or XDFFieldSerializer.NULL_VALUE alone when it is null. readNumElementsAndData
 * reads the same layout back into an array.
 */
using System;
using System.Collections.Generic;
namespace IBM.Ws.Caching.Xio {
    class NullableCharArraySerializer : AbstractNullableArraySerializer<Nullable<Char>[]>
    {
        public NullableCharArraySerializer(SerializerFactory factory) : 
            base(factory, SerializerFactory.createXDFDescriptorKey(146, 0))
	    {}

	    public override void writeNumElementsAndData(object input, OutputContext context)
        {
            Nullable<Char>[] array = (Nullable<Char>[])input;
            context.OutputStream.writeVarInt(array.Length);
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].HasValue)
                {
                    // The reader only checks whether the marker differs from NULL_VALUE before
                    // reading a char; it does not look at the marker's exact value.
                    context.OutputStream.writeVarInt(7);
                    context.OutputStream.writeChar((char)array[i]);
                }
                else
                {
                    context.OutputStream.writeVarInt(XDFFieldSerializer.NULL_VALUE);
                }
            }
        }

        public override object readNumElementsAndData(InputContext context)
        {
            // A negative count is rejected before anything else is read. For example, a count of 3
            // followed by the markers value, null, value reads back as {c1, null, c2}.
            int arraySize = context.InputStream.readVarintAsInt();
            if (arraySize < 0)
            {
                throw new System.IO.InvalidDataException("Invalid array size: " + arraySize);
            }
            // Grow with the data actually read rather than trusting the declared size up front.
            List<Nullable<char>> list = new List<Nullable<char>>();

            for (int i = 0; i < arraySize; i++)
            {
                int objectType = context.InputStream.readVarintAsInt();
                if (objectType != XDFFieldSerializer.NULL_VALUE)
                {
                    list.Add(context.InputStream.readChar());
                }
                else
                {
                    list.Add(null);
                }
            }
            return list.ToArray();
        }
    }
}
