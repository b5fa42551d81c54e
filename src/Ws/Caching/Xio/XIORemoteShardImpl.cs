using System;

using IBM.Ws.Caching.Logging;

using com.ibm.ws.xs.xio.protobuf;
using IBM.VeltaNor.Caching;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Client proxy for a remote shard; each call is one blocking request and response over XIO.
    /// </summary>
    class XIORemoteShardImpl : IShard
    {
        private static readonly ClientLogger LOGGER =
            ClientLogger.GetClientLogger(
            "Client.Xio",
                "XIORemoteShardImpl");

        private ActorRef shardRef;

        /// <summary>
        /// When null, requests are built through the global MessageInfoFactory instead of a
        /// handler.
        /// </summary>
        private XIOServiceMessageHandler messageHandler;

        public XIORemoteShardImpl(XIORef shardXIORef)
        {
            init(shardXIORef);
        }

        public XIORemoteShardImpl(XIORef shardXIORef,
            XIOServiceMessageHandler serviceMessageHandler)
        {
            messageHandler = serviceMessageHandler;
            init(shardXIORef);
        }

        private void init(XIORef shardXIORef)
        {
            // A ref without an endpoint cannot be routed to, so construction fails early.
            if (!shardXIORef.HasEndpointId)
            {
                throw new GridException(new ArgumentException(
                    "Initialized remote shard" +
                    " without an endpoint in XIO registry."));
            }
            this.shardRef = ActorRefFactory.GetActorRef(shardXIORef);
        }


        public IReplicationGroupInfo getReplicationGroupInfo()
        {
            GetReplicationGroupInfoRequest req = GetReplicationGroupInfoRequest.DefaultInstance;
            MessageInfo messageInfo = (messageHandler == null) ?
                MessageInfoFactory.GetInstance().CreateMessageInfo(req) : messageHandler.createMessageInfo(req);
            Future future = shardRef.Ask(messageInfo);
            GetReplicationGroupInfoResponse resp =
                (GetReplicationGroupInfoResponse)future.Get().GetMessage();
            return new XIOReplicationGroupInfoImpl(resp.ReplicationGroupInfo);
        }

        public IRoutingTags getIRoutingTags()
        {
            GetIRoutingTagsRequest req = GetIRoutingTagsRequest.DefaultInstance;
            MessageInfo messageInfo = (messageHandler == null) ?
                MessageInfoFactory.GetInstance().CreateMessageInfo(req) : messageHandler.createMessageInfo(req);
            Future future = shardRef.Ask(messageInfo);
            GetIRoutingTagsResponse resp =
                (GetIRoutingTagsResponse)future.Get().GetMessage();
            // convert the protobuf RoutingTags object to an IRoutingTags object
            return XSConvert.protoToAbstractRoutingTags(resp.RoutingTags);
        }

        /// <summary>
        /// Gets the shard type
        /// </summary>
        /// <returns>Shard type</returns>
        public String getType()
        {
            GetShardTypeRequest req = GetShardTypeRequest.DefaultInstance;
            MessageInfo messageInfo = (messageHandler == null) ?
                MessageInfoFactory.GetInstance().CreateMessageInfo(req) : messageHandler.createMessageInfo(req);
            Future future = shardRef.Ask(messageInfo);
            try
            {
                GetShardTypeResponse resp = (GetShardTypeResponse)future.Get().GetMessage();
                return resp.ShardType;
            }
            catch (ObjectGridXIOException e)
            {//We need to use GridException in the internal API
                throw new GridException(e);
            }
        }

        /// <summary>
        /// Checks if the container is available
        /// </summary>
        /// <returns>Container availability</returns>
        public bool isContainerAvailable()
        {
            IsContainerAvailableRequest req = IsContainerAvailableRequest.DefaultInstance;
            MessageInfo messageInfo = (messageHandler == null) ?
                MessageInfoFactory.GetInstance().CreateMessageInfo(req) : messageHandler.createMessageInfo(req);
            Future future = shardRef.Ask(messageInfo);
            try
            {
                IsContainerAvailableResponse resp = (IsContainerAvailableResponse)future.Get().GetMessage();
                return resp.IsAvailable;
            }
            catch (ObjectGridXIOException e)
            {//We need to use GridException in the internal API
                throw new GridException(e);
            }
        }

        /// <summary>
        /// Get the availability state
        /// </summary>
        /// <returns>Availability state</returns>
        public string getAvailabilityState()
        {
            GetAvailabilityStateRequest req = GetAvailabilityStateRequest.DefaultInstance;
            MessageInfo messageInfo = (messageHandler == null) ?
                MessageInfoFactory.GetInstance().CreateMessageInfo(req) : messageHandler.createMessageInfo(req);
            Future future = shardRef.Ask(messageInfo);
            try
            {
                GetAvailabilityStateResponse resp = (GetAvailabilityStateResponse)future.Get().GetMessage();
                return resp.AvailabilityState;
            }
            catch (ObjectGridXIOException e)
            {//We need to use GridException in the internal API
                throw new GridException(e);
            }
        }

        /// <summary>
        /// Sets the availability state
        /// </summary>
        /// <param name="state">Availability state</param>
        public void setAvailabilityState(string state)
        {
            SetAvailabilityStateRequest.Builder setReqBldr =
               SetAvailabilityStateRequest.CreateBuilder();
            setReqBldr.SetAvailabilityState(state);
            MessageInfo messageInfo = (messageHandler == null) ?
                MessageInfoFactory.GetInstance().CreateMessageInfo(setReqBldr.Build()) :
                messageHandler.createMessageInfo(setReqBldr.Build());
            Future future = shardRef.Ask(messageInfo);
            try
            {
                // The cast expects the server to echo the request type back.
                SetAvailabilityStateRequest resp = (SetAvailabilityStateRequest)future.Get().GetMessage();
            }
            catch (ObjectGridXIOException e)
            {//We need to use GridException in the internal API
                throw new GridException(e);
            }
        }

        /// <summary>
        /// Getter for xioRef
        /// </summary>
        /// <returns>XIORef object</returns>
        public XIORef getXIORef()
        {
            return shardRef.GetID();
        }

        /// <summary>
        /// Checks if the reference points to the same servant
        /// </summary>
        /// <returns>Boolean indicating that the references are equal</returns>
        public Boolean _is_equivalent(IShard o)
        {
            // if arg refers to same instance, return true
            if (this == o)
                return true;

            // if arg is a null reference, return false
            if (o == null)
                return false;

            // verify that arg is the correct type; if not return false
            if (!(this.GetType() == o.GetType()))
            {
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("_is_equivalent: called with object type " +
                        o.GetType().Name);
                }
                return false;
            }
            // cast arg to this object's type
            XIORemoteShardImpl objB = (XIORemoteShardImpl)o;
            // return results of instance compare
            if (shardRef == null)
            {
                if (objB.shardRef != null)
                    return false;
            }
            else
            {
                if (objB.shardRef == null)
                    return false;
                if (!XIORefUtility.isEquivalent(shardRef.GetID(), objB.shardRef.GetID()))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if the reference is valid
        /// </summary>
        /// <returns>Boolean indicating that the reference is valid</returns>
        public Boolean _non_existent()
        {
            NonExistentRequest req = NonExistentRequest.DefaultInstance;
            MessageInfo messageInfo = (messageHandler == null) ?
                MessageInfoFactory.GetInstance().CreateMessageInfo(req) : messageHandler.createMessageInfo(req);
            Future future = shardRef.Ask(messageInfo);
            try
            {
                NonExistentResponse resp = (NonExistentResponse)future.Get().GetMessage();
                return resp.NonExistent;
            }
            catch (ObjectGridXIOException)
            {
                return true;
            }
        }

        /// <summary>
        /// Getter for the target servant
        /// </summary>
        /// <returns>XIORef of the target shard</returns>
        public Object getRef()
        {
            return getXIORef();
        }

        /// <summary>
        /// Formats the shard ref id as a string
        /// </summary>
        /// <value>string representation of this object</value>
        public override string ToString()
        {
            return getXIORef().ToString();
        }
    }
}
