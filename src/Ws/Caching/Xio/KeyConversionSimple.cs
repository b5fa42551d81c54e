/*
 * Converts cache keys between object form and serialized byte form, using the key serializer
 * plugin reached through the caller's DataObjectContext. getInternalKey decides whether a key
 * needs serializing and hands that work to convertPOJOToKey, while getExternalKey inflates stored
 * bytes through convertKeyBytesToPOJO. Both converters borrow streams from one static shared pool
 * and hand them back in finally blocks.
 */
using System;
using System.IO;
using System.Reflection;

using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Xio.Plugins.Io;
using IBM.VeltaNor.Caching;

namespace IBM.Ws.Caching.Xio
{
    class KeyConversionSimple : KeyConversion
    {
        /// <summary>
        /// The logger
        /// </summary>
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "KeyConversionSimple");
        /// <summary>
        /// Set once by the static initializer, this class name appears only in debug log text.
        /// </summary>
        private static readonly string classname = MethodBase.GetCurrentMethod().ReflectedType.Name;

        /// <summary>
        /// Only the key type in this config is read, to decide whether getInternalKey serializes at
        /// all.
        /// </summary>
        private KeyConfig config;

        private static readonly XsDataStreamPool xsDataStreamPool = XsDataStreamPool.getInstance();

        public KeyConversionSimple(KeyConfig config)
        {
            this.config = config;
        }

        /// <summary>
        /// No per-instance cache is kept, so there is nothing to reset.
        /// </summary>
        public void clear() { }

        public object getExternalKey(DataObjectContext ctx, byte[] data)
        {
            return convertKeyBytesToPOJO<object>(ctx, data);
        }

        public object getInternalKey(DataObjectContext ctx, object keyIn)
        {
            if (keyIn == null)
            {
                return null;
            }

            // Keys are serialized only for byte-typed key configs; any other key type passes
            // through as the caller's own object.
            if (!config.getKeyType().isBytes())
            {
                /* don't convert key */
                return keyIn;
            }

            // An object that is already a Key is returned as is rather than being serialized a
            // second time.
            if (keyIn is Key)
            {
                /* don't convert key */
                return keyIn;
            }

            SerializedKey serkey = convertPOJOToKey(ctx, keyIn);

            return serkey;
        }

        public static object convertKeyBytesToPOJO<TValue>(DataObjectContext ctx, byte[] data)
        {
            object returnedKey = null;
            XsDataInputStream inputStream = null;

            try
            {
                // The pooled input stream reads over data and goes back to the pool in finally,
                // even when inflation throws.
                inputStream = xsDataStreamPool.getInputStream(data);
                KeySerializerPlugin serializerPlugin = ctx.getSerializerAccessor().getMapSerializerPlugin().getKeySerializerPlugin();
                if (logger.IsDebugEnabled)
                    logger.Debug(
                    () => { return "KeyConversionBase.convertKeyToBytesInternal(): serialize key object using " + classname; }
                   );

                returnedKey = serializerPlugin.inflateDataObject<TValue>(ctx, inputStream);
            }
            catch (IOException e)
            {
                logger.Debug("FFDC exception: {0}", e);
                logger.Warn(new MessageKey("GENERAL_EXCEPTION_WARNING_CWOBJ0006"), e);
                // Only IOException is logged and wrapped in GridException; other exceptions
                // propagate unchanged.
                throw new GridException(e);
            }
            finally
            {
                xsDataStreamPool.returnInputStream(inputStream);
            }

            return returnedKey;
        }

        public static SerializedKey convertPOJOToKey(DataObjectContext ctx, Object key)
        {
            byte[] keyData = null;
            XsDataOutputStream stream = null;
            try
            {
                stream = xsDataStreamPool.getOutputStream();
                KeySerializerPlugin serializerPlugin = ctx.getSerializerAccessor().getMapSerializerPlugin().getKeySerializerPlugin();

                if (logger.IsDebugEnabled)
                    logger.Debug(() => { return "KeyConversionBase.convertKeyToBytesInternal(): serialize key object using " + classname; }
                   );

                serializerPlugin.serializeDataObject(ctx, key, stream);

                // The bytes are copied out here because the finally block returns the stream to
                // the pool afterwards.
                keyData = stream.toByteArray();
            }
            catch (IOException e)
            {
                logger.Debug("FFDC exception: {0}", e);
                logger.Warn(new MessageKey("GENERAL_EXCEPTION_WARNING_CWOBJ0006"), e);
                throw new GridException(e);
            }
            finally
            {
                if (stream != null)
                {
                    xsDataStreamPool.returnOutputStream(stream);
                }
            }

            // The key factory must implement DataObjectKeyFactoryExtensions, or this cast throws;
            // createKey gets both the bytes and the original key object.
            return ((DataObjectKeyFactoryExtensions)ctx.getKeyFactory()).createKey(keyData, key);
        }
    }
}
