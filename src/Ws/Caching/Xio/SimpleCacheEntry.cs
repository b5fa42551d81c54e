using System;

using IBM.VeltaNor.Caching.Map;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio 
{
    /// <summary>
    /// Client-only entry that wraps a key with no value and is never stored in a backing map. That
    /// is why value, committed value and access time are fixed.
    /// </summary>
    internal class SimpleCacheEntry : SystemCacheEntry
    {
        private const long serialVersionUID = -4658370138229279725L;
        bool copiesEveryTime;
        int ttl;

        /// <summary>
        /// A constructor that understands how to wrap a user Key and Value as a CacheEntry.  Used by the client only.
	    /// Value copying between the map and the grid is performed based on an initial copy mode setting obtained from
	    /// a BackingMap.  Since the copy mode of the backing maps can differ, use a super-set copy mode to handle the
	    /// maximal copying needed to work across all maps in the same ObjectGrid.
        /// </summary>
        public SimpleCacheEntry(object key, bool isCopyToBytes, int ttl) : base(null, key, true)
        {
            // Records the copy-to-bytes mode given at construction; alwaysCopies reports it.
            copiesEveryTime = isCopyToBytes;
            this.ttl = ttl;
        }

        public override bool isInBackingMap()
        {
            return false;
        }

        public override object getCommittedValue()
        {
            return null; // Doesn't matter, never in a backing map
        }

        public override long getTTL()
        {
            return ttl;
        }

        public override long getLastAccessTime()
        {
            return 0; // Doesn't matter, never in a backing map
        }

        public override SystemCacheEntry getExternalCacheEntry(BackingMap map)
        {
            // The entry is its own external form, whatever map is passed.
            return this; // Just return ourselves
        }

        public override byte getType()
        {
            // Fixed entry-type code for this class.
            return 4;
        }

        public override object getValue()
        {
            return null;
        }

        internal bool alwaysCopies() 
        {
            return copiesEveryTime;
        }

        // At present the following methods are not implemented

        /// <summary>
        /// Replaces the value corresponding to this entry.  (Depending on the copy mode, it
	    /// may involve cloning the passed in value or serializing it.
        /// </summary>
        /// <param name="newValue">The object to be stored in the SystemCacheEntry.</param>
        /// <returns>The old value.</returns>
        public override object setValue(object newValue)
        {
            // Setting a value and changing backing-map state are not supported on this entry and
            // always throw.
            throw new NotSupportedException("Method not implemented!");
        }

        public override void markInBackingMap()
        {
            throw new NotSupportedException("Method not implemented!");
        }

        public override void markNotInBackingMap()
        {
            throw new NotSupportedException("Method not implemented!");
        }

        public override void setLastAccessTime(long lastAccessTime)
        {
            throw new NotSupportedException("Method not implemented!");
        }

        /// <summary>
        /// Not an override, and it always throws. The TTL is fixed at construction.
        /// </summary>
        public int setTTL(int ttl)
        {
            throw new NotSupportedException("Method not implemented!");
        }

        public override SystemCacheEntry cloneEntry()
        {
            throw new NotSupportedException("Method not implemented!");
        }

        internal long overheadInBytes()
        {
            throw new NotSupportedException("Method not implemented!");
        }

        public override void markFromLoader()
        {
            throw new NotSupportedException("Method not implemented!");
        }

        public override bool isFromLoader()
        {
            return false;
        }

        /// <summary>
        /// Always false, even though the entry is built for client use.
        /// </summary>
        public bool isClientEntry() 
        {
            return false;
        }
    }
}
