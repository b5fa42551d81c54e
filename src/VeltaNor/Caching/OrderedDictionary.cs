using System;
using System.Collections.Generic;

namespace IBM.VeltaNor.Caching
{
    /// <summary>
    /// Provides the basic behavior of a collection of key/value pairs stored in insert order
    /// </summary>
    /// <typeparam name="TKey">The type of the key</typeparam>
    /// <typeparam name="TValue">The type of the value</typeparam>
    public class OrderedDictionary<TKey, TValue> : IOrderedDictionary<TKey, TValue>
    {
        /// <summary>
        /// All storage is delegated to the non generic framework class, which keeps insertion order
        /// and allows index access. Values are cast back to TKey and TValue when read.
        /// </summary>
        private System.Collections.Specialized.OrderedDictionary _orderedDictionary;
        //No setter for ReadOnly property therefore initializing to false
        private Boolean _readOnly;
        /// <summary>
        /// SyncRoot is a private lock object. No member of this class takes this lock itself.
        /// </summary>
        private Object _syncroot = new object();

        /// <summary>
        /// Creates an empty collection
        /// </summary>
        public OrderedDictionary()
        {
            this._orderedDictionary = new System.Collections.Specialized.OrderedDictionary();
        }

        /// <summary>
        /// Create an empty collection 
        /// </summary>
        /// <param name="capacity">The size of the collection in elements that the collection should initially be allocated for</param>
        public OrderedDictionary(int capacity)
        {
            this._orderedDictionary = new System.Collections.Specialized.OrderedDictionary(capacity);
        }

        /// <summary>
        /// Creates a collection that copies the entries from the given ordered dictionary
        /// </summary>
        /// <param name="orderedDictionary">collection of entries to init values. Cannot be null</param>
        public OrderedDictionary(IOrderedDictionary<TKey, TValue> orderedDictionary)
        {
            this._orderedDictionary = new System.Collections.Specialized.OrderedDictionary();
            foreach (KeyValuePair<TKey, TValue> kvp in orderedDictionary)
            {
                this._orderedDictionary.Add(kvp.Key, kvp.Value);
            }
        }


        // Implemented from IDictionary interface
        /// <summary>
        /// Indicates whether a dictionary has a fixed size.
        /// Value is always returned as false based on underlying implementation. 
        /// </summary>
        public Boolean IsFixedSize
        {
            get { return false; }
        }


        /// <summary>
        /// Indicates whether a dictionary has read-write status.
        /// Value is always returned as false based on underlying implementation. 
        /// </summary>
        public Boolean IsReadOnly
        {
            get { return _readOnly; }
        }


        /// <summary>
        /// Indicates whether access to the dictionary is synchronized. 
        /// Value is always returned as false based on underlying implementation. 
        /// </summary>
        public Boolean IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the dictionary. 
        /// Value is always returned as the object based on underlying implementation. 
        /// </summary>
        public Object SyncRoot
        {
            get { return _syncroot; }
        }

        /// <summary>
        /// Value of the entry at a specified index.
        /// </summary>
        /// <param name="index">The specified index</param>
        /// <returns>Value of the entry at a specified index.</returns>
        public TValue this[int index]
        {
            get
            {
                // Index access throws ArgumentOutOfRangeException for an index outside 0 to Count
                // minus 1.
                return (TValue)_orderedDictionary[index];
            }
            set
            {
                _orderedDictionary[index] = value;
            }
        }


        /// <summary>
        /// Gets or sets the value with the specified key
        /// </summary>
        /// <value>The value with the specified key</value>
        /// <remarks>
        /// <para>
        ///     <see cref="OrderedDictionary_Item"/> KeyNotFoundException if the key is not in the dictionary
        /// </para>
        /// <para>
        ///     <see cref="OrderedDictionary_Item"/> ArgumentNullException if a null key is supplied
        /// </para>
        /// </remarks>
        public TValue this[TKey key]
        {
            get
            {
                // The null check and the KeyNotFoundException are added here, since the underlying
                // class returns null for a missing key instead of throwing.
                if (key == null)
                {
                    throw new ArgumentNullException();
                }

                if (!(this._orderedDictionary.Contains(key)))
                {
                    throw new KeyNotFoundException();
                }
                return (TValue)this._orderedDictionary[key];
            }
            set
            {
                // The setter does no null check. For a new key it appends the entry at the end,
                // and for an existing key it replaces the value and keeps the position.
                this._orderedDictionary[key] = value;
            }
        }

        /// <summary>
        /// Gets or sets the value with the specified key
        /// </summary>
        /// <value>The value with the specified key</value>
        Object System.Collections.IDictionary.this[Object key]
        {
            get
            {
                // A key of the wrong type throws InvalidCastException here rather than returning
                // null the way the non generic contract does.
                return this[(TKey)key];
            }
            set
            {
                this[(TKey)key] = (TValue)value;
            }
        }

        /// <summary>
        /// Returns an ICollection of keys in the IOrderedDictionary
        /// Cannot use an enumeration as it does not guarantee insert order
        /// keys is index based and insert order acessible from that
        /// </summary>
        /// <returns>Collection of objects containing the key</returns>
        public ICollection<TKey> Keys
        {
            get
            {
                // Keys are copied into a new list, so the result is a snapshot in insertion order
                // that later changes to the dictionary do not affect.
                IList<TKey> keys = new List<TKey>();
                foreach (Object key in this._orderedDictionary.Keys)
                {
                    keys.Add((TKey)key);
                }
                return keys;
            }
        }

        /// <summary>
        /// Returns an ICollection of keys in the IOrderedDictionary
        /// Cannot use an enumeration as it does not guarantee insert order
        /// keys is index based and insert order acessible from that
        /// </summary>
        /// <returns>Collection of objects containing the key</returns>
        System.Collections.ICollection System.Collections.IDictionary.Keys
        {
            get
            {
                System.Collections.IList keys = new System.Collections.ArrayList();
                foreach (Object key in this._orderedDictionary.Keys)
                {
                    keys.Add(key);
                }
                return keys;
            }
        }


        /// <summary>
        /// Retruns an ICollection of the values in the IOrderedDictionary
        /// Cannot use an enumeration as it does not guarantee insert order
        /// keys is index based and insert order acessible from that
        /// </summary>
        /// <returns>Collection of objects conating the value</returns>
        public ICollection<TValue> Values
        {
            get
            {
                // The values list is a snapshot, index aligned with Keys: Values[i] belongs to
                // Keys[i].
                IList<TValue> values = new List<TValue>();
                foreach (Object value in this._orderedDictionary.Values)
                {
                    values.Add((TValue)value);
                }
                return values;
            }
        }

        /// <summary>
        /// Retruns an ICollection of the values in the IOrderedDictionary
        /// Cannot use an enumeration as it does not guarantee insert order
        /// keys is index based and insert order acessible from that
        /// </summary>
        /// <returns>Collection of objects conating the value</returns>
        System.Collections.ICollection System.Collections.IDictionary.Values
        {
            get
            {
                System.Collections.IList values = new System.Collections.ArrayList();
                foreach (Object value in this._orderedDictionary.Values)
                {
                    values.Add(value);
                }
                return values;
            }
        }

        /// <summary>
        /// Add a key value pair element
        /// </summary>
        /// <param name="key">The key of the element to add</param>
        /// <param name="value">The value of the element to add. Final value will be (and can be) null since .net exceptions are thrown by underlying storage type</param>
        /// <remarks>
        /// <para>
        ///     <see cref="OrderedDictionary_Add"/> ArgumentNullException if a null key is supplied
        /// </para>
        /// </remarks>
        public void Add(TKey key, TValue value)
        {
            if (key == null)
            {
                throw new ArgumentNullException();
            }
            // A duplicate key throws ArgumentException from the underlying storage.
            this._orderedDictionary.Add(key, value);
        }


        /// <summary>
        /// Add a key value pair element
        /// </summary>
        /// <param name="key">The key of the element to add</param>
        /// <param name="value">The value of the element to add. Final value will be (and can be) null since .net exceptions are thrown by underlying storage type</param>
        void System.Collections.IDictionary.Add(Object key, Object value)
        {
            this.Add((TKey)key, (TValue)value);
        }

        /// <summary>
        /// Add a key value pair element
        /// </summary>
        /// <param name="kvp">The key value pair to add</param>
        /// <remarks>
        /// <para>
        ///     <see cref="OrderedDictionary_Add"/> ArgumentException if the key is null
        /// </para>
        /// </remarks>
        public void Add(KeyValuePair<TKey, TValue> kvp)
        {
            if (kvp.Key == null)
            {
                throw new ArgumentNullException();
            }
            this._orderedDictionary.Add(kvp.Key, kvp.Value);
        }

        /// <summary>
        /// Add a key value pair into the index specified in the index parameter
        /// </summary>
        /// <param name="index">The 0-based index to insert the specified element at</param>
        /// <param name="key">The key of the element to add</param>
        /// <param name="value">The value of the element to add. Final value will be (and can be) null since .net exceptions are thrown by underlying storage type</param>
        /// <remarks>
        /// <para>
        ///     <see cref="OrderedDictionary_Insert"/> ArgumentNullException if key is null
        /// </para>
        /// </remarks>
        public void Insert(int index, TKey key, TValue value)
        {
            if (key == null)
            {
                throw new ArgumentNullException();
            }
            // An index outside 0 to Count throws ArgumentOutOfRangeException, and a duplicate key
            // throws ArgumentException, both from the underlying class.
            this._orderedDictionary.Insert(index, key, value);
        }

        /// <summary>
        /// Add a key value pair into the index specified in the index parameter
        /// </summary>
        /// <param name="index">The 0-based index to insert the specified element at</param>
        /// <param name="kvp">The keyu value pair to add</param>
        /// <remarks>
        /// <para>
        ///     <see cref="OrderedDictionary_Insert"/> ArgumentNullException if key is null
        /// </para>
        /// </remarks>
        public void Insert(int index, KeyValuePair<TKey, TValue> kvp)
        {
            if (kvp.Key == null)
            {
                throw new ArgumentNullException();
            }
            this._orderedDictionary.Insert(index, kvp.Key, kvp.Value);
        }


        /// <summary>
        /// Removes the element with the specified key
        /// </summary>
        /// <param name="key">The key of the element to remove</param>
        /// <returns>True if the key is in the dictionary, false otherwise</returns>
        public Boolean Remove(TKey key)
        {
            // Contains is checked first because the underlying Remove gives no result and does
            // nothing for a missing key.
            Boolean result = this._orderedDictionary.Contains(key);
            this._orderedDictionary.Remove(key);
            return result;
        }


        /// <summary>
        /// Removes the element with the specified key
        /// </summary>
        /// <param name="key">The key of the element to remove</param>
        void System.Collections.IDictionary.Remove(Object key)
        {
            this.Remove((TKey)key);
        }


        /// <summary>
        /// Removes the element with the specified key
        /// </summary>
        /// <param name="kvp">The key value pair to remove</param>
        /// <remarks>
        /// <para>
        ///     <see cref="OrderedDictionary_Remove2"/> No exceptions thrown if key is not in the <see cref="IOrderedDictionary"/>
        /// </para>
        /// </remarks>
        /// <returns>True if the key value pair is in the collection, false otherwise</returns>
        public Boolean Remove(KeyValuePair<TKey, TValue> kvp)
        {
            // Both the key and the value are compared. The entry is removed only when its value
            // matches kvp.Value, as ICollection semantics require.
            Boolean result = this.Contains(kvp);
            if (result)
            {
                this._orderedDictionary.Remove(kvp.Key);
            }
            return result;
        }

        /// <summary>
        /// Removes the element at the specified index
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove</param>
        /// <remarks>
        /// <para>
        ///     <see cref="OrderedDictionary_Remove3"/> ArgumentOutOfRangeException if index is not a valid index in the <see cref="IOrderedDictionary"/>
        /// </para>
        /// </remarks>
        public void RemoveAt(int index)
        {
            this._orderedDictionary.RemoveAt(index);
        }


        /// <summary>
        /// Determines whether the dictionary contains a specific key
        /// </summary>
        /// <param name="key">The key to locate in the dictionary</param>
        /// <returns>True if the dictionary contains an element with the specified key; otherwise, false</returns>
        public Boolean ContainsKey(TKey key)
        {
            return this._orderedDictionary.Contains(key);
        }


        /// <summary>
        /// Determines whether the dictionary contains a specific key
        /// </summary>
        /// <param name="key">The key to locate in the dictionary</param>
        /// <returns>True if the dictionary contains an element with the specified key; otherwise, false</returns>
        Boolean System.Collections.IDictionary.Contains(Object key)
        {
            return this.ContainsKey((TKey)key);
        }


        /// <summary>
        /// Determines whether the collection contains a specific key value pair
        /// </summary>
        /// <param name="kvp">The key value pair to locate in the dictionary</param>
        /// <returns>True if the dictionary contains an element with the key value pair; otherwise, false</returns>
        /// <remarks>
        /// <para>
        ///     <see cref="OrderedDictionary_Contain2"/> If the key is null, throws a ArgumentNullException
        /// </para>
        /// <para>
        /// if the existing value of the matching key is null, while kvp.Value is true and false otherwise
        ///     and return false otherwise
        /// </para>
        /// </remarks>
        public Boolean Contains(KeyValuePair<TKey, TValue> kvp)
        {
            Boolean result = false;
            
            if (kvp.Key == null)
            {
                throw new ArgumentNullException();
            }
            else
            {
                if (this._orderedDictionary.Contains(kvp.Key))
                {
                    // Equals is called on the stored value only when it is non null. Null values
                    // match only null values.
                    if (this._orderedDictionary[kvp.Key] != null)
                    {
                        // This to avoid any possible ArgumentNullException from Equals()
                        if (this._orderedDictionary[kvp.Key].Equals(kvp.Value)) //if kvp.Value is null, will return false
                        {
                            //Key has been found and it has a non null value, equals this key/value pair
                            result = true;
                        }
                    }
                    else if (kvp.Value == null)
                    {
                        //Key has been found and it has a null value, kvp has a null value, so it is a match
                        result = true;
                    }
                }
            }            
            return result;
        }


        /// <summary>
        /// Clears all the elements of the dictionary
        /// </summary>
        public void Clear()
        {
            this._orderedDictionary.Clear();
        }



        // Implemented from IEnumerable interface
        /// <summary>
        /// Retruns the enumerator for this dictionary
        /// </summary>
        /// <returns>The enumerator for this dictionary</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }



        // Implemented from IDictionary interface
        /// <summary>
        /// Retruns the IDictionaryEnumerator for this dictionary
        /// </summary>
        /// <returns>The IDictionaryEnumerator for this dictionary</returns>
        System.Collections.IDictionaryEnumerator System.Collections.IDictionary.GetEnumerator()
        {
            // The non generic enumerator gives DictionaryEntry items straight from the underlying
            // storage, without going through the typed wrapper.
            return new OrderedDictionary<TKey, TValue>.Enumerator(this)._enumerator;
        }


        /// <summary>
        /// Retruns the enumerator for this dictionary as a KeyValuePair
        /// </summary>
        /// <returns>The enumerator for this dictionary as a KeyValuePair</returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return new Enumerator(this);
        }
   

        /// <summary>
        ///     <see cref="OrderedDictionary_CopyTo"/> copyToArray retains insert order
        /// </summary>
        /// <param name="array">The location to copy to</param>
        /// <param name="index">The zero-based index into copyToArray to start copying at</param>
        /// <remarks>
        /// <para>
        ///     <see cref="OrderedDictionary_CopyTo"/> ArgumentNullException if the array is null
        /// </para>
        /// <para>
        ///     <see cref="OrderedDictionary_CopyTo"/> ArgumentOutOfRange1 if index exception if index param is less than 0
        /// </para>
        /// <para>
        ///     <see cref="OrderedDictionary_CopyTo"/> ArgumentException if the destination array is too small
        /// </para>
        /// </remarks>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int index)
        {
            int size = this._orderedDictionary.Count;
            // Example: with 3 entries and index 2, maxIndex is 5, so the array needs a length of
            // at least 5. A null array throws NullReferenceException here, not
            // ArgumentNullException.
            int maxIndex = index + size;

            // An index of 0 is allowed. Only negative indexes are rejected.
            if (index < 0)
            {
                throw new System.ArgumentOutOfRangeException("index must be a positive number");
            }
            else if (maxIndex > array.Length)
            {
                throw new System.ArgumentException("Target array is not large enough to hold the data");
            }

            int i = index;
            foreach (System.Collections.DictionaryEntry entry in this._orderedDictionary)
            {
                array[i++] = new KeyValuePair<TKey, TValue>((TKey)entry.Key, (TValue)entry.Value);
            }
        }


        /// <summary>
        /// Copies the elements of this dictionary to a one-dimensional <see cref="Array"/> instance at the specified index
        /// </summary>
        /// <param name="copyToArray">The location to copy to</param>
        /// <param name="index">The zero-based index into copyToArray to start copying at</param>
        /// <remarks>
        /// <para>
        ///     <see cref="OrderedDictionary_CopyTo2"/> ArgumentNullException if the copyToArray is null
        /// </para>
        /// <para>
        ///     <see cref="OrderedDictionary_CopyTo3"/> ArgumentOutOfRangeException if index exception if index param is less than 0
        /// </para>
        /// <para>
        ///     <see cref="OrderedDictionary_CopyTo4"/> ArgumentException if the destination array is too small
        /// </para>
        /// </remarks>
        public void CopyTo(System.Array array, int index)
        {
            int size = this._orderedDictionary.Count;
            // A null array throws NullReferenceException here, not ArgumentNullException.
            int maxIndex = index + size;

            if (index < 0)
            {
                throw new System.ArgumentOutOfRangeException("index must be a positive number");
            }
            else if (maxIndex > array.Length)
            {
                throw new System.ArgumentException("Target array is not large enough to hold the data");
            }

            int i = index;
            foreach (System.Collections.DictionaryEntry entry in this._orderedDictionary)
            {
                // Every element is boxed as a KeyValuePair, so the array's element type must
                // accept that type, or SetValue throws.
                array.SetValue(new KeyValuePair<TKey, TValue>((TKey)entry.Key, (TValue)entry.Value), i++);
            }
        }


        /// <summary>
        /// Gets the number of key/value pairs contained in the <see cref="IOrderedDictionary"/>
        /// </summary>
        public int Count
        {
            get
            {
                return this._orderedDictionary.Count;
            }
        }


        /// <summary>
        /// Get the value associated with the specified key (if one exists)
        /// </summary>
        /// <param name="key">The key to search for</param>
        /// <param name="val">The variable to output the search result</param>
        /// <returns>true if the key was found, false otherwise</returns>
        public bool TryGetValue(TKey key, out TValue val)
        {
            // A missing key gives false and default(TValue). A null key rethrows the
            // ArgumentNullException. Any other exception, such as a failed cast, is swallowed and
            // reported as false.
            Boolean result = true;

            try
            {
                if (!this._orderedDictionary.Contains(key))
                {
                    result = false;
                    val = default(TValue);
                }
                else
                {
                    val = (TValue)this._orderedDictionary[key];
                }
            }
            catch (Exception exc)
            {
                val = default(TValue);
                result = false;
                if (exc is ArgumentNullException)
                {
                    throw;
                }
            }            
            return result;
        }


        /// <summary>
        /// A generic enumerator to support the OrderedDictionary class
        /// </summary>
        public class Enumerator : System.Collections.Generic.IEnumerator<KeyValuePair<TKey, TValue>>
        {
            internal System.Collections.IDictionaryEnumerator _enumerator;

            internal Enumerator(OrderedDictionary<TKey, TValue> orderedDictionary)
            {
                // This wraps the live enumerator of the underlying storage, so changing the
                // dictionary during enumeration invalidates it.
                this._enumerator = orderedDictionary._orderedDictionary.GetEnumerator();
            }

            /// <summary>
            /// Gets the current element in this collection
            /// </summary>
            public KeyValuePair<TKey, TValue> Current
            {
                get
                {
                    // Current is valid only after MoveNext has returned true. Otherwise the
                    // underlying enumerator throws.
                    return new KeyValuePair<TKey, TValue>((TKey)this._enumerator.Key, (TValue)this._enumerator.Value);
                }
            }

            /// <summary>
            /// Moves the enumerator to the next element in this seqience
            /// </summary>
            /// <returns>true if the enumerator as moved, false if the end of the sequence has been reached</returns>
            public Boolean MoveNext()
            {
                return this._enumerator.MoveNext();
            }

            /// <summary>
            /// Resets the enumerator to the beginning of the sequence
            /// </summary>
            public void Reset()
            {
                this._enumerator.Reset();
            }


            // No-op since no graceful way to cleanup
            void IDisposable.Dispose()
            {
            }


            // Object version of this._enumerator
            Object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }
        }
    }
}
