/*
 * Writes a nullable ushort array as a varint element count and then, per element, either a marker
 * varint followed by the value or the NULL_VALUE varint alone; reading reverses this into a fresh
 * array.
 */
using System.Collections.Generic;
using System.IO;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
	internal class NullableUInt16ArraySerializer
		: AbstractNullableArraySerializer<ushort?[]>
	{
        public NullableUInt16ArraySerializer(IBM.Ws.Caching.Xio.SerializerFactory factory)
           : base(factory, SerializerFactory.createXDFDescriptorKey(141, 0)) { }   

        public override void writeNumElementsAndData(object input, OutputContext context)
        {
            ushort?[] array = (ushort?[])input;

            // The count comes first so the reader knows how many marker entries follow.
            context.OutputStream.writeVarInt(array.Length);
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].HasValue)
                {
                    // The reader only checks a marker against NULL_VALUE, so any other marker is
                    // read as a present value.
                    context.OutputStream.writeVarInt(35);
                    context.OutputStream.writeVarInt(array[i].Value);
                }
                else
                {
                    context.OutputStream.writeVarInt(XDFFieldSerializer.NULL_VALUE);
                }
            }
        }

        public override object readNumElementsAndData(InputContext context)
        {
            int length = context.InputStream.readVarintAsInt();
            // A negative count cannot come from the writer, so it is rejected before any element
            // is read.
            if (length < 0)
            {
                throw new InvalidDataException("Invalid array length: " + length);
            }
            // Grow with the data actually read rather than trusting the declared length up front.
            List<ushort?> list = new List<ushort?>();
            // Each pass consumes one marker, plus one value whenever the marker is not NULL_VALUE.
            for (int i = 0; i < length; i++)
            {
                if (context.InputStream.readVarintAsInt() != XDFFieldSerializer.NULL_VALUE)
                {
                    list.Add(context.InputStream.readVarintToUint16());
                }
                else
                {
                    list.Add(null);
                }
            }
            // Copying into an array matches the ushort?[] type the writer casts its input to.
            ushort?[] array = list.ToArray();
            return array;
        }
	}
}
