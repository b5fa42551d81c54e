/*
 * Listens for broadcasts and, when one carries an EndpointHelloResponse, records that response's
 * endpoint list in XIORegistry under its endpoint ID; all other message kinds are ignored.
 */
using Google.ProtocolBuffers;
using IBM.Ws.Caching.Logging;
using System.Collections;
using System.Collections.Generic;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    internal class XIORegistryListener : BroadcastListener
    {
        private readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "XIORegistryListener");
        
        public string getName()
        {
            return "XIORegistryBroadcast";
        }

        public void onBroadcast(MessageInfo message)
        {
            // Get the message
            IMessage m = message.GetMessage();
            if (m is EndpointHelloResponse)
            {
                handleEndpointChange((EndpointHelloResponse)m);
            }
        }
        
        
        private void handleEndpointChange(EndpointHelloResponse epChange) 
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Handling Endpoint change: " + epChange);
            }
            
            // A response with no endpoint ID, or with a null or empty endpoint list, returns
            // early, so the registry entry for that ID is left unchanged.
            if (!epChange.HasEndpointId)
            {
                return;
            }
            
            IList<Endpoint> al = epChange.EndpointsList;
            if (al == null || al.Count == 0)
            {
                return;
            }

            XIORegistry.PutEndpointsForEndpointID(epChange.EndpointId, al);
        }

    }
}
