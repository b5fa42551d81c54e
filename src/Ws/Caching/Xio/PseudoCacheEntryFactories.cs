using System;

using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    // this class is not serializable
    internal sealed class PseudoCacheEntryFactories
    {

        public PseudoCacheEntryFactories()
        {
        }

        /// <summary>
        /// getInstance Method implementation for .Net client
        /// </summary>
        /// <param name="mask"></param>
        /// <returns></returns>
        public static CacheEntryFactory getInstance(int mask)
        {
            // The mask is ignored: every caller gets the same shared ByteArrayFactory instance.
            return byteArrayFactory;
        }

        /// <summary>
        /// cacheEntryFactory implementation for .Net client
        /// </summary>
        static CacheEntryFactory byteArrayFactory = new ByteArrayFactory();

        /// <summary>
        /// This class implements CacheEntryFactory for .Net client.
        /// </summary>
        internal class ByteArrayFactory : CacheEntryFactory
        {
            /// <summary>
            /// createEntry Method implementation for .Net client
            /// </summary>
            /// <param name="map"></param>
            /// <param name="key"></param>
            /// <param name="value"></param>
            /// <returns></returns>
            public SystemCacheEntry createEntry(SystemMap map, Object key, Object value)
            {
                // Creates a new entry on each call and stores the value as given.
                return new ByteArrayEntry(map, key, value);
            }
        }

        /// <summary>
        /// This class implements PseudoEntry for .Net client.
        /// </summary>
        internal sealed class ByteArrayEntry : PseudoEntry
        {
            /// <summary>
            /// Constructor implementation for .Net client
            /// </summary>
            /// <param name="map"></param>
            /// <param name="key"></param>
            /// <param name="value"></param>
            public ByteArrayEntry(SystemMap map, Object key, Object value)
                : base(map, key, value)
            {
            }

            /// <summary>
            /// getType Method implementation for .Net client
            /// </summary>
            /// <returns></returns>
            public override byte getType()
            {
                // Fixed type code for byte-array entries. Changing it changes how callers that
                // switch on getType classify the entry.
                return 14;
            }

            /// <summary>
            /// getExternalCacheEntry Method implementation for .Net client
            /// </summary>
            /// <param name="map"></param>
            /// <returns></returns>
            public override SystemCacheEntry getExternalCacheEntry(BackingMap map)
            {
                // Each call allocates a new wrapper around this entry.
                return new ByteArrayCacheEntryWrapper(map, this);
            }

            /// <summary>
            /// alwaysCopies Method implementation for .Net client
            /// </summary>
            /// <returns></returns>
            public bool alwaysCopies()
            {
                return true;
            }
        }
    }
}
