/*
 * Static helpers that pair each protobuf client shard operation (ReadWrite, Get and DynamicMap)
 * with a request-context constructor and a response-context constructor. Request contexts take the
 * client event together with the partition and map set names. Response contexts take the decoded
 * response message and the grid, and Get responses also need the base map and the response
 * MessageInfo. Each method passes its arguments to the matching constructor and returns the new
 * object.
 */
using System;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// The class is sealed and holds only static methods, so callers use it without creating an
    /// instance.
    /// </summary>
    sealed internal class XsClientMessageContextFactory
    {
        /**
         * Create a protobuf ReadWrite request message context.
         */
        public static XsProtobufClientReadWriteShardReqCtx createProtobufReadWriteRequestContext(
                ClientReadWriteRequestSystemEvent requestEvent, String partitionName,
                String mapSetName) {
            return new XsProtobufClientReadWriteShardReqCtx(requestEvent, partitionName, mapSetName);
        }

        /**
         * Create a protobuf ReadWrite response message context.
         */
        public static XsProtobufClientReadWriteShardRespCtx createProtobufReadWriteResponseContext(
            ReadWriteResponseMessage rwrm, ObjectGridImpl og)
        {
            // The ReadWrite response takes the concrete ObjectGridImpl, while the Get and
            // DynamicMap responses accept the ObjectGrid type.
            return new XsProtobufClientReadWriteShardRespCtx(rwrm, og);
        }

        /**
         * Create a protobuf Get request message context.
         */
        public static XsProtobufClientGetShardReqCtx createProtobufGetRequestContext(
                ClientGetRequestSystemEvent requestEvent, String partitionName, String mapSetName)
        {
            // The Get request context converts every key into a byte chunk and records its hash
            // when it is constructed, so calling this method does that work immediately.
            return new XsProtobufClientGetShardReqCtx(requestEvent, partitionName, mapSetName);
        }

        /**
         * Create a protobuf Get response message context.
         */
        public static XsProtobufClientGetShardRespCtx createProtobufGetResponseContext(
            GetResponseMessage grm, ObjectGrid og, BaseMap baseMap, MessageInfo responseMessageInfo)
        {
            return new XsProtobufClientGetShardRespCtx(grm, og, baseMap, responseMessageInfo);
        }

        /**
         * Create a protobuf DynamicMap request message context.
         */
        public static XsProtobufClientDynamicMapShardReqCtx createProtobufDynamicMapRequestContext(
                DynamicMapRequestEvent requestEvent, String partitionName, String mapSetName)
        {
            return new XsProtobufClientDynamicMapShardReqCtx(requestEvent, partitionName, mapSetName);
        }

        /**
         * Create a protobuf DynamicMap response message context.
         */
        public static XsProtobufClientDynamicMapShardRespCtx createProtobufDynamicMapResponseContext(
            DynamicMapResponseMessage responseMessage, ObjectGrid og)
        {
            return new XsProtobufClientDynamicMapShardRespCtx(responseMessage, og);
        }
    }
}
