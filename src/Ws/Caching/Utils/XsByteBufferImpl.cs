/*
 * Implements a byte buffer over a managed array that tracks a position, a limit and a capacity.
 * Relative put and get calls move the position, flip turns written data into readable data, and
 * clear readies the buffer for writing again. A buffer built with a pool records it as its owner,
 * and release hands the buffer back to that pool; a buffer wrapping a caller's array has no owner.
 * Every instance draws a sequential id from a shared counter, which only ToString uses.
 */
using System;
using System.Text;

namespace IBM.Ws.Caching.Utils
{
    class XsByteBufferImpl : XsByteBuffer
    {
        /// <summary>
        /// Guards idValue, so two constructors running at once never get the same id.
        /// </summary>
        private static Object idLock = new Object();
        private static long idValue = 0;

        private XsByteBufferPool owner;
        private long id;

        /// <summary>
        /// In the array constructor this is the caller's own array, assigned directly.
        /// </summary>
        private byte[] Storage;

        /// <summary>
        /// The limit setter keeps bbPos &lt;= bbLim &lt;= bbCap, and the position setter keeps
        /// bbPos &lt;= bbLim. The bytes between position and limit are what is left to read, or the
        /// room left to write.
        /// </summary>
        private int bbPos;
        private int bbLim;
        private int bbCap;

        public XsByteBufferImpl(int size, XsByteBufferPool pool)
        {
            lock (idLock)
            {
                id = idValue;
                idValue++;
            }

            // Assign variables
            owner = pool;
            Storage = new byte[size];
            bbPos = 0;
            bbLim = size;
            bbCap = size;
        }

        public XsByteBufferImpl(byte[] data)
        {
            lock (idLock)
            {
                id = idValue;
                idValue++;
            }

            // Assign variables
            owner = null;
            Storage = data;
            bbPos = 0;
            bbLim = data.Length;
            bbCap = data.Length;
        }

        /// <summary>
        /// Gives, for example, "[Buffer 7,0/16/16,True]" for a pooled 16-byte buffer that has not
        /// moved: the id, then position/limit/capacity, then whether an owner pool is set.
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[Buffer ").Append(id);
            sb.Append(',').Append(bbPos);
            sb.Append('/').Append(bbLim);
            sb.Append('/').Append(bbCap);
            sb.Append(',').Append(null != owner);
            sb.Append(']');
            return sb.ToString();
        }

        public int position()
        {
            return bbPos;
        }

        public void position(int position)
        {
            // Only the upper bound is checked, and the limit stays where it is.
            if (position > bbLim) throw new ArgumentOutOfRangeException("Position of " + position);

            bbPos = position;
        }

        public int limit()
        {
            return bbLim;
        }

        public bool isPooled()
        {
            return null != owner;
        }

        public void limit(int limit)
        {
            if (limit < bbPos || limit > bbCap) throw new ArgumentOutOfRangeException("Limit of " + limit);

            bbLim = limit;
        }

        public int capacity()
        {
            return bbCap;
        }

        public int remaining()
        {
            return bbLim - bbPos;
        }

        /// <summary>
        /// After writing n bytes, flip sets the limit to n and the position to 0, so reads cover
        /// exactly what was written.
        /// </summary>
        public void flip()
        {
            bbLim = bbPos;
            bbPos = 0;
        }

        /// <summary>
        /// The content is not erased; only the position and limit go back to the full capacity.
        /// </summary>
        public void clear()
        {
            bbPos = 0;
            bbLim = bbCap;
        }

        /// <summary>
        /// Copies as many of input's remaining bytes as fit here, which may be fewer than input
        /// holds, and moves both positions on by that count. E.g. 10 bytes left in input and 4 free
        /// here copy 4 bytes and leave 6 in input; the method returns 4.
        /// </summary>
        public int put(XsByteBuffer input)
        {
            int inputRemaining = input.remaining();

            if (0 == inputRemaining) return 0;

            int doBytes = Math.Min(this.remaining(), inputRemaining);

            int inPos = input.position();
            Array.Copy(input.array(), input.arrayOffset() + inPos, this.Storage, bbPos, doBytes);

            bbPos += doBytes;
            input.position(inPos + doBytes);

            return doBytes;
        }

        public void put(byte[] bytes)
        {
            put(bytes, 0, bytes.Length);
        }

        public void put(byte[] bytes, int offset, int size)
        {
            // Checks the room first, so a put that fails writes nothing and leaves the position
            // unchanged.
            if (size > this.remaining()) throw new OverflowException(size + " vs " + this.remaining());

            Array.Copy(bytes, offset, this.Storage, bbPos, size);
            bbPos += size;
        }

        public void put(byte value)
        {
            if (1 > this.remaining()) throw new OverflowException("No space available");

            this.Storage[bbPos++] = value;
        }

        public byte get()
        {
            return this.Storage[bbPos++];
        }

        public byte get(int index)
        {
            return this.Storage[index];
        }

        public XsByteBuffer get(byte[] dst, int offset, int length)
        {
            // Fails before copying anything when fewer than length bytes lie between position and
            // limit. Returns this, so calls can be chained.
            if (length > this.remaining()) throw new InvalidOperationException("Not enough data");

            Array.Copy(this.Storage, bbPos, dst, offset, length);
            bbPos += length;

            return this;
        }

        public bool hasArray()
        {
            return true;
        }

        public bool hasRemaining()
        {
            return (0 < remaining()) ? true : false;
        }

        public bool isReadOnly()
        {
            return false;
        }

        public bool isDirect()
        {
            return false;
        }

        /// <summary>
        /// A buffer without an owner is simply left alone.
        /// </summary>
        public void release()
        {
            if (null != owner) owner.Add(this);
        }

        public byte[] array()
        {
            return Storage;
        }

        public int arrayOffset()
        {
            return 0;
        }

        public XsByteBuffer duplicate()
        {
            // Copies this buffer's position and limit onto a buffer that the manager builds from
            // the same Storage array.
            XsByteBuffer retval = XsByteBufferManager.getInstance().wrap(this.Storage);
            retval.position(bbPos);
            retval.limit(bbLim);

            return retval;
        }
    }
}
