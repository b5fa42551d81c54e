/*
 * Computes hash codes for cache keys that are serialized with XDF, adding key hashing to the
 * shared XDF serializer base. hashCode folds the raw key bytes. getPartitionHashCode reads a
 * serialized key's type id, then either combines the hash codes of the partition-key fields or
 * asks the type's serializer. getPartitionHashCodeFromObject hashes small integral keys straight
 * from their value; every other key is serialized through serializeDataObject into pooled streams
 * and routed through getPartitionHashCode. The backing map must be set before a non-integral key
 * is hashed, because the serializer context is taken from it.
 */
using System;
using System.Text;

using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Xio.Plugins.Io;

namespace IBM.Ws.Caching.Xio
{
    class XDFKeySerializerPlugin : XDFSerializerPlugin, KeySerializerPlugin,
        KeyDataSerializer, BackingMapPlugin, Initializable, Destroyable, Partitionable, IdentifiableSerializer, UserReadable, DataSerializer
    {

        static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xdf", "XDFKeySerializerPlugin");

        /// <summary>
        /// Shared by all instances; each stream taken from it below is handed back in a finally
        /// block.
        /// </summary>
        static readonly XsDataStreamPool xsDataStreamPool = XsDataStreamPool.getInstance();
        public XDFKeySerializerPlugin(SerializerFactory serializerFactory)
            : base(serializerFactory)
        {
        }

        //helper method for XDF, pursuant to the interface;
        //this is a very primitive implementation, any suggestions welcome!
        public int hashCode(DataObjectContext ctx, XsDataInputStream dataObjectInput)
        {
            // Folds every byte as a signed value with multiplier 31, starting from 1; the sbyte
            // cast makes bytes above 0x7F negative, so bytes 0x01 and 0xFF give 1, then 31*1+1 =
            // 32, then 31*32-1 = 991.
            int hc = 1;
            byte[] objectBytes = dataObjectInput.toByteArray();
            foreach (byte b in objectBytes)
            {
                sbyte sb = (sbyte)b;
                hc = 31 * hc + sb;
            }
            return hc;
        }

        public int getPartitionHashCode(DataObjectContext ctx, XsDataInputStream dataObjectInput)
        {
            PartitionContext partitionContext = XDFContextHelper.getPartitionContext(ctx, dataObjectInput);
            XDFDescriptor desc = null;
            int hashCode;
            XDFQueryPlan queryPlan = null;
            try
            {
                // readTypeId fills typeId and domainHashCode, which together select the
                // descriptor; an unknown pair ends in the XDFError below.
                partitionContext.readTypeId();
                desc = serializerFactory.getDescriptorFromID(partitionContext.typeId, partitionContext.domainHashCode);

                if (desc != null)
                {
                    // Types with a partition key annotation hash only their partition-key fields,
                    // located through the descriptor's query plan; other types are hashed whole by
                    // their serializer.
                    if (desc.hasPartitionKeyAnnotation())
                    {
                        queryPlan = desc.getPartitionInfo().getQueryPlan();
                        partitionContext.setQueryPlan(queryPlan);
                        partitionContext.collectHashCodes(desc);
                        int[] hashCodes = partitionContext.getHashCodes();

                        // One field's hash is used unchanged; several are combined in order as h =
                        // h*13 + next, so codes {2, 5} give 0*13+2 = 2, then 2*13+5 = 31.
                        if (hashCodes.Length == 1)
                        {
                            hashCode = hashCodes[0];
                        }
                        else
                        {
                            hashCode = 0;
                            for (int i = 0; i < hashCodes.Length; i++)
                            {
                                hashCode = hashCode * 13 + hashCodes[i];
                            }
                        }
                    }
                    else
                    {
                        hashCode = desc.Serializer.hashCode(partitionContext);
                    }
                }
                else
                {
                    throw new XDFError("Unrecognized type " + partitionContext.typeId + "(" + partitionContext.domainHashCode + ")");
                }
            }

            catch (Exception e)
            {
                // handleRuntimeException returns null for GridException and
                // GridServerRuntimeException, which are then rethrown unchanged with their stack;
                // any other exception comes back wrapped in a new GridException, and that wrapper
                // is thrown.
                Exception ex = handleRuntimeException(e, new Object[] { dataObjectInput, desc, partitionContext, queryPlan, serializerFactory });
                if (ex != null)
                {
                    throw ex;
                }
                else
                {
                    throw;
                }
            }

            finally
            {
                XDFContextHelper.returnPartitionContext(partitionContext);

            }

            return hashCode;
        }


        public int getPartitionHashCodeFromObject(Object key, bool checkPartitionableKey)
        {
            // A SerializedKey is replaced by its cached live object when it has one; otherwise the
            // original stays, which later sends it down the serialized-stream branch.
            Object originalKey = key;
            if (key is SerializedKey)
            {
                key = ((SerializedKeyExtensions)key).getCachedObject();
                if (key == null)
                {
                    key = originalKey;
                }

            }

            int hashCode;

            // Integral types that fit in a signed 32-bit value hash to that value, so (short)-7
            // gives -7.
            if (key is int || key is System.Int16 || key is System.Byte || key is System.UInt16 || key is System.SByte)
            {
                hashCode = System.Convert.ToInt32(key);
            }

            else if (key is long || key is System.UInt32 || key is System.UInt64)
            {
                // long, UInt32 and UInt64 become an unsigned 64-bit value whose high half is XORed
                // into its low half before the int cast keeps the low 32 bits; 5 gives 5, and
                // 0x100000002 gives 0x100000003, whose low 32 bits are 3.
                byte[] byteArr;
                UInt64 val1;
                if (key is long)
                {
                    // A long's bytes are reread as UInt64 so the shift below fills with zeros
                    // instead of copying the sign bit.
                    byteArr = System.BitConverter.GetBytes((long)key);
                    val1 = System.BitConverter.ToUInt64(byteArr,0);
                }
                else if (key is System.UInt32)
                {
                    val1 = (System.UInt32)key;
                }
                else
                {
                    val1 = (System.UInt64)key;
                }

                hashCode = (int)(val1 ^ (val1 >> 32));
            }


            else
            {


                // Every other key type needs the backing map's serializer context, so
                // setBackingMap must have been called first.
                DataObjectContext dataObjectContext = ((BackingMapExtensions)this.getBackingMap()).getSerializerContext();

                // serialize
                if (originalKey is SerializedKey)
                {
                    // An already serialized key is hashed from its own pooled input stream without
                    // being serialized again.
                    hashCode = getPartitionHashCode(dataObjectContext, ((SerializedKeyExtensions)originalKey).getPooledInputStream());

                }
                else
                {
                    XsDataOutputStream dataOutputStream = null;
                    try
                    {
                        dataOutputStream = xsDataStreamPool.getOutputStream();
                        serializeDataObject(dataObjectContext, key, dataOutputStream);
                        XsDataInputStream dataInputStream = null;
                        try
                        {
                            XsByteArrayInlineOutputStream inlineOutputStream = dataOutputStream as XsByteArrayInlineOutputStream;
                            if (inlineOutputStream != null)
                            {
                                // An inline output stream passes its buffer and position()
                                // directly to the new input stream; any other stream is read
                                // through toByteArray.
                                dataInputStream = xsDataStreamPool.getInputStream(inlineOutputStream.getUnsafeBytes(), inlineOutputStream.position());
                            }
                            else
                            {
                                dataInputStream = xsDataStreamPool.getInputStream(dataOutputStream.toByteArray());
                            }
                            //serializedKey should be null for this signature
                            hashCode = getPartitionHashCode(dataObjectContext, dataInputStream);
                        }
                        finally
                        {
                            // The inner finally returns the input stream before the outer one
                            // returns the output stream whose buffer it may have been built on.
                            if (dataInputStream != null)
                            {
                                xsDataStreamPool.returnInputStream(dataInputStream);
                            }
                        }
                    }
                    finally
                    {
                        if (dataOutputStream != null)
                        {
                            xsDataStreamPool.returnOutputStream(dataOutputStream);
                        }
                    }
                    
                }
            }

            return hashCode;
        }
    }
}
