using System;
using System.Collections.Generic;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// A map that is read both ways. The default pair set with putDefault answers get and
    /// getInverse for anything not put, and counts in size and keys, but not in containsKey.
    /// </summary>
    internal class BidirectionalTranslationTable<K, V>
    {
        private readonly Dictionary<K, V> forward = new Dictionary<K, V>();
        private readonly Dictionary<V, K> inverse = new Dictionary<V, K>();
        private readonly bool allowSharedValues;
        private bool hasDefault;
        private K defaultKey;
        private V defaultValue;

        public BidirectionalTranslationTable() : this(false)
        {
        }

        /// <param name="allowSharedValues">when true several keys may map to one value; the inverse keeps the first key</param>
        public BidirectionalTranslationTable(bool allowSharedValues)
        {
            this.allowSharedValues = allowSharedValues;
        }

        public void put(K key, V value)
        {
            if (inverse.ContainsKey(value))
            {
                if (!allowSharedValues) throw new ArgumentException("Value already mapped: " + value);
            }
            else
            {
                inverse[value] = key;
            }
            forward[key] = value;
        }

        public void putDefault(K key, V value)
        {
            hasDefault = true;
            defaultKey = key;
            defaultValue = value;
            inverse[value] = key;
        }

        public V get(K key)
        {
            V value;
            return forward.TryGetValue(key, out value) ? value : defaultValue;
        }

        public K getInverse(V value)
        {
            K key;
            return inverse.TryGetValue(value, out key) ? key : defaultKey;
        }

        public bool containsKey(K key)
        {
            return forward.ContainsKey(key);
        }

        public ICollection<K> keys()
        {
            List<K> all = new List<K>(forward.Keys);
            if (hasDefault && !forward.ContainsKey(defaultKey)) all.Add(defaultKey);
            return all;
        }

        public int size()
        {
            return keys().Count;
        }
    }
}
