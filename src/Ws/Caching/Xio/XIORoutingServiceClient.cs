/*
 * Queries a routing actor for grid deployment, route, version and existence data. Each call builds
 * a protobuf request, wraps it with messageHandler.createMessageInfo, sends it with
 * routingActorRef.Ask, and blocks in messageHandler.getMessage until the reply arrives. The reply
 * is then cast or converted into the client-side type. Both fields are set once in the constructor
 * and shared by every call.
 */
using System;

using Google.ProtocolBuffers;

using IBM.Ws.Caching;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Logging;

using com.ibm.veltanor.objectgrid;

using Monitor = System.Threading.Monitor;
using ClientInfo = IBM.Ws.Caching.Client.ClientInfo;

namespace IBM.Ws.Caching.Xio {
internal class XIORoutingServiceClient : IReadOnlyCatalogService
{
  private ActorRef routingActorRef;
  private XIOServiceMessageHandler messageHandler;

  public XIORoutingServiceClient(ActorRef routingActorRef, XIOServiceMessageHandler handler) {
    this.routingActorRef = routingActorRef;
    this.messageHandler = handler;
  }

  /// <summary>
  /// A null clientInfo is left out of the request. A null reply, or one that converts to a
  /// deployment with a null or empty grid name, returns null. ObjectGridXIOException is logged and
  /// rethrown, and other exceptions pass through unlogged.
  /// </summary>
  public ObjectGridDeployment getOgDeploymentForClient(String ogName, ClientInfo clientInfo) {
    if (logger.IsDebugEnabled) {
      logger.Debug("getOgDeploymentForClient: {0}, {1}, {2}", ogName, clientInfo, routingActorRef);
    }
    com.ibm.ws.xs.xio.protobuf.GetOGDeploymentRequest.Builder builder =
        com.ibm.ws.xs.xio.protobuf.GetOGDeploymentRequest.CreateBuilder();
    builder.SetOgName(ogName);
    if (clientInfo != null) {
      builder.SetClientInfo(XSConvert.clientInfoToProto(clientInfo));
    }
    try {
    MessageInfo mi = messageHandler.createMessageInfo(builder.Build());
    Future responseF = routingActorRef.Ask(mi);
    com.ibm.ws.xs.xio.protobuf.ObjectGridDeployment deploymentProto =
      (com.ibm.ws.xs.xio.protobuf.ObjectGridDeployment) messageHandler.getMessage(responseF);
      if (deploymentProto != null) {
        ObjectGridDeployment result = XSConvert.protoToObjectGridDeployment(deploymentProto);
        if (result.getObjectGridName() == null || result.getObjectGridName().Length == 0) {
          return null;
        } else {
          return result;
        }
      }
      if (logger.IsDebugEnabled) {
        logger.Debug("getOgDeploymentForClient received null message, {0}, {1}, {2}", ogName, clientInfo, routingActorRef);
      }
      return null;
    } catch (ObjectGridXIOException e) {
      logger.FirstFailException("XIORoutingServiceClient#getOgDeploymentForClient", e);
      if (logger.IsDebugEnabled) {
        logger.Debug("unexpected error {0} '{1}'", e.GetType(), e.Message);
      }
      throw;
    }
  }

    /**
     * Send a request to get the route for an ObjectGrid.
     */
    public IObjectGridRouteInfo getObjectGridRouteInfo(String objectGridName) {
        // Any reply that is not an ObjectGridRouteInfo, including null, gives null. This method
        // has no catch, so an ObjectGridXIOException reaches the caller without being logged.
        if (logger.IsEntryEnabled) {
            logger.Entry("getObjectGridRouteInfo {0}, {1}", objectGridName, routingActorRef);
        }
        com.ibm.ws.xs.xio.protobuf.GetObjectGridRouteInfoRequest.Builder builder = 
        	com.ibm.ws.xs.xio.protobuf.GetObjectGridRouteInfoRequest.CreateBuilder();
        builder.SetGridName(objectGridName);
        MessageInfo mi = this.messageHandler.createMessageInfo(builder.Build());

        IMessage responseMessage = this.messageHandler.getMessage(routingActorRef.Ask(mi));
        IObjectGridRouteInfo result;
        if (responseMessage is com.ibm.ws.xs.xio.protobuf.ObjectGridRouteInfo) {
            com.ibm.ws.xs.xio.protobuf.ObjectGridRouteInfo ogRouteInfoMessage =
                (com.ibm.ws.xs.xio.protobuf.ObjectGridRouteInfo) responseMessage;
            result = new XIOObjectGridRouteInfoImpl(ogRouteInfoMessage, this.messageHandler);
        } else {
            result = null;
        }
        if (logger.IsExitEnabled) {
            logger.Exit("getObjectGridRouteInfo {0}", result);
        }
        return result;
    }

    /// <summary>
    /// Sends the caller's epoch together with the grid name. An ObjectGridRouteInfo reply becomes
    /// the result, and any other reply, including null, gives null.
    /// </summary>
    public IObjectGridRouteInfo checkEpochForObjectGridRouteInfo(long epoch, String objectGridName) {
        if (logger.IsEntryEnabled) {
            logger.Entry("checkEpochForObjectGridRouteInfo epoch={0}, objectGridName={1}", epoch, objectGridName);
        }
        com.ibm.ws.xs.xio.protobuf.CheckEpochForObjectGridRouteInfoRequest msg =
            com.ibm.ws.xs.xio.protobuf.CheckEpochForObjectGridRouteInfoRequest.CreateBuilder()
            .SetGridName(objectGridName)
            .SetEpoch(epoch)
            .Build();
        MessageInfo mi = this.messageHandler.createMessageInfo(msg);

        try {
            IObjectGridRouteInfo result = null;
            IMessage responseMessage = this.messageHandler.getMessage(routingActorRef.Ask(mi));
            if (responseMessage is com.ibm.ws.xs.xio.protobuf.ObjectGridRouteInfo) {
                com.ibm.ws.xs.xio.protobuf.ObjectGridRouteInfo ogRouteInfoMessage =
                    (com.ibm.ws.xs.xio.protobuf.ObjectGridRouteInfo) responseMessage;
                    result = new XIOObjectGridRouteInfoImpl(ogRouteInfoMessage, this.messageHandler);
            }
            if (logger.IsExitEnabled) {
                logger.Exit("checkEpochForObjectGridRouteInfo");
            }
            return result;
        } catch (ObjectGridXIOException e) {
            logger.FirstFailException("XIORoutingServiceClient#checkEpochforObjectGridRouteInfo", e);
            if (logger.IsDebugEnabled) {
                logger.Debug("unexpected error {0} '{1}'", e.GetType(), e.Message);
            }
            throw;
        }
    }

    /// <summary>
    /// The reply is cast directly, so a reply of another type throws InvalidCastException and a
    /// null reply throws NullReferenceException when NonExistent is read.
    /// </summary>
    public bool _non_existent() {
      IMessage msg = com.ibm.ws.xs.xio.protobuf.NonExistentRequest.DefaultInstance;
      MessageInfo mi = this.messageHandler.createMessageInfo(msg);

      Future responseF = routingActorRef.Ask(mi);
      com.ibm.ws.xs.xio.protobuf.NonExistentResponse response =
      (com.ibm.ws.xs.xio.protobuf.NonExistentResponse) messageHandler.getMessage(responseF);
      return response.NonExistent;
    }

    /// <summary>
    /// Two clients are equivalent when they are the same object, when both are
    /// XIORoutingServiceClient with null routing refs, or when XIORefUtility.isEquivalent accepts
    /// their ref IDs. messageHandler is not compared.
    /// </summary>
    public bool isEquivalent(Remotable remotable) {
        if (this == remotable) {
            return true;
        }
        if (remotable == null) {
            return false;
        }
        if (!(remotable is XIORoutingServiceClient)) {
            return false;
        }
        XIORoutingServiceClient ors = (XIORoutingServiceClient)remotable;
        if (routingActorRef == null) {
            return ors.routingActorRef == null;
        }
        return ors.routingActorRef != null && XIORefUtility.isEquivalent(this.routingActorRef.GetID(), ors.routingActorRef.GetID());
    }

    /// <summary>
    /// Ask is sent outside the try, so only an ObjectGridXIOException raised while getting the
    /// reply is logged and rethrown. One thrown by Ask itself, or a failed cast, is not logged.
    /// </summary>
    public String getVersion() {
        IMessage msg = com.ibm.ws.xs.xio.protobuf.CurrentVersion.DefaultInstance;
        MessageInfo mi = this.messageHandler.createMessageInfo(msg);
        Future responseF = routingActorRef.Ask(mi);
        try {
            com.ibm.ws.xs.xio.protobuf.CurrentVersion version =
            (com.ibm.ws.xs.xio.protobuf.CurrentVersion) messageHandler.getMessage(responseF);
            return version.Version;
        } catch (ObjectGridXIOException e) {
            logger.FirstFailException("XIORoutingServiceClient#getVersion", e);
            if (logger.IsDebugEnabled) {
                logger.Debug("Failed query the version, {0} '{1}'", e.GetType(), e.Message);
            }
            throw;
        }
    }

    /// <summary>
    /// Although it is declared after the methods, it is static readonly and is therefore
    /// initialized before any instance method can use it.
    /// </summary>
    private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.XIO", "XIORoutingServiceClient");
}
}
