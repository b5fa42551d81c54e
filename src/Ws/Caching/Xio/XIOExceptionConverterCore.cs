/*
 * Converts between exceptions and protobuf ExceptionMessage objects. convertToExceptionMessage
 * lets XIOExceptionConverter merge the exception chain into a builder. It also supplies a callback
 * that adds the colliding keys, serialized by the BaseMap, to optimistic-collision entries.
 * getCoreException hands the message to XIOExceptionConverter and ignores its grid and map name
 * arguments.
 */
using com.ibm.ws.xs.xio.protobuf;
using System;

using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Map;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    internal class XIOExceptionConverterCore
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "XIOExceptionConverterCore");

        /// <summary>
        /// A null exception yields null rather than an empty message.
        /// </summary>
        public static ExceptionMessage convertToExceptionMessage(BaseMap bm, Exception e)
        {
            if (e == null)
            {
                return null;
            }
            ExceptionMessage.Builder builder = ExceptionMessage.CreateBuilder();
            XIOExceptionConverter.mergeExceptionChainToBuilder(builder, e, delegate(
                ExceptionMessage.Builder eBldr,
                Exception exception
                )
            {
                // Only entries typed OPTIMISTIC_COLLISION receive keys. The exception must then be
                // an OptimisticCollisionException, or the cast throws.
                if (eBldr.ExceptionType == ExceptionMessage.Types.ExceptionType.OPTIMISTIC_COLLISION)
                {
                    OptimisticCollisionException oce = (OptimisticCollisionException)exception;
                    Object key = oce.getKey();
                    // An object[] key is treated as several keys, each added as its own ByteString
                    // in array order. Any other key is serialized as one.
                    if (key is object[])
                    {
                        Object[] keys = (Object[])key;
                        for (int i = 0; i < keys.Length; i++)
                        {
                            byte[] bytes = bm.objectToBytes(keys[i], CopyToBytesType.KEY);
                            Google.ProtocolBuffers.ByteString byteString =
                                Google.ProtocolBuffers.ByteString.CopyFrom(bytes);
                            eBldr.AddKey(byteString);
                        }
                    }
                    else
                    {
                        byte[] bytes = bm.objectToBytes(key, CopyToBytesType.KEY);
                        Google.ProtocolBuffers.ByteString byteString = Google.ProtocolBuffers.ByteString.CopyFrom(bytes);
                        eBldr.AddKey(byteString);
                    }
                }
            });

            // Build runs only after the whole chain and all keys have been merged into the
            // builder.
            return builder.Build();

        }

        public static Exception getCoreException(ExceptionMessage em, ObjectGrid og, String mapName)
        {
            return XIOExceptionConverter.ConvertExceptionMessageToException(em);
        }

    }
}
