/*
 * Builds a client shard response context from a dynamic map response: the base constructor
 * receives the grid and the message's event data, then the fields of that data build the response
 * event before post_init runs.
 */
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    internal class XsProtobufClientDynamicMapShardRespCtx : XsProtobufClientShardRespCtx 
    {
        public XsProtobufClientDynamicMapShardRespCtx(com.ibm.ws.xs.xio.protobuf.DynamicMapResponseMessage responseMessage, ObjectGrid og) : 
           base(og, responseMessage.ResponseEventData)
        {
            // The message version is narrowed to short for ResponseSystemEvent.
            responseEvent = new ResponseSystemEvent((short)responseEventData.MessageVersion, og.getName(), responseEventData.MapName,
                                                    responseEventData.RgmID, responseEventData.Quiesce,
                                                    responseEventData.Result, null, responseEventData.MessageType);
            // Called last, once responseEvent has been assigned.
            post_init();
        }
    }
}  
