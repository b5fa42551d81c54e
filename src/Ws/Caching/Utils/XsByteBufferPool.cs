using System;
using IBM.Ws.Caching.Logging;


namespace IBM.Ws.Caching.Utils
{
    /// <summary>
    /// The class XsByteBufferPool is only intended for in process use and is 
    /// thread safe.
    /// </summary>
    
    internal class XsByteBufferPool
    {

        /// <summary>
        /// A logger for the class
        /// </summary>
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "XsByteBufferPool");


        /// <summary>
        /// The default depth of the pool 
        /// </summary>
        public const int DEFAULT_BYTE_BUFFER_POOL_DEPTH = 10;

        /// <summary>
        /// This is the value for the firstFreeIndex and lastFreeIndex meaning 
        /// the pool is empty. 
        /// </summary>
        private const int EMPTY = -1;


        /// <summary>
        /// Ring of pooled buffers: slots from firstFreeIndex (oldest) round to lastFreeIndex
        /// (newest) are filled, wrapping past the end. Both indexes are EMPTY together only when
        /// the pool holds nothing.
        /// </summary>
        private XsByteBuffer[] free;
        private int firstFreeIndex;
        private int lastFreeIndex;

        /// <summary>
        /// the size of buffer in this pool
        /// </summary>
        internal int Size { get; private set; }

        // Guards the pool state.
        private object poolLock = new object();

        
        /// <summary>
        /// Initialise the buffer.
        /// </summary>
        /// <param name="depth">The number of buffers to pool.</param>
        /// <param name="size">The size of buffer to pool</param>
        internal XsByteBufferPool(int depth , int size  ) 
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Creating buffer pool, depth={0}, size={1}", depth, size ); 
            }
            Size = size ; 
            // The depth is the most buffers kept; further returns evict the oldest.
            free = new XsByteBuffer[depth];
            firstFreeIndex = EMPTY;
            lastFreeIndex = EMPTY;
        }



        /// <summary>
        /// Get a buffer from the pool or create a new one.
        /// </summary>
        /// <returns></returns>
        public XsByteBuffer Get()
        {
            XsByteBuffer empty = null;
            lock (poolLock)
            {
                // Get takes the newest buffer, so the pool is used last-in first-out and
                // lastFreeIndex walks backwards.
                if (lastFreeIndex > EMPTY)
                {
                    // Remove one from the pool
                    empty = free[lastFreeIndex];
                    // Clear the slot so the pool no longer refers to a buffer the caller now owns.
                    free[lastFreeIndex] = null;
                    // Equal indexes mean exactly one buffer is held.
                    if (lastFreeIndex == firstFreeIndex)
                    {
                        // Only one left, no more free after this
                        lastFreeIndex = EMPTY;
                        firstFreeIndex = EMPTY;
                    }
                    else if (lastFreeIndex > 0)
                    {
                        // More free, but backup last free by one for next get
                        lastFreeIndex--;
                    }
                    else
                    {
                        // More free, but at end, so restart at end for next get()
                        lastFreeIndex = free.Length - 1;
                    }
                }
            }
            // By here the buffer is held only by this caller, so creating or clearing it needs no
            // lock.
            if (empty == null)
            {
                // Nothing in the pool to use create a new one.
                empty = new XsByteBufferImpl(Size, this);
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Pool created {0}", empty);
                }
            }
            else
            {
                // Something from the pool, clean it up before using it.
                empty.clear();
            }
            return empty;
        }

        /// <summary>
        /// Add a buffer back into the pool. 
        /// </summary>
        /// <param name="buffer">The buffer</param>
        public void Add(XsByteBuffer buffer)
        {
            
           
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Storing {0}", buffer);
            }
            lock (poolLock)
            {
                lastFreeIndex++;
                if (lastFreeIndex == free.Length)
                {
                    lastFreeIndex = 0;  // Wrap to the front of the array
                }

                free[lastFreeIndex] = buffer; // store the buffer in the array
                // Catching up with firstFreeIndex means the ring was already full. The oldest slot
                // has just been overwritten, so the oldest live entry moves on by one. With depth
                // 3 holding A,B,C (first=0, last=2), adding D stores it at 0 and first becomes 1.
                if (lastFreeIndex == firstFreeIndex)
                {
                    // Pool is full, the oldest buffer was overwritten
                    firstFreeIndex++;
                    if (firstFreeIndex == free.Length)
                    {
                        firstFreeIndex = 0;  // Wrap to the front of the array
                    }
                }
                // Only true for the first buffer after the pool was empty; lastFreeIndex is then
                // 0.
                if (firstFreeIndex == -1)
                {
                    // First buffer added to an empty pool
                    firstFreeIndex = lastFreeIndex;
                }
            }
        }




        /// <summary>
        /// Get stats for buffer pool
        /// </summary>
        /// <returns>buffer pool statitics</returns>
        internal String getPoolStats()
        {
            String Stats = "size=" + Size +
                       "; depth=" + free.Length +
                       "; firstFreeIndex=" + firstFreeIndex +
                       "; lastFreeIndex=" + lastFreeIndex;
            return Stats;
        }
    }
}
