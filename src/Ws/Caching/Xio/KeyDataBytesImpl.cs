/*
 * Represents a cache key by its serialized bytes, optionally alongside the deserialized key
 * object. Equality, hashing and display are resolved through the key serializer plugin reached via
 * the context. When that plugin reports binary equality, hashes and comparisons come straight from
 * the bytes; otherwise the plugin's identifiable hashCode and equals run over pooled input
 * streams. getPooledInputStream supplies those streams, and each caller here returns them to the
 * static pool in a finally block.
 */
namespace IBM.Ws.Caching.Xio
{
    using System;
    using System.Text;
    using XsByteBuffer = IBM.Ws.Caching.Utils.XsByteBuffer;
    using XsByteBufferManager = IBM.Ws.Caching.Utils.XsByteBufferManager;
    using ClientLogger = IBM.Ws.Caching.Logging.ClientLogger;
    using IdentifiableSerializer = IBM.Ws.Caching.Xio.Plugins.Io.IdentifiableSerializer;
    using UserReadable = IBM.Ws.Caching.Xio.Plugins.Io.UserReadable;
    using DataSerializer = IBM.Ws.Caching.Xio.Plugins.Io.DataSerializer;
    using XsDataInputStream = IBM.Ws.Caching.Serializer.XsDataInputStream;
    using XsDataOutputStream = IBM.Ws.Caching.Serializer.XsDataOutputStream;
    using XsDataStreamManagerImpl = IBM.Ws.Caching.Serializer.XsDataStreamManagerImpl;
    using XsDataStreamPool = IBM.Ws.Caching.Serializer.XsDataStreamPool;
    using StreamConstants = IBM.Ws.Caching.Serializer.StreamConstants;
    using IInputStreamUtil = IBM.Ws.Caching.Serializer.InputStreamUtil;
    using GridException = IBM.VeltaNor.Caching.GridException;

    /// <summary>
    /// An implementation of <code>SerializedKey</code> that stores the serialized key
    /// data in a byte[].
    /// <para>The <code>SerializedKey</code> interface extends the <code>DataObjectKey</code> interface.
    /// The <code>getObject()</code> method can be used to obtain an instance of the actual key
    /// object. </para>
    /// 
    /// </summary>
    /// <seealso cref="BytesKey"/>
    /// <seealso cref="DataObjectKey"/>
    internal sealed class KeyDataBytesImpl : DataObjectEntryBase, BytesKey, SerializedKeyExtensions
    {
        /// <summary>
        /// <code>serialVersionUID</code> is the serialization identifier for this class.
        /// </summary>
        private const long serialVersionUID = 701239588488131854L;
        private const string CLASSNAME = "KeyDataBytesImpl";
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Plugins", CLASSNAME);

        /// <summary>
        /// Deserialized key object, excluded from serialization of this instance; only data
        /// travels, and getObject inflates the object again when it is null.
        /// </summary>
        [NonSerialized]
        private Object obj = null; // cached value.

        private byte[] data = null; // serialized key object

        private static readonly XsDataStreamPool xsDataStreamPool = XsDataStreamPool.getInstance();

        // Calling hashCode in XD FindMan is slow as it has to compute
        //              the object hashCode. Cache hashcode in the key, as it will never change
        private int _hashCode;

        public KeyDataBytesImpl()
        {
        }

        /// <summary>
        /// Runs verifyContext and consults the key plugin during construction to compute the hash;
        /// ctx is assigned again after the base constructor.
        /// </summary>
        public KeyDataBytesImpl(DataObjectContextExtensions ctx, byte[] b) : base(ctx)
        {
            this.data = b;
            this.ctx = ctx;
            this._hashCode = computeHashCode();
        }

        public KeyDataBytesImpl(DataObjectContextExtensions ctx, byte[] b, Object o) : base(ctx)
        {
            this.data = b;
            this.obj = o;
            this.ctx = ctx;
            this._hashCode = computeHashCode();
        }

        /// <summary>
        /// Takes a precomputed hash instead of asking the serializer, so the caller must supply the
        /// value computeHashCode would produce or internalEquals will reject equal keys.
        /// </summary>
        public KeyDataBytesImpl(DataObjectContextExtensions ctx, byte[] b, int hashCode) : base(ctx)
        {
            this.data = b;
            this._hashCode = hashCode;
            this.ctx = ctx;
        }

        private KeyDataBytesImpl(byte[] b)
        {
            this.data = b;
            this._hashCode = 0;
            this.ctx = null;
        }

        /// <summary>
        /// Builds a key over a one-byte zero array with no context and a stored hash of 0, through
        /// the private constructor so no hash computation or context lookup happens.
        /// </summary>
        public static KeyDataBytesImpl getSizingKey()
        {
            return new KeyDataBytesImpl(new byte[1]);
        }

        public override XsByteBuffer getXsBuffer()
        {
            return XsByteBufferManager.getInstance().wrap(data);
        }

        public XsByteBuffer getXsBufferSimple()
        {
            return null;
        }

        public XsByteBuffer getBufferSimple()
        {
            return null;
        }

        public byte[] getBytes()
        {
            return data;
        }

        public override bool isHeap()
        {
            return true;
        }

        public override byte[] getDirectUnsafeArray()
        {
            return data;
        }

        public override XsDataInputStream getInputStream()
        {
            verifyContext();
            // A null data array yields a stream over the shared empty byte array rather than
            // failing.
            return XsDataStreamManagerImpl.instance.createInputStream(data == null ? StreamConstants.EMPTY_BYTE_ARRAY : data);
        }

        /// <summary>
        /// The caller owns the returned stream and must give it back with returnInputStream, as
        /// internalEquals, computeHashCode and ToString do.
        /// </summary>
        public override XsDataInputStream getPooledInputStream()
        {
            XsDataInputStream dis = null;
            try
            {
                // Optimize case of just using byte[] from the ByteMapImpl.  Next most common case is just recreating the key from an existing byte stream.
                if (data != null)
                {
                    // Stored bytes take priority even when obj is also cached, so no serialization
                    // happens.
                    dis = xsDataStreamPool.getInputStream(data);
                    return dis;
                }

                if (obj == null && data == null)
                {
                    dis = xsDataStreamPool.getInputStream(StreamConstants.EMPTY_BYTE_ARRAY);
                    return dis;
                }

                XsDataOutputStream dos = null;
                try
                {
                    // Only an object without bytes reaches here: it is serialized through the key
                    // plugin into a pooled output stream whose contents become a new input stream.
                    // The bytes are not stored in data, so each call serializes again.
                    dos = xsDataStreamPool.getOutputStream();
                    KeySerializerPlugin keySerializerPlugin = getKeyDataSerializer();
                    logger.Debug<string>(() => "getPooledInputStream: serialize value object using '{0}'", keySerializerPlugin.GetType().FullName);
                    keySerializerPlugin.serializeDataObject(ctx, obj, dos);
                    byte[] dataout = dos.toByteArray();
                    // The output stream goes back to the pool as soon as its bytes are copied, and
                    // dos is cleared so the finally block does not return it a second time.
                    xsDataStreamPool.returnOutputStream(dos);
                    dos = null;
                    dis = xsDataStreamPool.getInputStream(dataout);
                }
                finally
                {
                    if (dos != null)
                    {
                        xsDataStreamPool.returnOutputStream(dos);
                    }
                }
                return dis;
            }
            catch (Exception e)
            {
                // Any failure, including one from the pool or plugin, is rethrown as a
                // GridException carrying the original as inner exception.
                throw new GridException(e.Message, e);
            }
        }

        public override T getObject<T>()
        {
            verifyContext();
            // Without bytes the method returns default(T) even if an object is cached.
            if (data == null)
            {
                return default(T);
            }

            // A cached object is reused; otherwise the bytes are inflated once and the result
            // cached in obj for later calls.
            if (obj != null)
            {
                return (T)obj;
            }
            XsDataInputStream dis = null;
            try
            {
                KeySerializerPlugin keySerializerPlugin = getKeyDataSerializer();
                logger.Debug<string>(() => "getObject: inflate key object using '{0}'", keySerializerPlugin.GetType().FullName);
                dis = xsDataStreamPool.getInputStream(data);
                obj = ((DataSerializer)keySerializerPlugin).inflateDataObject<T>(ctx, dis);
                return (T)obj;
            }
            catch (Exception e)
            {
                throw new GridException(e.Message, e);
            }
            finally
            {
                if (dis != null)
                {
                    xsDataStreamPool.returnInputStream(dis);
                }
            }
        }

        private bool internalEquals(SerializedEntryExtensions that)
        {
            verifyContext();

            // Differing hashes prove inequality cheaply; this side uses the stored _hashCode while
            // the other side's GetHashCode is called.
            if (_hashCode != that.GetHashCode())
                return false;

            IdentifiableSerializer identifiableSerializer = getIdentifyableSerializer();

            // A null identifiable serializer means the key plugin has binary equality, so when the
            // other key also exposes a heap array the two arrays are compared directly.
            if (identifiableSerializer == null && that.isHeap())
            {
                // should never happen because the calling methods check hashcodes, but just be tolerant
                return bytesEqual(data, that.getDirectUnsafeArray());
            }

            XsDataInputStream thisKeyIn = null;
            XsDataInputStream thatKeyIn = null;
            try
            {
                thisKeyIn = getPooledInputStream();
                thatKeyIn = that.getPooledInputStream();

                // With binary equality but a non-heap other key, the two streams are compared byte
                // for byte instead.
                if (identifiableSerializer == null)
                {
                    return IInputStreamUtil.contentEquals(thisKeyIn, thatKeyIn);
                }

                return (identifiableSerializer.equals(ctx, thisKeyIn, thatKeyIn));
            }
            catch (Exception ex)
            {
                logger.Debug<string>(() => "internalEquals: Unexpected exception caught '{0}'", ex.ToString());
                throw new GridException(ex.Message, ex);
            }
            finally
            {
                if (thatKeyIn != null)
                {
                    xsDataStreamPool.returnInputStream(thatKeyIn);
                }
                if (thisKeyIn != null)
                {
                    xsDataStreamPool.returnInputStream(thisKeyIn);
                }
            }
        }

        // -------------------
        // hashcode & equals
        // -------------------
        public override int GetHashCode()
        {
            // Recomputes on every call instead of returning _hashCode, so a value set through
            // setHashCode does not change what this returns.
            return computeHashCode();
        }

        /// <summary>
        /// Binary-equality keys hash their raw bytes with bytesHashcode; otherwise the plugin's
        /// identifiable hashCode runs over a pooled stream of the key, handed back to the pool in
        /// finally.
        /// </summary>
        private int computeHashCode()
        {
            verifyContext();

            IdentifiableSerializer identifiableSerializer = getIdentifyableSerializer();

            if (identifiableSerializer == null)
            {
                return bytesHashcode(getBytes());
            }

            XsDataInputStream keyIn = null;
            try
            {
                keyIn = getPooledInputStream();

                return identifiableSerializer.hashCode(ctx, keyIn);
            }
            catch (Exception ex)
            {
                logger.Debug<string>(() => "computeHashCode: Unexpected exception caught '{0}'", ex.ToString());
                throw new GridException(ex.Message, ex);
            }
            finally
            {
                if (keyIn != null)
                {
                    xsDataStreamPool.returnInputStream(keyIn);
                }
            }
        }

        public override bool Equals(Object o)
        {
            if (o == this)
                return true;

            if (!(o is SerializedKey))
                return false;

            return internalEquals((SerializedEntryExtensions)o);
        }

        public KeyDataBytesImpl clone()
        {
            return null;
        }

        /// <summary>
        /// Identical references, including two nulls, are equal; otherwise lengths must match and
        /// bytes are compared from the last index down, e.g. {1,2,3} and {1,2,4} differ at the
        /// first byte checked.
        /// </summary>
        public static bool bytesEqual(byte[] obj1, byte[] obj2)
        {
            if (obj1 == obj2)
            {
                return true;
            }

            if (obj1 == null || obj2 == null)
            {
                return false;
            }

            if (obj1.Length != obj2.Length)
            {
                return false;
            }

            for (int i = obj1.Length - 1; i >= 0; i--)
            {
                if (obj1[i] != obj2[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Two nulls are equal and one null is not. Otherwise obj1's length must equal remaining(),
        /// then obj1 is walked from its end against buffer indexes counting down from limit(). With
        /// obj1 of length 3 and limit 10, obj1[2] meets get(9), obj1[1] get(8) and obj1[0] get(7).
        /// </summary>
        public static bool bytesEqual(byte[] obj1, XsByteBuffer obj2)
        {
            if (obj1 == null || obj2 == null)
            {
                if (obj1 == null && obj2 == null)
                {
                    return true;
                }
                return false;
            }

            Int32 obj1Length = obj1.Length;
            int remaining = obj2.remaining();
            if (obj1Length != remaining)
            {
                return false;
            }

            int position = obj2.limit();
            for (int i = obj1.Length - 1; i >= 0; i--)
            {
                if (obj1[i] != obj2.get(--position))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Each byte is read as a signed value from -128 to 127 and folded as result = 31*result +
        /// element starting from 1. {1,2} gives 31+1 = 32, then 992+2 = 994; {0xFF} gives 31-1 =
        /// 30; an empty array gives 1 and null gives 0.
        /// </summary>
        private static int bytesHashcode(byte[] obj1)
        {
            if (obj1 == null)
            {
                return 0;
            }
            int result = 1;
            foreach (sbyte element in obj1)
            {
                // this call the hashCode of the contained individual object, not the array hashCode
                result = 31 * result + element;
            }
            return result;
        }

        // ---------------
        // toString stuff
        // ---------------
        public override string ToString()
        {
            // Uses the key plugin's readable form when it implements UserReadable; without one, or
            // if rendering throws, the text falls back to dataToString and the context.
            UserReadable userReadableSerializer = getUserReadableSerializer();
            if (userReadableSerializer == null)
            {
                return "KeyDataBytesImpl: 0x" + dataToString() + ", ctx=" + getContext();
            }

            XsDataInputStream keyIn = null;
            try
            {
                keyIn = getPooledInputStream();
                string s = userReadableSerializer.toStringDataObject(ctx, keyIn);
                return toUserReadableString(s);
            }
            catch (Exception ex)
            {
                // The exception is only logged so a rendering failure does not escape ToString;
                // control falls through to the fallback text.
                logger.Debug<string>(() => "toString: Unexpected exception caught '{0}'", ex.ToString());
            }
            finally
            {
                if (keyIn != null)
                {
                    xsDataStreamPool.returnInputStream(keyIn);
                }
            }
            return "KeyDataBytesImpl: 0x" + dataToString() + ", ctx=" + getContext();
        }

        public static string toUserReadableString(string s)
        {
            StringBuilder sbuf = new StringBuilder();
            sbuf.Append("KeyDataBytesImpl: {").Append(s).Append("}");
            return sbuf.ToString();
        }

        // -----------------
        // Helper methods
        // -----------------

        /// <summary>
        /// Returns the key serializer supporting the identifiable service if the key
        /// is in the serialized form.
        /// </summary>
        /// <returns> the key serializer supporting the identifiable service if the key is in the serialized form.</returns>
        private IdentifiableSerializer getIdentifyableSerializer()
        {
            KeySerializerPlugin keySerializerPlugin = getKeyDataSerializer();
            // Binary equality means raw bytes decide hashing and equality, signalled by null;
            // otherwise the plugin itself serves as the IdentifiableSerializer.
            if (keySerializerPlugin.hasBinaryEquality())
            {
                return null;
            }
            else 
            {
                return keySerializerPlugin;
            }
        }

        private UserReadable getUserReadableSerializer()
        {
            KeySerializerPlugin keySerializerPlugin = getKeyDataSerializer();
            UserReadable userReadable = keySerializerPlugin as UserReadable;
            if( userReadable != null)
            {
                return userReadable;
            }

            return null;
        }

        private KeySerializerPlugin getKeyDataSerializer()
        {
            if (ctx == null)
            {
                return null;
            }
            // The key plugin is looked up through the context on each call rather than cached;
            // without a context the result is null.
            return ctx.getSerializerAccessor().getMapSerializerPlugin().getKeySerializerPlugin();
        }

        // method used by storage to directly set hash code after pin/unpin
        public void setHashCode(int hc)
        {
            // Overwrites only the stored value used by the quick mismatch test in internalEquals.
            _hashCode = hc;
        }


        public SerializedEntryExtensions duplicateWithoutPin()
        {
            return this;
        }

        public void clearKeyReference()
        {
            // After this, getObject inflates the key again from data; a key with no bytes then has
            // no object, and getPooledInputStream yields an empty stream.
            obj = null;
        }

        public object getCachedObject()
        {
            return obj;
        }

        public void resetBytes()
        {
            // Only an XDFSerializerPlugin triggers re-serialization of the cached object, and the
            // hash is then recomputed from the new bytes so internalEquals matches them. Other
            // plugins leave data and _hashCode unchanged.
            KeySerializerPlugin serializerPlugin = ctx.getSerializerAccessor().getMapSerializerPlugin().getKeySerializerPlugin();
            if (serializerPlugin is XDFSerializerPlugin)
            {
                data = ((XDFSerializerPlugin)serializerPlugin).serializeObjectWithXDF(obj);
                _hashCode = computeHashCode();
            }
        }
    }
}
