/*
 * Acts as a placement-service client that talks to the catalog through an actor reference built
 * from the catalog ref passed to the constructor. Each remote call creates a request through the
 * shared message handler, sends it with Ask, and obtains the typed reply from the returned future
 * through the same handler. Only the non-existence check and the domain name lookup are carried
 * over this path. The route-info and deployment methods throw InvalidOperationException naming the
 * read-only catalog service to use instead, and equivalence between clients is decided by their
 * catalog refs.
 */
using System;
using System.ServiceModel;
using IBM.Ws.Caching.Logging;
using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;
using ClientInfo = IBM.Ws.Caching.Client.ClientInfo;

namespace IBM.Ws.Caching.Xio
{
    internal class XIOPlacementServiceClient
        : IPlacementService, Remotable
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "XIOPlacementServiceClient");
       
        private ActorRef catalogActorRef;

        /// <summary>
        /// Builds request message infos and extracts replies from futures for each remote call.
        /// </summary>
        private XIOServiceMessageHandler messageHandler;


        public XIOPlacementServiceClient(XIORef catalogXIORef, XIOServiceMessageHandler handler)
        {
            this.messageHandler = handler;
            this.catalogActorRef = ActorRefFactory.GetActorRef(catalogXIORef);
        }


        public bool _non_existent()
        {
            IMessage nonExistentReq = NonExistentRequest.DefaultInstance;
            MessageInfo msgInfo = messageHandler.createMessageInfo(nonExistentReq);

            Future f = catalogActorRef.Ask(msgInfo);
            
            // The reply is cast to NonExistentResponse, so the catalog must answer this request
            // with that message type.
            NonExistentResponse response = (NonExistentResponse)messageHandler.getMessage(f);

            return response.NonExistent;
        }


        public bool isEquivalent(Remotable remotable)
        {
            if (this == remotable)
            {
                return true;
            }

            if (remotable == null)
            {
                return false;
            }

            if (!(remotable is XIOPlacementServiceClient))
            {
                return false;
            }

            XIOPlacementServiceClient xioPS = (XIOPlacementServiceClient)remotable;
            
            // Two clients that both lack a catalog ref count as equivalent; otherwise both refs
            // must be present and their IDs must be equivalent according to XIORefUtility.
            if (this.catalogActorRef == null)
            {
                if (xioPS.catalogActorRef != null)
                {
                    return false;
                }
            }
            else if (xioPS.catalogActorRef == null || !XIORefUtility.isEquivalent(this.catalogActorRef.GetID(), xioPS.catalogActorRef.GetID()))
            {
                return false;
            }

            return true;
        }


        public string getDomainName()
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("getDomainName");
            }

            // The DomainName default instance serves as the request, and the reply comes back as
            // the same message type.
            IMessage msg = DomainName.DefaultInstance;

            Future f = catalogActorRef.Ask(messageHandler.createMessageInfo(msg));
            DomainName response = (DomainName)messageHandler.getMessage(f);
            // A reply without the domain name field set returns null rather than the field's
            // default value.
            string domainName = null;
            if (response.HasDomainName_)
            {
                domainName = response.DomainName_;
            }

            if (logger.IsExitEnabled)
            {
                logger.Exit("getDomainName: {0}", domainName);
            }

            return domainName;
        }


        public ObjectGridDeployment getOgDeploymentForClient(string ogName, ClientInfo clientInfo)
        {
            string errMsg = "Old API, not implemented in eXtremeIO path:  XIOPlacementService.getOgDeploymentForClient(String, ClientInfo)."
                            + "  Use IReadOnlyCatalogService.getOgDeploymentForClient(String, ClientInfo) instead.";
            throw new InvalidOperationException(errMsg);
        }


        public IMapSetRouteInfo getMapSetRouteInfo(string objectGridName, string mapSetName)
        {
            string errMsg = "Old API, not implemented in eXtremeIO path:  XIOPlacementService.getMapSetRouteInfo(String, String)."
                                + "  Use IReadOnlyCatalogService.getMapSetRouteInfo(String, String) instead.";
            throw new InvalidOperationException(errMsg);
        }


        public IObjectGridRouteInfo getObjectGridRouteInfo(string objectGridName)
        {
            string errMsg = "Old API, not implemented in eXtremeIO path:  XIOPlacementService.getObjectGridRouteInfo(String)."
                                + "  Use IReadOnlyCatalogService.getMapSetRouteInfo(String) instead.";
            throw new InvalidOperationException(errMsg);
        }


        public IMapSetRouteInfo checkEpochForMapSetRouteInfo(long epoch, string objectGridName, string mapSetName)
        {
            string errMsg = "Old API, not implemented in eXtremeIO path:  XIOPlacementService.checkEpochForMapSetRouteInfo(long, String, String)."
                            + "  Use IReadOnlyCatalogService.checkEpochForMapSetRouteInfo(long, String, String) instead.";
            throw new InvalidOperationException(errMsg);
        }


        public IObjectGridRouteInfo checkEpochForObjectGridRouteInfo(long epoch, string objectGridName)
        {
            string errMsg = "Old API, not implemented in eXtremeIO path:  XIOPlacementService.checkEpochForObjectGridRouteInfo(long, String)."
                            + "  Use IReadOnlyCatalogService.checkEpochForObjectGridRouteInfo(long, String) instead.";
            throw new InvalidOperationException(errMsg);
        }


        /// <summary>
        /// Returns the ID held by the actor ref created in the constructor.
        /// </summary>
        public XIORef getCatalogXioRef()
        {
            return catalogActorRef.GetID();
        }
    }
}
