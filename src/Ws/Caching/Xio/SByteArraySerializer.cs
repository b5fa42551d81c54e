/*
 * Writes an sbyte array as an optional field id, a marker varint, the length and the raw bytes,
 * with a 0 marker standing for null. It reads back a length and that many bytes. Lengths above 64
 * KiB are read in 64 KiB chunks into a buffer that grows as the data arrives.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
    internal class SByteArraySerializer : XDFFieldSerializer
        {
            public override void serializeObject(int fieldId, Object input, OutputContext context)
            {
                if (fieldId > 0)
                {
                    context.OutputStream.writeVarInt(fieldId);
                }

                if (input == null)
                {
                    // No length or bytes follow the 0 marker.
                    context.OutputStream.writeVarInt(0);
                    return;
                }

                context.OutputStream.writeVarInt(19);
                sbyte[] byteArray = (sbyte[])input;

                context.OutputStream.writeVarInt(byteArray.Length);
                context.OutputStream.writeBytes(byteArray, 0, byteArray.Length);
            }

            public override Object deserializeObject<TValue>(InputContext context)
            {
                // Only the length is read here; this path does not consume the marker.
                int length = context.InputStream.readVarintAsInt();
                if (length < 0)
                {
                    throw new OverflowException("Invalid sbyte array length: " + length);
                }

                const int chunkSize = 64 * 1024;
                if (length <= chunkSize)
                {
                    sbyte[] smallArray = new sbyte[length];
                    context.InputStream.readFully(smallArray);
                    return smallArray;
                }

                // Grow the array as the data actually arrives rather than trusting the declared length up front.
                sbyte[] byteArray = new sbyte[chunkSize];
                int filled = 0;
                // For a length of 200,000, the chunks are 65,536, 65,536, 65,536 and 3,392. The
                // buffer grows from 65,536 to 131,072 to 200,000 (doubling, capped at length), so
                // the result is exactly length long.
                while (filled < length)
                {
                    int count = Math.Min(chunkSize, length - filled);
                    sbyte[] part = new sbyte[count];
                    context.InputStream.readFully(part);
                    if (filled + count > byteArray.Length)
                    {
                        long newSize = Math.Max((long)filled + count, (long)byteArray.Length * 2);
                        Array.Resize(ref byteArray, (int)Math.Min((long)length, newSize));
                    }
                    Array.Copy(part, 0, byteArray, filled, count);
                    filled += count;
                }

                return byteArray;
            }

            public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
            {
                field.setFieldValue(targetObject, deserializeObject<sbyte[]>(context));
            }

            public override void skip(InputContext context)
            {
                // Reads and discards the whole array, so skipping costs the same as reading.
                deserializeObject<sbyte[]>(context);
            }
        }
}
