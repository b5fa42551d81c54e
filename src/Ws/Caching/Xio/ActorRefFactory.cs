/*
 * Builds ActorRefImpl references for an XIORef. The reference can carry no address, an explicit
 * host and port, a "host:port"-style string, or an endpoint override. Every overload returns a new
 * instance.
 */
using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;


namespace IBM.Ws.Caching.Xio
{
    class ActorRefFactory
    {

        public static ActorRef GetActorRef(XIORef actorID)
        {
            return new ActorRefImpl(actorID);
        }

        public static ActorRef GetActorRef(XIORef actorID, string hostport)
        {
            string[] tokens = XioDotNetUtils.getHostPort(hostport);

            string host = tokens[0];
            int port = Constants.defaultCSPort;

            // If the helper returns no port token, the port stays Constants.defaultCSPort. A port
            // token that is not numeric makes int.Parse throw a FormatException.
            if (tokens[1] != null)
            {
                port = int.Parse(tokens[1]);
            }

            return new ActorRefImpl(actorID, host, port);
        }

        public static ActorRef GetActorRef(XIORef actorID, string host, int port)
        {
            return new ActorRefImpl(actorID, host, port);
        }

        public static ActorRef GetActorRef(XIORef actorID, ByteString endpointOverride)
        {
            return new ActorRefImpl(actorID, endpointOverride);
        }
    }//ActorRefFactory
}
