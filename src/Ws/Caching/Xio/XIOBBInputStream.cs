/*
 * Presents an array of byte buffers as one read-only, forward-only stream that drains each buffer
 * in turn. The index field marks the current buffer and only moves forward as buffers run empty,
 * and bytes are consumed from the buffers themselves. Closing releases every buffer and drops the
 * array, and any later read throws IOException.
 */
#region

using System;
using System.IO;
using System.Text;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;

#endregion

namespace IBM.Ws.Caching.Xio
{
    internal class XIOBBInputStream : Stream
    {
        private XsByteBuffer[] buffers;
        private int index;
        private bool closed;
        private static readonly ClientLogger logger = 
        ClientLogger.GetClientLogger("Client.Transport", "XIOBBInputStream");

        internal XIOBBInputStream(XsByteBuffer[] data)
        {
            buffers = data;
        }

        /// <summary>
        /// Skips drained buffers and returns the first one with bytes left, or null at the end; for
        /// example, with 0, 0 and 5 bytes remaining, index advances to 2 and that buffer is
        /// returned.
        /// </summary>
        private XsByteBuffer getCurrentBuffer()
        {
            if (closed)
            {
                throw new IOException("Stream is closed");
            }
            if (index == buffers.Length)
                return null;

            var result = buffers[index];
            while (!result.hasRemaining())
            {
                index++;
                if (index == buffers.Length)
                    return null;

                result = buffers[index];
            }

            return result;
        }

        public override int ReadByte()
        {
            XsByteBuffer xsBB = getCurrentBuffer();

            if (xsBB == null)
                return -1;

            // The mask keeps the result in 0..255 so a data byte is never confused with the -1 end
            // marker.
            return xsBB.get() & 0xFF;
        }

        /// <summary>
        /// Copies across buffer boundaries until length bytes are read or the data runs out, and
        /// returns the count. For example, asking for 10 with 4 and 8 bytes left takes 4 from the
        /// first buffer and 6 from the second, returning 10. At the end it returns 0.
        /// </summary>
        public override int Read(byte[] output, int offset, int length)
        {
            int currentOffset = offset;

            int lengthToRead = length;
            while (lengthToRead > 0)
            {
                XsByteBuffer buffer = getCurrentBuffer();

                if (buffer == null)
                    break; // EOF: Return amount of bytes read
                int len = Math.Min(lengthToRead, buffer.remaining());
                if (len == 0)
                {
                    break; // EOF
                }
                buffer.get(output, currentOffset, len);

                currentOffset += len;
                lengthToRead -= len;
            }
            int lengthRead = currentOffset - offset;
            return lengthRead;
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanTimeout
        {
            get { return false; }
        }

        public override long Length
        {
            // Computed from the whole buffer array, independent of how far reading has advanced.
            get { return XsByteBufferUtils.lengthOf(buffers); }
        }

        /// <summary>
        /// closed is set before the buffers are released, so later reads fail in getCurrentBuffer
        /// instead of touching released buffers. A second Close finds buffers null and skips the
        /// release loop.
        /// </summary>
        public override void Close()
        {
            if (logger.IsTraceEnabled)
                logger.Trace<XIOBBInputStream>("Closing {0}", this);

            closed = true;

            if (buffers != null)
            {
                foreach (XsByteBuffer buffer in buffers)
                {
                    buffer.release();
                }
            }

            buffers = null;
        }

        public override void Flush()
        {
        }

        /// <summary>
        /// Position is unsupported because the stream cannot seek; callers track consumption
        /// through Read's return values.
        /// </summary>
        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override void WriteByte(byte value)
        {
            throw new NotSupportedException();
        }

        public override string ToString()
        {
            // Reports the current buffer index and the number of buffers.
            StringBuilder buf = new StringBuilder(32);
            buf.Append('[');
            buf.Append(GetType().Name).Append('@').Append(GetHashCode());
            buf.Append(" index=").Append(index);
            buf.Append(" count=").Append(buffers.Length);
            buf.Append(']');
            return buf.ToString();
        }
    }
}
