/*
 * Turns a decoded protobuf response into client-side response state. The abstract base wraps
 * ResponseEventData, reading its optional fields with -1 or null defaults, and post_init copies
 * the forwarding flag, metadata epoch, quiesce flag, context and any server exception onto the
 * ResponseSystemEvent that a subclass builds. The get-response subclass first fills its data list
 * from the message chunks, then builds a ClientGetResponseSystemEvent, and only then calls
 * post_init, so the event exists before post_init reads it. XDFHelper sets up the two XDF system
 * maps, giving each pessimistic locking and an XDF serializer plugin, and can register such a
 * plugin on any backing map.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Serializer;


using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Subclasses must assign responseEvent before calling post_init. getException also reads
    /// responseEvent when the response carries an exception, so it depends on the same order.
    /// </summary>
    abstract class XsProtobufClientShardRespCtx : XsShardResponseContext
    {
        static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Transaction", "XsProtobufClientShardRespCtx");

        protected readonly ObjectGrid og;
        protected ResponseEventData responseEventData;
        protected RequestResponseContext contextData;
        /// <summary>
        /// Stays null until a subclass constructor creates its concrete event.
        /// </summary>
        protected ResponseSystemEvent responseEvent = null;

        protected XsProtobufClientShardRespCtx(ObjectGrid og, ResponseEventData responseEventData)
        {
            this.og = og;
            this.responseEventData = responseEventData;
            // The protobuf context is taken once here; post_init later converts it into
            // ObjectGridOrbContextData.
            this.contextData = responseEventData.Context;
        }

        public ResponseSystemEvent getEvent()
        {
            return responseEvent;
        }

        public int getClientEventType()
        {
            // Optional protobuf fields are checked through their Has flags: an absent client event
            // type reads as -1, and absent strings read as null.
            return (responseEventData.HasClientEventType == true) ? responseEventData.ClientEventType : -1;
        }

        public string getMapName()
        {
            return (responseEventData.HasMapName == true) ? responseEventData.MapName : null;
        }

        public int getMessageType()
        {
            return responseEventData.MessageType;
        }

        public int getMessageVersion()
        {
            return responseEventData.MessageVersion;
        }

        public bool getQuiesce()
        {
            return responseEventData.Quiesce;
        }

        public bool getResult()
        {
            return responseEventData.Result;
        }

        public string getRgmID()
        {
            return (responseEventData.HasRgmID == true) ? responseEventData.RgmID : null;
        }

        public bool isCompressed()
        {
            return responseEventData.IsCompressed;
        }

        public bool isForwardResponse()
        {
            return responseEventData.IsForwardResponse;
        }

        /// <summary>
        /// Map a Core Exception to a Client Exception if needed
        /// </summary>
        public Exception getException()
        {
            // Any failure while converting the server exception is rethrown as
            // ObjectGridXIOException, with the original kept as the inner exception.
            try
            {
                Exception exception = null;
                // Without a ResultException the method returns null, meaning the server reported
                // no error.
                if (responseEventData.HasResultException == true)
                    exception = XIOExceptionConverterCore.getCoreException(responseEventData.ResultException, this.og, responseEvent.getMapName());

                return exception;
            }
            catch (Exception e)
            {
                ObjectGridXIOException oe = new ObjectGridXIOException("An exception was received from the server, but it could not be processed from the Exception message. " + e, e);
                throw oe;
            }
        }

        public void post_init()
        {
            // Guards the required order: calling post_init before a subclass has built its event
            // raises this exception.
            if (responseEvent == null)
                throw new ObjectGridXIOException("The ResponseSystemEvent was not initialized and cannot complete the post_init(). Response context not set");

            responseEvent.setForwardReponse(responseEventData.IsForwardResponse);
            responseEvent.setGridMDEpoch(responseEventData.MdEpoch);
            responseEvent.setQuiesce(responseEventData.Quiesce);
            // The shard wrapper is passed only when the response names a shard; otherwise null is
            // passed.
            ObjectGridOrbContextData ctxData = XSConvert.protoToObjectGridOrbContextData(contextData,
                responseEventData.HasShard ? new XIORemoteShardImpl(responseEventData.Shard) : null);
            responseEvent.setContext(ctxData);

            Exception ex = null;
            if (responseEventData.HasResultException == true)
            {
                try
                {
                    ex = XIOExceptionConverterCore.getCoreException(responseEventData.ResultException, this.og, responseEvent.getMapName());
                }
                catch (Exception e)
                {
                    ObjectGridXIOException oe = new ObjectGridXIOException("An exception was received from the server, but it could not be processed from the Exception message. " + responseEventData.ResultException, e);
                    throw oe;
                }
            }

            // A converted server exception sets the transaction result to false and attaches the
            // exception. With no exception, the result given to the event at construction is left
            // unchanged.
            if (ex != null)
            {
                responseEvent.setTransactionResult(false);
                responseEvent.setThrowable(ex);
            }
        }
    }

    /// <summary>
    /// GetMap response helper
    /// </summary>
    sealed class XsProtobufClientGetShardRespCtx : XsProtobufClientShardRespCtx
    {
        static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "XsProtobufClientGetShardRespCtx");

        IList dataList;
        GetResponseMessage grm;

        public XsProtobufClientGetShardRespCtx(GetResponseMessage grm, ObjectGrid og, BaseMap baseMap, MessageInfo responseMessageInfo)
            : base(og, grm.ResponseEventData)
        {
            this.grm = grm;
            // dataList must be filled before the event is constructed, because it is passed into
            // the event's constructor.
            inflateFromProtobuf(baseMap, responseMessageInfo);

         
            // When the response has no lock results, lockResults stays null rather than becoming
            // an empty list.
            int lockCount = grm.LockResultsCount;
            IList<bool> lockResults = null;
            if (lockCount > 0)
            {
                lockResults = grm.LockResultsList;
            }

            responseEvent = new ClientGetResponseSystemEvent(
                (short)responseEventData.MessageVersion,
                og.getName(),
                responseEventData.MapName,
                responseEventData.RgmID,
                responseEventData.Quiesce,
                responseEventData.Result,
                null,
                responseEventData.MessageType,
                dataList,
                null,
                grm.ShadowMapName, lockResults);

            // post_init runs last, after responseEvent is assigned, as the base class requires.
            post_init();
        }

        public IList getDataList()
        {
            return dataList;
        }

        public string getShadowMapName()
        {
            return grm.ShadowMapName;
        }

        private void inflateFromProtobuf(BaseMap baseMap, MessageInfo responseMessageInfo)
        {
            // Each found entry consumes the next message chunk in order, while a not-found entry
            // consumes none and gets the KEY_NOT_FOUND marker. For example, found, missing, found
            // reads chunks 0 and 1 and gives [bytes0, KEY_NOT_FOUND, bytes1].
            int responseKeysCount = grm.DataCount;
            if (responseKeysCount > 0)
            {
                XsByteBuffer[] messageChunks = responseMessageInfo.GetChunks();
                int chunkIndex = 0;
                dataList = new ArrayList();

                IList<DataContext> datalist = grm.DataList;
                for (int i = 0; i < responseKeysCount; i++)
                {
                    DataContext dataCtx = datalist[i];
                    if (dataCtx.IsFound == true)
                    {
                        XsByteBuffer chunk = messageChunks[chunkIndex];
                        // Copies the chunk's bytes from its current position up to its limit,
                        // which also advances the chunk's position.
                        int length = chunk.remaining();
                        byte[] val = new byte[length];
                        chunk.get(val, 0, length);
                        chunkIndex++;
                        dataList.Add(val);
                    }                   
                    else
                    {                       
                        dataList.Add(LoaderConstants.KEY_NOT_FOUND);
                    }
                }
            }
            else if (responseKeysCount == 0)
            {
                // A response with zero data entries still gets an empty, non-null list.
                dataList = new ArrayList(responseKeysCount);
            }
        }
    }
}

namespace IBM.Ws.Caching.Xio
{
    class XDFHelper
    {
        public const int CLASS_CACHE_MAP_INDEX = 0;
        public const int ID_CACHE_MAP_INDEX = 1;


        public static bool isXDFEnabled(String domainName)
        {
            // Every domain name is reported as XDF-enabled, whatever its value.
            return true;
        }


        public static void createXDFInternalSystemMaps(ObjectGridImpl objectGrid, int ivObjectGridType)
        {
            BaseMap internalMap = objectGrid.getBaseMap(Constants.XDF_CLASS_DEFINITION_CACHE_MAP);
            BaseMap idMap = objectGrid.getBaseMap(Constants.XDF_DESCRIPTOR_CACHE_MAP);
            // Both maps are configured only when the class-definition map exists. Each map gets
            // its own plugin instance, built over the grid's shared serializer factory.
            if (internalMap != null)
            {
                internalMap.setLockStrategy(LockStrategy.PESSIMISTIC);
                SerializerFactory factory = objectGrid.getSerializerFactory();
                XDFMapSerializerPlugin plugin = new XDFMapSerializerPlugin(factory);
                internalMap.getSerializerAccessor().registerMapSerializerPlugin(plugin);

                idMap.setLockStrategy(LockStrategy.PESSIMISTIC);
                XDFMapSerializerPlugin idPlugin = new XDFMapSerializerPlugin(factory);
                idMap.getSerializerAccessor().registerMapSerializerPlugin(idPlugin);
            }
        }

        /// <summary>
        /// Sets the XDF Plugin on a map for use by this Domain
        /// </summary>
        /// <param name="bmap"></param>
        public static void createAndRegisterMapPlugin(BackingMap bmap)
        {
            BaseMap baseMap = (BaseMap)bmap;
           
            SerializerFactory factory = ((ObjectGridImpl)baseMap.getObjectGrid()).getSerializerFactory();

            XDFMapSerializerPlugin plugin = new XDFMapSerializerPlugin(factory);
            plugin.setSerializerFactory(factory);
            // Any plugin already on the map is unregistered first, so the new XDF plugin replaces
            // it.
            if (baseMap.getSerializerAccessor().getMapSerializerPlugin() != null)
                baseMap.getSerializerAccessor().unregisterMapSerializerPlugin();
            baseMap.getSerializerAccessor().registerMapSerializerPlugin(plugin);
        }

        public static void createBackingMapConfiguration(ObjectGridConfiguration objectGridConfig)
        {
            IBackingMapConfiguration bmc =
                InternalConfigFactory.createBackingMapConfiguration(Constants.XDF_CLASS_DEFINITION_CACHE_MAP, true);
            // Both configurations get the same creation flag and SYSTEM metadata and are added to
            // the grid configuration. They match the two maps that createXDFInternalSystemMaps
            // later configures.
            bmc.setConfigMetadata(ConfigMetadata.SYSTEM, false);
            objectGridConfig.addBackingMapConfiguration(bmc);

            bmc = InternalConfigFactory.createBackingMapConfiguration(Constants.XDF_DESCRIPTOR_CACHE_MAP, true);
            bmc.setConfigMetadata(ConfigMetadata.SYSTEM, false);
            objectGridConfig.addBackingMapConfiguration(bmc);
        }
    }
}
