/*
 * Writes byte arrays as an optional varint field id, the varint type marker 40, a varint length
 * and the raw bytes, and reads them back. Reads start at the length varint, so the field id and
 * marker must already have been consumed. readArrayLength checks each length against the data left
 * in the stream before any buffer is allocated. Skipping, field assignment and text output all
 * reuse that same length-then-bytes read.
 */
using System;
using System.IO;
using System.Text;
using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    class ByteArraySerializer : XDFFieldSerializer
    {
        public override void serializeObject(int fieldId, Object input, OutputContext context)
        {
            // A field id of zero or below writes no id, so only the marker, length and bytes go
            // out.
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            // Byte array encoding type.
            context.OutputStream.writeVarInt(40);
            byte[] input_Bytes = (byte[])input;
            // Write the array length now.
            context.OutputStream.writeVarInt(input_Bytes.Length);
            context.OutputStream.writeBytes(input_Bytes, 0, input_Bytes.Length);
        }

        /// <summary>
        /// Writes only the slice that starts at offset, recording length rather than the full array
        /// size, so a reader gets a new array of exactly that many bytes.
        /// </summary>
        public void serializeObject(int fieldId, Object input, int offset, int length, OutputContext context)
        {
            if (fieldId > 0)
            {
                context.OutputStream.writeVarInt(fieldId);
            }
            // Byte array encoding type.
            context.OutputStream.writeVarInt(40);
            byte[] input_Bytes = (byte[])input;
            // Write the array length now.
            context.OutputStream.writeVarInt(length);
            context.OutputStream.writeBytes(input_Bytes, offset, length);
        }

        private static int readArrayLength(InputContext context)
        {
            int arrayLength = context.InputStream.readVarintAsInt();
            // Remaining counts the bytes after the length varint; with a 100-byte buffer at
            // position 10, lengths up to 90 pass.
            int remaining = context.InputStream.toByteArray().Length - context.InputStream.position();
            if (arrayLength < 0 || arrayLength > remaining)
            {
                throw new EndOfStreamException("Byte array length " + arrayLength + " exceeds the remaining stream data.");
            }
            return arrayLength;
        }

        public override Object deserializeObject<TValue>(InputContext context)
        {
            int arrayLength = readArrayLength(context);
            byte[] result = new byte[arrayLength];

            context.InputStream.readFully(result);

            return result;
        }

        public override void deserializeFieldToObject(XDFField field, Object targetObject, InputContext context)
        {
            field.setFieldValue(targetObject, this.deserializeObject<byte[]>(context));
        }

        /// <summary>
        /// Reads and discards the array so the stream ends up just past it.
        /// </summary>
        public override void skip(InputContext context)
        {
            deserializeObject<Object>(context);
        }

        public override void toString(InputContext context, StringBuilder stringBuilder)
        {
            stringBuilder.Append("0x");
            int arrayLength = readArrayLength(context);
            byte[] result = new byte[arrayLength];
            context.InputStream.readFully(result);
            stringBuilder.Append(ByteArray.ToString(result));
        }
    }
}
