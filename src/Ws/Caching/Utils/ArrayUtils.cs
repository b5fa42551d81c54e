/*
 * Hashing and content equality for byte arrays, where null hashes to 0 and equals only null.
 */
namespace IBM.Ws.Caching.Utils
{
    class ArrayUtils
    {
        /// <summary>
        /// Starts at 1 and repeats result = 31*result + byte. For {1, 2}: 31+1=32, then
        /// 31·32+2=994. Empty gives 1, and overflow wraps.
        /// </summary>
        internal static int GetHashCode(byte[] data)
        {
            if (data == null)
                return 0;

            int result = 1;
            foreach (var element in data)
                result = 31 * result + element;

            return result;
        }

        /// <summary>
        /// Two arrays match only with equal lengths and identical bytes at each index.
        /// </summary>
        internal static bool Equals(byte[] data1, byte[] data2)
        {
            if (data1 == data2)
                return true;
            if (data1 == null)
                return null == data2;
            if (data2 == null)
                return false;
            if (data1.Length != data2.Length)
                return false;

            for (int i = 0; i < data1.Length; ++i)
            {
                if (data1[i] != data2[i])
                    return false;
            }

            return true;
        }
    }
}
