/*
 * Supplies the cache entry factories for the hash-tree map, and there is just one of them. It
 * builds client-side byte-array entries. getInstance hands out a single shared
 * ClientByteArrayFactory. Its createEntry wraps the map, key and value in a ClientByteArrayEntry,
 * which is a ByteArrayEntry that also carries a GridMDEpoch value.
 */
using System;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
    internal sealed class HashTreeCacheEntryFactories
    {
        private static readonly CacheEntryFactory clientByteArrayFactory = new ClientByteArrayFactory();

        /// <summary>
        /// The mask is never read, so every call returns the same shared factory instance. This
        /// fits the count of one reported by numFactories.
        /// </summary>
        public static CacheEntryFactory getInstance(int mask)
        {
            return clientByteArrayFactory;
        }

        public static int numFactories()
        {
            return 1;
        }

        private class ClientByteArrayFactory : CacheEntryFactory
        {
            public SystemCacheEntry createEntry(SystemMap map, Object key, Object value)
            {
                return new ClientByteArrayEntry(map, key, value);
            }
        }

        private class ByteArrayEntry : HashTreeHashtableEntry
        {
            internal ByteArrayEntry(SystemMap map, Object key, Object value)
                : base(map, key, value)
            {
            }

            /// <summary>
            /// Every byte-array entry reports type code 1, and so does its client subclass, which
            /// does not override this.
            /// </summary>
            public override byte getType()
            {
                return (byte)1;
            }

            public override SystemCacheEntry getExternalCacheEntry(BackingMap map)
            {
                return new ByteArrayCacheEntryWrapper(map, this);
            }

            public bool alwaysCopies()
            {
                return true;
            }
        }

        private class ClientByteArrayEntry : ByteArrayEntry, ClientCacheEntry
        {
            private const long serialVersionUID = -8211266829338043742L;

            /// <summary>
            /// Holds -1 until setGridMDEpoch stores a value. The field is read and written without
            /// any locking.
            /// </summary>
            private long gridMDEpoch = -1;

            public ClientByteArrayEntry(SystemMap map, Object key, Object value)
                : base(map, key, value)
            {
            }

            public SystemCacheEntry createEntry(SystemMap map, Object key, Object value)
            {
                return new ClientByteArrayEntry(map, key, value);
            }

            public sealed override bool isClientEntry()
            {
                return true;
            }

            public long getGridMDEpoch()
            {
                return this.gridMDEpoch;
            }

            public void setGridMDEpoch(long epoch)
            {
                this.gridMDEpoch = epoch;
            }
        }

        public HashTreeCacheEntryFactories()
        {
        }
    }
}
