/*
 * Maps cache keys to partition numbers through an internal partition manager, and splits batches
 * of keys or key/value entries into per-partition groups. The partition count is read from that
 * manager once, at construction, and is used as the capacity hint for the result dictionaries.
 * Both GetPartitionAll overloads pass their keys to getPartitionLists and take the position of
 * each returned inner list as its partition number.
 */
using System;
using System.Collections.Generic;
using IBM.VeltaNor.Caching.Map;
using IBM.VeltaNor.Caching;


namespace IBM.Ws.Caching.ApiImpl
{
    class PartitionManagerImpl<TKey, TValue> : IPartitionManager<TKey, TValue>
    {
        private int _numPartitions; 
        IBM.Ws.Caching.Xio.PartitionManager _internalPartitionManager;
        


        public int NumPartitions
        {
            get { return _numPartitions; }
        }

        public PartitionManagerImpl(Ws.Caching.Xio.PartitionManager internalPartionManager)
        {
            _internalPartitionManager = internalPartionManager; 
            // This value is read once here, so NumPartitions keeps returning it without asking the
            // internal manager again.
            this._numPartitions = this._internalPartitionManager.getNumOfPartitions();
        }


        public int GetPartition(TKey key)
        {
            return this._internalPartitionManager.getPartition(key);
        }


        public IDictionary<int, IList<TKey>> GetPartitionAll(IList<TKey> keyList)
        {
            // Null and empty input are both rejected with ArgumentException before the internal
            // manager is called.
            if (keyList == null || keyList.Count == 0)
            {
                throw new System.ArgumentException("keyList is null or empty");
            }
            IDictionary<int, IList<TKey>> dict = new Dictionary<int,IList<TKey>>(_numPartitions);
            System.Collections.IList partitionLists = _internalPartitionManager.getPartitionLists((System.Collections.IList)keyList);
            for (int i = 0; i < partitionLists.Count; i++)
            {
                IList<TKey> keys = new List<TKey>(((System.Collections.IList)partitionLists[i]).Count);
                for (int j = 0; j < ((System.Collections.IList)partitionLists[i]).Count; j++)
                {
                    keys.Add((TKey)(((System.Collections.IList)partitionLists[i])[j]));
                }
                // The list's position is its partition number: if the inner lists at positions 0
                // and 1 hold [a, c] and [b], the result is {0: [a, c], 1: [b]}.
                dict[i] = keys;
            }
            return dict;
        }

        public IDictionary<int, IOrderedDictionary<TKey, TValue>> GetPartitionAll(IOrderedDictionary<TKey, TValue> entries)
        {
            if (entries == null || entries.Count == 0)
            {
                throw new System.ArgumentException("The entries parameter cannot be null or empty");
            }

            IDictionary<int, IOrderedDictionary<TKey, TValue>> dict = new Dictionary<int, IOrderedDictionary<TKey, TValue>>(_numPartitions);
            // The keys come from entries itself, so the lookup below finds each of them, and each
            // partial dictionary keeps the key order of its inner list.
            System.Collections.IList partitionLists = _internalPartitionManager.getPartitionLists((System.Collections.IList)entries.Keys);
            for (int i = 0; i < partitionLists.Count; i++)
            {
                IOrderedDictionary<TKey, TValue> partialEntries = new OrderedDictionary<TKey, TValue>(((System.Collections.IList)partitionLists[i]).Count);
                foreach (TKey key in (System.Collections.IList)partitionLists[i])
                {
                    partialEntries[key] = entries[key];
                }
                dict[i] = partialEntries;
            }
            return dict;
        }
    }
}
