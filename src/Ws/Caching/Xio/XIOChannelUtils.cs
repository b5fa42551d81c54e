using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using IBM.Ws.Caching.Utils;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Descriptors;
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{

    /// <summary> Provides utility methods for odd transport handling logic </summary>
    internal class XIOChannelUtils
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Transport", "XIOChannelUtils");

        /// <summary>
        /// Convert an {@link com.ibm.ws.xs.xio.protobuf.XIOMessageHdr#} to a Message Handler
        /// </summary>
        /// <param name="remoteEndpointID">The endpoint id sent by this remote sender</param>
        /// <param name="stream">A Stream cursored at the beginning of the protobuf header</param>
        /// <param name="header">A prebuilt protobuf header</param>
        /// <returns>The populated message info</returns>
        public static MessageInfoImpl GetMessageInfo(ByteString remoteEndpointID, Stream stream, XIOMessageHdr header)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("GetMessageInfo");
            }
            XsByteBuffer body = null;
            try
            {
                int messageType = header.MessageType;
                XIORef targetRef = header.HasTargetRefId ? header.TargetRefId : null;
                XIORef senderRef = header.HasSenderRefId ? header.SenderRefId : null;
                long messageId = header.MessageId;
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("Frame: messageType={0} localTargetRef={1} senderRefId={2} messageId={3}",
                                 messageType, XIORefUtility.toString(targetRef), XIORefUtility.toString(senderRef), messageId);
                }
                IMessage protobufObject = null;
                IMessage protobufT;
                try
                {
                    protobufT = XIOMessageTypes.getMessageTypeForID(messageType);
                    protobufObject = XIOProtobufCommonMsgUtil.parseDelimitedFrom<IMessage>(protobufT, stream);
                }
                catch (IndexOutOfRangeException)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug<int>("Unknown message type received; {0}", header.MessageType);
                    }
                    ObjectGridXIOException ioe = new ObjectGridXIOException(Constants.NO_MESSAGE_TYPE_FOUND_EYE_CATCHER + header.MessageType);
                    if (header.HasMessageId)
                    {
                        ioe.setCausedByMessageId(header.MessageId);
                    }
                    if (senderRef != null)
                    {
                        ioe.setCausedByEndpointId(senderRef.EndpointId.ToByteArray());
                    }
                    MessageDispatcher.sendException(senderRef, header.TargetRefId, ioe);
                }

                ActorRef senderRefFuture = null;
                if (senderRef != null)
                {
                    senderRefFuture = ActorRefFactory.GetActorRef(senderRef);
                }
                MessageInfoImpl messageInfo = (MessageInfoImpl)MessageInfoFactory.GetInstance().CreateMessageInfo(protobufObject, senderRefFuture);
                messageInfo.SetMessageId(messageId);
                messageInfo.SetTarget(targetRef);
                messageInfo.setSenderEndpointId(remoteEndpointID);
                if (header.HasWorkClass)
                {
                    messageInfo.setWorkClass(header.WorkClass);
                }

                return messageInfo;
            }
            finally
            {
                if (body != null)
                {
                    body.release();
                }
                if (logger.IsExitEnabled)
                {
                    logger.Exit("GetMessageInfo");
                }
            }
        }

        /// <summary>
        /// Check the passed in message for XIORef parts with unknown endpoint ids, and deliver those ids to the backing Actor ref,
        /// and update the local XIORegistry
        /// </summary>
        /// <param name="id">The Protobuf msg id for the message in question</param>
        /// <param name="msg">The message to examine</param>
        /// <param name="mii">The MIIE used to ask for unknownt ids.  MUST have the sender endpoint</param>
        public static void CheckForXIORefs(int id, IMessage msg, MessageInfoImpl mii)
        {
            IList<ByteString> eps = getUnknownEPIds(id, msg);
            if (eps == null || eps.Count == 0)
            {
                return;
            }

            if (logger.IsTraceEnabled)
            {
                logger.Trace<int>("CheckForXIORefs-sync: resolving {0} ids", eps.Count);
            }

            //construct request message
            EndpointLookupRequest.Builder req = EndpointLookupRequest.CreateBuilder();
            req.AddRangeEndpointId(eps);

            //Send request message to endpoint actor
            MessageInfoImpl mi = (MessageInfoImpl)MessageInfoFactory.GetInstance().CreateMessageInfo(req.Build());
            if (mii.GetClientSecurityContext() != null)
            {
                mi.SetClientSecurityContext(mii.GetClientSecurityContext());
                mi.setSSLConfig(mii.getSSLConfig());
            }

            ActorRef source = XIORegistry.GetXIORegistryActor(mii.GetSender().GetEndPointId());
            EndpointLookupResponse resp = (EndpointLookupResponse)source.Ask(mi).Get().GetMessage();

            //update local endpointMap and localxioref backing actor references 
            IList<EndpointList> returnedEpList = resp.EndpointListsList;
            int idx = 0;
            foreach (EndpointList el in returnedEpList)
            {
                IList<Endpoint> endpointList = el.EndpointsList;
                ByteString endPointId = eps.ElementAt(idx++);
                XIORegistry.PutEndpointsForEndpointID(endPointId, endpointList);
            }
        }

        public static Future CheckForXIORefs(int id, ByteString senderEndpointID, XIORegistryRunnable runnable, XIORef senderRefId)
        {
            MessageInfoImpl runnableMII = runnable.getMessageInfoImpl();
            IList<ByteString> eps = getUnknownEPIds(id, runnableMII.GetMessage(false));
            if (eps == null || eps.Count == 0)
            {
                return null;
            }
            if (logger.IsTraceEnabled)
            {
                logger.Trace<int>("CheckForXIORefs-async: resolving {0} ids", eps.Count);
            }

            //construct request message
            EndpointLookupRequest.Builder req = EndpointLookupRequest.CreateBuilder();
            req.AddRangeEndpointId(eps);

            //process runnable in the callback
            EndpointLookupCallback callback = new EndpointLookupCallback(eps, runnable, senderRefId, senderEndpointID);

            //Send request message to endpoint actor
            MessageInfoImpl mi = (MessageInfoImpl)MessageInfoFactory.GetInstance().CreateMessageInfo(req.Build());
            if (runnableMII.GetClientSecurityContext() != null)
            {
                mi.SetClientSecurityContext(runnableMII.GetClientSecurityContext());
                mi.setSSLConfig(runnableMII.getSSLConfig());
            }

            ActorRef source = XIORegistry.GetXIORegistryActor(senderEndpointID);
            return source.Ask(mi, callback);
        }

        public static XIORefIOR toPortableXIORef(XIORef xioRef)
        {
            if (!xioRef.HasEndpointId || xioRef.EndpointId.IsEmpty)
            {
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("toPortableXIORef: using local endpoint due to no endpoint id for " + XIORefUtility.toString(xioRef));
                }
                xioRef = XIORef.CreateBuilder(xioRef).SetEndpointId(XIORegistry.GetLocalEndPointID()).Build();
            }
            IList<Endpoint> endpoints = XIORegistry.GetEndpointsForEndpointID(xioRef.EndpointId);
            if (endpoints == null || endpoints.Count == 0)
            {
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("toPortableXIORef: no EndPoints in the registry for " + XIORefUtility.toString(xioRef));
                }
                EndpointNotFoundException enfe = new EndpointNotFoundException("no endpoint in registry");
                logger.FirstFailException("XIOChannelUtils#toPortableXIORef failed", enfe);
                throw new IBM.VeltaNor.Caching.GridException(enfe);
            }
            XIORefIOR.Builder xioIOR = XIORefIOR.CreateBuilder();
            xioIOR.SetTargetRefId(xioRef);
            xioIOR.AddRangeEndpoints(endpoints);
            XIORefIOR portableXIORef = xioIOR.Build();
            return portableXIORef;
        }

        public static XIORef resolveXIORefIOR(XIORefIOR xioIOR)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("resolveXIORefIOR: " + XIORefUtility.toString(xioIOR));
            }

            if (!xioIOR.HasTargetRefId || !xioIOR.TargetRefId.HasEndpointId)
            {
                // This shouldn't happen and is a programming error
                EndpointNotFoundException enfe = new EndpointNotFoundException("no endpoint to resolve");
                logger.FirstFailException("XIOChannelUtils#resolveXIORefIOR failed", enfe);
                throw new IBM.VeltaNor.Caching.GridException(enfe);
            }

            XIORef xioRef = xioIOR.TargetRefId;
            ByteString endpointID = xioRef.EndpointId;    //EndpointId is use to find Actor for Endpoint in registy
            if (endpointID.IsEmpty || endpointID.Equals(XIORegistry.GetLocalEndPointID()))
            {
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("resolveXIORefIOR: no endpoint id required for local IOR");
                }
                return xioRef;
            }

            IList<Endpoint> endpoints = XIORegistry.GetEndpointsForEndpointID(endpointID);
            if (endpoints != null)
            {
                // already known
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("resolveXIORefIOR: endpoints are already resolved");
                }
                return xioRef;
            }

            if (xioIOR.EndpointsCount == 0)
            {
                // This shouldn't happen and is a programming error
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("resolveXIORefIOR: no Endpoints to add");
                }
                EndpointNotFoundException enfe = new EndpointNotFoundException("no endpoints to add");
                logger.FirstFailException("XIOChannelUtils#resolveXIORefIOR failed", enfe);
                throw new IBM.VeltaNor.Caching.GridException(enfe);
            }
            else
            {
                endpoints = xioIOR.EndpointsList;
                XIORegistry.PutEndpointsForEndpointID(endpointID, endpoints);
            }

            if (logger.IsTraceEnabled)
            {
                logger.Trace("resolveXIORefIOR: resolution completed");
            }
            return xioRef;
        }

        /// <summary> Parse the XIO header from the socket </summary>
        /// <param name="stream">The stream to read from</param>
        /// <returns>The parsed XIOMessageHdr</returns>
        public static XIOMessageHdr ParseMessageHeader(Stream stream)
        {
            return XIOProtobufCommonMsgUtil.parseDelimitedFrom<XIOMessageHdr>(XIOMessageHdr.DefaultInstance, stream);
        }

        /// <summary>
        /// Handling logic to read all of a given message information object, including any trailing binary data.  Will choose to allocate
        /// memory from an XIOReferable or use the default allocation.
        /// </summary>
        /// <param name="localXIOReferable">Reference for a local entity to parse the trailing content, or null if reading is expected to be self-contained</param>
        /// <param name="connection">XIO Connection Controller</param>
        /// <param name="reader">XIO buffered reader</param>
        /// <param name="header">The XIO request header which was parsed earlier</param>
        /// <param name="msg">Message object to dispatch to local fulfillment handler</param>
        /// <param name="remoteEndpointID">The remote sender</param>
        /// <param name="senderRefId">The reference of the remote sender</param>
        public static void ReadTrailingChunks(XIOReferable localXIOReferable, XIOConnectionController connection, BufferedReader reader, XIOMessageHdr header,
                                              MessageInfoImpl msg, ByteString remoteEndpointID, XIORef senderRefId)
        {
            IList<int> chunkSizes = header.ChunkSizesList;
            int chunkCount = chunkSizes.Count;
            if (0 < chunkCount)
            {
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("Allocating " + chunkCount + " chunks for remote reqId=" + msg.GetMessageId());
                }

                //  Allocate chunks for the message
                XsByteBuffer[] chunks = localXIOReferable == null ? null : localXIOReferable.getChunks(chunkSizes, msg);
                if (chunks == null)
                {
                    // use default allocation
                    chunks = new XsByteBuffer[chunkCount];
                    int i = 0;
                    StringBuilder tmpsb = null;
                    if (logger.IsTraceEnabled)
                    {
                        tmpsb = new StringBuilder(32 + 3 * chunkSizes.Count);
                        tmpsb.Append("readTrailingChunks default allocation");
                    }
                    foreach (int size in chunkSizes)
                    {
                        if (tmpsb != null)
                        {
                            //chunk indexes 
                            tmpsb.Append(',').Append(size);
                        }
                        if (size == 0)
                        {
                            //Do not allocate zero length binary data chunks
                            chunks[i] = null;
                        }
                        else
                        {
                            chunks[i] = XsByteBufferManager.getInstance().wrap(new byte[size]);
                        }
                        ++i;
                    }
                    if (tmpsb != null)
                    {
                        logger.Trace(tmpsb.ToString());
                    }
                }

                msg.SetChunks(chunks);

                TrailingChunkReaderCallback tccb = new TrailingChunkReaderCallback(localXIOReferable, reader, header, msg, connection, remoteEndpointID, senderRefId);
                //On a trailing cunk, we now wait to read all the socket content for XIO requests
                tccb.startReading();
            }
            else
            {
                //no trailing chunks!
                TrailingChunkReaderCallback tccb = new TrailingChunkReaderCallback(localXIOReferable, reader, header, msg, connection, remoteEndpointID, senderRefId);
                tccb.dispatchRequest();
            }
        }

        internal class TrailingChunkReaderCallback
        {
            private static readonly int stackLimit = 10;
            private XIOReferable localXIOReferable;
            private BufferedReader reader;
            private XIOMessageHdr header;
            private MessageInfoImpl message;
            private ByteString remoteEndpointID;
            private XIOConnectionController xiocc;
            private int chunkNum = 0;
            private XIORef senderRefId;
            private int stackCount = 0;

            public TrailingChunkReaderCallback(XIOReferable localXIOReferable, BufferedReader reader, XIOMessageHdr header,
                                        MessageInfoImpl messageInfoImpl, XIOConnectionController xiocc, ByteString remoteEndpointID, XIORef senderRefId)
            {
                this.localXIOReferable = localXIOReferable;
                this.reader = reader;
                this.header = header;
                message = messageInfoImpl;
                this.xiocc = xiocc;
                this.remoteEndpointID = remoteEndpointID;
                this.senderRefId = senderRefId;
            }

            public override string ToString()
            {
                StringBuilder buf = new StringBuilder(64);
                buf.Append('[').Append(this.GetType().Name).Append('@').Append(this.GetHashCode());
                buf.Append(' ').Append(this.chunkNum);
                buf.Append(' ').Append(this.message.ToString());
                buf.Append(' ').Append(this.xiocc.ToString());
                buf.Append(']');
                return buf.ToString();
            }

            internal void startReading()
            {
                XsByteBuffer[] chunks = message.GetChunks();
                XsByteBuffer chunk = chunks[chunkNum];
                while (chunk == null)
                {
                    // Binary chunks sizes can be zero; this is always the case for the response to a WS client
                    // for a CollectionOfArguments with 1 element, the element is a String and is stored in the protobuf struct. 
                    // When the response comes back to the WS client, we need to be bypass these zero length chunks, i.e. can't
                    // try to read them, and their corresponding buffer would be null.
                    if (XIOChannelUtils.logger.IsTraceEnabled)
                    {
                        XIOChannelUtils.logger.Trace<int>("Ignoring null chunk (index={0})", chunkNum);
                    }
                    ++chunkNum;
                    if (chunks.Length <= chunkNum)
                    {
                        dispatchRequest();
                        return;
                    }
                    chunk = chunks[chunkNum];
                }

                int len = chunk.remaining();
                if (XIOChannelUtils.logger.IsDebugEnabled)
                {
                    XIOChannelUtils.logger.Debug<int, long>("Reading for {0} chunk bytes in reqId={1}", len, message.GetMessageId());
                }
                IAsyncResult read_result = reader.BeginRead(chunk.array(), chunk.arrayOffset() + chunk.position(), len, ReadCallback, this);
                if (read_result.CompletedSynchronously)
                {
                    ++stackCount;
                    if (stackCount >= stackLimit)
                    { // too many synchronous completions in a row
                        stackCount = 0;
                        ThreadPool.QueueUserWorkItem(QueuedComplete, read_result);
                        return; //leave the call stack, we're done with this socket read
                    }
                    else
                    {
                        //The call stack is not deep yet. Just complete the socket read now.
                        handleReadComplete(read_result);
                    }
                }
            }

            internal void QueuedComplete(object state)
            {
                handleReadComplete((IAsyncResult)state);
            }

            internal void ReadCallback(IAsyncResult result)
            {
                if (result.CompletedSynchronously)
                {
                    return;
                }
                stackCount = 0;

                handleReadComplete(result);
            }

            private void handleReadComplete(IAsyncResult result)
            {
                try
                {
                    XsByteBuffer[] chunks = message.GetChunks();
                    int bytesRead = reader.EndRead(result);
                    if (0 < bytesRead)
                    {
                        XsByteBuffer currentChunk = chunks[chunkNum];
                        int bytesCopied = System.Math.Min(bytesRead, currentChunk.remaining());
                        if (bytesCopied == currentChunk.remaining())
                        {
                            //No more room.  
                            // protobuf class handles chunks at 0 remaining
                            currentChunk.position(0);
                            ++chunkNum;
                        }
                        else
                        {
                            currentChunk.position(currentChunk.position() + bytesCopied);
                        }
                    }
                    else if (bytesRead == 0)
                    {
                        //The socket was closed; just release resources
                        if (XIOChannelUtils.logger.IsDebugEnabled)
                        {
                            XIOChannelUtils.logger.Debug("Detected server side socket close; " + this);
                        }

                        XsByteBufferUtilsInternal.releaseBufferArray(chunks);
                        message.SetChunks(null);
                        return;
                    }

                    if (chunkNum < chunks.Length)
                    {
                        //There is more content to read; start over
                        startReading();
                    }
                    else
                    {
                        if (XIOChannelUtils.logger.IsDebugEnabled)
                        {
                            XIOChannelUtils.logger.Debug<long>("Chunk reading complete for remote reqId={0}", message.GetMessageId());
                        }
                        dispatchRequest();
                    }
                }
                catch (Exception ex)
                {
                    if (ex is ObjectGridXIOException)
                    {
                        ((ObjectGridXIOException)ex).setCausedByEndpointId(remoteEndpointID.ToByteArray());
                        ((ObjectGridXIOException)ex).setCausedByMessageId(message.GetMessageId());
                    }
                    if (XIOChannelUtils.logger.IsDebugEnabled)
                    {
                        XIOChannelUtils.logger.Debug("Caught exception reading trailing chunks: [" + this + "] " + ex);
                    }

                    if (localXIOReferable != null && localXIOReferable.GetReferableType() == XIOReferable.REFERRABLE_TYPE.FUTURE)
                    {
                        ObjectGridXIOException gmre = new TransportException.CommFailure("Error reading message chunk content", ex);
                        gmre = ObjectGridXIOException.createAugmentedException(message, ex);
                        MessageInfo rmi = MessageInfoFactory.GetInstance().CreateMessageInfo();
                        rmi.SetMessage(XIOExceptionConverter.ConvertExceptionToExceptionMessage(gmre));
                        rmi.SetCausedBy(gmre);
                        localXIOReferable.Dispatch(rmi);
                        localXIOReferable = null;
                    }
                    else
                    {
                        ObjectGridXIOException goxe = new ObjectGridXIOException(ex.Message, ex);
                        goxe.setCausedByMessageId(header.MessageId);
                        goxe.setCausedByEndpointId(remoteEndpointID.ToByteArray());

                        XIORef target = message.GetTarget();

                        MessageDispatcher.sendException(senderRefId, target, goxe);
                    }
                    // keep the XIO connection going if we can: if XIO chokes on the marshalled exception we want to keep the connection for other clients
                    xiocc.StartReadForMessage(reader);
                }
            }

            public void dispatchRequest()
            {
                if (XIOChannelUtils.logger.IsTraceEnabled)
                {
                    XIOChannelUtils.logger.Trace("Dispatching request for " + this);
                }

                try
                {
                    if (localXIOReferable == null)
                    {
                        if (XIOChannelUtils.logger.IsDebugEnabled)
                        {
                            XIOChannelUtils.logger.Debug<long>("Ignoring remote reqId={0} since there is no target", message.GetMessageId());
                        }
                        XsByteBufferUtilsInternal.releaseBufferArray(message.GetChunks());
                        message.SetChunks(null);
                        return;
                    }

                    XIORegistryRunnable runnable = new XIORegistryRunnable(message, localXIOReferable);

                    message.setSSLConfig(xiocc.getSSLConfig());
                    message.GetClientSecurityContext();

                    Future future = XIOChannelUtils.CheckForXIORefs(header.MessageType, remoteEndpointID, runnable, senderRefId);
                    if (future == null)
                    {
                        if (localXIOReferable.GetReferableType() == XIOReferable.REFERRABLE_TYPE.FUTURE)
                        {
                            runnable.run();
                        }
                        else
                        {
                            XIOQueueManager.QueueIncomingMessageInfo(runnable);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (ex is ObjectGridXIOException)
                    {
                        ((ObjectGridXIOException)ex).setCausedByEndpointId(remoteEndpointID.ToByteArray());
                        ((ObjectGridXIOException)ex).setCausedByMessageId(message.GetMessageId());
                    }
                    if (XIOChannelUtils.logger.IsDebugEnabled)
                    {
                        XIOChannelUtils.logger.Debug<TrailingChunkReaderCallback, Type, string>("Caught exception queueing message: [{0}] {1} '{2}'", this, ex.GetType(), ex.Message);
                    }
                    XIOChannelUtils.logger.FirstFailException(GetType().Name + ".dispatchRequest: 611, " + this + ", " + header + ", " + message + ", " + localXIOReferable, ex);

                    XIORef target = message.GetTarget();

                    MessageDispatcher.sendException(senderRefId, target, ex); // ex is the exception to send back

                    //we don't want to leak the buffers in chunkList
                    XsByteBufferUtilsInternal.releaseBufferArray(message.GetChunks());
                    message.SetChunks(null);
                }
                finally
                {
                    xiocc.StartReadForMessage(reader);
                }
            }
        }

        /// <summary>
        /// Examines the message and returns all the XIORefs within it with unknown endpoints Ids 
        /// </summary>
        /// <param name="messageId">The protobuf message identifier</param>
        /// <param name="message">The message to examine</param>
        /// <returns>The unknown endpoint ids</returns>
        public static IList<ByteString> getUnknownEPIds(int messageId, IMessage message)
        {
            IList<ByteString> rc = new List<ByteString>();
            FieldDescriptor[][] xioRefPaths = XIOMessageTypes.getXIORefPositions(messageId);
            if (xioRefPaths != null)
            {
                foreach (FieldDescriptor[] xioRefPath in xioRefPaths)
                {
                    getUnknownEPIdsRecursive(xioRefPath, message, rc, 0, xioRefPath.Count());
                }
            }
            if (logger.IsTraceEnabled)
            {
                logger.Trace<int>("getUnknownEPIds refCount={0}", rc.Count);
            }
            return rc;

        }

        /// <summary>
        /// Recursive implementation logic to find unknown EndpointID's of XIORefs
        /// </summary>
        /// <param name="xioPath">An array of protobuf descriptors to XIORef fields</param>
        /// <param name="message">The message to look at</param>
        /// <param name="rc">List of values to return, used by the recursion</param>
        /// <param name="position">Pointer in the array from the previous level of recursion</param>
        /// <param name="size">Size of the array</param>
        private static void getUnknownEPIdsRecursive(FieldDescriptor[] xioPath, IMessage message, IList<ByteString> rc, int position, int size)
        {
            if (position == size)
            {
                return;
            }
            FieldDescriptor protobufDescr = xioPath[position];
            if (protobufDescr.IsRepeated)
            {
                //xioRefPath.Size() - 1 is the last thing on the array, and can't be an array itself
                int finalPosition = size - 1;
                for (int i = 0, len = message.GetRepeatedFieldCount(protobufDescr); i < len; ++i)
                {
                    if (position == finalPosition)
                    { //we're at the end, so this is a repeated XioRef
                        XIORef xioRef = (XIORef)message[protobufDescr, i];
                        if (xioRef.HasEndpointId)
                        {
                            ByteString epi = xioRef.EndpointId;
                            //We don't have this endpointID
                            if (!XIORegistry.isEndpointIDKnown(epi) && !rc.Contains(epi))
                            {
                                rc.Add(epi);
                            }
                        }
                    }
                    else
                    {
                        //this is a repeated structure, and we're not at the end yet, so cast and recurse
                        IMessage subMessage = (IMessage)message[protobufDescr, i];
                        getUnknownEPIdsRecursive(xioPath, subMessage, rc, position + 1, size);
                    }
                }
                return;
            }
            if (message.HasField(protobufDescr))
            {
                if (position == (size - 1))
                {
                    XIORef xioRef = (XIORef)message[protobufDescr];
                    if (xioRef.HasEndpointId)
                    {
                        ByteString epi = xioRef.EndpointId;
                        //We don't have this endpointID
                        if (!XIORegistry.isEndpointIDKnown(epi) && !rc.Contains(epi))
                        {
                            rc.Add(epi);
                            return;
                        }
                    }
                }
                else
                {
                    //this is a non-repeated structure, and we're not at the end yet, so cast and recurse
                    IMessage subMessage = (IMessage)message[protobufDescr];
                    getUnknownEPIdsRecursive(xioPath, subMessage, rc, position + 1, size);
                }
            }
        }

        public static XIOSSLConfig getSSLConfig(MessageInfoImpl msg)
        {
            if (msg == null)
            {
                return null;
            }
            XIOSSLConfig sslConfig = msg.getSSLConfig();
            if (sslConfig != null)
            {
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("getSSLConfig: using pre-set message config: " + sslConfig);
                }
                return sslConfig;
            }
            // well, maybe the client sets the PSSL config in the context
            else if (msg.GetClientSecurityContext() != null)
            {
                ClientSecurityConfigurationImpl clientSecurityConfigurationImpl = (ClientSecurityConfigurationImpl)msg.GetClientSecurityContext().getCsConfig();
                if (clientSecurityConfigurationImpl != null)
                {
                    sslConfig = clientSecurityConfigurationImpl.getXIOSSLConfig();
                    if (logger.IsTraceEnabled)
                    {
                        logger.Trace("getSSLConfig: using config from context: " + sslConfig);
                    }
                }
            }
            return sslConfig;
        }
    }
}
