using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Utils;
using System;
using System.Data;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// ByteBuffer utility methods 
    /// </summary>
    internal sealed class XsByteBufferUtils
    {

        private static readonly byte[] HEX_BYTES = new byte[] { (byte)'0', (byte)'1', (byte)'2',(byte)'3',(byte)'4',(byte)'5',(byte)'6',(byte)'7',(byte)'8',(byte)'9',
            (byte)'a', (byte)'b',(byte)'c',(byte)'d',(byte)'e',(byte)'f'};

        private XsByteBufferUtils()
        {
        }

        /// <summary>
        ///  @param buffer to extract byte array from. Position and remaining()
        ///  @return a defensively copied byte array for the remaining buffer
        ///          returns a byte[0] array for a zero length byte buffer
        /// </summary>
        public static byte[] asByteArray(XsByteBuffer xsBBs)
        {
            if (xsBBs == null)
            {
                // A null buffer is reported as ArgumentException here. The byte[] overload of
                // asInt reports it as NullReferenceException.
                throw new ArgumentException("Passed xsBBs can not be =null.");
            }
            // Only the bytes from position to limit are copied. A buffer with nothing remaining
            // gives an empty array.
            int length = xsBBs.remaining();
            byte[] workingArray = new byte[length];
            int currentPosition = xsBBs.position();
            xsBBs.get(workingArray, 0, length);
            // reset the buffer position back to its original for the client
            xsBBs.position(currentPosition);
            return workingArray;
        }

        /// <summary>
        ///  @param buffer to extract byte array from. Position and remaining()
        ///  @return a defensively copied byte array for the remaining buffer
        ///          returns a byte[0] array for a zero length byte buffer
        /// </summary>
        public static byte[] asByteArray(XsByteBuffer xsBB, int position, int limit)
        {
            if (xsBB == null)
            {
                throw new ArgumentException("Passed xsBBs can not be =null.");
            }
            // The range is half-open, [position, limit). For example, position 4 and limit 10 copy
            // 6 bytes. The values are not checked against the buffer's bounds.
            int length = limit - position;
            byte[] workingArray = new byte[length];
            int currentPosition = xsBB.position();
            xsBB.position(position);
            xsBB.get(workingArray, 0, length);
            // reset the buffer position back to its original for the client
            xsBB.position(currentPosition);
            return workingArray;
        }

        /// <summary>
        ///  @param array of XsByteBuffer  to extract a single byte array from. Position and remaining()
        ///  @return a defensively copied byte array for the remaining buffers
        ///          returns a byte[0] array for a zero length byte buffer
        /// </summary>
        public static byte[] asByteArray(XsByteBuffer[] xsBBs)
        {
            if (xsBBs == null)
            {
                throw new ArgumentException("Passed xsBBs can not be =null.");
            }
            int length = 0;
            for (int i = 0; i < xsBBs.Length; i++)
            {
                // Every element must be non-null; a null buffer here throws, unlike lengthOf and
                // getTotalCapacity, which skip nulls.
                length += xsBBs[i].remaining();
            }
            byte[] workingArray = new byte[length];
            int currentArrayPos = 0;
            for (int j = 0; j < xsBBs.Length; j++)
            {
                int currentPosition = xsBBs[j].position();
                int remaining = xsBBs[j].remaining();
                // Buffers are copied one after another in array order into a single array, each
                // starting where the previous one ended.
                xsBBs[j].get(workingArray, currentArrayPos, remaining);
                currentArrayPos += remaining;
                // reset the buffer position back to its original for the client
                xsBBs[j].position(currentPosition);
            }
            return workingArray;
        }

        /// <summary>
        ///  @param buffer to extract byte array from. Position and remaining()
        ///  @return a defensively copied byte array for the remaining buffer
        ///          returns a byte[0] array for a zero length byte buffer
        /// </summary>
        public static byte[] asByteArray(XsByteBuffer[] xsBBs, int[] positions, int[] limits)
        {
            if (xsBBs == null)
            {
                throw new ArgumentException("Passed xsBBs can not be =null.");
            }
            int length = 0;
            for (int i = 0; i < xsBBs.Length; i++)
            {
                // positions and limits are read by index and must be at least as long as xsBBs.
                // Each buffer adds limit minus position bytes.
                length += (limits[i] - positions[i]);
            }
            byte[] workingArray = new byte[length];
            int currentArrayPos = 0;
            int currentPosition = 0;
            for (int j = 0; j < xsBBs.Length; j++)
            {
                currentPosition = xsBBs[j].position();
                xsBBs[j].position(positions[j]);
                xsBBs[j].get(workingArray, currentArrayPos, (limits[j] - positions[j]));
                currentArrayPos += (limits[j] - positions[j]);
                // reset the buffer position back to its original for the client
                xsBBs[j].position(currentPosition);
            }
            return workingArray;
        }

        /// <summary>
        ///  @param buffer to extract String from
        ///  @return a new String object utilizing the buffer bytes
        /// </summary>
        public static String asString(XsByteBuffer xsBB)
        {
            // The bytes are decoded as UTF-16 little-endian (Encoding.Unicode), so a buffer
            // written by putStringValue reads back the same string. An odd final byte does not
            // make a whole char.
            return new String(Encoding.Unicode.GetChars(asByteArray(xsBB)));
        }

        /// <summary>
        ///  @param buffer to extract String from
        ///  @return a new String object utilizing the buffer bytes
        /// </summary>
        public static String asString(XsByteBuffer xsBB, int position, int limit)
        {
            return new String(Encoding.Unicode.GetChars(asByteArray(xsBB, position, limit)));
        }

        /// <summary>
        ///  @param buffer to extract String from
        ///  @return a new String object utilizing the buffer bytes
        /// </summary>
        public static String asString(XsByteBuffer[] xsBBs)
        {
            return new String(Encoding.Unicode.GetChars(asByteArray(xsBBs)));
        }

        /// <summary>
        ///  @param buffer to extract String from
        ///  @return a new String object utilizing the buffer bytes
        /// </summary>
        public static String asString(XsByteBuffer[] xsBBs, int[] positions, int[] limits)
        {
            return new String(Encoding.Unicode.GetChars(asByteArray(xsBBs, positions, limits)));
        }

        /// <summary>
        ///  @param buffer to extract StringBuffer from
        ///  @return a new StringBuffer object utilizing the buffer bytes
        /// </summary>
        public static StringBuilder asStringBuilder(XsByteBuffer xsBB)
        {
            return new StringBuilder(asString(xsBB));
        }

        /// <summary>
        ///  @param buffer to extract StringBuffer from
        ///  @return a new StringBuffer object utilizing the buffer bytes
        /// </summary>
        public static StringBuilder asStringBuilder(XsByteBuffer xsBB, int position, int limit)
        {
            return new StringBuilder(asString(xsBB, position, limit));
        }

        /// <summary>
        ///  @param buffer to extract StringBuffer  from
        ///  @return a new StringBuffer object utilizing the buffer bytes
        /// </summary>
        public static StringBuilder asStringBuilder(XsByteBuffer[] xsBBs)
        {
            return new StringBuilder(asString(xsBBs));
        }

        /// <summary>
        ///  @param buffer to extract StringBuffer  from
        ///  @return a new StringBuffer object utilizing the buffer bytes
        /// </summary>
        public static StringBuilder asStringBuilder(XsByteBuffer[] xsBBs, int[] positions, int[] limits)
        {
            return new StringBuilder(asString(xsBBs, positions, limits));
        }

        /// <summary>
        ///  @param buffer to read an int from
        ///  @return the int value of the buffer bytes
        /// </summary>
        public static int asInt(XsByteBuffer xsBB)
        {
            return asInt(asByteArray(xsBB));
        }

        /// <summary>
        ///  @param buffer to read an int from
        ///  @return the int value of the buffer bytes
        /// </summary>
        public static int asInt(XsByteBuffer xsBB, int position, int limit)
        {
            return asInt(asByteArray(xsBB, position, limit));
        }

        /// <summary>
        ///  @param buffers to read an int from
        ///  @return the int value of the buffer bytes
        /// </summary>
        public static int asInt(XsByteBuffer[] xsBBs)
        {
            return asInt(asByteArray(xsBBs));
        }

        /// <summary>
        ///  @param buffers to read an int from
        ///  @return the int value of the buffer bytes
        /// </summary>
        public static int asInt(XsByteBuffer[] xsBBs, int[] positions, int[] limits)
        {
            return asInt(asByteArray(xsBBs, positions, limits));
        }

        /// <summary>
        ///  @param buffer to convert to int
        ///  @return an int
        ///  @exception NullReferenceException if the buffer is null
        ///  I can't just cast unsigned byte to int because of ascii encodings thus the 
        ///  bit by bit veiw of the array.
        /// </summary>
        public static int asInt(byte[] xsBB)
        {
            if (xsBB == null)
            {
                throw new NullReferenceException("Passed xsBB can not be =null.");
            }
            // Parses the last run of ASCII digits, reading from the end and skipping trailing
            // non-digits. For "x12y" it reads 2, then 1 times 10, giving 12, and stops at 'x'. An
            // array with no digits gives 0.
            int retVal = 0;
            int multiplier = 1;
            bool prevIsDigit = false;
            for (int j = xsBB.Length - 1; j >= 0; j--)
            {
                if (xsBB[j] < 48 || xsBB[j] > 57)
                {
                    if (prevIsDigit)
                        break;
                }
                else
                {
                    prevIsDigit = true;
                    retVal += (xsBB[j] - 48) * multiplier;
                    // There is no overflow check. More than ten digits will wrap the int result.
                    multiplier = multiplier * 10;
                }
            }
            // Only a '-' in the very first byte makes the result negative. A minus sign just
            // before the digits but after other bytes is ignored.
            if (xsBB.Length > 0 && xsBB[0] == 45) // first byte is a - 
                retVal = -retVal;
            return retVal;
        }

        /// <summary>
        ///  @param array of XsByteBuffers to get length of
        ///  @return an int
        /// </summary>
        public static int lengthOf(XsByteBuffer[] xsBBs)
        {
            // A null array gives a length of 0, and null elements add nothing.
            if (xsBBs == null) return 0;
            int x = 0;
            for (int i = 0; i < xsBBs.Length; i++)
            {
                if (xsBBs[i] != null)
                {
                    x += xsBBs[i].remaining();
                }
            }
            return x;
        }

        /// <summary>
        ///  method to consolidate a buffer array based on null entries
        /// 
        ///  @param array of buffers to consolidate
        ///  @return consolidated array
        /// </summary>
        public static XsByteBuffer[] consolidateBuffers(XsByteBuffer[] input)
        {
            if (input == null || input.Length == 0)
                return input;
            int count = 0;
            for (int j = 0; j < input.Length; j++)
            {
                if (input[j] != null)
                {
                    count = count + 1;
                }
            }
            // When there are no nulls, the same array instance is returned rather than a copy.
            if (count == input.Length)
            {
                return input;
            }
            XsByteBuffer[] output = new XsByteBuffer[count];
            int retArrayIndex = 0;
            for (int i = 0; i < input.Length; i++)
            {
                if (input[i] != null)
                {
                    output[retArrayIndex++] = input[i];
                }
            }
            return output;
        }

        /// <summary>
        ///  method to flip a byte array
        /// </summary>
        public static void flip(XsByteBuffer[] xsBBs)
        {
            if (xsBBs != null)
            {
                for (int i = 0; i < xsBBs.Length; i++)
                {
                    if (xsBBs[i] != null) xsBBs[i].flip();
                }
            }
        }

        /// <summary>
        /// method to get the total capacity of all buffers in the buffer array
        /// </summary>
        public static int getTotalCapacity(XsByteBuffer[] xsBBs)
        {
            if (xsBBs == null)
                return 0;
            int r = 0;
            for (int i = 0; i < xsBBs.Length; i++)
            {
                if (xsBBs[i] != null)
                {
                    r += xsBBs[i].capacity();
                }
            }
            return r;
        }

        /// <summary>
        /// method to clear the buffers in teh buffer array
        /// </summary>
        public static void clearBufferArray(XsByteBuffer[] xsBBs)
        {
            if (xsBBs == null)
                return;
            for (int i = 0; i < xsBBs.Length; i++)
            {
                if (xsBBs[i] != null) xsBBs[i].clear();
            }
        }


        /// <summary>
        ///  @param byte array containing the bytes from value
        ///  @param buffer to receive the value from the value integer
        ///  @param flipLast a boolean when true flips ends the buffer array with a flip call on the last buffer
        ///                   when false, the last buffer not flipped, its up to the caller
        /// </summary>
        public static void putByteArrayValue(XsByteBuffer[] xsBBs, byte[] source, bool flipLast)
        {
            if (xsBBs == null)
                return;
            // The check uses total capacity, not the space left after each buffer's current
            // position, so a fill that passes here can still run out of room inside the loop.
            if (source.Length > getTotalCapacity(xsBBs))
            {
                throw new NullReferenceException("xsBBs is not large enough to accommodate the copy.");
            }
            int remainingSourceBytes = source.Length;
            int offsetSourceByteArray = 0;
            int availableInBufferArray = 0;
            int bufferArrayIndex = 0;
            while (bufferArrayIndex < xsBBs.Length)
            {
                // Free room is capacity minus position, not limit minus position, so the buffers
                // are expected to be in write mode.
                availableInBufferArray =
                    xsBBs[bufferArrayIndex].capacity() - xsBBs[bufferArrayIndex].position();

                if (remainingSourceBytes <= availableInBufferArray)
                {
                    xsBBs[bufferArrayIndex].put(source, offsetSourceByteArray, remainingSourceBytes);
                    if (flipLast == true)
                    {
                        xsBBs[bufferArrayIndex].flip();
                    }
                    break;
                }
                else if (remainingSourceBytes > availableInBufferArray)
                {
                    xsBBs[bufferArrayIndex].put(source, offsetSourceByteArray, availableInBufferArray);
                    // Every buffer filled to capacity is flipped for reading. flipLast controls
                    // only the buffer that takes the last bytes.
                    xsBBs[bufferArrayIndex].flip();
                    offsetSourceByteArray =
                        offsetSourceByteArray + availableInBufferArray;
                    remainingSourceBytes =
                        remainingSourceBytes - availableInBufferArray;
                }
                bufferArrayIndex = bufferArrayIndex + 1;
            }
        }

        /// <summary>
        ///  @param String containing the bytes from value
        ///  @param buffer to receive the value from the value integer
        ///  @param flipLast a boolean when true flips ends the buffer with a flip call
        ///                   when false, the last buffer not flipped, its up to the caller
        /// </summary>
        public static void putStringValue(XsByteBuffer[] xsBBs, String source, bool flipLast)
        {
            // Strings are written as UTF-16 little-endian, two bytes per char, to match asString.
            putByteArrayValue(xsBBs, Encoding.Unicode.GetBytes(source), flipLast);
        }

        /// <summary>
        ///  @param StringBuffer containing the bytes from value
        ///  @param buffer to receive the value from the value integer
        ///  @param flipLast a boolean when true flips ends the buffer array with a flip call on the last buffer
        ///                   when false, the last buffer not flipped, its up to the caller
        /// </summary>
        public static void putStringBufferValue(XsByteBuffer[] xsBBs, StringBuilder source, bool flipLast)
        {
            putStringValue(xsBBs, source.ToString(), flipLast);
        }

        private static void formatHexData(StringBuilder sb, byte[] data, int inOffset)
        {
            int offset = inOffset;
            // Each call writes one half-row: 8 bytes as two hex digits each, separated by spaces,
            // which is 23 characters.
            int myEndIndex = offset + 8;
            if (offset >= data.Length)
            {
                // A half-row with no data is padded to the same 23-character width, so the text
                // column lines up in every row.
                sb.Append("                       ");
                return;
            }

            bool first = true;
            for (; offset < myEndIndex; ++offset)
            {
                if (offset >= data.Length)
                {
                    // Each missing byte is padded with 3 spaces. When the row's first byte is
                    // missing, the padding is one character wider than the spaces it replaces.
                    sb.Append("   ");
                    continue;
                }
                if (!first)
                    sb.Append(' ');
                else
                    first = false;
                // The mask makes the value 0 to 255. The high nibble picks the first hex digit and
                // the low nibble the second; for example, 0xA7 becomes "a7".
                int val = 0xff & (int)data[offset];
                sb.Append((char)HEX_BYTES[(val / 0x10) & 0xf]);
                sb.Append((char)HEX_BYTES[val % 0x10]);
            }
        }

        private static void formatTextData(StringBuilder sb, byte[] data, int inOffset)
        {
            int offset = inOffset;
            int myEndIndex = offset + 16;
            for (; offset < myEndIndex; ++offset)
            {
                if (offset >= data.Length)
                {
                    sb.Append(' ');
                    continue;
                }

                // Only ASCII letters and digits are printed as themselves. Every other byte,
                // spaces included, shows as '.'.
                char val = (char)data[offset];
                if ('0' <= val && '9' >= val)
                {
                    sb.Append(val);
                }
                else if ('a' <= val && 'z' >= val)
                {
                    sb.Append(val);
                }
                else if ('A' <= val && 'Z' >= val)
                {
                    sb.Append(val);
                }
                else
                {
                    sb.Append('.');
                }
            }
        }

        /// <summary>*
        /// Perform a dump of a ByteBuffer contents fromt the current position to end
        /// </summary>
        public static string hexdump(XsByteBuffer buffer)
        {
            if (buffer == null)
                return "null";

            // Dumps from the current position up to the current limit, so bytes already read are
            // not shown.
            return hexdump(buffer, buffer.position(), buffer.limit());
        }

        /// <summary>*
        /// Perform a dump of a ByteBuffer contents from position to the limit
        /// </summary>
        public static string hexdump(XsByteBuffer buffer, int position, int limit)
        {
            if (buffer == null)
                return "null";

            int length = limit - position;
            // Rows are 16 bytes, rounded up. For example, 20 bytes make 2 rows and 0 bytes make an
            // empty string.
            int rowCount = (length / 16) + ((length % 16 > 0) ? 1 : 0);

            // Each row is 23 + 2 + 23 + 2 + 16 + 1 = 67 characters, so 73 per row is only a
            // starting capacity.
            StringBuilder sb = new StringBuilder(73 * rowCount);
            // 8 for address, 49 - 16*3 for hex data, 16 for text data
            // \n

            int currentPosition = buffer.position();
            int currentLimit = buffer.limit();
            int arrayOffset = 0;

            // Move the position to the 'position' specified
            if (currentLimit != limit)
            {
                // The limit is set before the position, so that moving the position is checked
                // against the new limit.
                buffer.limit(limit);
            }
            if (currentPosition != position)
            {
                buffer.position(position);
            }

            byte[] byteArray = new byte[length];
            buffer.get(byteArray, 0, length);

            // undo our position change
            buffer.position(currentPosition);
            // The caller's position and limit are restored, so the dump does not change the
            // buffer's visible state.
            buffer.limit(currentLimit);

            int i = 0;
            for (; i < rowCount; ++i)
            {
                formatHexData(sb, byteArray, arrayOffset);
                sb.Append("  ");
                formatHexData(sb, byteArray, arrayOffset + 8);
                sb.Append("  ");
                formatTextData(sb, byteArray, arrayOffset);
                sb.Append('\n');
                arrayOffset += 16;
            }

            return sb.ToString();
        }
    }
}
