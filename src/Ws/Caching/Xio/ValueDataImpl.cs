using System;
using System.Text;
using IBM.VeltaNor.Caching;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Xio;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Client;
using IBM.Ws.Caching.Xio.Plugins.Io;
using System.Runtime.CompilerServices;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// A data object value has two possible representations: the object itself and its serialized
    /// byte buffer. A missing buffer is created on demand by serializing the object through the
    /// value serializer plugin, and a missing object is created on demand by inflating the buffer.
    /// Once created, both representations are kept for all future use.
    /// </summary>
    internal sealed class ValueDataImpl
        : DataObjectEntryBase, SerializedValue, DataObjectValue
    {
        private static readonly long serialVersionUID = -823013455929710475L;
        private const String CLASSNAME = "ValueDataImpl";
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Plugins", CLASSNAME);
        
        /// <summary>
        /// The object form is not serialized with this class; after such a round trip only the
        /// buffer survives, and the object must be inflated again.
        /// </summary>
        [NonSerialized]
        internal object obj = null;
        internal XsByteBuffer buffer = null;
        // pool of streams to avoid too many new data streams.
        static readonly XsDataStreamPool xsDataStreamPool = XsDataStreamPool.getInstance();
        
        public ValueDataImpl()
        {
        }

        /// <summary>
        /// Creates a value from a serialized buffer, an object, or both. At least one of them must not be null.
        /// If both are given, the buffer should be the serialized form of the object.
        /// </summary>
        public ValueDataImpl(DataObjectContextExtensions ctx, XsByteBuffer b, Object valueCache)
            : base(ctx)
        {
            // Passing neither a buffer nor an object is rejected, because the value would then
            // have no content.
            if (b == null && valueCache == null)
            {
                throw new ArgumentException("One of the buffers or POJO must not be null.");
            }
            if (b == null)
            {
                buffer = null;
            }
            else
            {
                buffer = b;
            }

            obj = valueCache;
            if (logger.IsDebugEnabled)
            {
                debugBuffers(buffer);
            }
        }

        /// <summary>
        /// resetBuffer Method implementation
        /// </summary>
        public void resetBuffer()
        {
           this.buffer = null;
        }

        /// <summary>
        /// Constructor implementation
        /// </summary>
        /// <param name="buff"></param>
        private ValueDataImpl(XsByteBuffer buff)
        {
            ctx = null; //  not used
            buffer = buff;  // Don't duplicate since it is an internal use only.
            if (logger.IsDebugEnabled)
            {
                debugBuffers(buffer);
            }
        }

        /// <summary>
        /// debugBuffers Method Tracing
        /// </summary>
        /// <param name="buffer2"></param>
        private void debugBuffers(XsByteBuffer buffer2)
        {
            if (buffer2 == null)
            {
               
                // This format string has no {0} placeholder, so the hash code argument is never
                // shown.
                logger.Debug(() => "debugBuffers: passed null buffer for ValueDataImpl@, this.hashcode = '{0}'", this.GetHashCode());     
            }
            else
            {
                
                logger.Debug(() => "debugBuffers: passed non-null buffer '{0}' for ValueDataImpl 0x{1}", buffer2.ToString(), this.ToString());
            }
        }
        /// <summary>
        /// The caller is expected to keep teh value object to avoid unncessary object destruction.
        /// </summary>
        /// <returns></returns>
        public static ValueDataImpl getSizingValue()
        {
            XsByteBufferManager iBufferManager = XsByteBufferManager.getInstance();
            XsByteBuffer buffer = iBufferManager.wrap(new byte[1]);
            ValueDataImpl value = new ValueDataImpl(buffer);
            // no value is needed for ValueDataImpl ,the caller is expected to keep teh value object to avoid unncessary object destruction.

            return value;
        }

        /// <summary>
        /// isHeap Method Implementation
        /// <see cref="ValueDataImpl:isHeap" />
        /// </summary>
        /// <returns></returns>
        public override bool isHeap()
        {
            // Serializing first guarantees the buffer exists before isDirect is checked; a
            // serializer failure is wrapped in GridException.
            if (buffer == null)
            {
                // It is safe to call autoSerialize to get the bytes. getXsBuffer and getDirectUnsafeArray does the same when buffer is null.
                try
                {
                    autoSerialize();
                }
                catch (Exception e)
                {
                    logger.Debug(() => "isHeap: Unexpected exception caught: e = '{0}'", e.ToString());
                    throw new GridException(e);
                }
            }
            
            return !buffer.isDirect();
        }

        /// <summary>
        /// getXsBuffer Method Implementation
        /// <see cref="ValueDataImpl:getXsBuffer" />
        /// </summary>
        /// <returns></returns>
        public override XsByteBuffer getXsBuffer()
        {
            if (buffer == null)
            {
                // It is safe to call autoSerialize to get the bytes. getXsBuffer and getDirectUnsafeArray does the same when buffer is null.
                try
                {
                    autoSerialize();                    
                }
                catch (Exception e)
                {
                    logger.Debug(() => "getXsBuffer: Unexpected exception caught: e = '{0}'", e.ToString());
                    throw new GridException(e);
                }
            }
            buffer.position(0);
            return buffer;
        }

        /// <summary>
        /// Returns whatever is held, possibly null, without serializing or rewinding.
        /// </summary>
        public XsByteBuffer getXsBufferSimple()
        {
            return buffer;
        }

        /// <summary>
        /// getDirectUnsafeArray Method Implementation
        /// <see cref="ValueDataImpl:getDirectUnsafeArray" />
        /// </summary>
        /// <returns></returns>
        public override byte[] getDirectUnsafeArray()
        {
            if (buffer == null)
            {
                try
                {
                    // When the buffer was missing, the freshly serialized bytes are returned
                    // directly; autoSerialize has already stored them as the buffer.
                    return autoSerialize();                    
                }
                catch (Exception e)
                {
                    logger.Debug(() =>"getDirectUnsafeArray: Unexpected exception caught: e = '{0}'", e.ToString());
                    throw new GridException(e);
                }
            }
            buffer.position(0);

            // The returned array may be the buffer's own backing storage, so writes to it change
            // this value.
            return XsByteBufferUtilsInternal.getDirectUnsafeArray(buffer);
        }

        /// <summary>
        /// getInputStream Method Implementation
        /// <see cref="ValueDataImpl:getInputStream" />
        /// </summary>
        /// <returns></returns>
        public override XsDataInputStream getInputStream()
        {
            
            XsDataInputStream dataInputStream;   
            try
            {
                if (buffer != null)
                {
                    buffer.position(0);
                    dataInputStream = XsDataStreamManagerImpl.instance.createInputStream(buffer);
                }
                else if (obj == null)
                {
                    dataInputStream = XsDataStreamManagerImpl.instance.createInputStream(StreamConstants.EMPTY_BYTE_ARRAY);
                }
                else
                {                    
                    // serialize value object using value data serializer                  
                    ValueSerializerPlugin valueDataSerializer = getValueDataSerializer();
                    if (logger.IsDebugEnabled)
                    {                          
                        logger.Debug(() => "getInputStream: serialize value object using '{0}'", valueDataSerializer.GetType().FullName);
                    }
                    // The pooled output stream is always returned in the finally block, even when
                    // serialization throws.
                    XsDataOutputStream stream = xsDataStreamPool.getOutputStream();

                    try
                    {
                        valueDataSerializer.serializeDataObject(ctx, obj, stream);
                        byte[] bytes = stream.toByteArray();
                        buffer = ctx.getByteBufferManager().wrap(bytes);
                        buffer.position(0);
                        dataInputStream = XsDataStreamManagerImpl.instance.createInputStream(bytes);

                    }
                    finally
                    {
                        xsDataStreamPool.returnOutputStream(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new GridException(ex.Message, ex);
            }
            return dataInputStream;
        }

        /// <summary>
        /// Serializes the object this ValueDataImpl references (this.obj) to set create and set this.buffer
        /// </summary>
        /// <returns>
        /// serialized bytes
        /// </returns>
        private byte[] autoSerialize()
        {
            XsDataOutputStream outputStream = null;
            try
            {
                outputStream = xsDataStreamPool.getOutputStream();
                ValueSerializerPlugin valueDataSerializer = getValueDataSerializer();

                // serialize value object using value data serializer
                
                if (logger.IsDebugEnabled)
                {
                    logger.Debug(() => "autoSerialize: serialize value object using '{0}'", valueDataSerializer.GetType().FullName);                    
                }
                valueDataSerializer.serializeDataObject(ctx, obj, outputStream);
                byte[] bytes = outputStream.toByteArray();
                buffer = ctx.getByteBufferManager().wrap(bytes);
                buffer.position(0);
                return bytes;
            }
            finally
            {
                xsDataStreamPool.returnOutputStream(outputStream);
            }
        }

        /// <summary>
        /// getPooledInputStream Method Implementation
        /// <see cref="ValueDataImpl:getPooledInputStream" />
        /// </summary>
        /// <returns></returns>
        public override XsDataInputStream getPooledInputStream()
        {
            XsDataInputStream dataInputStream = null;

            try
            {
                if (buffer != null)
                {
                    buffer.position(0);
                    // isHeap sees the buffer is not null here, so it never triggers serialization
                    // on this path.
                    if (!isHeap())
                        dataInputStream = xsDataStreamPool.getInputStream(buffer);
                    else
                        dataInputStream = xsDataStreamPool.getInputStream(XsByteBufferUtilsInternal.getDirectUnsafeArray(buffer));
                }
                else if (obj == null && buffer == null)
                {
                    dataInputStream = xsDataStreamPool.getInputStream(StreamConstants.EMPTY_BYTE_ARRAY);
                }
                else
                {
                    byte[] bytes = autoSerialize();

                    dataInputStream = xsDataStreamPool.getInputStream(bytes);
                }
            }
            catch (Exception e)
            {
                throw new GridException(e.Message, e);
            }

            return dataInputStream;
        }

        /// <summary>
        /// getObject Method Implementation
        /// <see cref="ValueDataImpl:getObject" />
        /// </summary>
        /// <returns></returns>
        public override T getObject<T>()
        {
            verifyContext();
            try
            {
                if (obj != null )
                {
                    return (T)obj;
                }
                if (buffer == null)
                {
                    return default(T);
                }

                ValueSerializerPlugin valueDataSerializer = getValueDataSerializer();
                if (logger.IsDebugEnabled)
                {                    
                    logger.Debug(() => "getObject: inflate value object using '{0}'", valueDataSerializer.GetType().FullName);
                }

                XsDataInputStream stream = null;
                try
                {
                    // Direct buffers are streamed in place; heap buffers are read through their
                    // byte array.
                    if (!isHeap())
                    {
                        buffer.position(0);
                        stream = xsDataStreamPool.getInputStream(buffer);
                    }
                    else
                        stream = xsDataStreamPool.getInputStream(XsByteBufferUtilsInternal.getDirectUnsafeArray(buffer));
                    // The inflated object is cached, so later calls return it without reading the
                    // buffer again.
                    obj = ((DataSerializer)valueDataSerializer).inflateDataObject<T>(ctx, stream);
                }
                finally
                {
                    // The stream goes back to the pool even when inflation throws.
                    if (stream != null)
                    {
                        xsDataStreamPool.returnInputStream(stream);
                    }
                }
                return (T) obj;
            }
            catch (Exception e)
            {
                throw new GridException(e.Message, e);
            }
        }

        /// <summary>
        /// getObject Method Implementation
        /// This method is internal use only to deliver the value without triggering payload conversion or
        /// data context checking.
        /// <see cref="ValueDataImpl:getObject" />
        /// </summary>
        /// <returns></returns>
        public T _getObject<T>()
        {
            return (T)obj;
        }

        /// <summary>
        /// getByteBuffer Method Implementation
        /// This method is internal use only to deliver the value without cloning the buffer or
        /// conversion.
        /// </summary>
        /// <returns></returns>
        public XsByteBuffer _getByteBuffer()
        {
            if (buffer != null) buffer.position(0);
            return buffer;
        }
       
        /// <summary>
        /// clone Method Implementation
        /// <see cref="ValueDataImpl:clone" />
        /// </summary>
        /// <returns></returns>
        public ValueDataImpl clone()
        {
         return null;   
        }

        /// <summary>
        /// getUserReadableSerializer Method Implementation
        /// </summary>
        /// <returns></returns>
        private UserReadable getUserReadableSerializer()
        {
            ValueSerializerPlugin valueDataSerializer = getValueDataSerializer();
            UserReadable serializer = valueDataSerializer as UserReadable;
            if (serializer != null)
            {
                return serializer;
            }
            return null;
        }

        /// <summary>
        /// getValueDataSerializer Method Implementation
        /// </summary>
        /// <returns></returns>
        private ValueSerializerPlugin getValueDataSerializer()
        {
            // A value with no context, such as the sizing value, has no serializer, so this
            // returns null.
            if (ctx == null) return null;
            return ctx.getSerializerAccessor().getMapSerializerPlugin().getValueSerializerPlugin();
        }

        /// <summary>
        /// ToString Method Implementation
        /// <see cref="ValueDataImpl:ToString" />
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            UserReadable serializer = getUserReadableSerializer();
            if (serializer == null)
            {
                return new StringBuilder().Append(CLASSNAME).Append(": 0x").Append(dataToString()).Append(", ctx=").Append(getContext())
                .ToString();
            }

            // The buffer's position is saved and restored so that logging does not disturb the
            // position seen by other readers.
            int position = 0;
            if (buffer != null)
            {
                position = buffer.position();
            }
            XsDataInputStream s = null;
            try
            {
                // When only obj is set, this call serializes it and caches the buffer as a side
                // effect of ToString.
                s = getPooledInputStream();

                return toUserReadableString(serializer.toStringDataObject(ctx, s));
            }
            catch (Exception e)
            {
                // A failure to format falls back to the plain hex form after the finally block
                // runs.
                logger.Debug(() => "ToString: Unexpected exception caught: e = '{0}'", e.ToString());
            }
            finally
            {
                if (buffer != null)
                {
                    buffer.position(position);
                }

                if (s != null)
                {
                    xsDataStreamPool.returnInputStream(s);
                }
            }
            return new StringBuilder().Append(CLASSNAME).Append(": 0x").Append(dataToString()).Append(", ctx=").Append(getContext())
                .ToString();
        }
                
        /// <summary>
        /// Wraps the text in braces with the class label; for example, "x" becomes "ValueDataImpl:
        /// {x}".
        /// </summary>
        public static String toUserReadableString(String s)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("ValueDataImpl: {").Append(s).Append("}");
            return sb.ToString();
        }

        // not to be used by customer code; it doesn't do anything except throw an exception.
        /// <summary>
        /// duplicateWithoutPin Method Implementation
        /// <see cref="ValueDataImpl:duplicateWithoutPin" />
        /// </summary>
        /// <exception cref="NotSupportedException">
        /// always thrown.
        /// </exception>
        /// <returns></returns>
        public SerializedEntryExtensions duplicateWithoutPin()
        {
            throw new NotSupportedException("duplicateWithoutPin for ValueDataImpl");
        }
    }
}
