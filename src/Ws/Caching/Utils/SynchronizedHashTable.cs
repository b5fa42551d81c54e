/*
 * Wraps a Dictionary so that each member locks that inner dictionary for the length of its call
 * before delegating to it, letting several threads share one map. SyncRoot hands out the very
 * object the members lock on, so a caller can hold it across several calls, such as a check
 * followed by an insert, or a walk over Keys, Values or an enumerator. AddIfAbsent and Put each do
 * a lookup and a write under a single lock hold.
 */
using System;
using System.Collections.Generic;

namespace IBM.Ws.Caching.Utils
{

    class SynchronizedHashTable<TKey, TValue> : IDictionary<TKey, TValue>
    {
        /// <summary>
        /// Always a Dictionary, which ContainsValue relies on through its cast; this same instance
        /// is also the lock object for every member.
        /// </summary>
        private IDictionary<TKey, TValue> _dictionary = new Dictionary<TKey,TValue>();

        /// <summary>
        /// Locking on this object from outside excludes all of the wrapper's own members while it
        /// is held, because they lock the same instance.
        /// </summary>
        public virtual object SyncRoot
        {
            get { return _dictionary; }
        }

        public int Count
        {
            get
            {
                lock (_dictionary)
                {
                    return _dictionary.Count;
                }
            }
        }

        public bool IsReadOnly
        {
            get
            {
                lock (_dictionary)
                {
                    return _dictionary.IsReadOnly;
                }
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                lock (_dictionary)
                {
                    return _dictionary[key];
                }
            }
            set
            {
                lock (_dictionary)
                {
                    _dictionary[key] = value;
                }
            }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                lock (_dictionary)
                {
                    return _dictionary.Keys;
                }
            }
        }

        public ICollection<TValue> Values
        {
            get
            {
                lock (_dictionary)
                {
                    return _dictionary.Values;
                }
            }
        }

        public void Add(TKey key, TValue value)
        {
            lock (_dictionary)
            {
               _dictionary.Add(key, value);
            }
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            lock (_dictionary)
            {
                _dictionary.Add(item);
            }
        }

        /// <summary>
        /// Inserts only when the key is missing, in one lock hold. Returns default(TValue) when it
        /// inserted, and otherwise the value already stored, which is left unchanged; e.g.
        /// AddIfAbsent("a", 2) while "a" maps to 1 returns 1 and "a" still maps to 1. For a
        /// reference TValue, a null result means the insert happened, unless null was the stored
        /// value.
        /// </summary>
        public TValue AddIfAbsent(TKey key, TValue value)
        {
            TValue retval = default(TValue);
            lock (_dictionary)
            {
                if (! _dictionary.ContainsKey(key))
                {
                    _dictionary.Add(key, value);
                }
                else
                {
                    retval = _dictionary[key];
                }
            }
            return retval;
        }

        public void Clear()
        {
            lock (_dictionary)
            {
                _dictionary.Clear();
            }
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int index)
        {
            lock (_dictionary)
            {
                _dictionary.CopyTo(array, index);
            }
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            lock (_dictionary)
            {
                return _dictionary.Contains(item);
            }
        }

        public bool ContainsKey(TKey key)
        {
            lock (_dictionary)
            {
                return _dictionary.ContainsKey(key);
            }
        }

        /// <summary>
        /// IDictionary has no ContainsValue, so the call goes to the concrete Dictionary, which
        /// scans the values one by one.
        /// </summary>
        public bool ContainsValue(TValue value)
        {
            lock (_dictionary)
            {
                return ((Dictionary<TKey, TValue>)_dictionary).ContainsValue(value);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            lock (_dictionary)
            {
                return _dictionary.GetEnumerator();
            }
        }


        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            lock (_dictionary)
            {
                return _dictionary.GetEnumerator();
            }
        }

        public bool Remove(TKey key)
        {
            lock (_dictionary)
            {
                return _dictionary.Remove(key);
            }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            lock (_dictionary)
            {
                return _dictionary.Remove(item);
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (_dictionary)
            {
                return _dictionary.TryGetValue(key, out value);
            }
        }


        /// <summary>
        /// Adds the key or overwrites its value. The indexer setter takes the lock this method
        /// already holds; C# locks are reentrant for the owning thread, so this does not block.
        /// </summary>
        public void Put(TKey key, TValue value)
        {
            lock (_dictionary)
            {
                if (!_dictionary.ContainsKey(key))
                {
                    _dictionary.Add(key, value);
                }
                else
                {
                    this[key] = value;
                }
            }
        }
    }
}
