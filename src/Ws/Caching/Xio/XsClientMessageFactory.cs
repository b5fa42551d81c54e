/*
 * Static factory that turns client request events into protobuf request contexts and protobuf
 * responses into response events, for three kinds: read-write, get and dynamic map. Each container
 * method builds a context through XsClientMessageContextFactory from the event, partition and map
 * set name, then returns a two-element object array: index 0 holds the protobuf message and index
 * 1 holds its XsByteBuffer chunks, so callers must unpack by position. Each response method casts
 * the generic IMessage to the matching protobuf response type, so passing the wrong message kind
 * throws InvalidCastException. It then returns the event that the context built.
 */
namespace IBM.Ws.Caching.Xio
{ 
    /// <summary>
    /// Class supplied to create objects for Device Messages for the client.
    /// </summary>
    sealed class XsClientMessageFactory
    {
        #region Read Write(Common)

        public static object[] createRWContainerMessage(ClientReadWriteRequestSystemEvent outGoingMessage, string partition, string mapSetName)
        {
            XsProtobufClientReadWriteShardReqCtx outGoingContainer =
                XsClientMessageContextFactory.createProtobufReadWriteRequestContext(outGoingMessage, partition, mapSetName);
            IBM.Ws.Caching.Utils.XsByteBuffer[] ab = outGoingContainer.getChunks();

            return new object[] { outGoingContainer.getMessage(), ab };
        }

        /// <summary>
        /// Unlike the other response methods, this one requires an ObjectGridImpl rather than an
        /// ObjectGrid.
        /// </summary>
        public static ResponseSystemEvent createRWResponseEvent(Google.ProtocolBuffers.IMessage responseMessage,
            ObjectGridImpl og)
        {
            XsProtobufClientReadWriteShardRespCtx inResponseContainer = XsClientMessageContextFactory.createProtobufReadWriteResponseContext(
                (com.ibm.ws.xs.xio.protobuf.ReadWriteResponseMessage)responseMessage, og);


            return inResponseContainer.getEvent();
        }

        #endregion Read Write(Common)

        #region Partitioned Read

        public static object[] createGetContainerMessage(ClientGetRequestSystemEvent outGoingMessage, string partition, string mapSetName)
        {
            XsProtobufClientGetShardReqCtx outGoingContainer =
                XsClientMessageContextFactory.createProtobufGetRequestContext(outGoingMessage, partition, mapSetName);
            IBM.Ws.Caching.Utils.XsByteBuffer[] ab = outGoingContainer.getChunks();
            return new object[] { outGoingContainer.getMessage(), ab };
        }

        /// <summary>
        /// Get responses also pass the base map and the response message info into the context.
        /// </summary>
        public static ResponseSystemEvent createGetResponseEvent(Google.ProtocolBuffers.IMessage responseMessage, ObjectGrid og, BaseMap baseMap, MessageInfo responseMessageInfo)
        {
            XsProtobufClientGetShardRespCtx inResponseContainer = XsClientMessageContextFactory.createProtobufGetResponseContext(
                (com.ibm.ws.xs.xio.protobuf.GetResponseMessage)responseMessage, og, baseMap, responseMessageInfo);


            return inResponseContainer.getEvent();
        }

        #endregion Partitioned Read

        #region Dynamic Map(Common)

        public static object[] createDynamicMapContainerMessage(DynamicMapRequestEvent outGoingMessage, string partition, string mapSetName)
        {
            XsProtobufClientDynamicMapShardReqCtx outGoingContainer =
                XsClientMessageContextFactory.createProtobufDynamicMapRequestContext(outGoingMessage, partition, mapSetName);
            IBM.Ws.Caching.Utils.XsByteBuffer[] ab = outGoingContainer.getChunks();
            return new object[] { outGoingContainer.getMessage(), ab };
        }

        public static ResponseSystemEvent createDynamicMapResponseEvent(Google.ProtocolBuffers.IMessage responseMessage,
            ObjectGrid og)
        {
            XsProtobufClientDynamicMapShardRespCtx inResponseContainer = XsClientMessageContextFactory.createProtobufDynamicMapResponseContext(
                (com.ibm.ws.xs.xio.protobuf.DynamicMapResponseMessage)responseMessage, og);


            return inResponseContainer.getEvent();
        }

        #endregion
    }	
}
