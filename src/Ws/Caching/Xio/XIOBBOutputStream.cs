/*
 * Collects written bytes into a growing array of pooled XsByteBuffers instead of one contiguous
 * block. Writes fill the buffer at index. When that buffer is full it is flipped and index moves
 * on, and reserve appends more buffers when none are left. Close flips the buffer in use and
 * releases the unused buffers after it, and getBuffers then hands the buffers to the caller.
 * Reading, seeking, Position and Length throw NotSupportedException.
 */
using System;
using IBM.Ws.Caching.Utils;
using System.IO;
using System.Text;
namespace IBM.Ws.Caching.Xio
{
    using IBM.Ws.Caching.Logging;
    using IBM.Ws.Caching.Utils;
    internal class XIOBBOutputStream : Stream
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Transport", "XIOBBOutputStream");
        private static readonly int DEFAULT_GROWTH = 8192;

        /// <summary>
        /// Slot of the buffer currently being written; every buffer before it is full and already
        /// flipped.
        /// </summary>
        private int index;

        private XsByteBuffer[] buffers = new XsByteBuffer[0];

        private bool closed = false;

        internal XIOBBOutputStream() { }

        /// <summary>
        /// Appends buffers without moving index. A size up to the largest pool size takes one
        /// buffer, and a larger size is split. Example with a pool size of 8192 and a size of
        /// 20000: two buffers of 8192 and one of 3616. An exact multiple ends with a buffer
        /// allocated with size zero.
        /// </summary>
        internal void reserve(int size)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("reserve: {0} {1}", size, this);
            }
            if (closed)
            {
                throw new ObjectGridXIOException("Stream is closed");
            }
            XsByteBufferManager manager = XsByteBufferManager.getInstance();
            int poolSize = manager.getLargestPoolSize();
            int oldLen = buffers.Length;
            int increase;
            XsByteBuffer[] replacement;
            if (size <= poolSize)
            {
                replacement = new XsByteBuffer[oldLen + 1];
                replacement[oldLen] = manager.allocate(size);
            }
            else
            {
                increase = oldLen + size / poolSize;
                replacement = new XsByteBuffer[increase + 1];
                for (int i = oldLen; i < increase; i++)
                {
                    replacement[i] = manager.allocate(poolSize);
                }
                replacement[increase] = manager.allocate(size % poolSize);
            }
            // Existing buffers keep their slots at the front, so index still points at the same
            // buffer.
            for (int i = 0; i < oldLen; i++)
            {
                replacement[i] = buffers[i];
            }
            buffers = replacement;
            if (logger.IsExitEnabled)
            {
                logger.Exit("reserve: {0}", this);
            }
        }

        public override void WriteByte(byte value)
        {
            if (closed)
                throw new IOException("Stream is closed");

            // The first write allocates the initial buffer.
            if (buffers.Length == 0)
                reserve(DEFAULT_GROWTH);

            XsByteBuffer b = buffers[index];
            if (!b.hasRemaining())
            {
                // Flipping readies the full buffer for reading before the stream moves on to the
                // next one.
                b.flip();
                index++;
                if (index == buffers.Length)
                {
                    if (logger.IsTraceEnabled)
                        logger.Trace("WriteByte allocating more space");
                    reserve(DEFAULT_GROWTH);
                }
                b = buffers[index];
            }
            b.put(value);
        }
        
        public override void Write(byte[] b, int off, int len)
        {
            if (closed)
                throw new IOException("Stream is closed");

            if (buffers.Length == 0)
                reserve(DEFAULT_GROWTH);

            XsByteBuffer buffer = buffers[index];
            int remaining = len;
            int pos = off;
            while (remaining > 0)
            {
                if (!buffer.hasRemaining())
                {
                    buffer.flip();
                    index++;
                    if (index == buffers.Length)
                    {
                        if (logger.IsTraceEnabled)
                            logger.Trace("Write allocating more space");
                        // Reserving all the bytes still left means one reservation covers the rest
                        // of this call.
                        reserve(remaining);
                    }
                    buffer = buffers[index];
                }
                int cnt = Math.Min(buffer.remaining(), remaining);
                buffer.put(b, pos, cnt);
                pos += cnt;
                remaining -= cnt;
            }
        }

        public override void Flush()
        {
        }

        public override void Close()
        {
            if (logger.IsTraceEnabled)
                logger.Trace("Closing {0}", this);

            // A second Close does nothing.
            if (closed)
                return;
            closed = true;
            // With no buffers, index is 0 and nothing is flipped.
            if (index < buffers.Length)
                buffers[index].flip();
            // Buffers after index were reserved but never written to. They are released and their
            // slots set to null, so the array from getBuffers keeps its length but holds nulls
            // after index.
            for (int i = index + 1; i < buffers.Length; i++)
            {
                buffers[i].release();
                buffers[i] = null;
            }
        }

        /// <summary>
        /// Returns the live array, not a copy. Before Close, the buffer at index has not yet been
        /// flipped.
        /// </summary>
        internal XsByteBuffer[] getBuffers()
        {
            return buffers;
        }

        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanTimeout
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        /// <summary>
        /// Throws NotSupportedException because the stream tracks its place only as index within
        /// its buffers, with no single position.
        /// </summary>
        public override long Position
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public override long Length
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override int ReadByte()
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append('[');
            buf.Append(this.GetType().Name).Append('@').Append(this.GetHashCode());
            buf.Append(" index=").Append(index);
            buf.Append(" count=").Append(buffers.Length);
            if (index < buffers.Length)
            {
                buf.Append(" current=").Append(buffers[index]);
            }
            buf.Append(']');
            return buf.ToString();
        }
    }
}
