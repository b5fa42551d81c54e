/*
 * Builds key objects tied to the data-object context given at construction. The byte-array and
 * buffer overloads wrap raw bytes in KeyDataBytesImpl, optionally with a caller-supplied hash code
 * or data object. createSerializedKey instead hands arbitrary key objects to the map's key
 * conversion. The stream-based inflate and serialize operations throw on every call, so keys never
 * pass through this factory as streams.
 */
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Utils;
using System;

namespace IBM.Ws.Caching.Xio
{
    internal sealed class DataObjectKeyFactoryImpl : KeyFactory, DataObjectKeyFactoryExtensions, DataObjectKeyFactory
    {
        public readonly DataObjectContextExtensions dataObjectCtx;

        private static readonly bool keyObjectsAreSerializable;

        public DataObjectKeyFactoryImpl(DataObjectContextImpl dataObjectCtx)
        {
            this.dataObjectCtx = dataObjectCtx;
        }

        public SerializedKey createKey(XsByteBuffer buffer)
        {
            // The key takes its bytes from the array returned by getDirectUnsafeArray, not from a
            // separate read of the buffer's contents.
            byte[] data = XsByteBufferUtilsInternal.getDirectUnsafeArray(buffer);
            return new KeyDataBytesImpl(dataObjectCtx, data);
        }

        public SerializedKey createKey(XsByteBuffer buffer, int hashCode)
        {
            byte[] data = XsByteBufferUtilsInternal.getDirectUnsafeArray(buffer);
            return new KeyDataBytesImpl(dataObjectCtx, data, hashCode);
        }

        public SerializedKey createSerializedKey(Object key)
        {
            // A null key yields null instead of an exception, so callers must check the result.
            if (key == null)
            {
                return null;
            }
            // Keys already in serialized or buffer form are rejected with ArgumentException; only
            // plain objects reach key conversion.
            if (key is SerializedValue || key is XsByteBuffer || key is XsByteBuffer[])
            {
                throw new ArgumentException("Invalid object type.");
            }
            // The result is cast to SerializedKey, so a conversion that returns any other type
            // fails with InvalidCastException.
            return (SerializedKey)dataObjectCtx.getMap().getKeyConversion().getInternalKey(dataObjectCtx, key);
        }

        public BytesKey createKey(byte[] bytes, int hashCode)
        {
            return new KeyDataBytesImpl(dataObjectCtx, bytes, hashCode);
        }

        public BytesKey createKey(byte[] bytes)
        {
            return new KeyDataBytesImpl(dataObjectCtx, bytes);
        }

        public SerializedKey createKey(byte[] bytes, Object dataObject)
        {
            return new KeyDataBytesImpl(dataObjectCtx, bytes, dataObject);
        }

        public SerializedKey inflateKey(XsDataInputStream stream)
        {
            throw new InvalidOperationException("inflateKey() should never be invoked");
        }

        public void serializeKey(Key key, XsDataOutputStream stream)
        {
            throw new InvalidOperationException("serializeKey() should never be invoked");
        }
    }
}
