/*
 * Maps keys to partition numbers, either one at a time or grouped by int for key lists and ordered
 * entry dictionaries.
 */
namespace IBM.VeltaNor.Caching.Map
{
    using System.Collections.Generic;

    public interface IPartitionManager<TKey, TValue>
    {
        int NumPartitions { get; }

        int GetPartition(TKey key);

        IDictionary<int, IList<TKey>> GetPartitionAll(IList<TKey> keyList);

        IDictionary<int, IOrderedDictionary<TKey, TValue>> GetPartitionAll(IOrderedDictionary<TKey, TValue> entries);
    }
}
