using System.Collections;
using System.Collections.Generic;

namespace IBM.VeltaNor.Caching
{
    /// <summary>
    /// A collection of key/value pairs kept in insert order, reachable by key and by index
    /// </summary>
    public interface IOrderedDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDictionary
    {
        new TValue this[TKey key] { get; set; }
        TValue this[int index] { get; set; }
        new ICollection<TKey> Keys { get; }
        new int Count { get; }
        new IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator();
        void Insert(int index, TKey key, TValue value);
        void Insert(int index, KeyValuePair<TKey, TValue> kvp);
        void RemoveAt(int index);
    }
}
