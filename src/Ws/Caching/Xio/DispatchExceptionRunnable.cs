using System;
using System.Collections.Generic;
using System.Text;

using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// This privileged runnable performs all or most of the work on behalf of the
    /// caller in the earliest phases of initiating a message sent to a remote
    /// Endpoint immediately after a failure encountered while attempting to send
    /// a message to a remote Endpoint
    /// </summary>
    internal class DispatchExceptionRunnable : Runnable, Callback
    {
        /// <summary>
        /// Sends a failed message's exception to the right endpoint's dispatch-exception listener
        /// registry, resolving remote registries asynchronously and caching them per endpoint.
        /// </summary>
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.XIO", "DipsatchExceptionRunnable");
        // this localized static variable maps the Endpoint ID to a ActorRef holding the 
        // position of the remote Exception Dispatch Listener.
        private static IDictionary<ByteString, ActorRef> resolvedRegistries = new Dictionary<ByteString, ActorRef>();

        // this is the localized privileged instance of the Error Listener use by the DispatchExceptionRunnable class.
        private static ErrorListener listener = ErrorListener.GetErrorListenerSingleton();
 
        private Exception th;
        private MessageInfo mii;
        private ExceptionMessage em;
        private ByteString ep;       // endpoint where destination exists
        private string where;

        public DispatchExceptionRunnable(Exception th, XIORef overrideActor)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("<ctor>: {0}, {1}", th.GetType().Name, XIORefUtility.toString(overrideActor));
            this.th = th;
            // When an override actor is given, the converted message is copied with that actor as
            // the target; otherwise it is used as converted.
            ExceptionMessage em = XIOExceptionConverter.ConvertExceptionToExceptionMessage(th);
            if (overrideActor != null)
            {
                ExceptionMessage.Builder emb = com.ibm.ws.xs.xio.protobuf.ExceptionMessage.CreateBuilder();
                emb.MergeFrom(em);
                emb.SetTargetActor(overrideActor);
                this.em = emb.Build();
            }
            else
            {
                this.em = em;
            }
            mii = MessageInfoFactory.GetInstance().CreateMessageInfo(this.em);
        }

        /// <summary>
        /// do the runnable
        /// </summary>
        public void run()
        {
            try
            {
                if (logger.IsEntryEnabled)
                    logger.Entry("run: Sending exception ({0}) to DispatchExceptionListener, {1}", th, mii);
                // Determine the destination Endpoint ID to dispatch this exception to.
                // Since our local Exception Dispatch Registry is preregistered 
                // in the Registry before this runnable is initiated, we check that first.
                ep = XIORegistry.GetLocalEndPointID();
                where = "Local";
                // for Connection refused and Endpoint not found exceptions, target origin Registry (i.e. not local)
                bool connectionException = false;
                // Connection failures mean the remote endpoint is unreachable, so they always go
                // to the local registry instead.
                if ((th is ConnectionRefusedException) || (th is EndpointNotFoundException))
                {
                    connectionException = true;
                }

                ActorRef actor = null;
                // The caused-by endpoint takes priority over the originating endpoint.
                if (!connectionException && em.HasCausedByEndpointId)
                {       // 165323
                    ep = em.CausedByEndpointId;
                    where = "Caused By";
                }        // 165323
                else if (!connectionException && em.HasEndpointId)
                {
                    ep = em.EndpointId;
                    where = "Originator";
                }

                // this is super special: if the endpointid is in the message, and it is not specified
                // or contains the same value as the locally held ep id, then we know that the our
                // local registry contains the destination to dispatch this exception to.
                if (connectionException || ep == null || ep.IsEmpty || ep.Equals(XIORegistry.GetLocalEndPointID()))
                {
                    // if we are here, it is probable that a local XIORegistry stub exists
                    ep = XIORegistry.GetLocalEndPointID();
                    actor = XIORegistry.Find("DispatchExceptionListenerRegistry");
                }
                else
                {
                    // OK, we have to work harder.  we have an endpoint ID that is not local to us.
                    // lets check if the resolved registries table has the endpoint id and destination registr, if so 
                    // then lets use it, otherwise we have to resolve it.
                    lock (resolvedRegistries)
                    {
                        // The cache is shared across instances, so every access is done under its
                        // lock.
                        resolvedRegistries.TryGetValue(ep, out actor);
                    }
                    /* get the remote endpoint and resolve the remote DispatchExceptionListenerRegistry
                     * by asking the remote XIO Registry directly.
                     */
                    if (actor == null)
                    {
                        ActorRef xioRegActor = XIORegistry.GetXIORegistryActor(ep);

                        // This object is the callback, so run returns now and OnComplete finishes
                        // the send once the remote lookup replies.
                        XIORegistry.FindRemote("DispatchExceptionListenerRegistry", xioRegActor, this);

                        /* this DispatchExceptionRunnable itself is the callback for the remote lookup,
                         * so no new thread is created for it.
                         */
                        if (logger.IsDebugEnabled)
                            logger.Debug("run: Waiting on registry resolve to finish");
                        return;
                    }
                }

                sendError(actor);
            }
            catch (ObjectGridXIOException xioe)
            {
                logger.FirstFailException(GetType().Name + ".run: " + ToString() +
                    " " + "Failed sending to remote exception listener registry", xioe);
                if (logger.IsDebugEnabled)
                    logger.Debug("run: Failed sending to remote exception listener registry; caught e =" + xioe +
                            "; e to dispatch =" + th + "; msginfo =" + mii);
            }
            finally
            {
                if (logger.IsExitEnabled)
                    logger.Exit("run: finished " + th);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(64);
            sb.Append(base.ToString());
            sb.Append("{mii=").Append(mii);
            sb.Append(" th=").Append(th);
            sb.Append(" em=").Append(em);
            return sb.ToString();
        }

        /* Sends exception to an Dispatch exception listener that resides in a remote, unvalidated endpoint.
         * the current implementation uses the remote XIO Registry to perform the lookup.
         */
        private void sendError(ActorRef target)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("sendError: target endpoint " + where + " is at " + XIOProtobufCommonMsgUtil.hexString(ep) + " "
                            + XIOProtobufCommonMsgUtil.getStringReadableEndpoint(ep));

            // A null target means no registry was found; the failure is only logged and the
            // exception is not delivered.
            if (target != null)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("sendError: dispatching " + th);
                // dispatch mii in message.
                target.Tell(mii);
            }
            else
            {
                ObjectGridXIOException oe = new ObjectGridXIOException("Unable to find remote DispatchExceptionListenerRegistry" +
                        " from endpoint " + XIOProtobufCommonMsgUtil.hexString(ep) + " "
						+ XIOProtobufCommonMsgUtil.getStringReadableEndpoint(ep));
                if (logger.IsDebugEnabled)
                    logger.Debug("sendError: Unable to find registry, " + mii);
                logger.FirstFail(GetType().Name + ".sendError: " + this + "; exception " + th + "; messageinfo " + mii);
            }
        }

        public virtual void OnComplete(MessageInfo receivedMessageInfo, MessageInfo sentMessageInfo, Future future)
        {
            try
            {
                XIORefLookupResponse response = (XIORefLookupResponse)receivedMessageInfo.GetMessage();
                ActorRef actorRef = ActorRefFactory.GetActorRef(response.XioRef);
                // The listener is registered only when the cached actor is missing or different,
                // so repeat lookups for the same endpoint do not register it again.
                lock (resolvedRegistries)
                {
                    ActorRef storedActorRef = null;
                    resolvedRegistries.TryGetValue(ep, out storedActorRef);
                    if (storedActorRef == null || !(storedActorRef.Equals(actorRef)))
                    {
                        DispatchExceptionListenerRegistry.registerListener(listener, actorRef.GetID());
                        resolvedRegistries[ep] = actorRef;
                    }
                }
                // Do the work for the above sendError method call
                sendError(actorRef);
            }
            catch (ObjectGridXIOException)
            {
                // A lookup failure leaves the cache untouched, so the next dispatch retries the
                // remote lookup.
                sendError(null);	// 165014 do not cache local stub
            }
        }

        public virtual void OnFailure(Exception e)
        {
            // do nothing
        }

        public virtual void OnSuccess(IMessage m)
        {
            // do nothing
        }

        /// <summary>
        /// A private inner class that is provided as the local Exception Dispatch Listener.
        /// </summary>
        private class ErrorListener : DispatchExceptionListener
        {
            private ErrorListener()
            {
                //do nothing
            }

            private static ErrorListener _errorListenerSingleton = new ErrorListener();
            public static ErrorListener GetErrorListenerSingleton()
            {
                return _errorListenerSingleton;
            }

            public virtual void dispatchException(XIORef destinationActor, ExceptionMessage exceptionEncountered)
            {
                ExceptionMessage.Types.ExceptionType extype = exceptionEncountered.ExceptionType;
                if (logger.IsDebugEnabled)
                    logger.Debug("dispatchException: Error from " + XIORefUtility.toString(destinationActor) + "; " + extype);
                // An invalid ref means the cached registry is stale, so it is dropped and the next
                // dispatch resolves it again.
                if (ExceptionMessage.Types.ExceptionType.INVALID_XIO_REF == extype)
                {
                    DispatchExceptionListenerRegistry.deregisterListener(this, destinationActor);
                    lock (resolvedRegistries)
                    {
                        resolvedRegistries.Remove(destinationActor.EndpointId);
                    }
                }
            }

        } // ErrorListener
    } // DispatchExceptionRunnable
} // namespace IBM.Ws.Caching.Xio
