using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;

/**
 * This is a Map which can hold keys in a predetermined order. This
 * implements a HashMap which also keeps track of the order in which the keys
 * are inserted into the Map (insertion order).
 */

namespace IBM.Ws.Caching.Utils
{
    /// <summary>
    /// A generic wrapper around a non-generic OrderedDictionary, so items come back in insertion
    /// order. Subclasses can limit its size by overriding RemoveEldestEntry.
    /// </summary>
    internal class LinkedHashMap<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, ICollection
    {
        #region Private variable
        OrderedDictionary mMap;
        #endregion

        #region Public methods
        public LinkedHashMap()
        {
            mMap = new OrderedDictionary();
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="capacity">The capacity</param>
        public LinkedHashMap(int capacity)
        {
            mMap = new OrderedDictionary(capacity);
        }

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="index">Index of the item in the map</param>
        /// <returns>specified element in the linked map</returns>
        public TValue this[int index]
        {
            get
            {
                // Index positions follow insertion order. Assigning to an existing key keeps its
                // position.
                return (TValue)mMap[index];
            }
            set
            {
                mMap[index] = value;
            }
        }

        /// <summary>
        /// Retrieve a collection of keys in the map
        /// </summary>
        /// <returns>Returns a collection of keys</returns>
        public ICollection Keys
        {
            get { return mMap.Keys; }
        }

        /// <summary>
        /// Retrieve a collection of values in the map
        /// </summary>
        /// <returns>Returns a collection of values</returns>
        public ICollection Values
        {
            get { return mMap.Values; }
        }

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="key">Key of the object in the map</param>
        /// <returns>specified element in the linked map</returns>
        public TValue this[TKey key]
        {
            get
            {
                return (TValue)mMap[key];
            }

            set
            {
                // Assigning to a missing key appends it at the end, so RemoveEldestEntry may then
                // drop the front entry.
                mMap[key] = value;

                // At most one entry is removed per insertion, so the map shrinks back to a limit
                // only one step at a time.
                if (RemoveEldestEntry())
                    mMap.RemoveAt(0);
            }
        }

        /// <summary>
        /// Gets the value associated with the specified key, if the map contains it.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            if (mMap.Contains(key))
            {
                value = (TValue)mMap[key];
                return true;
            }
            else
            {
                value = default(TValue);
                return false;
            }
        }

        /// <summary>
        /// Add an entry with a key and value to the map
        /// Remove the eldest object if RemoveEldestEntry() indicates so
        /// </summary>
        /// <param name="key">Key of the object</param>
        /// <param name="value">Value of the object</param>
        public void Add(TKey key, TValue value)
        {
            // Throws if the key already exists, before any eviction is considered.
            mMap.Add(key, value);

            if (RemoveEldestEntry())
                mMap.RemoveAt(0);
        }

        /// <summary>
        /// Inserts an entry into the Map at the specified position
        /// </summary>
        public void Insert(int index, TKey key, TValue value)
        {
            // Eviction always removes position 0, which may be the entry just inserted if index is
            // 0.
            mMap.Insert(index, key, value);

            if (RemoveEldestEntry())
                mMap.RemoveAt(0);
        }

        /// <summary>
        /// Removes the entry with the specified key from the Map.
        /// </summary>
        /// <param name="key">Key of the object</param>
        public void Remove(TKey key)
        {
            mMap.Remove(key);
        }

        /// <summary>
        /// Removes the entry with the specified index from the Map.
        /// </summary>
        /// <param name="index">Index of the object</param>
        public void RemoveAt(int index)
        {
            mMap.RemoveAt(index);
        }
        
        /// <summary>
        /// Checks whether the ordered map contains the specified key
        /// </summary>
        /// <param name="key">Key of the object in the map</param>
        /// <returns>Whether or not the key is present in the linked map</returns>
        public bool Contains(TKey key)
        {
            return mMap.Contains(key);
        }

        /// <summary>
        /// Removes all entries from the Map.
        /// </summary>
        public void Clear()
        {
            mMap.Clear();
        }

        /// <summary>
        /// Copies the entries in the Map to an Object array.
        /// </summary>
        /// <param name="array">Destination of elements.</param>
        /// <param name="index">Index in array where copying begins.</param>
        public void CopyTo(System.Array array, int index)
        {
            mMap.CopyTo(array, index);
        }
        
        /// <summary>
        /// Gets the number of key-and-value pairs in the Map.
        /// </summary>
        /// <value> The Count property retrieves the number of key-and-value pairs in the Map. </value>
        /// <returns> Gets the number of key-and-value pairs in the Map. </returns>
        public int Count
        {
            get { return mMap.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether access to the Map is synchronized (thread-safe).
        /// </summary>
        public bool IsSynchronized
        {
            get { return ((ICollection)mMap).IsSynchronized; }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the Map.
        /// </summary>
        public object SyncRoot
        {
            get { return ((ICollection)mMap).SyncRoot; }
        }

        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members
        /// <summary>
        /// Returns an  IEnumerator  for this Map.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return new Enumerator(mMap.GetEnumerator());
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region IEnumerable Members
        /// <summary>
        /// Get the default enumerator of the map
        /// </summary>
        /// <returns>Returns an  IEnumerator  for this Map.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        /// <summary>
        /// Internal utility class to impleement enumerator.
        /// </summary>
        public class Enumerator : IEnumerator<KeyValuePair<TKey, TValue>>
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="enumerator">Specified by the class constructor.</param>
            public Enumerator(IDictionaryEnumerator enumerator)
            {
                mEnumerator = enumerator;
            }

            #region IEnumerator<KeyValuePair<TKey,TValue>> Members

            /// <summary>
            /// Returns the key and value pair for the current element in the collection enumerator.
            /// </summary>
            public KeyValuePair<TKey, TValue> Current
            {
                get
                {
                    // A null value cast to a value-type TValue throws here.
                    return new KeyValuePair<TKey, TValue>(
                              (TKey)mEnumerator.Key, (TValue)mEnumerator.Value);
                }
            }

            #endregion

            #region IEnumerator Members

            /// <summary>
            /// Advances the enumerator to the next element of the collection.
            /// </summary>
            public bool MoveNext()
            {
                return mEnumerator.MoveNext();
            }

            /// <summary>
            /// Sets the enumerator to its initial position, which is before the first element in the collection.
            /// </summary>
            public void Reset()
            {
                mEnumerator.Reset();
            }

            #endregion

            #region IDisposable Members

            /// <summary>
            /// Dispose the current object
            /// </summary>
            public void Dispose()
            {
            }

            #endregion

            #region Private Vars
            /// <summary>
            /// The enumerator of the underlying ordered dictionary.
            /// </summary>
            private IDictionaryEnumerator mEnumerator;

            #endregion

            #region IEnumerator Members

            object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }

            #endregion

        }

        /// <summary>
        /// Checked after every insert. Returning true removes the oldest entry. The base class
        /// never evicts.
        /// </summary>
        protected virtual bool RemoveEldestEntry()
        {
            return false;
        }
    }
}
