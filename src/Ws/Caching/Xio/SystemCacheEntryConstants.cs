/*
 * Byte codes 0 to 14, one per kind of system cache entry, plus a NOT_SET sentinel. NOT_SET is a
 * fresh object, so only a reference comparison with it can match.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
    class SystemCacheEntryConstants
    {
        /// <summary>
        /// The codes run from 0 to 14 with no gaps, and each fits in one byte.
        /// </summary>
        public const byte HEAP_HASHTREE = 0;
        public const byte BYTE_ARRAY_HASHTREE = 1;
        public const byte HEAP_FASTHASHTABLE = 2;
        public const byte BYTE_ARRAY_FASTHASHTABLE = 3;
        public const byte SIMPLE = 4;
        public const byte BYTE_ARRAY_WRAPPER = 5;
        public const byte CHECKPOINT_WRAPPER = 6;
        public const byte DISK_WRAPPER = 7;
        public const byte SYSTEM_CACHE_ENTRY_WRAPPER = 8;
        public const byte HEAP_DISK_OVERFLOW = 9;
        public const byte BYTE_ARRAY_DISK_OVERFLOW = 10;

        /// <summary>
        /// The off-heap and pseudo codes follow the earlier pattern of pairs, with the heap form
        /// one below the byte-array form.
        /// </summary>
        public const byte HEAP_OFFHEAP = 11;

        public const byte BYTE_ARRAY_OFFHEAP = 12;
        public const byte HEAP_PSEUDO = 13;
        public const byte BYTE_ARRAY_PSEUDO = 14;

        //
        // Value used to indicate that a token value has not been set in the Scope.BASE XDF.
        //
        public static readonly object NOT_SET = new Object();
    }
}
