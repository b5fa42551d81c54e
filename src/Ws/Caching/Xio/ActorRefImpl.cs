using System;
using System.Text;

using Google.ProtocolBuffers;

using IBM.VeltaNor.Caching;

using IBM.Ws.Caching;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Transport;
using IBM.Ws.Caching.Utils;

using com.ibm.veltanor.objectgrid;
using com.ibm.veltanor.objectgrid.security;


namespace IBM.Ws.Caching.Xio
{
    using SysComp = System.ComponentModel;
    using SysConfig = System.Configuration;
    using SysDraw = System.Drawing;
    using SysColl = System.Collections;
    using SysData = System.Data;
    using SysLink = System.Web.UI.WebControls;

    /**
     * A specialized implementation for an ActorRef. This class holds a
     * {@link XIORef} which is really a lookup value to the actual
     * {@link ActorRef}.
     */
    internal class ActorRefImpl : ActorRef, XIORegistered, Identifiable
    {
        private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger("Client.Xio", "ActorRefImpl");

        protected com.ibm.ws.xs.xio.protobuf.XIORef _id;
        private XIOTargetServer _xsTargetServer;

        /**
         * Constructor for the ActorRef
         */
        public ActorRefImpl()
            : base()
        {
        }

        /**
         * The constructor for an ActorRefImpl that has an {@link XIORef}.
         *
         * @param id
         */
        public ActorRefImpl(com.ibm.ws.xs.xio.protobuf.XIORef id)
        {
            this._id = id;
        }

        /**
         * Create an ActorRefImpl with an ID and host:port information
         *
         * @param id
         * @param host
         * @param port
         */
        public ActorRefImpl(com.ibm.ws.xs.xio.protobuf.XIORef id, String host, int port)
        {
            this._id = id;
            this._xsTargetServer = new XIOTargetServer(host, port);
        }

        /**
         * Create an ActorRefImpl with an ID and an endpoint override.
         *
         * @param actorID
         * @param endpointOverride
         */
        public ActorRefImpl(com.ibm.ws.xs.xio.protobuf.XIORef actorID, ByteString endpointOverride)
        {
            this._id = com.ibm.ws.xs.xio.protobuf.XIORef.CreateBuilder()
                .MergeFrom(actorID)
                .SetEndpointId(endpointOverride)
                .Build();
            this._xsTargetServer = XIORegistry.GetTargetServerForEndpointID(endpointOverride);
        }

        public void SetXIORef(com.ibm.ws.xs.xio.protobuf.XIORef xRef) {
            this._id = xRef;
        }

        /** @see ActorRef#Tell(Actor, MessageInfo) */
        public void Tell(MessageInfo message)
        {
          message = PrepMessage(message);
          MessageDispatcher.Tell(_id, message, null, doesLocalAsync());
        }

        private MessageInfoImpl PrepMessage(MessageInfo message)
        {
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("prepMessage xsTargetServer= {0}", _xsTargetServer);
            }

            MessageInfoImpl mi_impl = (MessageInfoImpl)message;

            mi_impl = mi_impl.GetCopyIfNecessary();

            //if we have routing information, use it sparingly
            if (_xsTargetServer != null)
            {
                mi_impl.SetXsTargetServer(_xsTargetServer);
            }

            return mi_impl;
        }

        /** @see ActorRef#Tell(Actor, MessageInfo, ActorRef) */
        public void Tell(MessageInfo message, ActorRef replyto )
        {
          message = PrepMessage(message);
          MessageDispatcher.Tell(_id, message, replyto, doesLocalAsync());
        }

        /** @return The endpoint ID for this actor reference */
        public com.ibm.ws.xs.xio.protobuf.XIORef  GetID()
        {
            return this._id;
        }

        /** @see ActorRef#Ask */
        public Future Ask (MessageInfo message)
        {
            message = PrepMessage(message);
            return MessageDispatcher.Ask(_id, message);
        }

        public Future Ask(MessageInfo message, Callback c)
        {
            message = PrepMessage(message);
            return MessageDispatcher.Ask(_id, message, c);
        }

        /*
         * DO NOT USE THIS METHOD - IT NEEDS FURTHER DEBUGGING
         */
        public MessageInfo AskAndGet(MessageInfo message, Callback c)
        {
            message = PrepMessage(message);
            return MessageDispatcher.AskAndGet(_id, message, c);
        }

        public Future Ask(MessageInfo message, FutureImpl f)
        {
            message = PrepMessage(message);
            return MessageDispatcher.Ask(_id, message, null, f);
        }


        /** @return The endpoint ID */
        public ByteString GetEndPointId()
        {
            return this._id.EndpointId;
        }

        /** @return The registry ID */
        public int GetRegistryID()
        {
            return this._id.Id;
        }

        /** @return The registry index */
        public int GetRegistryIndex()
        {
            return this._id.Index;
        }

        /**
         * @param xsTargetServer
         */
        public void SetXsTargetServer(XIOTargetServer xsTargetServer)
        {
            this._xsTargetServer = xsTargetServer;
        }

        /**
         * @return the xio target server (may be null) - clients should not
         *         be using this
         */
        public XIOTargetServer GetXsTargetServer()
        {
            return this._xsTargetServer;
        }

        public virtual bool doesLocalAsync()
        {
            return false;
        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(base.ToString());
            sb.Append(" Ref: ");
            sb.Append(XIORefUtility.toString(this._id));
            return sb.ToString();
        }

        public override bool Equals(Object obj)
        {
            if (this == obj)
            {
                return true;
            }
            ActorRef other = obj as ActorRef;
            if (obj == null || other == null)
            {
                return false;
            }
            com.ibm.ws.xs.xio.protobuf.XIORef xRef = other.GetID();
            if (_id == null)
            {
                return xRef == null;
            }
            return _id.Equals(xRef);
        }

        public override int GetHashCode()
        {
            int result = 37;
            if (_id != null)
            {
                result = result * 17 + _id.GetHashCode();
            }
            return result;
        }
    }
}
