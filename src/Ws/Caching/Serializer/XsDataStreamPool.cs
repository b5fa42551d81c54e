/*
 * Keeps idle output streams and two kinds of idle input streams in fixed-size stacks so callers
 * can reuse them instead of building new ones. Each getter pops the top entry of its stack under a
 * lock on that array. Then, outside the lock, it either creates a fresh stream through
 * XsDataStreamManagerImpl.instance or reopens the popped one on the new data. The return methods
 * close the stream first and push it back only while its stack has room. An IOException from
 * reopening, closing or creating an output stream is logged at debug level and rethrown as
 * GridException.
 */
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Serializer
{
    sealed class XsDataStreamPool
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Serializer", "XsDataStreamPool");

        /// <summary>
        /// Created eagerly; the private constructor makes getInstance the only way to reach the
        /// pool.
        /// </summary>
        private static readonly XsDataStreamPool instance = new XsDataStreamPool();

        public static XsDataStreamPool getInstance()
        {
            return instance;
        }

        private XsDataStreamPool()
        {
        }

        /// <summary>
        /// Each array serves as a stack of idle streams and also as the lock guarding that stack
        /// and its count; the capacity of each is StreamConstants.STREAM_POOL_SIZE.
        /// </summary>
        private readonly XsDataOutputStream[] outputStream =
            new XsDataOutputStream[StreamConstants.STREAM_POOL_SIZE];
        private readonly XsDataInputStream[] byteInputStream =
            new XsDataInputStream[StreamConstants.STREAM_POOL_SIZE];
        private readonly XsDataInputStream[] bufInputStream =
            new XsDataInputStream[StreamConstants.STREAM_POOL_SIZE];
        /// <summary>
        /// Each count is both the number of idle streams in its stack and the index of the next
        /// free slot, so it ranges from 0 to STREAM_POOL_SIZE.
        /// </summary>
        private int osConcurrentUsageCount = 0;
        private int byteIsConcurrentUsageCount = 0;
        private int bufIsConcurrentUsageCount = 0;

        internal XsDataOutputStream getOutputStream()
        {
            XsDataOutputStream stream = null;

            lock (outputStream)
            {
                // Pops the top entry: with a count of 3 it takes index 2, clears that slot and
                // leaves the count at 2, so the stack no longer holds a stream the caller now
                // owns.
                if (osConcurrentUsageCount > 0)
                {
                    stream = outputStream[--osConcurrentUsageCount];
                    outputStream[osConcurrentUsageCount] = null;
                }
            }
            // Creation and reopening run outside the lock, so other threads are not held up while
            // a stream is set up.
            if (stream == null)
            {
                try
                {
                    stream = XsDataStreamManagerImpl.instance.createOutputStream();
                }
                catch (System.IO.IOException ioe)
                {
                    // The same log-and-wrap handling is used on every reopen and close below.
                    logger.Debug("FFDC exception: {0}", ioe);
                    throw new IBM.VeltaNor.Caching.GridException(ioe);
                }
            }
            else
            {
                // A pooled stream released its buffer on return, so get a new one.
                try
                {
                    stream.reOpen();
                }
                catch (System.IO.IOException ioe)
                {
                    logger.Debug("FFDC exception: {0}", ioe);
                    throw new IBM.VeltaNor.Caching.GridException(ioe);
                }
            }
            return stream;
        }

        /// <summary>
        /// Null is ignored. The stream is closed here and may be handed to another caller by a
        /// later get, so the caller must not use it after returning it.
        /// </summary>
        internal void returnOutputStream(XsDataOutputStream stream)
        {
            if (stream != null)
            {
                try
                {
                    // Closing happens before pooling, so if close throws, the stream is not pushed
                    // back.
                    stream.close();
                }
                catch (System.IO.IOException ioe)
                {
                    logger.Debug("FFDC exception: {0}", ioe);
                    throw new IBM.VeltaNor.Caching.GridException(ioe);
                }
                lock (outputStream)
                {
                    // With STREAM_POOL_SIZE idle streams already held, the stack is full and this
                    // closed stream is dropped.
                    if (osConcurrentUsageCount < StreamConstants.STREAM_POOL_SIZE)
                    {
                        outputStream[osConcurrentUsageCount++] = stream;
                    }
                    // else we just let the stream go
                }
            }
        }

        internal XsDataInputStream getInputStream(byte[] bytes)
        {
            XsDataInputStream stream = null;
            lock (byteInputStream)
            {
                if (byteIsConcurrentUsageCount > 0)
                {
                    stream = byteInputStream[--byteIsConcurrentUsageCount];
                    byteInputStream[byteIsConcurrentUsageCount] = null;
                }
            }
            if (stream == null)
            {
                // The byte-array stack was empty, so a new stream is built over the given bytes.
                stream = XsDataStreamManagerImpl.instance.createInputStream(bytes);
            }
            else
            {
                try
                {
                    ((XsByteArrayInputStream)stream).reOpen(bytes);
                }
                catch (System.IO.IOException ioe)
                {
                    logger.Debug("FFDC exception: {0}", ioe);
                    throw new IBM.VeltaNor.Caching.GridException(ioe);
                }
            }
            return stream;
        }

        internal XsDataInputStream getInputStream(IBM.Ws.Caching.Utils.XsByteBuffer byteBuffer)
        {
            XsDataInputStream stream = null;
            lock (bufInputStream)
            {
                if (bufIsConcurrentUsageCount > 0)
                {
                    stream = bufInputStream[--bufIsConcurrentUsageCount];
                    bufInputStream[bufIsConcurrentUsageCount] = null;
                }
            }
            if (stream == null)
            {
                // The buffer stack was empty, so a new stream is built over the given buffer.
                stream = XsDataStreamManagerImpl.instance.createInputStream(byteBuffer);
            }
            else
            {
                try
                {
                    ((XsByteArrayInputStream)stream).reOpen(byteBuffer);
                }
                catch (System.IO.IOException ioe)
                {
                    logger.Debug("FFDC exception: {0}", ioe);
                    throw new IBM.VeltaNor.Caching.GridException(ioe);
                }
            }
            return stream;
        }

        internal void returnInputStream(XsDataInputStream stream)
        {
            if(stream != null)
            {
                try
                {
                    stream.close();
                }
                catch (System.IO.IOException ioe)
                {
                    logger.Debug("FFDC exception: {0}", ioe);
                    throw new IBM.VeltaNor.Caching.GridException(ioe);
                }

                // XsByteArrayInputStream instances go to the byte stack, which the byte-array
                // getters take from and cast to that type; other streams go to the buffer stack.
                if(!(stream is XsByteArrayInputStream))
                {
                    lock (bufInputStream)
                    {
                        if (bufIsConcurrentUsageCount < StreamConstants.STREAM_POOL_SIZE)
                        {
                            bufInputStream[bufIsConcurrentUsageCount++] = stream;
                        }
                        // else we just let the stream go
                    }
                }
                else
                {
                    lock (byteInputStream)
                    {
                        if (byteIsConcurrentUsageCount < StreamConstants.STREAM_POOL_SIZE)
                        {
                            byteInputStream[byteIsConcurrentUsageCount++] = stream;
                        }
                        // else we just let the stream go
                    }
                }
            }
        }

        /// <summary>
        /// Shares the byte-array stack with the single-argument overload and passes availableBytes
        /// on to both creation and reopening.
        /// </summary>
        internal XsDataInputStream getInputStream(byte[] bytes, int availableBytes)
        {
            XsDataInputStream stream = null;
            lock (byteInputStream)
            {
                if (byteIsConcurrentUsageCount > 0)
                {
                    stream = byteInputStream[--byteIsConcurrentUsageCount];
                    byteInputStream[byteIsConcurrentUsageCount] = null;
                }
            }
            if (stream == null)
            {
                stream = XsDataStreamManagerImpl.instance.createInputStream(bytes, availableBytes);
            }
            else
            {
                try
                {
                    ((XsByteArrayInputStream)stream).reOpen(bytes, availableBytes);
                }
                catch (System.IO.IOException ioe)
                {
                    logger.Debug("FFDC exception: {0}", ioe);
                    throw new IBM.VeltaNor.Caching.GridException(ioe);
                }
            }
            return stream;
        }
    }
}
