/*
 * Returns the bytes of a serialized entry, using the entry's direct array when it has one and
 * otherwise copying from a pooled input stream. On the copy path the stream is rewound, read in
 * full and handed back to the shared pool, and any failure is wrapped in GridException.
 */
#region

using System;
using IBM.VeltaNor.Caching;
using IBM.Ws.Caching.Serializer;

#endregion

namespace IBM.Ws.Caching.Xio
{
    internal class SerializedEntryUtils
    {
        protected static byte[] asByteArray(SerializedEntry entry)
        {
            XsDataInputStream pooledInputStream = null;

            try
            {
                pooledInputStream = ((SerializedEntryExtensions)entry).getPooledInputStream();
                // Rewinding to 0 makes available() cover the whole entry instead of only what an
                // earlier read left behind.
                pooledInputStream.position(0);

                int available = pooledInputStream.available();
                byte[] buffer = new byte[available];
                pooledInputStream.readFully(buffer);
                return buffer;
            }
            finally
            {
                // The null check covers a throw from getPooledInputStream, so only a stream that
                // was actually taken goes back to the pool.
                if( pooledInputStream != null )
                {
                    xsDataStreamPool.returnInputStream(pooledInputStream);
                }
            }
        }

        public static byte[] getDirectUnsafeArray(SerializedEntry entry)
        {
            byte[] arr = ((SerializedEntryExtensions)entry).getDirectUnsafeArray();
            // A non-null array is returned as is; null falls back to the stream copy.
            if (arr != null)
                return arr;
            try
            {
                return asByteArray(entry);
            }
            catch (Exception ex)
            {
                throw new GridException(ex);
            }
        }

        private static readonly XsDataStreamPool xsDataStreamPool = XsDataStreamPool.getInstance();
    }
}
