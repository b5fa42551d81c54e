using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Properties;

namespace IBM.Ws.Caching.Utils
{
    /// <summary>
    /// Hands out byte buffers: pooled ones for sizes up to the largest pool's buffer size,
    /// unpooled ones beyond. A buffer comes with position 0 and limit set to the size asked for.
    /// </summary>
    internal class XsByteBufferManager
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Utils", "XsByteBufferManager");

        /// <summary>Buffer sizes of the pools when the properties name none.</summary>
        private static readonly int[] POOL_SIZES = { 1024, 8 * 1024, 64 * 1024 };

        private static volatile XsByteBufferManager instance;

        private readonly XsByteBufferPool[] pools;

        /// <summary>One pool per size, smallest first, each keeping up to depth buffers.</summary>
        private XsByteBufferManager(int depth, int[] sizes)
        {
            sizes = (int[])sizes.Clone();
            System.Array.Sort(sizes);
            pools = new XsByteBufferPool[sizes.Length];
            for (int i = 0; i < sizes.Length; i++)
            {
                pools[i] = new XsByteBufferPool(depth, sizes[i]);
            }
        }

        /// <summary>Creates the manager once, from the bufferPoolDepth and bufferPoolSizes properties; later calls keep the first one.</summary>
        public static void Initialize(ClientProperties props)
        {
            lock (logger)
            {
                if (instance == null)
                {
                    instance = new XsByteBufferManager(props.BufferPoolDepth, props.BufferPoolSizes ?? POOL_SIZES);
                    if (logger.IsDebugEnabled) logger.Debug("Initialize: largest pool size " + instance.getLargestPoolSize());
                }
            }
        }

        /// <summary>The manager, or null before Initialize.</summary>
        public static XsByteBufferManager getInstance()
        {
            return instance;
        }

        public int getLargestPoolSize()
        {
            return pools[pools.Length - 1].Size;
        }

        public XsByteBuffer allocate(int size)
        {
            XsByteBuffer buffer = null;
            foreach (XsByteBufferPool pool in pools)
            {
                if (size <= pool.Size)
                {
                    buffer = pool.Get();
                    break;
                }
            }
            if (buffer == null)
            {
                buffer = new XsByteBufferImpl(new byte[size]);
            }
            buffer.limit(size);
            return buffer;
        }

        /// <summary>Wraps the array without copying; the buffer belongs to no pool.</summary>
        public XsByteBuffer wrap(byte[] bytes)
        {
            return new XsByteBufferImpl(bytes);
        }
    }
}
