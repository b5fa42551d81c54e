using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Google.ProtocolBuffers;

using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Properties;
using IBM.Ws.Caching.Transport;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Keeps track of connection set-up, including hand shake messages, and routes inbound messages.
    /// </summary>
    internal class XIOConnectionController
    {
        /// <summary>
        /// One controller per connection: it runs the handshake, then keeps a single read loop
        /// alive on that connection and routes every inbound message to its registered target.
        /// </summary>
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Transport", "XIOConnectionController");

        private ConnectionFactory Factory;
        private XIOTargetServer Target;
        /// <summary>usage of ByteString is not tracked by XsByteBuffer</summary>
        private Google.ProtocolBuffers.ByteString TargetEndpointID;

        /// <summary>
        /// Stays -1 until the server hello is read; the handshake stores it in the registry against
        /// the remote endpoint ID.
        /// </summary>
        private int remoteXSVersion = -1;

        /// <summary>This is a per connection attribute</summary>
        private XIOSSLConfig mySSLConfig;

        public XIOConnectionController(ConnectionFactory factory, XIOTargetServer target)
        {
            Factory = factory;
            Target = target;
        }

        /// <summary>
        /// The handshake runs synchronously on the raw client stream before any buffered reader
        /// exists, so the hello and endpoint exchange frames are never consumed by the read buffer.
        /// </summary>
        internal void Start(TcpClient client)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("Starting new connection {0}, {1}", client, this);
            }
            clientHandshake(client);

            // A 32-byte buffer serves as a small read-ahead; frames longer than that are completed
            // by reading straight from the socket stream.
            BufferedReader reader = new BufferedReader(32, client);

            // Throws from the handshake propagate to the caller with the client already marked to
            // close, so no read loop is started for a failed connection.
            StartReadForMessage(reader);
        }

        /// <summary>
        /// Starts the next asynchronous read; it must be called once per message or the connection
        /// stops receiving.
        /// </summary>
        internal void StartReadForMessage(BufferedReader reader)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("Starting read for a new message; " + this);
            }
            // now wait for the responses
            IAsyncResult result = reader.Begin(ReadCallback, reader);
            // seems completing synchronously is the common path
            // execution recursed until the stack blew
            if (result.CompletedSynchronously)
            {
                // A synchronous completion is handed to the thread pool rather than handled
                // inline, because handling it inline recurses back here once per buffered message
                // and can exhaust the stack.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(QueuedComplete), result);
            }
        }

        internal void QueuedComplete(object state)
        {
            // Only synchronously completed reads reach this path; ReadCallback skips them to avoid
            // handling the same result twice.
            HandleInboundMessage((IAsyncResult)state);
        }

        internal void ReadCallback(IAsyncResult result)
        {
            if (result.CompletedSynchronously)
            {
                // The thread-pool work item queued by StartReadForMessage handles this result
                // instead.
                return;
            }
            HandleInboundMessage(result);
        }

        private void HandleInboundMessage(IAsyncResult result)
        {
            BufferedReader reader = (BufferedReader)result.AsyncState;
            IAsyncResult readResult = result; // input to EndRead

            try
            {
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("HandleInboundMessage: {0}", this);
                }

                // Zero bytes means the server closed the socket; the loop then ends without
                // queuing another read.
                int bytes = reader.EndRead(readResult);
                if (0 < bytes)
                {
                    // No new read is started here; the parse path, or whatever the message is
                    // dispatched to, has to resume reading.
                    ParseMessageHeader(reader);
                }
                else if (bytes == 0)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Detected server side socket close; " + this);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure ends the read loop for this connection; the connection is marked to
                // close and pending futures are failed.
                if (logger.IsDebugEnabled)
                    logger.Debug("Error in HandleInboundMessage: {0} '{1}', {2}", e.GetType(), e.Message, this);
                reader.Client.ShouldClose = true;
                XIORegistry.notifyPendingFuturesOfError(this, e);
            }
        }

        /// <summary>
        /// Writes a message as serialized chunks; a write failure goes back to the local sender and
        /// all pending futures rather than being thrown.
        /// </summary>
        public void SendMessage(MessageInfo message)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("SendMessage: {0}, {1}", message, this);
            }

            // cast message
            MessageInfoImpl msgInfo = (MessageInfoImpl)message;

            // serialize
            IMessage msg = msgInfo.GetMessage(false);
            // A message with no content still owns chunk buffers, so they are released and cleared
            // before returning so they are not leaked.
            if (msg == null)
            {
                XsByteBufferUtilsInternal.releaseBufferArray(msgInfo.GetChunks());
                msgInfo.SetChunks(null);
                // nothing to send        
                if (logger.IsExitEnabled)
                {
                    logger.Exit("SendMessage: ignoring empty message");
                }
                return;
            }

            // when caught exception, hold it and send it back to the client (local) using this exception
            Exception exToSend = null;

            // serialize the message
            XsByteBuffer[] outData = msgInfo.Serialize();
            try
            {
                if (logger.IsDebugEnabled)
                {
                    StringBuilder buf = new StringBuilder(64);
                    buf.Append("Writing reqId=").Append(msgInfo.GetRequestID());
                    if (-1L != msgInfo.GetReplyToId())
                    {
                        buf.Append(", reply to local reqId=").Append(msgInfo.GetReplyToId());
                    }
                    buf.Append(", ").Append(msg.GetType().Name);
                    buf.Append(", ").Append(this.ToString());
                    buf.Append(", size=").Append(XsByteBufferUtils.lengthOf(outData));
                    logger.Debug(buf.ToString());
                }

                // write
                TcpClientStream writer = Factory.GetWriter(Target);
                try
                {
                    for (int i = 0; i < outData.Length; i++)
                    {
                        XsByteBuffer buffer = outData[i];
                        // The byte offset is position plus arrayOffset because a buffer may be a
                        // view into a larger backing array.
                        writer.Write(buffer.array(), buffer.position() + buffer.arrayOffset(), buffer.remaining());
                    }
                }
                finally
                {
                    writer.Release();
                }
            }
            catch (System.Net.Sockets.SocketException se)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("Error connecting to target; {0} '{1}', {2}", se.GetType(), se.Message, this);
                // Socket failures become ConnectionRefusedException so senders can tell connection
                // problems apart from other send errors.
                exToSend = new ConnectionRefusedException(se.Message, se);
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("Error sending message; {0} '{1}', {2}", e.GetType(), e.Message, this);
                exToSend = e;
            }
            finally
            {
                // clean up the outbound data buffers, have to clean up after writing because could be re-wind the buffer in the SSL encryption
                msgInfo.Cleanup();
            }

            // send exception back to local if any
            if (exToSend != null)
            {
                if (logger.IsTraceEnabled)
                    logger.Trace("Passing error back to sender and pending futures");

                MessageDispatcher.sendException(msgInfo.GetSender(), msgInfo.GetTarget(), exToSend);
                // The connection is treated as unusable, so every future still waiting on it is
                // failed, not only the one sender.
                XIORegistry.notifyPendingFuturesOfError(this, exToSend);
            }

            if (logger.IsExitEnabled)
            {
                logger.Exit("SendMessage");
            }
        }

        //----------------------------------
        //                                      handle the receiving message
        //----------------------------------
        private void ParseMessageHeader(BufferedReader reader)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("Parsing a new XIO message header, {0}", this);
            }
            XIOMessageHdr xioMessageHeader =
                XIOProtobufCommonMsgUtil.parseDelimitedFrom<XIOMessageHdr>(XIOMessageHdr.DefaultInstance, reader);

            // Without a target the rest of the frame cannot be routed, and the stream position can
            // no longer be trusted.
            if (!xioMessageHeader.HasTargetRefId)
            {
                Exception ex = new ObjectGridXIOException("XIO header missing target, probable buffer corruption");
                logger.FirstFailException("XIOConnectionController#ParseMessageHander, missing target ref", ex);
                // this cannot be a coding error inside XIO so we can close the connection down.
                reader.Client.ShouldClose = true;
                return;
            }

            // get sender ref
            XIORef senderRef = (xioMessageHeader.HasSenderRefId) ? xioMessageHeader.SenderRefId : null;
            if (senderRef != null)
            {
                // A sender reference missing either its id or its index cannot be replied to, so
                // error paths treat it as absent.
                if (!senderRef.HasId || !senderRef.HasIndex)
                {
                    if (logger.IsTraceEnabled)
                        logger.Trace("Sender reference was not complete, nulling it out, {0}", XIORefUtility.toString(senderRef));
                    senderRef = null;
                }
            }

            MessageInfoImpl msgInfo = null;

            try
            {
                // parse the message
                msgInfo = XIOChannelUtils.GetMessageInfo(TargetEndpointID, reader, xioMessageHeader);
                // set security context
                XIOProtobufCommonMsgUtil.extractSecurityContextFromHeader(xioMessageHeader, msgInfo);

                if (logger.IsDebugEnabled)
                {
                    long reqId = msgInfo.GetRequestID();
                    long msgId = msgInfo.GetMessageId();
                    String msgName = "No Message";
                    IMessage msg = msgInfo.GetMessage(false);
                    if (msg != null)
                    {
                        msgName = msg.GetType().Name;
                    }
                    logger.Debug("Received msg: local reqId=" + reqId + ", from remote msgId=" + msgId + ", message=" + msgName + ", " + this);
                }
            }//try
            catch (Exception e)
            {
                reader.Client.ShouldClose = true;

                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Error parsing message: {0} '{1}', {2}", e.GetType(), e.Message, this);
                }
                // The remaining bytes of this frame are not consumed, so the connection is closed
                // rather than read again.
                logger.FirstFailException("Error parsing message: " + this + ", " + xioMessageHeader + ", " + msgInfo, e);
                //we want the sender to see the exception.
                //we know this is not a coding error, because the problem may
                //be caused by a client non-deserializable message.
                XIOReferable target = null;
                try
                {
                    // An unknown target is allowed here; the error then goes back to the sender as
                    // a message.
                    target = XIORegistry.GetXIOReferable(xioMessageHeader.TargetRefId);
                }
                catch (InvalidXIORefException)
                {
                    //we'll have to send this back as a message to the sender
                }
                // A waiting future gets the error dispatched directly so its caller wakes up with
                // a CommFailure instead of timing out.
                if (target != null && target.GetReferableType() == XIOReferable.REFERRABLE_TYPE.FUTURE)
                {
                    //dispatch exception with message to target future.
                    ObjectGridXIOException oe =
                        new TransportException.CommFailure(e.Message, e);
                    MessageInfo eMsg = MessageInfoFactory.GetInstance().CreateMessageInfo();
                    //NOTE: this will get redispatched.
                    eMsg.SetMessage(XIOExceptionConverter.ConvertExceptionToExceptionMessage(oe));
                    eMsg.SetCausedBy(oe);
                    target.Dispatch(eMsg);
                }
                else
                {
                    //n.b. bets are off here re the target...
                    MessageDispatcher.sendException(senderRef, xioMessageHeader.TargetRefId, e);
                }

                return;
            }//catch


            //-------------------------------------
            // Handle a request for non-existent target
            // NOTE optimization (within expected submit/route) support
            XIORef target1 = msgInfo.GetTarget();
            Google.ProtocolBuffers.IMessage message = msgInfo.GetMessage(false);
            // NonExistentRequest is answered here by checking whether the target exists in the
            // local registry, without dispatching to it.
            if (message != null && message is NonExistentRequest)
            {
                bool nonExistent = !XIORegistry.targetExists(target1);
                if (logger.IsTraceEnabled) logger.Trace("Sending non-existent response: " + nonExistent);

                NonExistentResponse.Builder ner = NonExistentResponse.CreateBuilder();
                ner.SetNonExistent(nonExistent);

                //I think you have to create your own MessageInfo for sending to the source.
                //use true/false for SetWaitFor if we care about confirmation of delivery.
                MessageInfoImpl nerMI = (MessageInfoImpl)MessageInfoFactory.GetInstance().CreateMessageInfo(ner.Build());
                // ReplyToId ties the answer to the remote request so the sender's future can match
                // it.
                nerMI.SetReplyToId(msgInfo.GetRequestID());
                msgInfo.GetSender().Tell((MessageInfo)nerMI);
                // No trailing chunks are read for this message, so the read loop is restarted
                // directly.
                StartReadForMessage(reader);
                return;
            }
            //--------------------------------------

            //gets the endpoint or future in question.
            XIOReferable target2 = null;
            try
            {
                // A null message means parsing already hit a non-fatal error; target2 stays null
                // and the trailing-chunk read still consumes the frame.
                if (message != null)
                {
                    target2 = XIORegistry.GetXIOReferable(target1);
                }
                else
                {
                    if (logger.IsTraceEnabled)
                        logger.Trace("Previous non-fatal error prevented the message, ignore target");
                }
            }
            catch (InvalidXIORefException e)
            {
                // Tagging the exception with the endpoint and message ID lets the remote side
                // correlate it. Execution continues so the trailing chunks are still drained.
                e.setCausedByEndpointId(TargetEndpointID.ToByteArray());
                e.setCausedByMessageId(msgInfo.GetMessageId());
                if (logger.IsDebugEnabled)
                    logger.Debug("Error finding XIOReferable: {0} '{1}', {2}", e.GetType(), e.Message, this);
                StringBuilder sb = new StringBuilder();
                XIORegistry.Print(sb);
                logger.FirstFailException("Error finding referable, " + this + ", " + xioMessageHeader + ", " + msgInfo + ", " + sb.ToString(), e);
                MessageDispatcher.sendException(senderRef, msgInfo.GetTarget(), e);
            }//catch


            try
            {
                // Passes target2, which may be null, because the remaining chunks must be consumed
                // to keep the stream aligned even when no one will receive the message.
                XIOChannelUtils.ReadTrailingChunks(target2, this, reader, xioMessageHeader, msgInfo, TargetEndpointID, senderRef);
            }
            catch (Exception e)
            {
                // Only ObjectGridXIOException carries endpoint and message correlation fields.
                if (e is ObjectGridXIOException)
                {
                    ((ObjectGridXIOException)e).setCausedByEndpointId(TargetEndpointID.ToByteArray());
                    ((ObjectGridXIOException)e).setCausedByMessageId(msgInfo.GetMessageId());
                }
                if (logger.IsDebugEnabled)
                    logger.Debug("Error reading trailing chunks: {0} '{1}' {2}", e.GetType(), e.Message, this);
                logger.FirstFailException("Error reading chunks, " + this + ", " + xioMessageHeader + ", " + msgInfo + ", " + target2 + ", " + XIORefUtility.toString(senderRef), e);
                //error reading trailing chunks
                // this could be caused by TCP connection broken, message went wrong, can't trust the current channel any more
                reader.Client.ShouldClose = true; // close the broken connection
                // no need to send back the message to sender (since the read buffer is destroyed)
                if (target2 != null)
                {
                    if (target2.GetReferableType() == XIOReferable.REFERRABLE_TYPE.FUTURE)
                    {
                        //dispatch exception with message to target future.
                        ObjectGridXIOException oe =
                            new TransportException.CommFailure(e.Message, e);
                        // The exception is augmented with message details before being dispatched
                        // to the waiting future.
                        oe = ObjectGridXIOException.createAugmentedException(msgInfo, oe);
                        MessageInfo eMsg = MessageInfoFactory.GetInstance().CreateMessageInfo();
                        //NOTE: this will get redispatched.
                        eMsg.SetMessage(XIOExceptionConverter.ConvertExceptionToExceptionMessage(oe));
                        eMsg.SetCausedBy(oe);
                        target2.Dispatch(eMsg);
                    }
                    else
                    {
                        //n.b. bets are off here re the target...
                        MessageDispatcher.sendException(senderRef, msgInfo.GetTarget(), e);
                    }
                }


                return;
            }//catch
        }

        // =========================================================================================
        // All methods in this region should be in the C# API, not in the Java XIO API!
        // =========================================================================================
        #region C#-only-stuff

        /// <summary>
        /// Set the SSL configuration for this connection
        /// </summary>
        /// <param name="config">the SSL configuration</param>
        internal void setSSLConfig(XIOSSLConfig config)
        {
            this.mySSLConfig = config;
        }

        internal XIOSSLConfig getSSLConfig()
        {
            return mySSLConfig;
        }

        /// <summary>
        /// The order is fixed: client hello, server hello, then endpoint exchange. Each step reads
        /// the reply to the one before.
        /// </summary>
        private void clientHandshake(TcpClient client)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("clientHandshake: {0}", client);
            }

            try
            {
                writeClientHelloRequest(client);
                readServerHelloRequest(client);
                clientExchangeEndpoints(client);
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Error during handshake, {0} '{1}', {2}",
                        ex.GetType(), ex.Message, this);
                }
                // A half-completed handshake leaves the stream state unknown, so the connection is
                // marked to close before the error is rethrown.
                client.ShouldClose = true;
                throw;
            }
            finally
            {
                if (logger.IsExitEnabled)
                {
                    logger.Exit("clientHandshake");
                }
            }
        }


        private void writeClientHelloRequest(TcpClient client)
        {
            ClientHelloRequest.Builder chr = ClientHelloRequest.CreateBuilder();
            chr.SetIsServer(false);
            // This is the protocol version announced to the server; the server sends its own
            // version in reply.
            chr.SetVersion(VersionConstants.CURRENT_VERSION);
            XIOProtobufCommonMsgUtil.writeDelimitedToStreamFromMessage(chr.Build(), client.Stream);
        }

        private ServerHelloRequest readServerHelloRequest(TcpClient client)
        {
            // The server's MAC and challenge are only logged here; only the version is kept.
            ServerHelloRequest shr = XIOProtobufCommonMsgUtil.parseDelimitedFrom<ServerHelloRequest>(ServerHelloRequest.DefaultInstance, client.Stream);
            remoteXSVersion = shr.Version;

            if (logger.IsTraceEnabled)
            {
                logger.Trace("received server hello mac={0}, randomChallenge={1}, version={2}",
                             XIOProtobufCommonMsgUtil.hexString(shr.Mac),
                             XIOProtobufCommonMsgUtil.hexString(shr.RandomChallenge),
                             shr.Version);
            }
            return shr;
        }

        private void clientExchangeEndpoints(TcpClient client)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("clientExchangeEndpoints");
            }

            //EndpointHelloRequest.Builder
            EndpointHelloRequest.Builder ehrb = EndpointHelloRequest.CreateBuilder();

            //get the endpoints for the local endpoint.
            ByteString lep = XIORegistry.GetLocalEndPointID();
            // Sends every known address for the local endpoint so the server can reach this
            // client.
            ehrb.AddRangeEndpoints(XIORegistry.GetEndpointsForEndpointID(lep));
            ehrb.SetEndpointId(lep);

            XIOProtobufCommonMsgUtil.writeDelimitedToStreamFromMessage(ehrb.Build(), client.Stream);

            //EndpointHelloResponse
            EndpointHelloResponse ehresp =
                XIOProtobufCommonMsgUtil.parseDelimitedFrom<EndpointHelloResponse>(EndpointHelloResponse.DefaultInstance, client.Stream);
            // Every later message is stamped with this remote endpoint ID, and ToString prints it.
            TargetEndpointID = ehresp.EndpointId;

            XIORegistry.PutVersionForEndpointID(TargetEndpointID, remoteXSVersion);

            //if the endpoint reports listeners, save them to the registry.
            //otherwise, save the target...it's the original target address that worked,
            //(i.e. the host/port we connected to to do the exchange) which should work in 
            //the future (at least until we find out otherwise).
            IList<Endpoint> endpts = ehresp.EndpointsList;
            // With no listener list reported, the address actually used to connect is recorded as
            // the way to reach this endpoint.
            if (endpts != null && 0 < endpts.Count)
            {
                XIORegistry.PutEndpointsForEndpointID(TargetEndpointID, endpts);
            }
            else
            {
                XIORegistry.PutTargetServerForEndpointID(TargetEndpointID, Target);
            }


            if (logger.IsExitEnabled)
            {
                logger.Exit("clientExchangeEndpoints");
            }
        }

        public ClientProperties GetProperties()
        {
            return Factory.Config;
        }

        #endregion C#-only-stuff

        #region System.Object
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('[');
            sb.Append(GetType().Name).Append('@').Append(GetHashCode());
            sb.Append(' ').Append(Target);
            sb.Append(' ').Append(XIOProtobufCommonMsgUtil.hexString(TargetEndpointID));
            sb.Append(']');
            return sb.ToString();
        }
        #endregion System.Object
    }
    /// <summary>
    /// BufferedReader is a specialized Stream that has an internal buffer for read data.
    /// Writes go straight through to the underlying Stream.
    /// This is specialized for XIO/OG usage and does not (yet?) have general X platform applicability.
    /// </summary>
    internal class BufferedReader : System.IO.Stream
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Transport", "BufferedReader");
        /// <summary>
        /// If the data read from the underlying stream was in an amount less than the
        /// requested amount to the underlying stream we cannot trust the EndRead length value.
        /// Only used on the read side (only? would that mean something should be subclassed?)
        /// </summary>
        private bool isSpecialRead = true;
        private bool usingStream = true;
        /// <summary>
        /// Bytes from BufferPosition up to BufferLimit are read ahead but not yet consumed; Begin
        /// refills only once the buffer is empty.
        /// </summary>
        private byte[] Buffer;
        private int BufferPosition = 0, BufferLimit = 0;
        /// <summary>
        /// Set by Begin and BeginRead to communicate the local amount of data read to EndRead.
        /// </summary>
        private int LocalAmount = 0;

        internal TcpClient Client;

        internal BufferedReader(int bufferSize, TcpClient client)
            : base()
        {
            Client = client;
            Buffer = new byte[bufferSize];
        }

        #region System.Object
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(32);
            sb.Append("[BufferedReader ");
            sb.Append(BufferPosition).Append('/').Append(BufferLimit);
            sb.Append(']');
            return sb.ToString();
        }
        #endregion System.Object

        #region Specialized/Tweaked interface for XIO
        /// <summary>
        /// The main read operation for XIO
        /// </summary>
        internal IAsyncResult Begin(AsyncCallback callback, Object state)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("Beginning initial read on {0}", Client);
            }
            int available = BufferLimit - BufferPosition;
            if (0 < available)
            {
                if (logger.IsTraceEnabled) logger.Trace("Buffer has {0} ready to use", available);
                // there is a special exception to use when someone beats us to the endread so we can handle nested
                TransportResult tResult = new TransportResult();
                tResult.AsyncState = state;
                tResult.CompletedSynchronously = true;
                // EndRead then returns the buffered count without touching the stream, and
                // BufferLimit is left unchanged.
                isSpecialRead = false;
                usingStream = false;
                LocalAmount = available;
                return tResult;
            }

            // start the read for the empty buffer
            BufferPosition = 0;
            BufferLimit = 0;
            isSpecialRead = true;
            usingStream = true;
            // The extra -1 argument is passed to the client stream's own BeginRead overload.
            return Client.Stream.BeginRead(Buffer, 0, Buffer.Length, callback, state, -1);
        }

        #endregion

        #region Stream
        /// <summary>
        /// Copies buffered bytes first and reads only the shortfall from the socket. For example,
        /// with 5 bytes buffered and a count of 12, 5 are copied and 7 are requested.
        /// </summary>
        public override IAsyncResult BeginRead(byte[] output, int offset, int count, AsyncCallback callback, Object state)
        {
            if (logger.IsTraceEnabled) logger.Trace("BeginRead for {0} on {1}", count, this);
            isSpecialRead = false;
            LocalAmount = 0;
            int available = BufferLimit - BufferPosition;
            if (0 < available)
            {
                // chance for a busboy special of no underlying read at all?
                if (count < available) available = count;
                Array.Copy(Buffer, BufferPosition, output, offset, available);
                LocalAmount = available;
                BufferPosition += available;
            }
            if (available < count)
            {
                usingStream = true;
                return Client.Stream.BeginRead(output, offset + available, count - available, callback, state);
            }
            else
            {
                usingStream = false;
                TransportResult result = new TransportResult();
                result.AsyncState = state;
                // The callback runs before IsCompleted is set and before this method returns, so
                // the caller sees a result that is already finished.
                if (callback != null) callback.Invoke(result);
                result.IsCompleted = true;
                return result;
            }
        }

        /// <summary>
        /// isSpecialRead marks the fill read started by Begin; that count grows BufferLimit rather
        /// than being added to LocalAmount.
        /// </summary>
        public override int EndRead(IAsyncResult result)
        {
            int rc = 0;
            if (isSpecialRead)
            {
                // we do this only for the gulp read optimization
                rc = Client.Stream.EndRead(result);
                BufferLimit += rc; // reflect the new data in the buffer
                if (logger.IsTraceEnabled) logger.Trace("EndRead rc={0} on {1}", rc, this);
                return rc;
            }

            // do we really need to track that we read off the stream?
            if (usingStream)
            {
                rc = Client.Stream.EndRead(result);
            }

            rc += LocalAmount;

            if (logger.IsTraceEnabled) logger.Trace("EndRead {0} on {1}", rc, this);
            return rc; // added the amount from the local buffer
        }

        /// <summary>
        /// Can return fewer than count bytes when the socket read returns short; callers must loop.
        /// </summary>
        public override int Read(byte[] output, int offset, int count)
        {
            if (logger.IsTraceEnabled) logger.Trace("Reading for {0} on {1}", count, this);
            int available = BufferLimit - BufferPosition;
            if (0 < available)
            {
                if (count < available) available = count;
                Array.Copy(Buffer, BufferPosition, output, offset, available);
                BufferPosition += available;
            }
            if (available < count)
            {
                int moreBytes = Client.Stream.Read(output, offset + available, count - available);
                return moreBytes + available;

            }
            else
            {
                return available;
            }
        }

        public override int ReadByte()
        {
            if (BufferLimit > BufferPosition)
                return Buffer[BufferPosition++];

            return Client.Stream.ReadByte();
        }

        public override IAsyncResult BeginWrite(byte[] input, int offset, int count, AsyncCallback callback, Object state)
        {
            return Client.Stream.BeginWrite(input, offset, count, callback, state);
        }

        public override void EndWrite(IAsyncResult result)
        {
            Client.Stream.EndWrite(result);
        }

        public override void Write(byte[] input, int offset, int count)
        {
            Client.Stream.Write(input, offset, count);
        }


        public override void Close()
        {
            Client.Stream.Close();
        }
        public override void SetLength(long value)
        {
            Client.Stream.SetLength(value);

        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return Client.Stream.Seek(offset, origin);
        }

        public override void Flush()
        {
            Client.Stream.Flush();
        }
        public override long Position
        {
            get
            {
                return Client.Stream.Position;
            }
            set
            {
                Client.Stream.Position = value;
            }
        }
        public override long Length
        {
            get
            {
                return Client.Stream.Length;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return Client.Stream.CanWrite;
            }
        }
        public override bool CanRead
        {
            get
            {
                return Client.Stream.CanRead;
            }
        }
        public override bool CanSeek
        {
            get
            {
                return Client.Stream.CanSeek;
            }
        }
        #endregion Stream

    }
}
