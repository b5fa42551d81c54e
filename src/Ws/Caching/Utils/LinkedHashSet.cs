using System;
using System.Collections;

using System.Collections.Specialized;

using System.Collections.Generic;


namespace IBM.Ws.Caching.Utils
{

  /// <summary>
  ///  A mimick of Java LinkedHashMap class - key is the value, value is just a placeholder - could be null
  /// </summary>
  /// 
  internal class LinkedHashSet<TValue> : ICollection,  IEnumerable<TValue>
  {
    /// <summary>
    /// Elements are the dictionary keys with null values, which keeps insertion order and rejects
    /// duplicates.
    /// </summary>
    private OrderedDictionary mMap;


    public LinkedHashSet()
    {
      this.mMap = new OrderedDictionary();
    }

    public LinkedHashSet(int capacity)
    {
      this.mMap = new OrderedDictionary(capacity);
    }

    /// <summary>
    /// Object values.
    /// </summary>
    public ICollection Values 
    {
		get 
        {

        return this.mMap.Keys;
       }
    
    }


    public void Add(TValue value)
    {
      // Adding an element already present throws, since OrderedDictionary rejects duplicate keys.
      this.mMap.Add(value, null);
    }

    /// <summary>
    /// Places the element at that position, shifting later ones back.
    /// </summary>
    public void Insert(int index, TValue value)
    {
      this.mMap.Insert(index, value, null);
    }

    public void Remove(TValue value)
    {
      // Removing an element that is not present does nothing.
      this.mMap.Remove(value);
    }

    public void RemoveAt(int index)
    {
      this.mMap.RemoveAt(index);
    }

    public bool Contains(TValue value)
    {
      return this.mMap.Contains(value);
    }

   

    public void Clear()
    {
      this.mMap.Clear();
    }

    /// <summary>
    /// Copies DictionaryEntry pairs, not the elements themselves.
    /// </summary>
    public void CopyTo(Array array, int index)
    {
      this.mMap.CopyTo(array, index);
    }

    public int Count
    {
      get
      {
        return this.mMap.Count;
      }
    }

    public bool IsSynchronized
    {
      get
      {
        return ((ICollection)this.mMap).IsSynchronized;
      }
    }

    public object SyncRoot
    {
      get
      {
        return ((ICollection)this.mMap).SyncRoot;
      }
    }

    
    public IEnumerator<TValue> GetEnumerator()
    {
      return new Enumerator(this.mMap.GetEnumerator());
    }

   

   IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator()
    {
      return GetEnumerator();
    }

   IEnumerator IEnumerable.GetEnumerator()
   {
     return GetEnumerator();
   }  
    
    /// <summary>
    /// Nested class that implements IEnumerator.
    /// </summary>
    /// This is a wrapper around IDictionaryEnumerator.
    ///
    public class Enumerator : IEnumerator<TValue>
    {
      private IDictionaryEnumerator mEnumerator;

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="enumerator">An IDictionaryEnumerator.  This is returned by <see cref="OrderedDictionary.GetEnumerator"/>.</param>
      public Enumerator(IDictionaryEnumerator enumerator)
      {
        this.mEnumerator = enumerator;
      }

      /// <summary>
      /// Gets the current element in the collection.
      /// </summary>
      /// Read-only.
      ///
      public TValue Current
      {
        get
        {
          // Only the key is exposed; the null placeholder value is ignored.
          return (TValue)this.mEnumerator.Key;
        }
      }

      /// <summary>
      /// Advances the enumerator to the next element of the collection.
      /// </summary>
      /// <return>
      /// true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.
      /// </return>
      ///
      public Boolean MoveNext()
      {
       return this.mEnumerator.MoveNext();
      }

      /// <summary>
      /// Sets the enumerator to its initial position, which is before the first element in the collection.
      /// </summary>
      ///
      public void Reset()
      {
        this.mEnumerator.Reset();
      }
      /// <summary>
      /// No op
      /// </summary>
      public void Dispose()
      {
      }


     object IEnumerator.Current
     {
       get
       {
         return this.Current;
       }
     }
   
    }


  }
    
}
