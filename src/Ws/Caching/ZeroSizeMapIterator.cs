using System;
using IBM.Ws.Caching.Xio;

namespace IBM.Ws.Caching
{
    /// <summary>
    /// This iterator usually used by the cachemap or when the size of result set is 0.
    /// </summary>
    sealed class ZeroSizeMapIterator : MapIterator
    {
        /// <summary>
        /// Always empty: hasNext is false and next always throws.
        /// </summary>
        public ZeroSizeMapIterator()
        { }

        public override bool hasNext() {
            return false;
        }

        public override Object next() {
            throw new NoSuchElementException();
        }

        public override void remove() {
            throw new System.NotSupportedException();
        }
    }
}
