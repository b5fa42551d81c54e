/*
 * Steps through lsi.Changes in index order from 0 up to lsi.IvSize, returning one entry per next()
 * call and reading IvSize fresh on every check; removal is not supported.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
    internal sealed class ChangesMapIterator : MapIterator
    {
        private LogSequenceImpl lsi;
        /// <summary>
        /// Index of the next entry to return; it starts at 0 and only moves forward.
        /// </summary>
        private int ivCursor = 0;

        public ChangesMapIterator(LogSequenceImpl logSeqImpl)
        {
            this.lsi = logSeqImpl;
        }

        public override bool hasNext()
        {
            return ivCursor != lsi.IvSize;
        }

        public override Object next()
        {
            if (ivCursor == lsi.IvSize)
            {
                throw new NoSuchElementException();
            }
            else
            {
                // The post-increment returns the entry at the current cursor, then advances, so
                // after three calls entries 0, 1 and 2 have been returned.
                return lsi.Changes[ivCursor++];
            }
        }
    
        public override void remove()
        {
            throw new NotSupportedException();
        }

    }
}
