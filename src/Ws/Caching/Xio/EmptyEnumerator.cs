using System;
using System.Collections;
using System.Collections.Generic;

namespace IBM.Ws.Caching.Xio
{
    // Summary:
    //     Supports a simple iteration over an empty collection.
    internal class EmptyEnumerator : IEnumerator
    {
        // Summary:
        //     Sets the enumerator to its initial position, which is before the first
        //     element in the collection. Does nothing.
        public void Reset()
        {
            return;
        }

        // Summary:
        //     Advances the enumerator to the next element of the collection.
        //
        // Returns:
        //     false always
        public bool MoveNext()
        {
            return false;
        }
        public object Current
        {
            get
            {
                throw new InvalidOperationException();
            }
        }

    }
}
