using System;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Byte Array Key used in LookAsideHashmap
    /// </summary>
    internal class ByteArrayNodeKey
    {

        /// <summary>     
        /// The array data itself
        /// </summary>
        public byte[] bytes;

        /// <summary>
        /// Offset into bytes where our array begins
        /// </summary>
        public int offset;

        /// <summary>
        /// Number of bytes in our array
        /// </summary>
        public int length;

        /// <summary>
        /// ByteArrayNodeKey Constructor
        /// </summary>
        /// <param name="buffer">buffer containg byteArray</param>
        /// <param name="offset">Offsite into buffer where array begins</param>
        /// <param name="length">Length of the array</param>
        public ByteArrayNodeKey(byte[] buffer, int offset, int length)
        {
            // The buffer reference is stored as given, not copied, so later writes to it change
            // the key; the key covers bytes[offset] through bytes[offset + length - 1].
            this.bytes = buffer;
            this.offset = offset;
            this.length = length;
        }
    }
}
