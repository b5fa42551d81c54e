/*
 * Integer hash codes computed from strings, booleans and small numeric types.
 */
using System;

namespace IBM.Ws.Caching.Utils
{
    class BralatoHashcode
    {
        /// <summary>
        /// Repeated multiplication that wraps modulo 2^32, so large powers silently overflow.
        /// </summary>
        public static uint Pow(uint num, uint power)
        {
            uint result = 1;

            for (int i = 0; i < power; i++)
            {
                result *= num;
            }
            return result;
        }

        /// <summary>
        /// Sums ch[i]·31^(n−1−i), so "ab" gives 97·31+98 = 3105. A null string throws, and "" gives
        /// 0. Each character recomputes its power, so the work grows with the square of the length.
        /// </summary>
        public static int Hashcode(String str)
        {
            char[] ch = str.ToCharArray();

            uint n = (uint)ch.Length;
            uint h = 0;

            if (n == 0)
                return 0;

            for (uint i = 0; i < n - 1; i++)
            {
                h += (uint)(ch[i] * (Pow(31, (n - (i + 1)))));
            }

            // Add in the last character without the mult by 31
            h += ch[n - 1];

            return (int)h;
        }

        /// <summary>
        /// Fixed values: false gives 1237 and true gives 1231.
        /// </summary>
        public static int Hashcode(Boolean b)
        {
            if (!b)
                return 1237;
            else
                return 1231;
        }

        public static int Hashcode(SByte b)
        {
            return b;
        }

        public static int Hashcode(Char c)
        {
            return c;
        }

        public static int Hashcode(Int16 i)
        {
            return i;
        }
    }
}
