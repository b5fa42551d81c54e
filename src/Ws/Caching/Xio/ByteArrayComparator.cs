namespace IBM.Ws.Caching.Xio
{
    using System.Collections.Generic;

    /// <summary>
    /// This class compares byte arrays.
    /// </summary>
    internal class ByteArrayComparator : IComparer<ByteArrayNodeKey>
    {
        /// <summary>
        /// This method compares 2 objects.
        /// </summary>
        /// <param name="node1">The object to compare.</param>
        /// <param name="node2">The object to compare it with.</param>
        /// <returns>Returns a negative number if node1 is less than node2,
        /// zero if they are equal and positive if node1 is greater than node2.</returns>
        public int Compare(ByteArrayNodeKey node1, ByteArrayNodeKey node2)
        {
            // Same reference (including both null) is equal; a single null argument throws further
            // down.
            if (node1 == node2)
            {
                return 0;
            }
            byte[] node1Bytes = node1.bytes;
            byte[] node2Bytes = node2.bytes;
            int node1Length = node1.length;
            int node2Length = node2.length;
            int node1Offset = node1.offset;
            int node2Offset = node2.offset;
            // Only the shared prefix is compared byte by byte; a tie there is broken by length
            // below.
            int comparisonLength = (node1Length < node2Length) ? node1Length : node2Length;
            for (int i = 0; i < comparisonLength; i++)
            {
                // Bytes are compared as signed values, so 0x80 through 0xFF sort before 0x00. For
                // example, 0xFF (-1) is less than 0x01.
                sbyte b1 = (sbyte)node1Bytes[i + node1Offset];
                sbyte b2 = (sbyte)node2Bytes[i + node2Offset];
                // If b1 is < b2, return negative number.
                // If b1 > b2, return positive number.
                if (b1 < b2)
                {
                    return (-1);
                }
                if (b2 < b1)
                {
                    return 1;
                }
            }
            // The arrays are the same up to "comparisonLength"
            // If node1Length is less than node2Length, then return 
            // negative number.
            if (node1Length < node2Length)
            {
                return -1;
            }
            // If node2Length is less than node1Length, return positive number.
            if (node2Length < node1Length)
            {
                return 1;
            }
            // Equal length and equal bytes within each offset window count as equal, even when the
            // backing arrays differ.
            return 0;
        }
    }
}
