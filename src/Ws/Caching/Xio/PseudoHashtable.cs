using System;
using System.Collections.Generic;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// This class is PseudoHashtable that backs PushBasedMap instances.
    /// 
    /// It should never hold onto any key/value pairs.
    /// </summary>
    sealed class PseudoHashtable : ObjectGridHashtable<PseudoEntry>
    {
        #region Members

        private BaseMap baseMap; // the backpoiner to the BaseMap

        #endregion

        #region Constructors

        public PseudoHashtable()
            : base()
        {
        }

        #endregion Constructors

        #region ObjectGridHashtable Interface Methods

        public bool containsKey(TxID tranID, Object key)
        {
            // Since we won't hold onto anything, nothing is local.
            return false;
        }

        public PseudoEntry get(TxID tranID, Object key, bool updateRevision)
        {
            // Since we won't hold onto anything, there is nothing to return.
            return null;
        }

        /// <summary>
        /// The PseudoHashtable does not maintain elements by hash code.
        /// </summary>
        /// <param name="hashCode">The hashCode of the requested elements</param>
        /// <exception cref="System.InvalidOperationException">Always throws this exception</exception>
        public List<PseudoEntry> getByHash(int hashCode)
        {
            throw new InvalidOperationException("PseudoHashtable.getByHash()");
        }

        public PseudoEntry remove(TxID tranID, PseudoEntry element, bool invalidated, bool bOverrideRevHistory)
        {
            // Since we won't hold onto anything, this should always be a no-op
            return null;
        }

        /// <summary>
        /// The new element is returned to the caller as the entry to use, but it is not stored
        /// here. A later get still returns null.
        /// </summary>
        public PseudoEntry update(TxID tranID, Object oldValue, PseudoEntry newElement, bool bOverrideRevHistory)
        {
            // the newElement is always a cache entry.
            return newElement;
        }

        /// <summary>
        /// Reports true so that insert paths continue as if the store succeeded, even though
        /// nothing is kept.
        /// </summary>
        public bool insert(TxID tranID, PseudoEntry newElement)
        {
            // Nothing is inserted, but we'll lie and report success.
            return true;
        }

        public void clear(TxID tranID)
        {
            // don't bother checking for locks.  We don't hold on to anything.

            // there is nothing we should clear.
        }

        public int size()
        {
            return 0;
        }

        public int maxSize()
        {
            return 0;
        }

        //the iterator. it should always return null to pretend that it is empty.
        public PseudoEntry first(TxID tranID)
        {
            return null;

        }

        public PseudoEntry last(TxID tranID)
        {
            return null;
        }

        public PseudoEntry next(TxID tranID, PseudoEntry element)
        {
            return null;
        }

        public PseudoEntry prev(TxID tranID, PseudoEntry element)
        {
            return null;
        }

        public IEnumerator<PseudoEntry> elements(BackingMap map)
        {
            // This relies on EmptyEnumerator also implementing IEnumerator of PseudoEntry. If it
            // does not, the cast throws InvalidCastException.
            return (IEnumerator<PseudoEntry>)new EmptyEnumerator();
        }
        /// <summary>
        /// There is no local entry factory, so this always throws.
        /// </summary>
        public CacheEntryFactory getCacheEntryFactory()
        {
            throw new InvalidOperationException("PseudoHashtable.getCacheEntryFactory");
        }

        public bool copiesOnRead()
        {
            return false;
        }

        public long getUsedBytes()
        {
            // since everything isn't cached locally, we return 0.
            return 0;
        }

        public void destroy(int destroyType)
        {
            // Idea is to drop references to all Entries.
            // Nothing to do on the PseudoHashtable, though.
        }
        /// <summary>
        /// There is no state to discard, so the same instance serves after a reset.
        /// </summary>
        public ObjectGridHashtable<PseudoEntry> reset()
        {
            //no-op here We won't hold onto anything here, so just return this object
            return this;
        }
        #endregion

        #region Misc. methods

        /// <summary>
        /// Sets the BaseMap backpointer value.
        /// </summary>
        /// <param name="baseMap">The base map that uses this</param>
        public void setBaseMap(BaseMap baseMap)
        {
            this.baseMap = baseMap;
        }
        /// <summary>
        /// gets the basemap in this pushbasedmap
        /// </summary>
        public BaseMap getBaseMap()
        {
            return baseMap;
        }
        /// <summary>
        /// refresh the LRU/LFU/TTL queue.
        /// </summary>
        /// <param name="tranID">The transaction ID</param>
        /// <param name="element">The element whose LRU/LFU/TTL we are refreshing</param>
        /// <returns>null when there is nothing to refresh.</returns>
        public PseudoEntry refreshQueue(TxID tranID, PseudoEntry element)
        {
            // nothing to refresh.
            return null;
        }
        #endregion

    }
}
