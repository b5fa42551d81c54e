/*
 * Turns a client RequestSystemEvent into protobuf request data for sending to a shard. The base
 * constructor creates the builders, keeps the event and copies the event's fields into the
 * RequestEventData builder. Most getters then read from that builder, while the epoch, version,
 * routing and shard getters read the event's context directly. Subclasses supply getMessage; the
 * dynamic-map subclass wraps the request data in a DynamicMapRequestMessage and builds it on
 * demand.
 */
using System;
using System.Collections.Generic;
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Logging;
using Google.ProtocolBuffers;
using IBM.VeltaNor.Caching;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    abstract class XsProtobufClientShardReqCtx : XsShardRequestContext, XsProtobufShardRequestAdapter,
                XsRequestSystemEventAdapter
    {
        static private readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "XsProtobufClientShardReqCtx");

        /// <summary>
        /// The per-request information
        /// </summary>
        protected RequestEventData.Builder requestEventData;

        /// <summary>
        /// The contextual information
        /// </summary>
        protected RequestResponseContext.Builder contextData;
        protected RequestSystemEvent tg;

        public abstract IMessage getMessage();

        /// <summary>
        /// The event is stored before deflateToProtobuf runs, because that method reads every value
        /// from it.
        /// </summary>
        protected XsProtobufClientShardReqCtx(RequestSystemEvent reqEvent, String partitionName, String mapSetName) : base()
        {
            requestEventData = RequestEventData.CreateBuilder();
            // This builder is replaced inside deflateToProtobuf by one converted from the event's
            // context.
            contextData = RequestResponseContext.CreateBuilder();
            tg = reqEvent;
            deflateToProtobuf(partitionName, mapSetName);
        }

        public RequestEventData.Builder getBuilder() {
            return requestEventData;
        }

        public virtual RequestSystemEvent getEvent() {
	        return tg;
        }

        public String getMapName()
        {
            return requestEventData.MapName;
        }

        public String getMapSetName()
        {
            return requestEventData.MapSetName;
        }

        public int getMessageType()
        {
            return requestEventData.MessageType;
        }

        public short getMessageVersion()
        {
            return (short)requestEventData.MessageVersion;
        }

        public String getObjectGridName()
        {
            return requestEventData.ObjectGridName;
        }

        public int getOperationType()
        {
            return requestEventData.OperationType;
        }

        public String getPartitionName()
        {
            return requestEventData.PartitionName;
        }

        public String getSelectedTarget()
        {
            return contextData.SelectedTarget;
        }

        public int getSessionTimeout()
        {
            return (int)requestEventData.SessionTimeout;
        }

        public XID getXID()
        {
            return requestEventData.TranXid;
        }

        public String getZoneName()
        {
            return requestEventData.ZoneName;
        }

        public bool isClientLoad()
        {
            return requestEventData.IsClientLoad;
        }

        public virtual bool isInitialReadWriteOperation()
        {
            return requestEventData.IsInitialReadWriteOperation;
        }

        public bool isReadOnly()
        {
            return contextData.IsReadOnly;
        }

        public bool isReadWriteTransaction()
        {
            return requestEventData.IsReadWriteTransaction;
        }

        /// <summary>
        /// Optional names that are null are skipped, so those fields stay unset instead of being
        /// given a null.
        /// </summary>
        private void deflateToProtobuf(String partitionName, String mapSetName)
        {
            if (partitionName != null)
            {
	            requestEventData.SetPartitionName(partitionName);
            }
            if (mapSetName != null)
            {
	            requestEventData.SetMapSetName(mapSetName);
            }
            // The zone is always set to "DefaultZone", whatever the event holds.
            requestEventData.SetZoneName("DefaultZone");
            if (tg.getMapName() != null)
            {
	            requestEventData.SetMapName(tg.getMapName());
            }
            requestEventData.SetObjectGridName(tg.getObjectGridName());
            requestEventData.SetMessageVersion(tg.getMessageVersion());
            requestEventData.SetMessageType(tg.getMessageType());
            requestEventData.SetOperationType(tg.getOperationType());
            requestEventData.SetIsReadWriteTransaction(tg.getReadWriteTransaction());
            requestEventData.SetIsInitialReadWriteOperation(tg.getInitialReadWriteOperation());
            requestEventData.SetSessionTimeout(tg.getSessionTimeout());
            // The transaction id is converted with a cast to XidImpl, so the event must carry that
            // implementation.
            requestEventData.SetTranXid(((XidImpl)tg.getXid()).getXioXid());

            ObjectGridOrbContextData gandata = tg.getContext();
            // The converted builder replaces the one made in the constructor, so isReadOnly and
            // getSelectedTarget read this converted data.
            contextData = XSConvert.objectGridOrbContextDataToProto(gandata);

            // The shard reference is optional; without one, the shard field is left unset.
            if (gandata.getShardReference() != null)
            {
	            requestEventData.SetShard((XIORef)gandata.getShardReference().getRef());
            }
            requestEventData.SetContext(contextData);
            requestEventData.SetMdEpoch(tg.getGridMDEpoch());
            requestEventData.SetIsClientLoad(tg.isClientLoad());
        }


        /**
         * Get the epoch for the request
         * 
         * @return
         */
        public long getEpoch()
        {
            // Read from the event each time, not from the builder.
            return tg.getEpoch();
        }

        /**
         * The version supported by the catalog service server for this request
         * Since its a one way, this information will be sent to back only if the 
         * request or response is client aware.
         * @return
         */
        public byte getVersion()
        {
            // This getter and the routing, client UUID and shard getters below read the event's
            // current context, not the values copied into the builder.
            return tg.getContext().getVersion();
        }

        public IReplicationGroupInfo getReplicationGroupInfo()
        {
            return tg.getContext().getNewRoutingTable();
        }

        public IList<IReplicationGroupInfo> getReplicationGroupInfos()
        {
            return tg.getContext().getRoutingUpdateList();
        }

        public IRoutingTags getRoutingTags()
        {
            return tg.getContext().getRoutingTags();
        }

        public UUID getClientUUID()
        {
            return tg.getContext().getClientUUID();
        }

        public IShard getShard()
        {
            return tg.getContext().getShardReference();
        }
    }

    /// <summary>
    /// Protobuf version of ClientShardRequestContext
    /// </summary>

    class XsProtobufClientDynamicMapShardReqCtx : XsProtobufClientShardReqCtx
    {
        private DynamicMapRequestMessage.Builder builder;

        private XsByteBuffer[] chunks;

        /// <summary>
        /// Passes the event to the base constructor, which fills requestEventData before the
        /// message builder below is created.
        /// </summary>
        public XsProtobufClientDynamicMapShardReqCtx(DynamicMapRequestEvent reqEvent, String partitionName, String mapSetName)
                : base(reqEvent, partitionName, mapSetName)
        {
            builder = DynamicMapRequestMessage.CreateBuilder();
            // Attaches the request data filled in by the base constructor to the dynamic-map
            // message.
            builder.SetRequestEventData(requestEventData);		
            // Starts as an empty array, so getChunks never returns null.
            chunks = new XsByteBuffer[0];
        }

        /// <summary>
        /// Builds a new message from the builder on each call.
        /// </summary>
        public override IMessage getMessage()
        {
            return builder.Build();
        }


        public XsByteBuffer[] getChunks()
        {
            return chunks;
        }
    }
}
