using IBM.Ws.Caching.Utils;
using System;

namespace IBM.Ws.Caching.Xio
{
    /// <remarks>
    /// This is a transforming entry containing cache settings. 
    /// </remarks>
    internal abstract class SystemCacheEntry : AbstractMapEntry, CacheEntry
    {
        public abstract SystemCacheEntry cloneEntry();
        public abstract SystemCacheEntry getExternalCacheEntry(BackingMap map);
        public abstract byte getType();
        public abstract void setLastAccessTime(long lastAccessTime);

        public abstract object getCommittedValue();
        public abstract long getTTL();
        public abstract long getLastAccessTime();

        protected SystemCacheEntry(CacheEntryHelper init, Object mapKey, bool setHashCode)
            : base(init, mapKey, setHashCode)
        {
            // Every new entry starts dirty on the client side, so an entry built from a key and
            // one copied from a delegate are treated alike by the dirty-tracking state.
            markClientDirty();
        }

        // Object @ init time is not cloned since it is specified by our caching code, instead of the user. 
        // This way we don't have to clone it when reading from supplier later. 
        protected SystemCacheEntry(SystemCacheEntry theDelegate)
            : base(theDelegate)
        {
            markClientDirty();
        }

        /// <summary>
        /// Defaults to false here; subclasses that hold the user's own data object rather than a
        /// transformed value can override it.
        /// </summary>
        public virtual bool isClientEntry()
        {
            return false;
        }
    }
}
