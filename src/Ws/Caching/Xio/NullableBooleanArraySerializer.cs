/*
 * Writes a Nullable<bool>[] as a varint count followed by one varint marker per element. A marker
 * of 9 is followed by the bool value, and XDFFieldSerializer.NULL_VALUE marks an element with no
 * value. Reading reverses this into a new array of the same length.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace IBM.Ws.Caching.Xio
{
    // Serializes values of the type Nullable<bool>[]
    class NullableBooleanArraySerializer : AbstractNullableArraySerializer<Nullable<bool>[]>
    {

        public NullableBooleanArraySerializer(SerializerFactory factory)
            : base(
            factory, SerializerFactory.createXDFDescriptorKey(147, 0))
        { }

        public override void writeNumElementsAndData(object input, OutputContext context)
        {
            Nullable<bool>[] nullableBoolArr = (Nullable<bool>[])input;
            context.OutputStream.writeVarInt(nullableBoolArr.Length);

            for (int i = 0; i < nullableBoolArr.Length; i++)
            {
                if (nullableBoolArr[i].HasValue)
                {
                    // For example, {true, null} is written as count 2, marker 9, true, NULL_VALUE.
                    context.OutputStream.writeVarInt(9);
                    context.OutputStream.writeBoolean(nullableBoolArr[i].Value);
                }
                else
                {
                    context.OutputStream.writeVarInt(XDFFieldSerializer.NULL_VALUE);
                }
            }
        }

        public override object readNumElementsAndData(InputContext context)
        {
            int len = context.InputStream.readVarintAsInt();
            // A negative count is rejected before any element is read; zero yields an empty array.
            if (len < 0)
                throw new IOException("Invalid array length: " + len);
            List<Nullable<bool>> result = new List<Nullable<bool>>();

            for (int i = 0; i < len; i++)
            {
                // Only NULL_VALUE is tested, so any other marker, not just 9, is taken to mean a
                // bool follows.
                if (context.InputStream.readVarintAsInt() != XDFFieldSerializer.NULL_VALUE)
                {
                    result.Add(context.InputStream.readBoolean());
                }
                else
                {
                    result.Add(null);
                }
            }

            return result.ToArray();
        }
    }
}
