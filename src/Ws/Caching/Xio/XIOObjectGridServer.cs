/*
 * Proxies a remote container through an actor reference resolved from the XIO reference given at
 * construction. Queries (_non_existent, getJMXServiceURL) use Ask and block on the future until a
 * reply message arrives. firstServer, batchProcess and stop use Tell and return without reading
 * any reply. Two proxies are equivalent when they are the same object or their actors report equal
 * IDs.
 */
using IBM.Ws.Caching.Logging;
using System;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// An ObjectGridServer. 
    /// Each server has an id can be used as a remote object identifier.  
    /// For XIO, we will use the host/port of its BS, which will identify the server's RCH.
    /// (Assumes one container per process and only one RCH.) 
    /// </summary>
    internal class XIOObjectGridServer : IObjectGridServer, Remotable
    {
        private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger("Client.Xio", "XIOObjectGridServer");

        // The actor representing the remote container
        private ActorRef serverActor;

        /// <summary>
        /// The actor is resolved once here and reused for every later message.
        /// </summary>
        public XIOObjectGridServer(com.ibm.ws.xs.xio.protobuf.XIORef serverXIORef)
        {
            this.serverActor = ActorRefFactory.GetActorRef(serverXIORef);
        }

        /// <summary>
        /// Any exception while asking, waiting or casting the reply is logged at debug level and
        /// reported as true, so an unreachable server is treated as non-existent.
        /// </summary>
        public bool _non_existent()
        {
            com.ibm.ws.xs.xio.protobuf.Nonexistent request = com.ibm.ws.xs.xio.protobuf.Nonexistent.DefaultInstance;

            MessageInfo requestMessage = MessageInfoFactory.GetInstance().CreateMessageInfo(request);

            try
            {
                Future futureResponse = serverActor.Ask(requestMessage);

                // Get blocks until the reply arrives, and the request variable is reused to hold
                // the response message.
                requestMessage = futureResponse.Get();

                com.ibm.ws.xs.xio.protobuf.Nonexistent response = (com.ibm.ws.xs.xio.protobuf.Nonexistent)requestMessage.GetMessage();

                return response.NonExistent;
            }
            catch (Exception e)
            {
                LOGGER.Debug(() => "Error sending non-existent query, {0} {1}", e.GetType(), e.Message);
                return true;
            }

        }

        public void firstServer()
        {
            com.ibm.ws.xs.xio.protobuf.FirstServer request = com.ibm.ws.xs.xio.protobuf.FirstServer.DefaultInstance;
            MessageInfo requestMessage = MessageInfoFactory.GetInstance().CreateMessageInfo(request);

            // Tell is one-way, so the caller gets no confirmation that the server acted.
            serverActor.Tell(requestMessage);
        }

        public void batchProcess(int ctx, String batchhps)
        {
            LOGGER.Debug(() => "batchProcess(" + ctx + ", " + batchhps + ")");

            com.ibm.ws.xs.xio.protobuf.BatchProcess.Builder builder = com.ibm.ws.xs.xio.protobuf.BatchProcess.CreateBuilder();
            // The context and the batch string travel together in a single BatchProcess message.
            builder.SetContext(ctx).SetBatchHps(batchhps);
            MessageInfo requestMessage = MessageInfoFactory.GetInstance().CreateMessageInfo(builder.Build());
            serverActor.Tell(requestMessage);
        }

        public void stop()
        {
            com.ibm.ws.xs.xio.protobuf.Stop request = com.ibm.ws.xs.xio.protobuf.Stop.DefaultInstance;

            MessageInfo requestMessage = MessageInfoFactory.GetInstance().CreateMessageInfo(request);

            serverActor.Tell(requestMessage);
        }

        public String getJMXServiceURL()
        {
            com.ibm.ws.xs.xio.protobuf.JMXServiceURL request = com.ibm.ws.xs.xio.protobuf.JMXServiceURL.DefaultInstance;

            MessageInfo requestMessage = MessageInfoFactory.GetInstance().CreateMessageInfo(request);

            try
            {
                Future futureResponse = serverActor.Ask(requestMessage);

                requestMessage = futureResponse.Get();

                com.ibm.ws.xs.xio.protobuf.JMXServiceURL response = (com.ibm.ws.xs.xio.protobuf.JMXServiceURL)requestMessage.GetMessage();

                return response.JmxServiceUrl;
            }
            catch (Exception e)
            {
                LOGGER.Debug(() => "Error sending jmx service query, {0} {1}", e.GetType(), e.Message);
                // On any failure null is returned instead of a URL, so callers must handle null.
                return null;
            }
        }

        public bool isEquivalent(Remotable remotable)
        {
            if (this == remotable)
                return true;
            if (remotable == null || !(remotable is XIOObjectGridServer))
                return false;
            XIOObjectGridServer pres = (XIOObjectGridServer)remotable;
            // Actors are compared by their GetID values, not by reference; when this side's actor
            // is null, the proxies are equivalent only if the other actor is null too.
            if (this.serverActor == null)
                return pres.serverActor == null;
            else
                return (this.serverActor.GetID().Equals(pres.serverActor.GetID()));
        }
    }
}
