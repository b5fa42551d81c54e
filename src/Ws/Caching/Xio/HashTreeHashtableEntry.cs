using IBM.Ws.Caching.Utils;
using System;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// CacheEntryImpl@ maintains various doubly-linked-list queues. Invalidation must be done 
    /// in a sync@ block. However, HashTreeHashtable is already an sync@ data structure so
    /// we don't need to synchronize in this class. See HashTreeHashtable.invalidate()@.
    /// </summary>
    internal abstract class HashTreeHashtableEntry : CacheEntryImpl
    {
        /// <summary>
        /// <see cref="HashTreeHashtable.put(Object,SystemCacheEntry)">HashTreeHashtable.put</see> 
        /// They are loosely maintained on eviction, but this allows us to do O(1) removal from queues.
        /// </summary>
        /// <value>
        /// This cache entry itself are stored in a linked-list (@see StunCacheEntry.nextEntry), in which it does
        /// not have a link to its previous entry. This field is to optimize removal of this entry.
        /// </value>
        [NonSerialized]
        private volatile MemoryBasedMapEntry previousQueueEntry;


        [NonSerialized]
        private volatile MemoryBasedMapEntry nextQueueEntry;


        [NonSerialized]
        private Waiter waiter;

        [NonSerialized]
        private volatile HashTreeMapEntry[] elements;


        public HashTreeHashtableEntry(CacheEntryHelper init, Object key, Object value)
            : base(init, key, value, true)
        {
            // A new entry links to itself in both directions, so it counts as an unlinked,
            // one-element queue and neither link is null.
            previousQueueEntry = nextQueueEntry = (MemoryBasedMapEntry)this;
        }


        public MemoryBasedMapEntry getPreviousQueueEntry() { return previousQueueEntry; }
        public MemoryBasedMapEntry getNextQueueEntry() { return nextQueueEntry; }
        public void setPreviousQueueEntry(MemoryBasedMapEntry previous) { this.previousQueueEntry = previous; }
        public void setNextQueueEntry(MemoryBasedMapEntry next) { this.nextQueueEntry = next; }

        public Waiter getWaiter()
        {
            return waiter;
        }

        public void setWaiter(Waiter waiter)
        {
            this.waiter = waiter;
        }


        public HashTreeMapEntry[] getNextGeneration()
        {
            return elements;
        }

        public void setNextGeneration(HashTreeMapEntry[] elements)
        {
            this.elements = elements;
        }

        protected override void reset()
        {
            base.reset();
            // Unlinks the entry by pointing both queue links back at itself, just as the
            // constructor does, so a reused entry never keeps links into an old queue.
            previousQueueEntry = nextQueueEntry = (MemoryBasedMapEntry)this;
        }

        public override Object Clone()
        {
            // The base clone copies fields shallowly, so the clone shares the queue links and the
            // elements array with the original.
            HashTreeHashtableEntry clone = (HashTreeHashtableEntry)base.Clone();
            clone.waiter = null; // Do not need to clone the waiter since waiter is only created on server.
            return clone;
        }
    }
}
