namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Iterator over map changes; remove acts on the element that next returned most recently.
    /// </summary>
    internal interface IMapIterator
    {

        bool hasNext();
        object next();
        void remove();

    }

    /// <summary>
    /// Java-style iterator contract: hasNext may be called any number of times before next, and
    /// next throws once the source is exhausted.
    /// </summary>
    internal abstract class MapIterator : IMapIterator
    {

        abstract public bool hasNext();

        /// <exception cref="NoSuchElementException">NoSuchElementException</exception>
        abstract public object next();

        abstract public void remove();
    }

    /// <summary>
    /// Yields the entries of a fixed array that the filter does not reject, in array order, looking
    /// ahead one element at a time.
    /// </summary>
    internal class FilterMapIterator : MapIterator
    {
        DiffMapValue[] ivList;
        int size;
        object theNext;
        int ivCursor;

        /// <summary>Constructor</summary>
        internal FilterMapIterator(DiffMapValue[] list)
        {
            ivList = list;
            size = list.Length;
        }

        /// <summary>Determines if next element is present</summary>
        /// <returns>true if next request to next() will not throw exception; false if next request to next() will throw exception</returns>
        public override bool hasNext()
        {
            // A null slot in the array is treated as "no lookahead yet", so null entries that pass
            // the filter are skipped rather than returned.
            while (theNext == null && ivCursor != size)
            {
                // The cursor advances even when the element is filtered out, so each array slot is
                // examined at most once.
                DiffMapValue o = ivList[ivCursor++];
                if (!filter(o) && o != null)
                {
                    theNext = o;
                    return true;
                }
            }
            // Reached either with a pending lookahead from an earlier call (true) or with the
            // cursor at the end (false).
            return theNext != null;
        }

        /// <summary>
        /// Returns true to skip an element; the base class keeps every element.
        /// </summary>
        internal virtual bool filter(DiffMapValue o)
        {
            return false;
        }

        /// <summary>Obtains next element</summary>
        /// <returns>Next element in the iteration</returns>
        /// <exception cref="NoSuchElementException">NoSuchElementException if next element is missing</exception>
        public override object next()
        {
            if (!hasNext())
            {
                throw new NoSuchElementException();
            }
            object r = theNext;
            // Clearing the lookahead makes the next hasNext call resume scanning from the cursor.
            theNext = null;
            return r;
        }

        /// <summary>Required by interface; Not supported by this class</summary>
        /// <exception cref="System.NotSupportedException">NotSupportedException</exception>
        public override void remove()
        {
            throw new System.NotSupportedException();
        }
    }
}
