using System;
using System.Collections;
using System.Collections.Generic;
using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;
using System.Threading;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Security;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Properties;
using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Map;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Client-side handler that sends GET, READ_WRITE and DYNAMICMAP container requests over XIO to
    /// the shard chosen for a partition. It follows forwards, imports routing updates, tracks the
    /// grid metadata epoch and turns transport failures into retries or availability exceptions. It
    /// keeps per-instance caches (siCache, xdfSerializerFactory) that are filled lazily from the
    /// first session it sees.
    /// </summary>
    class XIOClientCoreMessageHandler : CommonClientCoreMessageHandler
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Transaction", "XIOClientCoreMessageHandler");
        SerializerFactory xdfSerializerFactory = null;

        /// <summary>
        /// Shared zero-length chunk array. Because it is empty it can be reused without copying.
        /// </summary>
        public static readonly XsByteBuffer[] EMPTY_CHUNKS = new XsByteBuffer[0];

        /// <summary>
        /// THROW rethrows the server's result exception. RESEND_MESSAGE runs sendMessage again from
        /// the start. RETURN_RESPONSE hands the response, exception included, back to the caller.
        /// </summary>
        private enum ExceptionAction { THROW, RESEND_MESSAGE, RETURN_RESPONSE };

        /**
         * Constructor
         *
         * @param objectGrid   the instance of this ObjectGrid instance.
         */
        public XIOClientCoreMessageHandler(ObjectGridImpl objectgrid, ObjectGridDeploymentImpl deployment, ClientSecurityContext csc)
            : base(objectgrid, deployment, csc, ServerExceptionFactory.xio())
        {
        }

        /// <summary>Process a interObjectGrid message and return a response</summary>
        /// <param name="tranContext">ClientTransactionContext</param>
        /// <param name="outGoingMessage">RequestSystemEvent</param>
        /// <param name="mapSetName">String</param>
        /// <param name="partition">String</param>
        /// <param name="trace">String</param>
        /// <returns>ResponseSystemEvent</returns>        
        public override ResponseSystemEvent sendMessage(ClientTransactionContext tranContext, RequestSystemEvent outGoingMessage, string mapSetName, string partition, string trace)
        {
            // Any type other than the three container types falls out of the switch to the
            // InvalidOperationException at the end of the method.
            int reqMessageType = outGoingMessage.getMessageType();
            if (logger.IsDebugEnabled)
            {
                logger.Debug("sendMessage() reqType=" + reqMessageType + ", outMsg=" + outGoingMessage + ", tranCtx=" + tranContext);
            }

            // There are different client credential generators working for different 
            // authentication target. The client credential generator has to be invoked
            // as late as possible to avoid different types of client credential are cached
            // for a session data, specifically, CSI and SAS tokens are both cached there.
            if (outGoingMessage.getCsContext() != null &&
                outGoingMessage.getCsContext().getCredential() == null && outGoingMessage.getCsContext().getCsConfig() != null
                && outGoingMessage.getCsContext().getCsConfig().getCredentialGenerator() != null)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("using SecurityUtil to generate credential ");
                }
                SecurityUtil.reGetCredential(outGoingMessage);
            }

            switch (reqMessageType)
            {
                case MessageType.GET_CONTAINER:
                case MessageType.READ_WRITE_CONTAINER:
                case MessageType.DYNAMICMAP_CONTAINER:
                    // A container request must carry an ObjectGridOrbContextData. The cast fails
                    // with InvalidCastException for any other context type, and a null context is
                    // rejected just below.
                    ObjectGridOrbContextData requestContext = (ObjectGridOrbContextData)outGoingMessage.getContext();

                    if (requestContext == null)
                    {
                        throw new ArgumentException("request has no context inside");
                    }
                    // The "domain:grid:mapSet:partition" form used in every log and exception
                    // message for this request.
                    string printShard = domainName + ":" + ivObjectGridName + ":" + mapSetName + ":" + partition;
                    SessionImpl si = (SessionImpl)tranContext.ivTxID.getSession();
                    // Filled once from the first session's ObjectGrid and reused for every later
                    // call on this handler, including calls from other sessions.
                    if (siCache == null)
                    {
                        siCache = ((ObjectGridImpl)si.getObjectGrid()).getSerializationInfoCache();
                    }

                    if (xdfSerializerFactory == null)
                    {
                        xdfSerializerFactory = ((ObjectGridImpl)si.getObjectGrid()).getSerializerFactory();
                    }

                    
                    // Session attribute 7 marks the outgoing message as a client load via
                    // setClientLoad.
                    if (si.isSessionAttributeSet(7))
                    {
                        outGoingMessage.setClientLoad();
                    }

                    IShard shard = requestContext.getShardReference();
                    IRoutingTags rt = requestContext.getRoutingTags();
                    // With no target yet, ask the selection service for one within the request
                    // expiration time. The choice is stored back into the context so retries and
                    // forwards start from it.
                    if (shard == null)
                    {
                        long timeout = tranContext.getRequestExpirationTime(clientProp);
                        String[] preferZones = clientProp.PreferZones;
                        IShardRouteInfo routeInfo = selectionService.selectTarget(preferZones, domainName, ivObjectGridName, mapSetName, partition, requestContext.isReadOnly(), timeout);
                        shard = routeInfo.getShard();
                        rt = routeInfo.getRoutingTags();
                        requestContext.setSelectedTarget(shard, rt, "");
                    }

                    // We capture version here and keep it static in order to fall back
                    // to a lower version on retries. The version initially defaults to the
                    // highest supported version, or it comes from the route
                    // on forward. It may fall back down on non-transient exceptions where
                    // due to blindly incrementing the version on failure, we really have no
                    // idea what version the server supports.
                    int version = rt.getVersion();
                    // An epoch of -1 means none has been recorded for this context. A missing
                    // replication group records 0 rather than leaving -1, so the lookup happens
                    // only once per context.
                    if (requestContext.getEpoch() == -1)
                    {
                        long timeout = tranContext.getRequestExpirationTime(clientProp);
                        IReplicationGroupInfo repGrpInfo = cs.getReplicationGroupInfo(domainName, ivObjectGridName, mapSetName, partition,
                        timeout);
                        long epoch = repGrpInfo == null ? 0 : repGrpInfo.getEpoch();
                        requestContext.setEpoch(epoch);
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("sendMessage: Setting epoch in request context " + epoch +
                            ", ObjectGridName= " + ivObjectGridName + ", mapSetName = " + mapSetName +
                            ", partition= " +partition);
                        }
                    }
                    

                    // Optimistic changes
                    requestContext.setClientUUID(tranContext.ivClientUUID);

                    // This flag tells the transport catch block whether a response had already
                    // arrived. When it is true, a later ObjectGridXIOException is rethrown as
                    // GridException instead of being retried against another shard.
                    bool retryRequest = false;
                    ResponseSystemEvent responseEvent = null;

                    long submitTime = 0;
                    int loopCnt = 0;
                    long reqid = -1;
                    // Set when a forward arrives from a server below version 55 while the
                    // serialization cache is initializing. The next attempts then send the
                    // server's epoch instead of NO_VALID_METADATA.
                    bool useServerMDEpochForClientMessage = false;
                    long clientMDEpochForMessage = -1;

                    try
                    {
                        // The count of forwards and quiesce waits is carried over from the
                        // context, so it keeps accumulating across recursive resends that reuse
                        // the same context.
                        int numOfForwards = requestContext.getNumOfForwards();
                        bool forwardResponse = false;
                        // Set after the local XDF caches are cleared on an epoch change. The next
                        // attempt then sends the message with setReserialize(true), once, before
                        // the flag is cleared again.
                        bool serializationInfoCacheSelfReset = false;
                        bool resendRequest = false;

                        // The loop repeats while a forward or resend is pending (resendRequest),
                        // or until the retry window ends. An ordinary successful response returns
                        // from inside the loop.
                        do
                        {
                            loopCnt += 1;
                            resendRequest = false;

                            //
                            // Get replication group info for the given partition
                            // (Even for non MapSets, the partition may have been
                            // promoted to a fullblow replication group. To handle
                            // this case, need to redo message for the appropriate replication
                            // group.)
                            //
                            IReplicationGroupInfo repGrpInfo = cs.getReplicationGroupInfo(domainName, ivObjectGridName, mapSetName, partition,
                                 tranContext.getRequestExpirationTime(clientProp));

                            retryRequest = false;

                            //
                            // Get protocol version. During a retry, it is set
                            // in the Route so as to talk to the correct server
                            // version.
                            //
                            Int16 messageVersion = version < VersionConstants.CURRENT_VERSION
                                ? (Int16)version : (Int16)VersionConstants.CURRENT_VERSION;

                            //
                            // Pass negotitated protocol version to the server so that
                            // any stored state from the request can be interpretted
                            // by the server according to the same XIO protocol version.
                            //
                            requestContext.setVersion((byte)messageVersion);

                            // cmdEpoch remains -1 unless the cache is initialized. An epoch coming
                            // back from the server is then always seen as a change, and the
                            // mappings are recovered rather than reinitialized.
                            long cmdEpoch = -1;
                            long mdEpoch = -1;

                            if (siCache != null)
                            {
                                // While initializing, send NO_VALID_METADATA so that the server
                                // returns no XDF streams the client cannot read yet. The exception
                                // is a pre-55 forward, which sends the server's epoch instead.
                                if (siCache.isInitializing())
                                {
                                    // if we are initializing, pass in -2 so
                                    // that we are guaranteed that the server
                                    // won't return up any XDF binary streams
                                    if (useServerMDEpochForClientMessage)
                                    {
                                        if (logger.IsTraceEnabled)
                                        {
                                            logger.Trace("useServerMDEpochForClientMessage is set, clientMDEpochForMessage=" + clientMDEpochForMessage);
                                        }
                                        mdEpoch = clientMDEpochForMessage;
                                    }
                                    else
                                    {
                                        mdEpoch = Constants.NO_VALID_METADATA;
                                    }
                                }
                                else
                                {
                                    cmdEpoch = siCache.getGridMDEpoch();
                                    mdEpoch = cmdEpoch;
                                }
                            }


                            // Reserialize only on the attempt right after a local XDF cache reset,
                            // then clear the flag so later attempts do not reserialize again.
                            outGoingMessage.setReserialize(serializationInfoCacheSelfReset);
                            serializationInfoCacheSelfReset = false;


                            // Convert the request to an XIO request.
                            MessageInfo requestInfo = convertRequestToMessageInfo(reqMessageType, outGoingMessage, mapSetName, partition, mdEpoch);
                            // Kept outside the loop so the catch blocks can log the id of the last
                            // attempt.
                            reqid = requestInfo.GetRequestID();
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("sendMessage(): reqMessageType=" + reqMessageType + ", local reqId=" + requestInfo.GetRequestID() + ", attempt #" + loopCnt);
                            }

                            //
                            // Get the endpoint reference to the target server for this request
                            //
                            XIORef xiorTarget = (XIORef)shard.getRef();

                            // With no primary known, no request is sent on this pass.
                            // responseEvent stays as it was, null on the first pass, and the next
                            // line dereferences it.
                            if (repGrpInfo == null || repGrpInfo.getPrimary() == null)
                            {
                                if (logger.IsDebugEnabled)
                                {
                                    logger.Debug("sendMessage: primary route still null, kick off another catalog poll before continuing " + printShard);
                                }
                                cs.pollCatalog(domainName, ivObjectGridName, mapSetName);
                            }
                            else
                            {
                                // COMMAND is not one of the three types accepted by the outer
                                // switch, so this branch is always taken here.
                                if (reqMessageType != MessageType.COMMAND)
                                {
                                    //
                                    // Set a timeout value on the method for waiting for a response
                                    //
                                    long transportRequestTimeout = getTransportRequestTimeout(clientProp);
                                    if (logger.IsTraceEnabled)
                                    {
                                        logger.Trace("sendMessage: getreqtim reqmsg!=COMMAND "
                                                    + printShard + " loopcnt=" + loopCnt + " timeout(ms)=" + transportRequestTimeout +
                                              " msginfo=" + requestInfo + " resolvedxioref=" + XIORefUtility.toString(xiorTarget));
                                    }
                                    requestInfo.SetTimeout(transportRequestTimeout);
                                    Future future;
                                    // A future already on the message means an earlier async call
                                    // started the send, and this call only waits for its result.
                                    // For an async send the future is stored and null is returned
                                    // without waiting.
                                    if (outGoingMessage.getFuture() == null)
                                    {
                                        future = ActorRefFactory.GetActorRef(xiorTarget).Ask(requestInfo); //Synchronous Send
                                        if (outGoingMessage.isAsyncSend())
                                        {
                                            outGoingMessage.setFuture(future);
                                            return null;
                                        }
                                    }
                                    else
                                        future = outGoingMessage.getFuture();

                                    //Wait until it finish running, before continuing
                                    submitTime = IBM.Ws.Caching.Utils.XioDotNetUtils.currentTimeMillis();
                                    MessageInfo resultInfo = future.Get();

                                    if (logger.IsDebugEnabled)
                                    {
                                        logger.Debug(this.GetType().Name + ".sendMessage: returns, type=" + reqMessageType + " local reqId="
                                            + requestInfo.GetRequestID() + ", with response remote reqId="
                                            + ((MessageInfoImpl)resultInfo).GetMessageId() + ", respMsgInfo=" + resultInfo);
                                    }

                                    IMessage resultMessage = resultInfo.GetMessage();

                                    responseEvent = convertMessageToResponseEvent(reqMessageType, outGoingMessage, resultInfo, resultMessage);
                                    // From here on a response has arrived. Any
                                    // ObjectGridXIOException raised later goes to the retryRequest
                                    // branch of the handler rather than to shard failover.
                                    retryRequest = true;
                                }

                                Exception originalException = responseEvent.getThrowable();
                                if (originalException != null && logger.IsDebugEnabled)
                                {
                                    logger.Debug(this.GetType().Name + ".sendMessage: return did have an exception: " + originalException);

                                }
                                // A throwable on the response is rethrown and handled by the catch
                                // blocks below. Those blocks see the retryRequest value set here,
                                // which is already true after any response.
                                if (originalException != null)
                                {
                                    //
                                    // Look at the responseEvent exception and determine why the send failed.
                                    // The following exceptions must be handled by the containerReference.
                                    //
                                    if (tranContext.ivIsReadWriteTransaction && tranContext.ivIsInitialRWTranOperation)
                                    {
                                        tranContext.ivIsInitialRWTranOperation = false;
                                    }
                                    if (originalException != null && logger.IsDebugEnabled)
                                        logger.Debug(this.GetType().Name + ".sendMessage: " + printShard + " throwing " + originalException);
                                    if (exFactory.isException(ServerExceptionFactory.ExceptionType.TRANSIENT, originalException))
                                    {
                                        retryRequest = true;
                                    }
                                    throw originalException;
                                }

                                ObjectGridOrbContextData responseContext = responseEvent.getContext();
                                if (logger.IsTraceEnabled)
                                    logger.Trace("sendMessage: " + printShard + " responseContext= " + responseContext);

                                // Routing tables carried on the response are imported before the
                                // epoch and forward checks, so the next selectTarget or
                                // replication group lookup sees the new routes.
                                updateClusterStore(responseContext);

                                // if the server MD Epoch says no valid metadata but we are
                                // initializing but couldn't determine the SIC's epoch we need
                                // to keep this request as a no valid metadata, but instead
                                // trust the server and register the server's epoch with
                                // the SIC.
                                clientMDEpochForMessage = responseEvent.getGridMDEpoch();

                                forwardResponse = responseEvent.isForwardResponse();
                                // check for new grid metadata epoch if not null
                                if (clientMDEpochForMessage != -1 && cmdEpoch != clientMDEpochForMessage)
                                {

                                    if (logger.IsDebugEnabled)
                                        logger.Debug("sendMessage: " + printShard + " new grid metadata epoch encountered from shard. old="
                                                  + cmdEpoch + ", new=" + clientMDEpochForMessage +
                                                  ", clientMDEpochForMessage=" + mdEpoch);
                                    retryRequest = true;

                                    // ignore XDF cache intricacies when initializing          
                                    if (!siCache.isInitializing())
                                    {
                                        // The client had no epoch of its own, so the mappings are
                                        // recovered for the server's epoch rather than
                                        // reinitialized.
                                        if (cmdEpoch == -1)
                                        {
                                            siCache.recoverClientMappings(clientMDEpochForMessage);
                                        }
                                        else if (siCache.reinitializeMetadataEpoch(clientMDEpochForMessage))
                                        {
                                            if (logger.IsDebugEnabled)
                                                logger.Debug("sendMessage: " + printShard + " empty existing grid metadata, simple re-initialize, new epoch="
                                                          + clientMDEpochForMessage);
                                        }
                                        else
                                        {
                                            siCache.recoverClientMappings(clientMDEpochForMessage);
                                        }

                                        // would be nice to only clear out the cache for
                                        // the specific grid, but the SIC is not aware
                                        // of ObjectGrids, only grids. We would really
                                        // need an epoch sent for this specific grid,
                                        // as multiple OGs could use the same grid
                                        // name. Maybe a minor optimization in the future.
                                        if (xdfSerializerFactory != null && cmdEpoch != -1)
                                        {
                                            xdfSerializerFactory.clearLocalXDFCache();
                                            ((ObjectGridImpl)si.getObjectGrid()).clearXDFCacheInMaps();
                                            serializationInfoCacheSelfReset = true;
                                        }
                                    }


                                    // A forward that names no target cannot be followed yet. The
                                    // request is resent to the current shard with the corrected
                                    // epoch, and continue skips the forward handling below.
                                    if (forwardResponse && responseContext.getSelectedTarget().Equals(""))
                                    {
                                        // since we don't know what route to go to, go through the serializationInfoCache
                                        // and try to find something that will push us to a shard where we can 
                                        // send our bootstrap message. Because the metadata epoch will trump this
                                        // map, we should be then able to execute the request.
                                        // WARNING: An assumption is being made here that the
                                        // forward response is not going to be grossly different
                                        // than the original response.

                                        // also, with version 55 we are no longer able to switch
                                        // the serialization info cache without bootstrapping to 
                                        // the server. Now we need to be able to use the metadata
                                        // epoch to determine what we're returning to the user.
                                        // As such, if we're in initializing phase when we get the 
                                        // bootstrap, then we need to set the useServerMDEpochForClientMessage
                                        // flag so that the clientRequest is _guaranteed_ to go to a server
                                        // with the ability to understand the version 55 protocol

                                        // Server always sends up -3 when initializing during bootstrap, so we
                                        // look at the expected version from the server rather than the
                                        // versions in the route.
                                        if (siCache != null && siCache.isInitializing()
                                            && version < VersionConstants.VERSION_8603)
                                        {
                                            if (logger.IsTraceEnabled)
                                            {
                                                logger.Trace("Received a forward from a version " + version +
                                                    " server while inititializing SerializationInfoCache, set useServerEpochForClientMessage");
                                            }
                                            useServerMDEpochForClientMessage = true;
                                        }
                                        resendRequest = true;
                                        // continue still evaluates the loop condition.
                                        // resendRequest is true, so the loop runs again even if
                                        // the retry window has ended.
                                        continue;
                                    }
                                }

                                if (forwardResponse)
                                {
                                    // Follow the shard the server suggested.
                                    shard = responseContext.getShardReference();
                                    if (logger.IsDebugEnabled)
                                        logger.Debug("sendMessage:" + printShard + " Received forward message for local reqId={0}, shard suggested {1}, {2}",
                                            requestInfo.GetRequestID(), shard, numOfForwards);

                                    // If we are an intial read write on a new tran according to the client, verify
                                    // that this tran doesn't have a transaction affinity that was a CNR to a non-rm member.
                                    // Right now, we assume that because we were the ones sent to (as opposed to our rm),
                                    // that our rm may have died.  Thus, we need to return an exception saying we can't
                                    // find a valid session for this tran (Error since it is not normal behavior) or the
                                    // tran is broken during failover (known problem with Network Deployment).
                                    // We try the new retry code first in favor of this old code or
                                    // we always break transaction affinity when an RM dies...
                                    bool ivInitialReadWriteOperation = outGoingMessage.getInitialReadWriteOperation();
                                    // A forward on a read-write transaction that is past its first
                                    // operation means the server the transaction was bound to has
                                    // moved. The affinity cannot be kept, so the request is not
                                    // followed.
                                    if ((outGoingMessage.getReadWriteTransaction() && ivInitialReadWriteOperation == false))
                                    {
                                        throw new TransactionAffinityException("Transaction affinity is broken during failover");
                                    }

                                    //
                                    // We continue to reroute this message as long as the server
                                    // returns a reroute status.
                                    // XIO  version is specified in the Route object that
                                    // came back with this response, so we use it here.
                                    //
                                    version = rt.getVersion();

                                    // On the first read-write operation, the transaction's primary
                                    // shard is moved to the forward target as well. Later
                                    // operations of the transaction then go to the same place.
                                    if (ivInitialReadWriteOperation)
                                    {
                                        ObjectGridOrbContextData requestContext2 = null;
                                        // The tranContext primary shard information has to be updated with the forward
                                        requestContext2 = (ObjectGridOrbContextData)(tranContext.ivPrimaryShardOrRGM);
                                        requestContext2.setSelectedTarget(shard, rt, "");
                                    }
                                    responseContext.setNumOfForwards(++numOfForwards);
                                    // The response context becomes the request context for the
                                    // next attempt, carrying the updated forward count and target.
                                    requestContext = responseContext;
                                    // Need to reset the requestContext target in the responseContext
                                    requestContext.setSelectedTarget(shard, rt, "");
                                }

                                else if (responseEvent.getQuiesce())
                                {
                                    // from above where a similar check is done
                                    requestContext.setNumOfForwards(++numOfForwards);
                                    //
                                    // If this message is retryable because of a quiesce flip,
                                    // sleep for a while so maybe the shard will become unquiesced.
                                    //
                                    if (logger.IsDebugEnabled)
                                        logger.Debug("sendMessage: " + printShard + " Quiesce set on response to local reqId=" + requestInfo.GetRequestID());
                                    // A fixed 500 ms pause before trying the same shard again. The
                                    // loop ends once the request expiration time passes.
                                    Thread.Sleep(500);
                                }
                                else
                                {
                                    //
                                    // If we are here, then a response has returned properly
                                    // Ensure that the ObjectGridOrbContextData is set
                                    //
                                    responseEvent.setContext(requestContext);

                                    if (logger.IsDebugEnabled)
                                        logger.Debug("sendMessage: Received response " + responseContext);

                                    //
                                    // Analyze the response message.
                                    //
                                    Exception resultException = responseEvent.getResultException();
                                    if (resultException != null)
                                    {
                                        // Result exceptions from an otherwise normal response are
                                        // classified. Anything not THROW or RESEND_MESSAGE falls
                                        // through and is returned inside the response.
                                        ExceptionAction action = howToHandleException(tranContext, resultException, si, printShard);
                                        switch (action)
                                        {
                                            case ExceptionAction.THROW:
                                                tranContext.resetRequestExpirationTime();
                                                throw resultException;
                                            case ExceptionAction.RESEND_MESSAGE:
                                                outGoingMessage.setAsyncSend(false);
                                                // A resend restarts synchronously with the same
                                                // context, so it is not handed back as an async
                                                // future.
                                                return sendMessage(tranContext, outGoingMessage, mapSetName, partition, trace);
                                        }
                                    }
                                    tranContext.resetRequestExpirationTime();
                                    //
                                    // Return the response
                                    //
                                    return (responseEvent);
                                }
                            }
                        }
                        while (resendRequest || !retryExpired(tranContext.getRequestExpirationTime(clientProp)));
                        //
                        // The loop in which transient responses are retried has finished because
                        // the timeout has expired.
                        //
                        if (responseEvent == null || responseEvent.getResultException() == null)
                        {
                            //
                            // The last response received was not an exception, so a MessageTimeOut
                            // exception must be generated
                            //
                            cs.pollCatalog(domainName, ivObjectGridName, mapSetName);
                            throw new TargetNotAvailableException("Retrying the request expired, the current timeout is set to " + getRequestTimeout(si, clientProp) + " (ms). " + printShard + " forward: " + forwardResponse);
                        }
                        else
                        {
                            throw responseEvent.getResultException();
                        }
                    }
                    catch (ObjectGridXIOException netxioe)
                    {
                        if (logger.IsDebugEnabled)
                            logger.Debug("sendMessage: " + printShard + " Exception from processMessage call, for local reqId=" + reqid +
                                " time " +
                                (IBM.Ws.Caching.Utils.XioDotNetUtils.currentTimeMillis() - submitTime) +
                                " loopCnt " + loopCnt +
                                " request retries " + requestContext.getNumOfRetries() +
                                " partition " + partition.ToString() +
                                " destination " + rt.getContainerName() +
                                " with message " + netxioe.GetType() + " " + netxioe.Message);

                        // Threads are keyed by name, so unnamed threads, whose name is null, all
                        // share one entry. Only the first failure on a thread logs the warning,
                        // until one of the paths below removes the entry.
                        string tid = Thread.CurrentThread.Name;
                        if (!threadIdsLoggedErrors.Contains(tid))
                        {
                            threadIdsLoggedErrors.Add(tid);
                            logger.Warn(new MessageKey("COMM_ERROR_WITH_SHARD_CWOBJ1130"),
                                printShard, rt.getContainerName(),
                                rt.getIPAddress(), "XIO", netxioe.GetType() + " " + netxioe.Message + "'");
                        }

                        //
                        // Check if request's timeout period has expired.
                        //
                        if (tranContext.getRequestExpirationTime(clientProp) < IBM.Ws.Caching.Utils.XioDotNetUtils.currentTimeMillis())
                        {
                            threadIdsLoggedErrors.Remove(tid);
                            //
                            //Update selection service of routing failure.
                            selectionService.routeFailed(domainName, ivObjectGridName, mapSetName, partition, shard, true);
                            throw new TargetNotAvailableException(printShard + " " + netxioe.Message, netxioe);
                        }

                        //Transient container not resident case
                        // We know the information from the exception and the shard
                        // is more current than what we had in this request, but a retry would still
                        // fail since we would send the same information.
                        if (exFactory.isException(ServerExceptionFactory.ExceptionType.TRANSIENT, netxioe))
                        {
                            int? minorCode = (int?)exFactory.getAttribute(ServerExceptionFactory.ExceptionAttribute.MINORCODE, netxioe);
                            if (minorCode != null && minorCode.Equals(Constants.TRANSIENT_QUIESCE_MINOR_CODE))
                            {
                                if (retryExpired(tranContext.getRequestExpirationTime(clientProp)))
                                {
                                    tranContext.resetRequestExpirationTime();
                                    threadIdsLoggedErrors.Remove(tid);
                                    throw new TargetNotAvailableException(netxioe.Message, netxioe);
                                }

                                outGoingMessage.setAsyncSend(false);
                                return sendMessage(tranContext, outGoingMessage, mapSetName, partition, trace);
                            }
                        }

                        //Continue if the response returned means a change in the routing table or some unpermitted issue was found.
                        if (retryRequest)
                        {
                            tranContext.resetRequestExpirationTime();
                            threadIdsLoggedErrors.Remove(tid);
                            throw new GridException(netxioe);
                        }

                        //
                        // Send operation failed (comm failure probably) so mark this server as
                        // temporarily inaccessible.
                        //
                        if (logger.IsDebugEnabled)
                            logger.Debug("sendMessage: " + printShard + " Request (local reqId=" + reqid + ") bailed out with connection problem, may retry. {0} '{1}'", netxioe.GetType(), netxioe.Message);

                        //
                        //If for a RW request do not retry.
                        //
                        bool ivInitialReadWriteOperation = outGoingMessage.getInitialReadWriteOperation();

                        // A read-write transaction that is past its first operation cannot move to
                        // another shard, so the route is failed and the affinity error is raised.
                        if ((outGoingMessage.getReadWriteTransaction() && ivInitialReadWriteOperation == false))
                        {
                            // break the transaction
                            selectionService.routeFailed(domainName, ivObjectGridName, mapSetName, partition, shard);
                            threadIdsLoggedErrors.Remove(tid);
                            throw new GridException(new TransactionAffinityException(printShard + " Transaction affinity is broken during failover", netxioe));
                        }
                        else
                        {
                            //
                            // Presumably retries could make progress if the client timeout value
                            // was high.  But if the commit message times out, we assume it really
                            // got to the server and is hanging there.  There is no way to know, from
                            // the HandlerReturned or myClientTimeoutServerKeptGoing exceptions what
                            // the actual state of the request on the server was.  It may not have even
                            // received the message.  But the server side cleanup for a transaction after
                            // a commit normally will be to mark all the modified entries in the cache as
                            // stale, and roll back any database activity that was performed.  The race condition
                            // can occur where the commit was successfully committed in the database and cache and the
                            // error message unwinding causes the database and cache to roll back.  Thus in this case
                            // the user should continue manually retrying and verifing.
                            // Change to throw TimeOutException instead of AvailabilityException and
                            // change the message to indicate on a manual retry the state of the database should be
                            // verified.
                            if (netxioe is MessageTimeOutException)
                            {
                                if (tranContext.ivIsReadWriteTransaction && tranContext.ivIsInitialRWTranOperation)
                                {
                                    tranContext.ivIsInitialRWTranOperation = false;
                                }
                                threadIdsLoggedErrors.Remove(tid);
                                throw new TargetNotAvailableException("Request was sent, but returned with a MessageTimeout." +
                                " Request may have timed out and will not be sent again.  See cause by exception for more detail." +
                                " Identifier local reqId=" + reqid + " " + printShard + " " + netxioe.Message, netxioe);
                            }

                            //Update selection service of routing failure.
                            selectionService.routeFailed(domainName, ivObjectGridName, mapSetName, partition, shard);

                            // Only connection-level failures found somewhere in the cause chain
                            // are retried. See shouldWeRetry.
                            if (shouldWeRetry(netxioe))
                            {
                                long requestExpTime = tranContext.getRequestExpirationTime(clientProp);
                                long currentTime = IBM.Ws.Caching.Utils.XioDotNetUtils.currentTimeMillis();
                                // A request whose expiration time has already passed is not
                                // retried and ends in the TargetNotAvailableException below.
                                if (requestExpTime > currentTime)
                                {
                                    if (retryExpired(requestExpTime))
                                    {
                                        tranContext.resetRequestExpirationTime();
                                        throw new TargetNotAvailableException("Retrying the request expired, the current timeout is set to " + getRequestTimeout(si, clientProp) + " (ms). " + printShard + " " + netxioe.Message, netxioe);
                                    }
                                    else if (requestContext.getNumOfRetries() > requestContext.getMaxRetries())
                                    {
                                        if (logger.IsDebugEnabled)
                                            logger.Debug("sendMessage: " + printShard + " Request's number of retries exceeded limit of " + requestContext.getMaxRetries());
                                        throw new TargetNotAvailableException("Request's number of retries exceeded limit of " + requestContext.getMaxRetries() + ". " + printShard + " " + netxioe.Message, netxioe);
                                    }
                                    else
                                    {
                                        requestContext.setNumOfRetries(requestContext.getNumOfRetries() + 1);
                                        ResponseSystemEvent responseEvent2 = retry(tranContext, outGoingMessage, mapSetName,
                                                        partition, trace, requestContext,
                                                        printShard, netxioe, ivInitialReadWriteOperation,
                                                        requestExpTime);
                                        // remove the thread from the list must be after retry or it may just hit this
                                        // same case again immediately since it will still be in the list.
                                        bool wasPresent = threadIdsLoggedErrors.Remove(tid);
                                        //Notify error resolution on retry
                                        if (wasPresent)
                                        {
                                            logger.Info(new MessageKey("RETRY_COMM_WITH_SHARD_CWOBJ1133"), printShard,
                                                requestContext.getRoutingTags().getContainerName(),
                                                requestContext.getRoutingTags().getIPAddress());
                                        }
                                        return (responseEvent2);
                                    }
                                }
                                else
                                {
                                    if (logger.IsDebugEnabled)
                                        logger.Debug("sendMessage: " + printShard + " Not retrying local reqId=" + reqid + " because already we know it's a timeout on the Future, {0} '{1}'", netxioe.GetType(), netxioe.Message);
                                }
                            }
                            else
                            {
                                if (logger.IsDebugEnabled)
                                    logger.Debug("sendMessage: " + printShard + " Exception " + netxioe.Message + " was not in the list of retry exceptions");
                            }
                            threadIdsLoggedErrors.Remove(tid);
                            tranContext.resetRequestExpirationTime();
                            throw new TargetNotAvailableException(printShard + " " + netxioe.Message, netxioe);
                        }
                    }
                    catch (IBM.VeltaNor.Caching.AvailabilityException)
                    {
                        // Availability exceptions pass through unchanged, apart from resetting the
                        // request timer.
                        tranContext.resetRequestExpirationTime();
                        throw;
                    }
                    catch (System.Exception e)
                    {
                        //possible for deserialization exceptions
                        if (logger.IsDebugEnabled)
                            logger.Debug("sendMessage: " + printShard + " time from processMessage local reqId=" + reqid +
                                " call " +
                                (IBM.Ws.Caching.Utils.XioDotNetUtils.currentTimeMillis() - submitTime) +
                                " loopCnt " + loopCnt + " partition " + partition +
                                " destination " + rt.getContainerName() + " with " + e.GetType() + " " + e.Message);

                        string tid = Thread.CurrentThread.Name;

                        //Transient container not resident case
                        if (exFactory.isException(ServerExceptionFactory.ExceptionType.TRANSIENT, e))
                        {
                            int? minorCode = (int?)exFactory.getAttribute(ServerExceptionFactory.ExceptionAttribute.MINORCODE, e);
                            if (minorCode != null && minorCode.Equals(Constants.TRANSIENT_QUIESCE_MINOR_CODE))
                            {
                                if (retryExpired(tranContext.getRequestExpirationTime(clientProp)))
                                {
                                    tranContext.resetRequestExpirationTime();
                                    threadIdsLoggedErrors.Remove(tid);
                                    throw new TargetNotAvailableException(e.Message, e);
                                }

                                return sendMessage(tranContext, outGoingMessage, mapSetName, partition, trace);
                            }
                        }

                        threadIdsLoggedErrors.Remove(tid);
                        tranContext.resetRequestExpirationTime();
                        // Any other failure, such as a conversion or deserialization error, is
                        // wrapped in a GridException with the shard prefix.
                        throw new GridException(printShard + " " + e.Message, e);
                    }
            }
            // Reached only for message types outside the three container types.
            throw new InvalidOperationException("XIOClientCoreMessageHandler received unexpected SystemEventTypeCatalog message type : " + reqMessageType);
        }

        /// <summary>
        /// The per-send transport timeout taken from XioRequestTimeout. This is separate from the
        /// overall request expiration time that bounds the retries.
        /// </summary>
        private int getTransportRequestTimeout(ClientProperties clientProp)
        {
            return clientProp.XioRequestTimeout;
        }

        /// <summary>
        /// Selects a new target for the partition, with no preferred zones, and sends the request
        /// again through sendMessage. The failed route must already have been reported so that
        /// selection can avoid it.
        /// </summary>
        private ResponseSystemEvent retry(ClientTransactionContext tranContext,
            RequestSystemEvent outGoingMessage, String mapSetName, String partition, String trace,
            ObjectGridOrbContextData requestContext, String printShard, ObjectGridXIOException e,
            bool isInitialReadWriteOperation, long timeout)
        {

            if (logger.IsEntryEnabled)
                logger.Entry("retry: shardid (dom:grid:mapset:part)=" + domainName + ":" + ivObjectGridName + ":" + mapSetName + ":" + partition + ", reqCtx=" + requestContext);

            IShardRouteInfo routeInfo = selectionService.selectTarget(null, domainName, ivObjectGridName, mapSetName, partition, requestContext.isReadOnly(), timeout);
            IShard shard = routeInfo.getShard();
            IRoutingTags rtg = routeInfo.getRoutingTags();

            // tell the requestContext it needs to use this new shard now
            requestContext.setSelectedTarget(shard, rtg, "");

            // this needs to be duplicated in the transaction context as well, but must be
            // done in the correct order, or it may look like a CNR again.  So this should
            // be done after the primary shard is found on returned or exceptions in the
            // correct places.
            if (isInitialReadWriteOperation)
            {
                ObjectGridOrbContextData primaryShard = (ObjectGridOrbContextData)tranContext.ivPrimaryShardOrRGM;
                primaryShard.setSelectedTarget(shard, rtg, "");
            }


            // The outgoing message must carry this context. The recursive sendMessage reads the
            // target from the message context, not from the argument.
            outGoingMessage.setContext(requestContext);
            try
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("retry: sendMessage() retry, due to: " + e + ", outgoing=" + outGoingMessage);
                ResponseSystemEvent ret = sendMessage(tranContext, outGoingMessage, mapSetName, partition, trace);
                if (logger.IsExitEnabled)
                    logger.Exit("retry: shardid (dom:grid:mapset:part)=" + domainName + ":" + ivObjectGridName + ":" + mapSetName + ":" + partition + ", resp=" + ret);
                return ret;
            }
            catch (Exception t)
            {
                if (logger.IsExitEnabled)
                    logger.Exit("retry: shardid (dom:grid:mapset:part)=" + domainName + ":" + ivObjectGridName + ":" + mapSetName + ":" + partition + ", throwing exception " + t.GetType().Name + " " + t.Message);
                throw;
            }

        }

        /// <summary>
        /// Walks the InnerException chain and returns true if any cause is a connection, endpoint,
        /// actor, transient transport or IO failure. A null oe returns false.
        /// </summary>
        private bool shouldWeRetry(ObjectGridXIOException oe)
        {
            System.Exception actual = (System.Exception)oe;
            while (actual != null)
            {
                if (actual is ConnectionRefusedException ||
                    actual is ActorNotFoundException ||
                    actual is EndpointNotFoundException ||
                    actual is FutureInterruptedException ||
                    actual is InvalidXIORefException ||
                    actual is TransportException.Transient ||
                    actual is System.IO.IOException)
                    return true;
                actual = actual.InnerException;
            }
            return false;
        }

        /// <summary>
        /// Imports the single new routing table and then each entry of the update list. Either one
        /// may be null, and an empty list is skipped.
        /// </summary>
        private void updateClusterStore(ObjectGridOrbContextData responseContext)
        {
            IReplicationGroupInfo routingTable = responseContext.getNewRoutingTable();
            if (routingTable != null)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("updateClusterStore: routing table received from shard, newRoutingTable= " + routingTable);
                cs.importRGCluster(routingTable);
            }

            IList<IReplicationGroupInfo> routingTables = responseContext.getRoutingUpdateList();
            if (null != routingTables && 0 < routingTables.Count)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("updateClusterStore: routing update list for mult partitions is " + Modify.ToString(routingTables));
                foreach (IReplicationGroupInfo rgi in routingTables)
                    cs.importRGCluster(rgi);
            }
        }


        //----------------------------------------------------------
        // Method: convertRequestToMessageInfo
        //----------------------------------------------------------
        /// <summary>    Converts the outgoing request into a request XIOMessageInfo </summary>
        /// <param name="reqMessageType">Integer</param>
        /// <param name="outGoingMessage">RequestSystemEvent</param>
        /// <param name="mapSetName">String</param>
        /// <param name="partition">String</param>
        /// <param name="clientMDEpoch">long</param>
        /// <returns> Message
        /// </returns>
        private MessageInfo convertRequestToMessageInfo(int reqMessageType, RequestSystemEvent outGoingMessage, String mapSetName, String partition, long clientMDEpoch)
        {
            // The epoch is set on the event before the factory builds the wire message, so the
            // message carries it.
            outGoingMessage.setGridMDEpoch(clientMDEpoch);

            Object[] objs;
            IMessage newMessage;
            try
            {
                switch (reqMessageType)
                {
                    // Each factory returns the protobuf message at index 0 and the data chunks at
                    // index 1. A wrong event type for the message type fails the cast and is
                    // wrapped as a conversion error.
                    case MessageType.READ_WRITE_CONTAINER:
                        objs = XsClientMessageFactory.createRWContainerMessage((ClientReadWriteRequestSystemEvent)outGoingMessage, partition, mapSetName);
                        newMessage = (IMessage)objs[0];
                        break;
                    case MessageType.GET_CONTAINER:
                        objs = XsClientMessageFactory.createGetContainerMessage((ClientGetRequestSystemEvent)outGoingMessage, partition, mapSetName);
                        newMessage = (IMessage)objs[0];
                        break;
                    case MessageType.DYNAMICMAP_CONTAINER:
                        objs = XsClientMessageFactory.createDynamicMapContainerMessage((DynamicMapRequestEvent)outGoingMessage, partition, mapSetName);
                        newMessage = (IMessage)objs[0];
                        break;
                    default:
                        throw new InvalidOperationException("unexpected message type : " + reqMessageType);
                }

            }
            catch (Exception ex)
            {
                throw new GridException("Error during XIO conversion of request", ex);
            }

            MessageInfo requestInfo = MessageInfoFactory.GetInstance().CreateMessageInfo(newMessage);
            // The chunk array from the factory is attached as it is.
            requestInfo.SetChunks((XsByteBuffer[])objs[1]);
            if (logger.IsDebugEnabled)
            {
                logger.Debug("outGoingMessage is " + outGoingMessage);
            }
            ClientSecurityContext securityContext = outGoingMessage.getCsContext();
            if (securityContext != null)
                requestInfo.SetClientSecurityContext(securityContext);
            else
                requestInfo.SetClientSecurityContext(null);


            if (logger.IsDebugEnabled)
            {
                logger.Debug("outGoingMessage.getSessionContext() is " + outGoingMessage.getSessionContext());
            }
            SessionSecurityContext sessionSecurityContext = outGoingMessage.getSessionContext();
            if (sessionSecurityContext != null)
                requestInfo.SetSessionSecurityContext(sessionSecurityContext);
            else
                requestInfo.SetSessionSecurityContext(null);

            return requestInfo;
        }


        /// <summary>
        /// Builds the response event from the protobuf type, not from the request type. A
        /// GetResponseMessage requires that the request was a ClientGetRequestSystemEvent.
        /// </summary>
        private ResponseSystemEvent convertMessageToResponseEvent(int reqMessageType, RequestSystemEvent outGoingMessage, MessageInfo responseMessageInfo, IMessage responseMessage)
        {

            ResponseSystemEvent responseEvent = null;

            try
            {
                if (responseMessage is GetResponseMessage)
                {

                    BaseMap ivBaseMap = ((ClientGetRequestSystemEvent)outGoingMessage).getBaseMap();
                    responseEvent = XsClientMessageFactory.createGetResponseEvent(responseMessage, ivObjectGrid, ivBaseMap, responseMessageInfo);
                }
                else if (responseMessage is ReadWriteResponseMessage)
                {

                    responseEvent = XsClientMessageFactory.createRWResponseEvent(responseMessage, ivObjectGrid);

                }
                else if (responseMessage is DynamicMapResponseMessage)
                {

                    responseEvent = XsClientMessageFactory.createDynamicMapResponseEvent(responseMessage, ivObjectGrid);

                }
                else
                {
                    if (logger.IsDebugEnabled)
                        logger.Debug("convertMessageToResponseEvent: responseMessage = " + responseMessage + " type is: " + responseMessage.GetType().FullName);
                    // This GridException is caught by the catch just below and wrapped a second
                    // time.
                    throw new GridException("unexpected message type=" + responseMessage.GetType().FullName);
                }
            }
            catch (Exception ex)
            {
                throw new GridException("Error during XIO conversion or response", ex);
            }

            ObjectGridOrbContextData responseContextData = responseEvent.getContext();

            // A response without a context falls back to the request's context, so callers always
            // have routing data.
            if (responseContextData == null)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("responseEvent missing incoming responseContext");
                responseEvent.setContext(outGoingMessage.getContext());
            }

            if (logger.IsDebugEnabled)
            {
                logger.Debug("convertMessageToResponseEvent: responseEvent= " + responseEvent);
            }

            ClientSecurityContext sContext = responseMessageInfo.GetClientSecurityContext();
            SessionSecurityContext ssContext = responseMessageInfo.GetSessionSecurityContext();

            // Security contexts from the response replace those on the event only when present.
            if (sContext != null)
            {
                responseEvent.setCsContext(sContext);
            }
            if (ssContext != null)
            {
                responseEvent.setSessionContext(ssContext);
            }

            return responseEvent;
        }


        /// <summary>
        /// Organize the client retry logic in one spot instead of many
        /// While the logic is pretty straightforward due to the fact that
        /// we blindly believe that an auto commit should always retry
        /// until the timeout expires... the goal is to make the logic 
        /// more clear and understandable so that users can debug
        /// methods that depend on retry understandably. This should
        /// not be used if the client timeout has expired, and all calling
        /// methods should always run retryExpired() before calling
        /// </summary>
        /// <param name="tranContext">The transaction context of the request</param>
        /// <param name="originalException">The exception that happened during the transaction</param>
        /// <param name="si">The session of the transaction</param>
        /// <param name="printShard">The shard description used in log messages</param>
        /// <returns>if one should retry when given an exception</returns>
        private ExceptionAction howToHandleException(ClientTransactionContext tranContext,
            Exception originalException, SessionImpl si, String printShard)
        {
            // It is not expected that the code  
            // execution flow enters here if the  
            // timeout has expired, we only recheck
            // here to preserve backwards compatibility
            if (tranContext.getRequestExpirationTime(clientProp) < IBM.Ws.Caching.Utils.XioDotNetUtils.currentTimeMillis())
            {
                return ExceptionAction.THROW;
            }

            // RequestRetryTimeouts are considered deprecated
            // except for backwards compatibility. Since the
            // client can be of a different or unknown version
            // and the ObjectGridManager may still be around. 
            // This solves the corner case of a client that 
            // sets a request retry because the ObjectGridManager
            // also used to require a retry value. So the retry
            // value needs to be kepts around for compatibility
            // until OGM is removed.
            if (clientProp.RequestRetryTimeout > 0 || si.getRequestRetryTimeout() > 0)
            {
                // Autocommit sessions also retry rollback votes and availability errors. Other
                // sessions retry only TargetNotAvailable.
                bool isac = si.isAutoCommit();
                Exception ogex = ExceptionHelper.getRootObjectGridException(originalException);
                // Exceptions that ExceptionHelper does not recognize are never retried.
                if (ogex == null)
                {
                    if (logger.IsDebugEnabled)
                        logger.Debug("howToHandleException: " + printShard +
                            " Received exception not currently found in ExceptionHelper.  original exception = " +
                            originalException.ToString());
                    return ExceptionAction.THROW;
                }
                //--------------------------------------------------------------------
                // The following exceptions should not be retried in the client.
                // They have specific meaning to the applications and should be passed back.
                //
                // ReplicationVotedToCommitTransactionException should never come
                // back to the client though, that is a client side defined exception
                //
                // see also TargetNotAvailableException
                // ConnectException
                if (ogex is LoaderException ||
                    ogex is DuplicateKeyException ||
                    ogex is CacheKeyNotFoundException ||
                    ogex is OptimisticCollisionException ||
                    ogex is LockDeadlockException)
                {
                    return ExceptionAction.THROW;
                }

                if (ogex is TargetNotAvailableException ||
                    (isac &&
                     (ogex is ReplicationVotedToRollbackTransactionException ||
                     ogex is AvailabilityException)))
                {

                    // No retry once the window is over, even for a retryable exception.
                    if (retryExpired(tranContext.getRequestExpirationTime(clientProp)))
                    {
                        return ExceptionAction.THROW;
                    }

                    if (logger.IsDebugEnabled)
                        logger.Debug("howToHandleException: " + printShard +
                            " Caught an exception and attempting to retry: " + ogex.ToString() +
                            " timeout: " + tranContext.getRequestExpirationTime(clientProp) + " isAutoCommit: " + isac);

                    return ExceptionAction.RESEND_MESSAGE;
                }

                if (isac && logger.IsDebugEnabled)
                    logger.Debug("howToHandleException: " + printShard + " ExceptionHelper and retry list is mismatched, " +
                        "unable to determine if this exception should retry: exception = " + ogex.ToString());
                // Recognized exceptions that are not in either list are thrown rather than
                // retried.
                return ExceptionAction.THROW;
            }
            return ExceptionAction.RETURN_RESPONSE;

        }

    }
}
