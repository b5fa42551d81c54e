/*
 * Sends messages to XIO targets and fans broadcasts out to registry actors. Tell prepares the
 * message and then takes one of three routes: an in-process send on the calling thread, a queued
 * in-process send, or a send through a connection controller to the target server. Any failure on
 * these routes becomes an exception reply for the reply actor or the message's sender. If there is
 * neither, the failure is queued instead. The Ask variants set up a FutureImpl as the reply actor
 * before calling Tell. The broadcast methods wrap content in a Broadcast message and pass buffer
 * ownership along to doBroadcast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using IBM.VeltaNor.Caching;
using IBM.Ws.Caching.Transport;

using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;

using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    class MessageDispatcher
    {
        private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger("Client.Transport","MessageDispatcher");
        /// <summary>
        /// Set once by the static constructor. When true, a synchronous Tell to a local target
        /// skips the in-process shortcut and goes down the remote path instead.
        /// </summary>
        public static bool xioBypassLocalOptimization = false;

        static MessageDispatcher()
        {
            // If the variable is unset, the flag stays false. A value that is not "true" or
            // "false" (in any case) makes Boolean.Parse throw, and type initialization fails.
            String x = Environment.GetEnvironmentVariable("XIO_BYPASS_LOCAL_OPTIMIZATION");
            if (x != null)
                xioBypassLocalOptimization = Boolean.Parse(x);
        }

        /// <summary>
        /// Synchronous form with no explicit reply actor, so any failure goes back to the message's
        /// own sender.
        /// </summary>
        public static void Tell(XIORef xioRef, MessageInfo message)
        {
            Tell(xioRef, message, null, false);
        }

        /// <summary>
        /// Same as the full overload with localAsync false, so a local target is handled on the
        /// calling thread.
        /// </summary>
        public static void Tell(XIORef xioRef, MessageInfo message, ActorRef replyToActor)
        {
            Tell(xioRef, message, replyToActor, false);
        }

        /// <summary>
        /// Runs a local send on a queue worker. Failures are logged and sent back to the message's
        /// sender.
        /// </summary>
        private class LocalAsyncTask : Runnable
        {
            /// <summary>
            /// Kept for the worker thread; by then Tell has already set this ref as the message
            /// target.
            /// </summary>
            private XIORef xioRef;
            private MessageInfo message;

            internal LocalAsyncTask(XIORef xref, MessageInfo msg)
            {
                xioRef = xref;
                message = msg;
            }
            /// <summary>
            /// Runs on a queue worker, so exceptions are not rethrown. Instead they are turned into
            /// an exception reply to the message's sender through sendException(MessageInfo,
            /// Exception).
            /// </summary>
            public void run()
            {
                try
                {
                    XIORegistry.SendToTarget(xioRef, message);
                }
                catch (Exception ex)
                {
                    LOGGER.FirstFail("MessageDispatcher.LocalAsyncExec: failed with invalid xioref", ex);
                    if (LOGGER.IsDebugEnabled)
                        LOGGER.Debug("LocalAsyncExec: Exception '{0}' while sending message '{1}' to local ref '{2}'",
                                     ex, message, XIORefUtility.toString(xioRef));
                    sendException(message, ex);
                }
            }
        }

        /// <summary>
        /// Queues the send instead of running it, so Tell returns before the local target sees the
        /// message.
        /// </summary>
        protected static void LocalAsyncExec(XIORef xioRef, MessageInfo message)
        {
            XIOQueueManager.queueGenericWork(new LocalAsyncTask(xioRef, message));
        }

        public static void Tell(XIORef xioRef, MessageInfo messageIn, ActorRef replyToActor, bool localAsync)
        {
            string msgClassName = "NoMessage"; // used in debug message -- not important
            XIOTargetServer server = null;
            Exception ex = null;
            MessageInfoImpl message;
            try
            {
                // prepMessage may return a copy. Every later change affects that copy, while the
                // error path below works on the original messageIn.
                message = prepMessage(messageIn, xioRef);
                if (LOGGER.IsDebugEnabled)
                {
                    IMessage msg = message.GetMessage(false);
                    if (msg != null)
                        msgClassName = msg.GetType().Name;
                }
                // Only an explicit reply actor overrides the sender; otherwise the message keeps
                // whatever sender it already had.
                if (replyToActor != null)
                    message.SetSender(replyToActor);

                server = message.GetXsTargetServer();
                // Used only in trace and debug text; it is true when the ref has no endpoint id or
                // an empty one.
                bool targetUnassigned = !xioRef.HasEndpointId || xioRef.EndpointId == ByteString.Empty;
                // A target counts as local if the ref's endpoint matches the local endpoint, or if
                // the message already names the local target server.
                bool targetIsLocal = xioRef.EndpointId.Equals(XIORegistry.GetLocalEndPointID()) ||
                    (server != null && server.Equals(XIORegistry.GetLocalTargetServer()));
                //
                // optimize local meessages - IWDIEA like behavior
                //

                //
                // XIO has been updated to optimize local messages 
                // when local channel == remote channel the local channel keeps a messages within the process. 
                // As a result we don't need associated latency or serializing and deserializing the message.
                //
                if (!localAsync && !xioBypassLocalOptimization && targetIsLocal)
                {
                    // Synchronous local route: the registry hands the message straight to the
                    // target on this thread, with no connection controller.
                    prepMessageForLocalDispatch(message);
                    if (LOGGER.IsTraceEnabled)
                    {
                        LOGGER.Trace("Tell: " + msgClassName + ", local reqId=" + message.GetRequestID() + ", unassigned=" + targetUnassigned + ", xioRef=" + XIORefUtility.toString(xioRef));
                    }
                    XIORegistry.SendToTarget(xioRef, message);
                }
                else if (localAsync && targetIsLocal)
                {
                    // Queued local route, taken for AskAndGet. A localAsync call whose target is
                    // not local falls through to the remote branch.
                    prepMessageForLocalDispatch(message);
                    if (LOGGER.IsTraceEnabled)
                    {
                        LOGGER.Trace("Tell: " + msgClassName + ", local async, local reqId=" + message.GetRequestID() +
                            ", unassigned=" + targetUnassigned +
                            "xioref=" + XIORefUtility.toString(xioRef));
                    }
                    LocalAsyncExec(xioRef, message);
                }
                else
                {
                    //
                    // handle remote messages
                    //
                    XIOTargetServer target = server;
                    // The message's own target server is preferred. Otherwise the server is looked
                    // up by endpoint id and stored on the message for later use.
                    if (target == null)
                    {
                        target = XIORegistry.GetTargetServerForEndpointID(xioRef.EndpointId);
                        if (target == null)
                        {
                            if (LOGGER.IsDebugEnabled)
                            {
                                // Filled by XIORegistry.Print so the registry state appears in the
                                // debug log next to the failed lookup.
                                StringBuilder sb = new StringBuilder();
                                LOGGER.Debug("Tell: " + msgClassName + ", error local reqId=" + message.GetRequestID() +
                                    ", no target found for " + (targetUnassigned ? "UNASSIGNED" : "assigned") +
                                    " xioRef=" + XIORefUtility.toString(xioRef));
                                XIORegistry.Print(sb);
                                LOGGER.Debug("Tell: registry: " + sb.ToString());
                            }
                            // Caught by the InvalidXIORefException handler below, so the caller
                            // gets an exception reply rather than a thrown exception.
                            throw new InvalidXIORefException("no target found for " + XIORefUtility.toString(xioRef));
                        }
                        server = target;
                        message.SetXsTargetServer(server);
                    }
                    if (LOGGER.IsTraceEnabled)
                    {
                        LOGGER.Trace("Tell: " + msgClassName + ", remote, local reqId=" + message.GetRequestID() +
                            ", target=" + server + ", xioRef=" + XIORefUtility.toString(xioRef));
                    }
                    // The controller is chosen by target server and by the SSL settings taken from
                    // the message.
                    XIOConnectionController controller = XIOConnectionControllerFactory.GetConnectionController(target, XIOChannelUtils.getSSLConfig(message));
                    // The is-check is false for null, so only a FutureImpl reply actor records the
                    // controller it was sent through.
                    if (replyToActor != null && replyToActor is FutureImpl) 
                        ((FutureImpl) replyToActor).setXiocc( controller);
                    controller.SendMessage(message);
                }
            }
            catch (IBM.VeltaNor.Caching.ConnectException e)
            {
                // A connect failure whose text contains "remote client" skips the first-failure
                // log, but it is still converted and reported below.
                if (!e.Message.Contains("remote client"))
                    LOGGER.FirstFail("Tell: ConnectionException:  target={0},  xioRef={1}, msgIn={2}, replyActor={3}, msgInSender={4}",
                                     server, XIORefUtility.toString(xioRef), messageIn, replyToActor, 
                                     messageIn.GetSender());
                if (LOGGER.IsDebugEnabled)
                    LOGGER.Debug("Tell: ConnectException received. Msg type=" + msgClassName + ", local reqId=" + messageIn.GetRequestID(), e);
                // The target is appended to the text only when one was resolved. The endpoint id
                // is attached only when the ref has a non-empty one.
                ConnectionRefusedException re = new ConnectionRefusedException(e.Message + (server != null ? " target=" + server.ToString() : ""), e);
                if (xioRef.HasEndpointId && !(ByteString.Empty.Equals(xioRef.EndpointId)))
                    re.setCausedByEndpointId(xioRef.EndpointId.ToByteArray());
                ex = re;
            }
            catch (InvalidXIORefException e)
            {
                // Passed on unchanged and not logged here; the debug dump before the throw has
                // already recorded the details.
                ex = e;
            }
            catch (Exception e)
            {
                LOGGER.FirstFailException("MessageDispatcher.tell: unexpected exception " +
                    " target =" + server + "; xioref =" + XIORefUtility.toString(xioRef) +
                    "; msgin =" + messageIn + "; msginSender =" + messageIn.GetSender() +
                    "; replyToActor =" + replyToActor, e);
                if (LOGGER.IsDebugEnabled)
                    LOGGER.Debug("Tell: unexpected exception, {0} '{1}', local reqId={2}", e.GetType(), e.Message, messageIn.GetRequestID());
                // Any other failure is wrapped as a CommFailure, so the reply carries a transport
                // exception type.
                ex = new TransportException.CommFailure(e.Message, e);
            }
            if (ex != null)
            {
                // Try to set the message id from XIO level using the clientRequestId for exception
                // correlation later; if it is done by XS level (i.e. no objectgrid), message has been released
                // already.
                message = (MessageInfoImpl)messageIn;
                // Only ObjectGridXIOException carries a causing message id; other exception types
                // skip this step.
                ObjectGridXIOException oex = ex as ObjectGridXIOException;
                if (oex != null)
                {
                    // A message id of -1 is treated as unset, so the request id is used for
                    // correlation. Local routes set the message id equal to the request id.
                    if (message.GetMessageId() == -1L)
                    {
                        oex.setCausedByMessageId(message.GetRequestID());
                    }
                    else
                    {
                        oex.setCausedByMessageId(message.GetMessageId());
                    }
                }
                // With no explicit reply actor, the exception goes to the sender recorded on the
                // original message.
                if (replyToActor == null)
                {
                    replyToActor = message.GetSender();
                }
                // Make sure we release the message resource on client.
                message.Cleanup();

                // If the sender is still null, sendException queues the error together with the
                // original target.
                sendException(replyToActor, message.GetTarget(), ex);
            }
        }

        /// <summary>
        /// Local routes skip the connection controller. So here the message gets a message id equal
        /// to its request id, and the local endpoint becomes its sender endpoint.
        /// </summary>
        private static void prepMessageForLocalDispatch(MessageInfoImpl message)
        {
            message.SetMessageId(message.GetRequestID());
            message.setSenderEndpointId(XIORegistry.GetLocalEndPointID());
        }

        #region Ask methods

        /// <summary>
        /// Returns without waiting. The reply, or an exception reply, completes the future.
        /// </summary>
        public static Future Ask(XIORef xioRef, MessageInfo message)
        {
            return Ask(xioRef, message, null);
        }

        public static Future Ask(XIORef xioRef, MessageInfo message, IBM.Ws.Caching.Xio.Callback c)
        {
            // The future takes the message's timeout; the reply actor passed to Tell is this
            // future.
            FutureImpl responseFuture = new FutureImpl(message.GetTimeout(), message, xioRef);
            if (c != null)
                responseFuture.setCallback(c);
            // Registration with the registry comes before the send, and its result is stored on
            // the future.
            responseFuture.setReferable(XIORegistry.RegisterFuture(responseFuture));
            responseFuture.setChunkAllocator(message.GetChunkAllocator());
            // Because the future is the reply actor, Tell's error path delivers failures into the
            // future rather than throwing.
            Tell(xioRef, message, responseFuture, false);

            return responseFuture;
        }

        public static MessageInfo AskAndGet(XIORef xioRef, MessageInfo message, IBM.Ws.Caching.Xio.Callback c)
        {
            // Built with timeout 0; the wait happens in Get below, which is given the message's
            // timeout.
            FutureImpl responseFuture = new FutureImpl(0, message, xioRef);
            if (c != null)
                responseFuture.setCallback(c);
            responseFuture.setReferable(XIORegistry.RegisterFuture(responseFuture));
            responseFuture.setChunkAllocator(message.GetChunkAllocator());
            // A local target is served on a queue worker, which leaves this thread free to block
            // in Get.
            Tell(xioRef, message, responseFuture, true); // set localAsync to true so that the async task is queued.

            return responseFuture.Get(message.GetTimeout());
        }

        /// <summary>
        /// Reuses the caller's future through Reset and Reinit. Unlike the other overloads, it does
        /// not call RegisterFuture here.
        /// </summary>
        public static Future Ask(XIORef xioRef, MessageInfo message, IBM.Ws.Caching.Xio.Callback c, FutureImpl f)
        {
            f.Reset();
            f.Reinit(message.GetTimeout(), message, xioRef);
            if (c != null)
                f.setCallback(c);

            f.setChunkAllocator(message.GetChunkAllocator());
            Tell(xioRef, message, f, false);

            return f;
        }

        #endregion Ask methods

        public static void sendException(MessageInfo m, Exception e)
        {
            // Casts to MessageInfoImpl to read the original target. That target is needed when
            // there is no sender and the error has to be queued.
            sendException(m.GetSender(), ((MessageInfoImpl)m).GetTarget(), e);
        }

        public static void sendException(XIORef senderXIORef, XIORef originalTarget, Exception e)
        {
            ActorRef senderActorRef = null;
            if (senderXIORef != null) {
              // A null sender ref leaves the actor null, which makes the final overload queue the
              // error.
              senderActorRef = ActorRefFactory.GetActorRef(senderXIORef);
            }
            sendException(senderActorRef, originalTarget, e);
        }

        public static void sendException(ActorRef sender, XIORef originalTarget, Exception e)
        {
            if (LOGGER.IsTraceEnabled)
                LOGGER.Trace("MessageDispatcher.sendException(): {0}, {1} '{2}'", sender, e.GetType(), e.Message);
            if (sender != null)
            {
                // The exception is converted into an ExceptionMessage for the wire form, and the
                // original exception is also attached to the reply.
                ExceptionMessage msg = XIOExceptionConverter.ConvertExceptionToExceptionMessage(e);
                MessageInfo responseMsg = MessageInfoFactory.GetInstance().CreateMessageInfo(msg);
                responseMsg.setException(e);
                sender.Tell(responseMsg);
            }
            else
            {
                //check to see if there is a local async call waiting
                DispatchExceptionRunnable runnable = new DispatchExceptionRunnable(e, originalTarget);
                // The queued runnable keeps the original target along with the exception.
                XIOQueueManager.queueDispatchException(runnable);
            }
        }

        private static MessageInfoImpl prepMessage(MessageInfo message, XIORef xioRef)
        {
            MessageInfoImpl msg = (MessageInfoImpl)message;
            //At 1th send, there is a 50% client side copy saving.
            msg = msg.GetCopyIfNecessary();

            msg.SetTarget(xioRef);
            return msg;
        }

        private static void attemptTell(ActorRef target, MessageInfo msg)
        {
            try
            {
                // Each broadcast target is told separately; this wrapper logs failures so that the
                // remaining targets are still tried.
                target.Tell(msg);
            }
            catch (Exception e)
            {
                LOGGER.DebugException("Error in attemptTell", e);
                if (LOGGER.IsDebugEnabled)
                    LOGGER.Debug("Unable to send message to {0}, {1}", target, msg);
            }
        }

        private static void findRemoteRegistryActors(IList<ActorRef> v1Targets, IList<ActorRef> v2Targets)
        {
            IList<ActorRef> registryActors = XIORegistry.getAllKnownXIORegistryActors();

            if (registryActors.Count == 0)
                return;

            foreach (ActorRef member in registryActors)
            {
                // A version of -1, or any version below VERSION_8602, puts the actor in the v1
                // group; all others go to v2.
                int version = XIORegistry.GetVersionForEndpointID(member.GetEndPointId());
                if (-1 == version || version < VersionConstants.VERSION_8602)
                {
                    v1Targets.Add(member);
                }
                else
                {
                    v2Targets.Add(member);
                }
            }
        }

        private static void doBroadcast(string tag, IList<ActorRef> remoteRegistries, Broadcast bcast, XsByteBuffer[] buffers, ClientSecurityContext context)
        {
            if (remoteRegistries.Count == 0)
            {
                // With no targets there is no send to take ownership of the buffers, so they are
                // released here.
                for (int i = 0; i < buffers.Length; ++i) { buffers[i].release(); }
                return;
            }
            // Every copy of the broadcast names the local registry actor as its sender.
            ActorRef xref = XIORegistry.GetXIORegistryActor(XIORegistry.GetLocalEndPointID());
            IEnumerator<ActorRef> e = remoteRegistries.GetEnumerator();
            if (LOGGER.IsDebugEnabled)
            {
                StringBuilder sb = new StringBuilder(32);
                sb.Append("Broadcasting ").Append(tag);
                if (bcast.HasType)
                    sb.Append(' ').Append(XIOMessageTypes.getMessageTypeForID(bcast.Type).GetType().Name);
                if (bcast.HasName)
                    sb.Append(" (").Append(bcast.Name).Append(')');
                sb.Append(" to ").Append(remoteRegistries.Count).Append(" targets");
                LOGGER.Debug(sb.ToString());
            }
            // Each target except the last gets duplicated buffers, and the last gets the
            // originals. For example, with 3 targets and 2 buffers, passes i=1 and i=2 send
            // duplicates to the first two targets, and the third gets the original pair.
            for (int i = 1; i < remoteRegistries.Count; ++i)
            {
                XsByteBuffer[] buffers_Dup = new XsByteBuffer[buffers.Length];
                for (int j = 0; j < buffers.Length; j++)
                {
                    buffers_Dup[j] = buffers[j].duplicate();
                }
                MessageInfo messageInfo = MessageInfoFactory.GetInstance().CreateMessageInfo(bcast);
                messageInfo.SetClientSecurityContext(context);
                messageInfo.SetSender(xref);
                messageInfo.SetChunks(buffers_Dup);
                // The enumerator is advanced by hand in step with the counter, so the final
                // MoveNext below lands on the last target.
                e.MoveNext();
                attemptTell(e.Current, messageInfo);
            }
            MessageInfo lastMsgInfo = MessageInfoFactory.GetInstance().CreateMessageInfo(bcast);
            lastMsgInfo.SetClientSecurityContext(context);
            lastMsgInfo.SetSender(xref);
            lastMsgInfo.SetChunks(buffers);
            e.MoveNext();
            attemptTell(e.Current, lastMsgInfo);
        }

        public static void broadcast(String targetName, MessageInfo msg)
        {
            if (LOGGER.IsEntryEnabled)
                LOGGER.Entry("broadcast: [{0}] {1}", targetName, msg);
            if (msg == null)
            {
                if (LOGGER.IsExitEnabled)
                    LOGGER.Exit("broadcast: ignoring null message");
                return;
            }
            try
            {
                XsByteBuffer[] buffers = msg.GetChunks();
                IMessage protoMsg = msg.GetMessage(false);
                // A MessageInfo without a protobuf message cannot be broadcast, so its chunks are
                // released and nothing is sent.
                if (protoMsg == null)
                {
                    XsByteBufferUtilsInternal.releaseBufferArray(buffers);
                    if (LOGGER.IsExitEnabled)
                        LOGGER.Exit("broadcast, no message in MessageInfo");
                    return;
                }
                Broadcast.Builder builder = Broadcast.CreateBuilder();
                if (targetName != null)
                    builder.SetName(targetName);
                // The Broadcast records the numeric id of the message's protobuf type, which is
                // used in place of the message itself.
                builder.SetType(XIOMessageTypes.getIdForMessageType(protoMsg.GetType()));
                IList<ActorRef> v1_targets = new List<ActorRef>();
                IList<ActorRef> v2_targets = new List<ActorRef>();
                findRemoteRegistryActors(v1_targets, v2_targets);
                if (0 < v1_targets.Count)
                {
                    MessageInfoImpl msg_impl = (MessageInfoImpl)msg;
                    // v1 targets get the message and its chunks as one buffer set; the Clone keeps
                    // the builder usable for the v2 message.
                    XsByteBuffer[] buffers_v1 = msg_impl.getMessageAndChunkByteBuffers();
                    if (null != buffers_v1)
                        doBroadcast(BTYPE_V1, v1_targets, builder.Clone().Build(), buffers_v1, msg.GetClientSecurityContext());
                }
                if (0 < v2_targets.Count)
                {
                    XIOBBOutputStream outputStream = new XIOBBOutputStream();
                    XIOProtobufCommonMsgUtil.writeMessage(protoMsg, outputStream);
                    outputStream.Close();
                    XsByteBuffer[] buf_payload = outputStream.getBuffers();
                    // MsgCount tells how many leading buffers hold the serialized message. For
                    // example, 2 payload buffers and 3 chunks give a 5-element array with MsgCount
                    // 2: indices 0 to 1 hold the payload and 2 to 4 hold the chunks.
                    builder.SetMsgCount((uint)(buf_payload.Length));
                    if (null == buffers || buffers.Length == 0)
                    {
                        doBroadcast(BTYPE_V2, v2_targets, builder.Build(), buf_payload, msg.GetClientSecurityContext());
                    }
                    else
                    {
                        XsByteBuffer[] bufferssArray = new XsByteBuffer[buffers.Length + buf_payload.Length];
                        int i = 0;
                        for (; i < buf_payload.Length; i++)
                        {
                            bufferssArray[i] = buf_payload[i];
                        }
                        for (int j = 0; j < buffers.Length; j++)
                        {
                            bufferssArray[i] = buffers[j];
                            i++;
                        }
                        doBroadcast(BTYPE_V2, v2_targets, builder.Build(), bufferssArray, msg.GetClientSecurityContext());
                    }
                }
                // When there are no targets at all, doBroadcast was never called, so the chunks
                // are released here.
                if (0 == v1_targets.Count && 0 == v2_targets.Count)
                {
                    XsByteBufferUtilsInternal.releaseBufferArray(buffers);
                }
            }
            catch (Exception e)
            {
                LOGGER.FirstFail("broadcast: broadcast msg target {0}, msg {1}, exception {2}", targetName, msg, e.ToString());
                // On failure, the message's chunks are released so their buffers are not held.
                XsByteBufferUtilsInternal.releaseBufferArray(msg.GetChunks());
            }
        }

        public static void broadcast(String targetName, XsByteBuffer[] data)
        {
            if (LOGGER.IsEntryEnabled)
                LOGGER.Entry("broadcast; [{0}] {1}", targetName, data);
            if (data == null || data.Length == 0)
            {
                if (LOGGER.IsExitEnabled)
                    LOGGER.Exit("broadcast, ignoring empty data");
                return;
            }
            try
            {
                Broadcast bcast;
                if (targetName == null)
                {
                    // With no target name, the shared default Broadcast instance is sent.
                    bcast = Broadcast.DefaultInstance;
                }
                else
                {
                    Broadcast.Builder builder = Broadcast.CreateBuilder();
                    builder.SetName(targetName);
                    bcast = builder.Build();
                }
                // Raw data goes to every known registry actor regardless of version, with no
                // security context.
                doBroadcast(BTYPE_DATA, XIORegistry.getAllKnownXIORegistryActors(), bcast, data, null);
            }
            catch (Exception e)
            {
                if (LOGGER.IsDebugEnabled)
                    LOGGER.Debug("Error broadcasting data, {0} '{1}'", e.GetType(), e.Message);
                // On failure, every data buffer is released here.
                for (int i = 0; i < data.Length; ++i) { data[i].release(); }
            }
            if (LOGGER.IsExitEnabled)
                LOGGER.Exit("broadcast");
        }

        public static void broadcast(MessageInfo msg)
        {
            broadcast(null, msg);
        }

        public static void broadcast(XsByteBuffer[] data)
        {
            broadcast(null, data);
        }

        /// <summary>
        /// These tags appear only in doBroadcast's debug log line.
        /// </summary>
        private static readonly string BTYPE_DATA = "RawData";
        private static readonly string BTYPE_V1 = "V1";
        private static readonly string BTYPE_V2 = "V2";
    }
}
