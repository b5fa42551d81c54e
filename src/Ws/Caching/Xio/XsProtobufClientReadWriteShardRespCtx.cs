/*
 * Wraps a read-write protobuf response: the base constructor receives the grid and the response
 * event data, then the constructor builds a ClientReadWriteResponseSystemEvent from that data and
 * finally calls post_init.
 */
using Google.ProtocolBuffers;
using IBM.Ws.Caching.Client;
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// A poco class that contains a Protobuf response.
    /// </summary>
    sealed class XsProtobufClientReadWriteShardRespCtx : XsProtobufClientShardRespCtx
    {
        public XsProtobufClientReadWriteShardRespCtx(com.ibm.ws.xs.xio.protobuf.ReadWriteResponseMessage rwrm, ObjectGrid og) : base(og, rwrm.ResponseEventData)
        {
            // MessageVersion is cast to short, which truncates values outside the short range; one
            // argument is passed as null.
            responseEvent = new ClientReadWriteResponseSystemEvent(
                (short)responseEventData.MessageVersion, og.getName(), responseEventData.MapName, responseEventData.RgmID,
                    responseEventData.Quiesce, responseEventData.Result, null, responseEventData.MessageType);
            
            // Called last, after responseEvent is assigned.
            post_init();
        }
    }
}
