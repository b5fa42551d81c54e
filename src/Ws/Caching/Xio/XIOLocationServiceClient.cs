/*
 * A client-side proxy for a remote location service reached over XIO. Each query wraps a protobuf
 * request's default instance through the shared message handler, sends it with Ask to the location
 * actor, and unwraps the reply from the returned Future, casting it to the expected response type.
 * Replies that name further services are resolved into new client proxies that share the same
 * message handler. Most queries log ObjectGridXIOException and rethrow it unchanged;
 * getDomainIdentifier and _non_existent let failures pass without logging.
 */
using System;
using System.Text;
using System.Collections.Generic;

using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    internal class XIOLocationServiceClient : ILocationServiceClient
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "XIOLocationServiceClient");

        /// <summary>
        /// The target of every request, and the only state compared by isEquivalent.
        /// </summary>
        private ActorRef locationActorRef;
        protected bool isRunningInClient;
        /// <summary>
        /// Builds outgoing MessageInfo and extracts the reply message from each Future; it is also
        /// handed to the service clients this class creates.
        /// </summary>
        private XIOServiceMessageHandler messageHandler;

        public XIOLocationServiceClient(ActorRef locationActorRef, XIOServiceMessageHandler handler, bool isClient)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("<init> {0}, {1}, {2}", locationActorRef, handler, isClient);
            isRunningInClient = isClient;
            messageHandler = handler;
            this.locationActorRef = locationActorRef;
            if (logger.IsExitEnabled)
                logger.Exit("<init>");
        }

        #region ILocationService Members

        /// <summary>
        /// There is no try here, so a send failure or a wrong reply type propagates without being
        /// logged.
        /// </summary>
        public string getDomainIdentifier()
        {
            MessageInfo msginfo = messageHandler.createMessageInfo(GetDomainIdentifierRequest.DefaultInstance);
            Future response = locationActorRef.Ask(msginfo);
            GetDomainIdentifierResponse domainResponse = (GetDomainIdentifierResponse)messageHandler.getMessage(response);
            string domainName = domainResponse.DomainName;
            if (logger.IsDebugEnabled)
                logger.Debug("getDomainIdentifier={0}", domainName);
            return domainName;
        }

        public IPlacementService getPlacementService()
        {
            if (logger.IsEntryEnabled)
                logger.Entry("getPlacementService");
            XIOPlacementServiceClient retVal = null;
            MessageInfo msginfo = messageHandler.createMessageInfo(GetPlacementServiceMessage.DefaultInstance);
            // Here the Ask itself is inside the try, so a failure while sending is logged as well
            // as one while reading the reply.
            try
            {
                Future response = locationActorRef.Ask(msginfo);
                GetPlacementServiceMessage responseMsg = (GetPlacementServiceMessage)messageHandler.getMessage(response);
                // The reference from the reply is resolved to an XIORef and handed straight to the
                // placement client, whereas getReadOnlyCatalogService wraps its reference in an
                // ActorRef first.
                XIORef placementRef = XIOChannelUtils.resolveXIORefIOR(responseMsg.PlacementRef);
                retVal = new XIOPlacementServiceClient(placementRef, messageHandler);
            }
            catch (ObjectGridXIOException ex)
            {
                logger.FirstFailException("XIOLocationServiceClient#getPlacementService", ex);
                if (logger.IsDebugEnabled)
                    logger.Debug("Failed to receive a response to an ask, {0} '{1}'", ex.GetType(), ex.Message);
                throw;
            }
            if (logger.IsExitEnabled)
                logger.Exit("getPlacementService {0}", retVal);
            return retVal;
        }

        public IReadOnlyCatalogService getReadOnlyCatalogService()
        {
            if (logger.IsEntryEnabled)
                logger.Entry("getReadOnlyCatalogService");
            XIORoutingServiceClient routingService = null;
            MessageInfo msginfo = messageHandler.createMessageInfo(GetRoutingServiceMessage.DefaultInstance);
            // Ask runs outside the try, so only failures while reading or resolving the reply are
            // logged here.
            Future response = locationActorRef.Ask(msginfo);
            try
            {
                GetRoutingServiceMessage responseMsg = (GetRoutingServiceMessage)messageHandler.getMessage(response);
                XIORef messageRef = XIOChannelUtils.resolveXIORefIOR(responseMsg.RoutingRef);
                ActorRef routingRef = ActorRefFactory.GetActorRef(messageRef);
                // The routing service client serves as the read-only catalog service that
                // getRemoteObjectGridDeployment queries.
                routingService = new XIORoutingServiceClient(routingRef, messageHandler);
            }
            catch (ObjectGridXIOException ex)
            {
                logger.FirstFailException("XIOLocationServiceClient#getReadOnlyCatalogService", ex);
                if (logger.IsDebugEnabled)
                    logger.Debug("Failed to receive a response to an ask, {0} '{1}'", ex.GetType(), ex.Message);
                throw;
            }
            if (logger.IsExitEnabled)
                logger.Exit("getReadOnlyCatalogService {0}", routingService);
            return routingService;
        }

        public string[] getCatalogServerBootstraps()
        {
            if (logger.IsEntryEnabled)
                logger.Entry("getCatalogServerBootstraps");
            IMessage msg = CatalogServerBootstrapsMessage.DefaultInstance;
            MessageInfo msginfo = messageHandler.createMessageInfo(msg);

            Future response = locationActorRef.Ask(msginfo);
            CatalogServerBootstrapsMessage bsMsg;
            IList<string> bootstrapList;
            string[] bootstraps;
            try
            {
                bsMsg = (CatalogServerBootstrapsMessage)messageHandler.getMessage(response);
                bootstrapList = bsMsg.HostPortList;
                bootstraps = new string[bootstrapList.Count];
                // The list is copied into a new array of equal length in the same order: a reply
                // with two entries yields a two-element array, and an empty list yields an empty
                // array.
                bootstrapList.CopyTo(bootstraps, 0);
            }
            catch (ObjectGridXIOException ex)
            {
                logger.FirstFailException("XIOLocationServiceClient#getCatalogServerBootstraps", ex);
                if (logger.IsDebugEnabled)
                    logger.Debug("Failed to receive a response to an ask, {0} '{1}'", ex.GetType(), ex.Message);
                throw;
            }
            if (logger.IsExitEnabled)
                logger.Exit("getCatalogServerBootstraps");
            return bootstraps;
        }

        #endregion

        #region Remotable Members

        public string getVersion()
        {
            IMessage msg = CurrentVersion.DefaultInstance;
            MessageInfo msginfo = messageHandler.createMessageInfo(msg);

            Future response = locationActorRef.Ask(msginfo);
            CurrentVersion version;
            try
            {
                version = (CurrentVersion)messageHandler.getMessage(response);
                // Returns the version string from the reply; only ObjectGridXIOException is logged
                // before it is rethrown.
                return version.Version;
            }
            catch (ObjectGridXIOException ex)
            {
                logger.FirstFailException("XIOLocationServiceClient#getVersion", ex);
                if (logger.IsDebugEnabled)
                    logger.Debug("Failed to receive a response to an ask, {0} '{1}'", ex.GetType(), ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns the flag from the remote reply; failures are not caught here.
        /// </summary>
        public bool _non_existent()
        {
            IMessage msg = NonExistentRequest.DefaultInstance;
            MessageInfo msginfo = messageHandler.createMessageInfo(msg);

            Future response = locationActorRef.Ask(msginfo);
            NonExistentResponse nonExistResp = (NonExistentResponse)messageHandler.getMessage(response);
            return nonExistResp.NonExistent;
        }

        /// <summary>
        /// Two proxies are equivalent when they are the same object, or when both have null actor
        /// refs, or when XIORefUtility.isEquivalent finds their actor IDs equivalent. A proxy with
        /// a null ref is never equivalent to one with a non-null ref.
        /// </summary>
        public bool isEquivalent(Remotable remotable)
        {
            if( this == remotable )
                return true;

            if (remotable == null)
                return false;

            if (!(remotable is XIOLocationServiceClient))
                return false;

            XIOLocationServiceClient other = (XIOLocationServiceClient)remotable;

            if (locationActorRef == null)
            {
                if (other.locationActorRef != null)
                    return false;
            }
            else if (other.locationActorRef == null || !XIORefUtility.isEquivalent(this.locationActorRef.GetID(), other.locationActorRef.GetID()))
                return false;
            return true;
        }

        public XsTransportType getTransportType()
        {
            // Constant, so callers can select XIO-specific handling without a remote call.
            return XsTransportType.XIO;
        }
        #endregion

        #region Object Members

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // Produces the type name, '@', the hash code, then ',' and the actor ref.
            builder.Append(GetType().Name).Append('@').Append(GetHashCode());
            builder.Append(',').Append(locationActorRef);

            return builder.ToString();
        }

        #endregion
        public bool checkIfAllSameDomain()
        {
            // Always reports true without contacting the remote side.
            return true;
        }

    }
}
