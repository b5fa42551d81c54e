/*
 * Wraps a server-side cache entry whose value arrives as a byte[], XsByteBuffer or
 * SerializedEntry, and presents it to the client as the object the map's value factory builds from
 * those bytes. Most calls, such as access time, TTL, backing-map marks, the raw value and
 * equality, go straight to the wrapped delegate. Only the committed value is held here: it is
 * built on the first getCommittedValue call and cached, or supplied by setValue or the
 * four-argument constructor.
 */
using System;

using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// This class wraps a byte array or XsByteBuffer entry as received from the server with an object as specified by the client xml configuration.
    /// </summary>
    sealed class ByteArrayCacheEntryWrapper : SystemCacheEntry, ClientCacheEntry, CacheEntry
    {
        static ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "ByteArrayCacheEntryWrapper");

        [NonSerialized]
        private readonly SystemCacheEntry del;
        [NonSerialized]
        private readonly SystemMap map;
        /// <summary>
        /// Holds the converted committed value once it is known; NOT_SET, compared by reference,
        /// marks that getCommittedValue has not yet built it.
        /// </summary>
        [NonSerialized]
        private object committedValue = SystemCacheEntryConstants.NOT_SET;

        public ByteArrayCacheEntryWrapper(BackingMap map, SystemCacheEntry wrappee) : base(wrappee)
        {
            this.map = (SystemMap)map;
            del = wrappee;
        }
        /// <summary>
        /// Lets the caller supply the committed value up front; any value other than NOT_SET is
        /// returned by getCommittedValue without asking the delegate.
        /// </summary>
        public ByteArrayCacheEntryWrapper(BackingMap map, SystemCacheEntry wrappee, Object committedValue, SerializationDomainInfo domainInfo) : base(wrappee)
        {
            this.map = (SystemMap)map;
            del = wrappee;
            this.committedValue = committedValue;
        }

        public override SystemCacheEntry getExternalCacheEntry(BackingMap map)
        {
            return this;
        }

        public override byte getType() { return 5; }

        /// <summary>
        /// Only the cached value changes and the delegate is left untouched; the previous value is
        /// returned, with NOT_SET reported as null.
        /// </summary>
        public override Object setValue(Object newCommittedValue)
        {
            object origValue = (committedValue == SystemCacheEntryConstants.NOT_SET) ? null : committedValue;
            committedValue = newCommittedValue;
            return origValue;
        }

        public override Object getCommittedValue()
        {
            // After a branch below assigns committedValue, later calls return the cached result
            // directly without converting again.
            if (committedValue == SystemCacheEntryConstants.NOT_SET)
            {
                object orig_object = del.getCommittedValue();
                // KEY_NOT_FOUND is compared by reference and cached as it is, so the miss marker
                // passes through unconverted.
                if (orig_object == (object)(LoaderConstants.KEY_NOT_FOUND))
                {
                    committedValue = orig_object;
                }
                else
                {
                    object gottenValue = getValue();
                    byte[] gottenBytes = gottenValue as byte[];
                    XsByteBuffer gottenXsBuffer = gottenValue as XsByteBuffer;
                    if (logger.IsDebugEnabled) logger.Debug("getCommittedValue gottenValue->" + gottenValue);

                    // Raw byte[] or XsByteBuffer content is turned into a client object by the
                    // map's value factory, which must implement DataObjectValueFactoryExtensions
                    // or the cast throws; a SerializedEntry is kept unchanged.
                    if (gottenValue == null)
                        committedValue = null;
                    else if(gottenBytes != null)
                        committedValue = ((DataObjectValueFactoryExtensions)this.map.getValueFactory()).createValue(gottenBytes); //NOSONAR committedValue is initialised to NOT_SET so is safe to set here
                    else if (gottenXsBuffer != null)
                        committedValue = ((DataObjectValueFactoryExtensions)this.map.getValueFactory()).createValue(gottenXsBuffer);
                    else if (gottenValue is SerializedEntry)
                        committedValue = gottenValue;
                }
            }
            return committedValue;
        }

        public override long getLastAccessTime()
        {
            return del.getLastAccessTime();
        }

        public override long getTTL()
        {
            return del.getTTL();
        }
            public override bool isInBackingMap()
        {
            return del.isInBackingMap();
        }

        /// <summary>
        /// Equality is decided by the delegate, while GetHashCode below uses the inherited
        /// ivKeyHashCode instead.
        /// </summary>
        public override bool Equals(object o)
        {
            return del.Equals(o);
        }

        public bool Equals(SystemCacheEntry e)
        {
            return del.Equals(e);
        }

        public override Object getValue()
        {
            return del.getValue();
        }

        public override Object getKey()
        {
            return base.getKey();
        }

        public override void markInBackingMap()
        {
            del.markInBackingMap();
        }

        public override void markNotInBackingMap()
        {
            del.markNotInBackingMap();
        }

        public override void setLastAccessTime(long lastAccessTime)
        {
            del.setLastAccessTime(lastAccessTime);
        }

        /// <summary>
        /// No copy is made, so callers of cloneEntry share this instance and its cached committed
        /// value.
        /// </summary>
        public override SystemCacheEntry cloneEntry()
        {
            return this;
        }

        public override int GetHashCode()
        {
            return ivKeyHashCode;
        }

        public SystemCacheEntry getDelegate()
        {
            return del;
        }

        public override String ToString()
        {
            return base.ToString() + del;
        }

        public override bool isClientEntry()
        {
            return del.isClientEntry();
        }

        /// <summary>
        /// Returns -1 when the delegate is not a client entry; setGridMDEpoch likewise does nothing
        /// in that case.
        /// </summary>
        public Int64 getGridMDEpoch()
        {
            if (del.isClientEntry())
            {
                return ((ClientCacheEntry)del).getGridMDEpoch();
            }
            return -1;
        }

        public void setGridMDEpoch(Int64 epoch)
        {
            if (del.isClientEntry())
            {
                ((ClientCacheEntry)del).setGridMDEpoch(epoch);
            }
        }
    }
}
