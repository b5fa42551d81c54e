/*
 * Routes client transaction requests to grid shards and passes them to a transport supplied by a
 * subclass. Get, query, inquire and read/write requests attach an ObjectGridOrbContextData that
 * names the selected shard to the outgoing message, then all of them go through the abstract
 * five-argument sendMessage. Get, query and inquire requests get that context from setContext;
 * read/write requests build it in their own routing loop. The routing context picked for a
 * transaction's first read/write operation is stored in tranContext.ivPrimaryShardOrRGM and reused
 * by later requests in that transaction. processInComingMessage clears the initial-operation flag
 * once a usable response arrives, so later reads stop being forced to the primary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using IBM.VeltaNor.Caching;
using IBM.Ws.Caching.Logging;
using IBM.VeltaNor.Caching.Map;
using IBM.VeltaNor.Caching.Security;
using IBM.Ws.Caching.Properties;
using System.Diagnostics;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Shared routing and request-building base; a subclass supplies only the actual send, and
    /// every public send helper here ends in that abstract sendMessage.
    /// </summary>
    internal abstract class CommonClientCoreMessageHandler :
        ClientCoreMessageHandler
    {
#pragma warning disable 414

        private static readonly ClientLogger logger =
            ClientLogger.GetClientLogger(
                "Client.Xio.Transaction", "CommonClientCoreMessageHandler");
#pragma warning restore 414

        /// <summary>
        /// Process-wide shard selector shared by every handler instance; selectTarget's boolean
        /// argument controls whether a replica may be returned.
        /// </summary>
        protected static readonly SelectionService selectionService =
            SelectionServiceImpl.getInstance();

        /// <summary>
        /// Process-wide cluster store, used only to read the replication group epoch when a fresh
        /// routing context is built.
        /// </summary>
        protected static readonly ClusterStore cs =
            ClusterStore.instance();

        //-----------------------------------------------

        protected readonly string ivObjectGridName;

        protected readonly ClientProperties clientProp;

        protected readonly ObjectGridImpl ivObjectGrid;

        protected readonly ObjectGridDeploymentImpl ogDeployment;

        protected readonly bool isSecurityEnabled;

        protected readonly ClientSecurityContext clientSecurityContext;

        protected readonly String domainName;

        protected SerializationInfoCacheImpl siCache;

        protected readonly ServerExceptionFactory exFactory;

        protected SynchronizedHashSet<string>
            threadIdsLoggedErrors = new SynchronizedHashSet<string>();

        //-----------------------------------------------

        public CommonClientCoreMessageHandler(
            ObjectGridImpl objectgrid,
            ObjectGridDeploymentImpl deployment,
            ClientSecurityContext csc,
            ServerExceptionFactory exfactory)
        {
            ivObjectGrid = objectgrid;
            clientProp = objectgrid.getClientConfig();
            ivObjectGridName = objectgrid.getName();
            domainName = objectgrid.getDomainName();

            ogDeployment = deployment;
            clientSecurityContext = csc;
            // A null security context means security is treated as disabled rather than raising an
            // error.
            isSecurityEnabled = csc != null && csc.isSecurityEnabled();

            this.exFactory = exfactory;
        }

        /// <summary>
        /// Transport hook implemented by subclasses; the partition arrives as a string, and trace
        /// is null whenever debug logging is off.
        /// </summary>
        public abstract ResponseSystemEvent sendMessage(
            ClientTransactionContext tranContext,
            RequestSystemEvent outGoingMessage,
            string mapSetName,
            string partition,
            string trace);

        /// <summary>
        /// Returns true once the deadline totalTime (epoch milliseconds) has passed; otherwise it
        /// sleeps and returns false so the caller retries.
        /// </summary>
        protected bool retryExpired(long totalTime)
        {
            long currentTime = XioDotNetUtils.currentTimeMillis();
            if (currentTime > totalTime)
            {
                return true;
            }

            bool waitInterrupted = false;

            try
            {
                // Sleeps half the remaining time, capped at 500 ms, so retries get more frequent
                // near the deadline; with 3000 ms left it sleeps 500, with 400 ms left it sleeps
                // 200.
                long sleepTime = (totalTime - currentTime) / 2;
                if (sleepTime > 500)
                {
                    sleepTime = 500;
                }

                // Any exception from the sleep is swallowed, so the method still returns false and
                // the caller simply loops again.
                Thread.Sleep(TimeSpan.FromMilliseconds(sleepTime));
            }
            catch (Exception)
            {
                // ignore any exceptions because we will be retrying this process again anyway.
            } // end try-catch

            return waitInterrupted;
        }


        /// <summary>
        /// Determine the request timeout for transactions.
        /// </summary>
        /// <param name="si">SessionImpl containing the transaction properties.</param>
        /// <param name="clientProp">ClientProperties containing the default timeout properties.</param>
        /// <returns>A long which is the number of milliseconds the session and transaction is allowed to use.</returns>
        protected long getRequestTimeout(SessionImpl si, ClientProperties clientProp)
        {
            // Default of 30 seconds, replaced by whichever source below applies first.
            long sessionTimeoutLength = 30000;

            // Precedence: a positive per-session retry timeout wins, then a positive client-wide
            // property, then the transaction timeout.
            if (si.getRequestRetryTimeout() > 0)
            {
                sessionTimeoutLength = si.getRequestRetryTimeout();
            }
            else if (clientProp.RequestRetryTimeout > 0)
            {
                sessionTimeoutLength = clientProp.RequestRetryTimeout;
            }
            else
            {
                // The transaction timeout is in seconds and is converted to milliseconds, then
                // capped at 30000; a 10-second timeout yields 10000, a 60-second one yields 30000,
                // and a timeout of 0 yields 0.
                long transactionTimeout = si.getTransactionTimeout() * 1000;

                if (transactionTimeout < 30000)
                {
                    sessionTimeoutLength = transactionTimeout;
                }
                else
                {
                    sessionTimeoutLength = 30000;
                }
            }

            return sessionTimeoutLength;
        }

        public ResponseSystemEvent sendGetRequest(
            ClientTransactionContext tranContext,
            String mapName,
            String mapSetName,
            RequestSystemEvent outGoingMessage,
            int partitionOffset,
            bool readOnlyForcedToPrimary)
        {
            TxID txid = tranContext.ivTxID;
            // setContext sits inside the try, so a routing failure or missing map name reaches the
            // caller as a ClientServerLoaderException wrapping the cause.
            try
            {
                // Forwards readOnlyForcedToPrimary; when true, setContext selects the primary
                // shard instead of a possibly readable replica.
                setContext(tranContext, outGoingMessage, mapSetName, partitionOffset, readOnlyForcedToPrimary);
                if (logger.IsDebugEnabled)
                {
                    bool ish = tranContext.ivIsReadWriteTransaction;

                    if (logger.IsDebugEnabled)
                        logger.Debug("sendGetRequest (Remote TCB) - Readonly Settings(request, tranContext, "
                            + mapName + ") = (" + outGoingMessage.isReadOnly() + ", "
                            + outGoingMessage.getContext().isReadOnly() + ") Read/Write Tran:"
                            + ish + " ForceToPrimary:" + readOnlyForcedToPrimary + " for "
                            + txid.ToString());
                } // end if enabled
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("sendGetRequest: exception caught, e = {0} '{1}'", e.GetType(), e.Message);

                throw new ClientServerLoaderException(
                    "Client Services - Exception while creating get request message", e);
            } // end try-catch

            String trace = null;
            if (logger.IsDebugEnabled)
            {
                trace = "sendGetRequest: Loader Event Submitted: "
                    + "GET_REQUEST_EVENT [" + ivObjectGridName + ","
                    + mapName + "] Client Request ID:" + outGoingMessage.getClientRequestID()
                    + " Replication Group Key " + mapSetName + " Replication Group Member ID rgmID for "
                    + txid.ToString();

                logger.Debug(trace);
            } // end trace

            if (logger.IsDebugEnabled)
                logger.Debug("sendGetRequest: Loader Waiting for GET_REQUEST_EVENT response."
                + tranContext.ivTxID);

            // Sending happens outside the try, so transport exceptions reach the caller unwrapped.
            return sendMessage(tranContext, outGoingMessage, mapSetName, "" + partitionOffset, trace);
        }


        /// <summary>
        /// This method is used to send inquire messages to a server. The routing context is set
        /// on the request and the message is passed on to the abstract sendMessage method.
        /// </summary>
        /// <param name="tranContext">transaction source (context of this method), specifying session information and other
        /// transaction variables.
        /// </param>
        /// <param name="mapName">forwarded request context.</param>
        /// <param name="mapSetName">forwarded request context.</param>
        /// <param name="requestMessage">request event including parameters of individual methods like
        /// key, value or indices.
        /// </param>
        /// <param name="partitionKey">forwarded request context.</param>
        /// <returns> response event which indicates the status of the inquire call along with result.
        /// </returns>
        public ResponseSystemEvent sendMessage(ClientTransactionContext tranContext,
            String mapName,
            String mapSetName,
            RequestSystemEvent requestMessage,
            int partitionKey)
        {
            TxID txid = tranContext.ivTxID;
            if (logger.IsEntryEnabled)
            {
                logger.Entry("sendMessage" + ": txid = "
                    + txid + ", requestMessage = " + requestMessage
                    + ", 1,  mapName = " + mapName);
            } // end if

            // Inquire requests always force primary selection, so they never read from a replica.
            setContext(tranContext, requestMessage, mapSetName, partitionKey, true);

            return sendMessage(tranContext, requestMessage, mapSetName, "" + partitionKey, null);
        }


        /// <summary>
        /// Routes a read/write request to one shard: every enlisted partition must resolve to the
        /// same map set and partition, or the request is rejected before sending.
        /// </summary>
        public ResponseSystemEvent sendReadWriteRequest(
            ClientReadWriteRequestSystemEvent outGoingMessage,
            int sendMode, ClientTransactionContext tranContext,
            IList enlistedPartitions, IList<LogSequence> enlistedLogs)
        {
            TxID txid = tranContext.ivTxID;

            String firstMapName = null;

            String firstMapSetName = null;
            String firstPartition = null;
            // num holds the enlisted partition count; enlistedLogs is indexed in parallel, so it
            // must have at least as many entries as enlistedPartitions.
            int num = 0;

            // Every enlisted log element must route to the same map set and partition.

            if (enlistedPartitions != null &&
                (num = enlistedPartitions.Count) > 0)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("sendReadWriteRequest: processReadWriteRequest (Remote TCB) - "
                        + enlistedPartitions.Count + " enlisted sequences for " + txid);
                }

                bool firstPass = true;
                string targetMapSetName = null;
                string targetPartition = null;
                string previousTargetMapSetName = null;
                string previousTargetPartition = null;
                int tindex;

                // Walks the lists from the last index down, so the reference target is the one at
                // the highest index and firstMapName ends up as the map at index 0.
                for (tindex = num - 1; tindex >= 0; tindex--)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("sendReadWriteRequest: processReadWriteRequest (Remote TCB) - Processing logsequence["
                            + tindex + "] for " + txid);
                    }

                    LogSequence ls = enlistedLogs[tindex];
                    firstMapName = ls.getMapName();

                    // Without a deployment, every map routes to the system entity-manager map set.
                    if (ogDeployment == null)
                    {
                        targetMapSetName = Constants.SYSTEM_ENTITYMANAGER_MAPSET_NAME;
                    } else
                    {
                        IMapSet mapSet = ogDeployment.getMapSetForMap(firstMapName);

                        // A map that has no configured map set is resolved through its dynamic
                        // map's template map set name.
                        if (mapSet == null)
                        {
                            BaseMap bm = ivObjectGrid.getBaseMap(firstMapName);
                            if (bm.isDynamic())
                            {
                                string firstConfigName = bm.getMapSetName();
                                mapSet = ogDeployment.getMapSet(firstConfigName);
                            }
                        }

                        targetMapSetName = mapSet.getName();
                    }

                    // Partitions are compared as strings, so each entry's ToString value decides a
                    // match.
                    targetPartition = enlistedPartitions[tindex].ToString();

                    // The first entry visited becomes both the reference for later comparisons and
                    // the routing target that is finally used.
                    if (firstPass)
                    {
                        // Remember the first defined information so that
                        // if it is the only one, it can be used.

                        previousTargetMapSetName = targetMapSetName;
                        previousTargetPartition = targetPartition;
                        firstMapSetName = targetMapSetName;
                        firstPartition = targetPartition;

                        firstPass = false;
                    }
                    else
                    {
                        // Example: entries in partitions 3 and 3 of the same map set pass;
                        // partitions 3 and 5, or two different map sets, throw below.
                        if (!previousTargetMapSetName.Equals(targetMapSetName) ||
                            !previousTargetPartition.Equals(targetPartition))
                        {
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("sendReadWriteRequest: processReadWriteRequest (Remote TCB) - Replication Group IDs between log element contents result in conflicting replication group member routing targets, previous replication group target ("
                                    + previousTargetMapSetName + previousTargetPartition + ") does not match this replication group ("
                                    + targetMapSetName + targetPartition + ")");

                                StackTrace s = new StackTrace(true);
                                logger.Debug("sendReadWriteRequest: stack dump: {0}", s.ToString());
                            }

                            // A write spanning more than one partition or map set is refused here,
                            // before any message is sent.
                            throw new MultiplePartitionWriteException(
                                "Client Services - Error correlating target replication group keys within the same request for Obj Index:"
                                + ivObjectGridName + " MapName:" + firstMapName + " Partition Offset:" + firstPartition);
                        }
                    }
                }
            }
            else
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("sendReadWriteRequest: processReadWriteRequest (Remote TCB) - enlisted logs sequences for "
                        + txid  + " are null.");
                }

                // With nothing enlisted, the request goes to the map set and partition pinned on
                // the transaction, and the map name stays null.
                firstMapSetName = tranContext.ivPinnedMapSet;
                firstPartition = "" + tranContext.ivPinnedPartition;
            } // end if partition list null

            // A routing context already cached by an earlier operation in this transaction is
            // reused without a new shard selection.
            ObjectGridOrbContextData orbCtxData =
                (ObjectGridOrbContextData)tranContext.ivPrimaryShardOrRGM;

            // Send mode 3 leaves the message's existing map name in place; every other mode
            // overwrites it with firstMapName.
            if (sendMode != 3)
            {
                outGoingMessage.setMapName(firstMapName);
            }

            if (logger.IsDebugEnabled)
                logger.Debug("sendReadWriteRequest: processReadWriteRequest (Remote TCB) - Transaction "
                    + tranContext.ivTxID + " target rgmid:" + orbCtxData);

            if (orbCtxData == null)
            {

                if (logger.IsDebugEnabled)
                {
                    logger.Debug("sendReadWriteRequest: (Remote TCB) - Target RGMID Not Set. Current Replication Group Key:");
                }

                // Falls back to partition "0" when no partition could be determined.
                if (firstPartition == null)
                {
                    if (enlistedLogs.Count == 0 && logger.IsDebugEnabled)
                    {
                        logger.Debug("sendReadWriteRequest: unexpected logs found when enlisted partitions empty.  logs = " +
                             Modify.ToString<LogSequence>(enlistedLogs));
                    }

                    firstPartition = "0";
                } // end if partition is null

                // The transaction's request expiration time bounds how long shard selection may
                // take.
                long totalTime = tranContext.getRequestExpirationTime(clientProp);

                // Passing false restricts selection to a primary, which read/write traffic needs;
                // preferred zones are still honoured.
                IShardRouteInfo sri =
                   selectionService.selectTarget(
                       clientProp.PreferZones, domainName,
                       ivObjectGridName, firstMapSetName, firstPartition,
                       false, totalTime);

                if (sri == null)
                {
                    if (logger.IsTraceEnabled)
                    {
                        StackTrace s = new StackTrace(true);
                        logger.Trace("sendReadWriteRequest: stack dump: {0}", s.ToString());
                    }

                    throw new ClientServerTransactionCallbackException(
                        "Client Services - Could not determine routing information from request state, enabling trace will show error path for support personnel, mode: "
                        + RemoteTransactionCallbackConstants.requestModes[sendMode]
                        + " tx " + txid.ToString());
                }

                // Epoch -1 is used here because no replication group lookup is made on this path.
                orbCtxData = new ObjectGridOrbContextData(-1);
                orbCtxData.setReadOnly(false);
                IShard target = sri.getShard();
                orbCtxData.setSelectedTarget(target, sri.getRoutingTags(), "");

                // Cached on the transaction so later writes and forced-primary reads reuse this
                // shard via setContext or the null check above.
                tranContext.ivPrimaryShardOrRGM = orbCtxData;
            } // end if orb context data not set

            // Both the cached and the newly built context reach the message through this call.
            outGoingMessage.setContext(orbCtxData);

            string trace2 = null;
            if (logger.IsDebugEnabled)
            {
                StringBuilder traceStr = new StringBuilder();
                traceStr.Append("sendReadWriteRequest (Remote TCB) - Client Request ID:");
                traceStr.Append(outGoingMessage.getClientRequestID());
                traceStr.Append(" enlisted read/write maps: ");

                if (enlistedLogs != null)
                {
                    foreach (LogSequence lse in enlistedLogs)
                    {
                        traceStr.Append(lse.getMapName()).Append(' ');
                    }
                }

                trace2 = traceStr.ToString();
            }

            // Read/write requests are never marked read-only, whichever path built the context.
            outGoingMessage.setReadOnly(false);

            try
            {
                // now let us send the request
                return sendMessage(tranContext, outGoingMessage,
                                firstMapSetName, firstPartition, trace2);
            }
            catch (GridException ge)
            {
                // A TransactionException inside a GridException is rewrapped as
                // TransactionCallbackException; any other GridException is rethrown unchanged.
                Exception e = ge.InnerException;

                if (e is TransactionException)
                {
                    throw new TransactionCallbackException(ge.Message, e);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// This callback method can be used to handle messages ( of type ResponseSystemEvent ).  It
        /// is up to callers of this method to use the correct types of responses and handle incoming
        /// messages accordingly.
        /// </summary>
        /// <param name="cgrse"> client response event.
        /// </param>

        public void processInComingMessage(ClientTransactionContext tranContext, ResponseSystemEvent cgrse)
        {
            // Records that a response arrived, which ends the transaction's initial read/write
            // phase.
            TxID txid = tranContext.ivTxID;

            bool isReadWriteTransaction = tranContext.ivIsReadWriteTransaction;
            bool isInitialRWTranOperation = tranContext.ivIsInitialRWTranOperation;

            Exception e = cgrse.getResultException();
            // A response carrying an expired-credential error returns early, so the
            // initial-operation flag stays set and the next operation still goes to the primary.
            if (e != null && e is ExpiredCredentialException)
            {
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("processInComingMessage ( Remote TCB) ExpiredCredentialException, No need to process the response.");
                }
                return;
            }

            // Clearing this flag stops setContext from forcing primary selection for later reads
            // in the same read/write transaction.
            if (isReadWriteTransaction)
            {
                if (isInitialRWTranOperation)
                {
                    tranContext.ivIsInitialRWTranOperation = false;
                }
            }

            if (logger.IsTraceEnabled)
                logger.Trace("processInComingMessage (Remote TCB) -  for tx: " + txid);
        }

        /// <summary>
        /// Always throws; responses come back through sendMessage instead.
        /// </summary>
        public ResponseSystemEvent receiveMessage(TxID txid)
        {
            throw new InvalidOperationException(
                "This implementation does not support this method: receiveMessage");
        }

        public ResponseSystemEvent sendQueryRequest(
            ClientTransactionContext tranContext, String mapName, String mapSetName,
            RequestSystemEvent outGoingMessage, int partitionIndex)
        {
            TxID txid = tranContext.ivTxID;
            // The map name must be set before setContext, which throws ArgumentException when it
            // is missing.
            outGoingMessage.setMapName(mapName);

            // Queries do not force the primary, so they can go to a readable replica unless the
            // transaction is in its initial read/write operation.
            setContext(tranContext, outGoingMessage, mapSetName, partitionIndex, false);

            // setContext runs before this try, so its exceptions propagate unwrapped, while any
            // failure while sending is wrapped as TransactionCallbackException.
            try
            {
                String trace = null;
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("sendQueryRequest (Remote TCB) - Readonly Settings (request, tranContext) = ("
                        + outGoingMessage.isReadOnly() + ", "
                        + outGoingMessage.getContext().isReadOnly() + ") Read/Write Tran:"
                        + tranContext.ivIsReadWriteTransaction + " for "
                        + txid.ToString());
                }

                // trace stays null here; the readonly settings are only logged.
                Object futureObject = sendMessage(tranContext, outGoingMessage,
                    mapSetName, "" + partitionIndex, trace);

                return (ResponseSystemEvent)futureObject;
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("sendQueryRequest: unexpect exception caught, e = {0} '{1}'",
                        e.GetType(), e.Message);

                throw new TransactionCallbackException("Client Services  - Exception while sending query request message", e);
            } // end try-catch
        }

        /// <summary>
        /// Attaches a routing context for map set msn and partition pid to the message, reusing the
        /// transaction's cached context or selecting a shard anew.
        /// </summary>
        protected void setContext(
            ClientTransactionContext tranContext,
            RequestSystemEvent outGoingMessage,
            String msn, int pid, bool readForcedToPrimary)
        {
            String mapName = outGoingMessage.getMapName();
            // Every request type needs a map name, because replica readability is looked up from
            // the map's map set.
            if (mapName == null)
            {
                throw new System.ArgumentException("map name is not set in request");
            }

            bool assigned = false;
            String pidString = "" + pid;

            // The cached context is reused only while the transaction has not involved more than
            // one target for this map set and partition; otherwise a fresh selection is made.
            ObjectGridOrbContextData orbCtxData =
                (ObjectGridOrbContextData)tranContext.ivPrimaryShardOrRGM;

            // Reuse the routing only if this transaction has not seen more than one target.
            assigned = orbCtxData != null && !tranContext.moreThanOneTargetsInTran(msn, pid);

            if (assigned)
            {
                outGoingMessage.setReadOnly(false);
            }
            else
            {
                // The remaining time bounds both the replication group lookup and the shard
                // selection.
                long totalTime = tranContext.getRequestExpirationTime(clientProp);

                // The group epoch is stamped on the new context; when no group info is returned
                // the epoch is -1.
                IReplicationGroupInfo rgi =
                    cs.getReplicationGroupInfo(domainName, ivObjectGridName, msn, pidString, totalTime);

                long currentEpoch = -1;
                if (rgi != null)
                {
                    currentEpoch = rgi.getEpoch();
                }

                // A fresh context carries a 500 ms retry interval.
                orbCtxData = new ObjectGridOrbContextData(currentEpoch);
                orbCtxData.setRetryInterval(500);

                IShardRouteInfo sri = null;

                bool replicaReadable = false;
                bool initialRWoperation = tranContext.ivIsInitialRWTranOperation;

                // Forced reads and the first operation of a read/write transaction try the primary
                // first, ignoring zone preferences.
                if (readForcedToPrimary || initialRWoperation)
                {
                    sri = selectionService.selectTarget(null, domainName,
                                        ivObjectGridName, msn, "" + pid,
                                        false, totalTime);

                    // If no primary is available, selection is retried with replicas allowed;
                    // replicaReadable stays false, so the message is still not marked read-only.
                    if (sri == null)
                    {
                        sri = selectionService.selectTarget(null, domainName,
                                       ivObjectGridName, msn, "" + pid,
                                       true, totalTime);
                    } // end if primary selection fails

                    // The cached object is the same one whose target is set below, so later
                    // requests see the selected shard through tranContext.
                    if (initialRWoperation)
                    {
                        tranContext.ivPrimaryShardOrRGM = orbCtxData;
                    } // end if initialRWOperation
                }
                else if (!readForcedToPrimary)
                {
                    // Without a deployment, replicas are treated as readable; otherwise the map
                    // set's replica-read setting decides.
                    if (ogDeployment == null)
                    {
                        replicaReadable = true;
                    }
                    else
                    {
                        // Determine from the map set whether the replica is readable.
                        IMapSet mapSet = ogDeployment.getMapSetForMap(mapName);

                        if (mapSet == null)
                        {
                            BaseMap bm = ivObjectGrid.getBaseMap(mapName);
                            if (bm.isDynamic())
                            {
                                string firstConfigName = bm.getMapSetName();
                                mapSet = ogDeployment.getMapSet(firstConfigName);
                            }
                        }

                        // Resolves the map set the same way as the read/write routing loop: by map
                        // name first, then through the dynamic map's template.
                        replicaReadable = mapSet.isReplicaReadEnabled();
                    }

                    // Zone preferences apply only on this replica-eligible path.
                    sri = selectionService.selectTarget(clientProp.PreferZones, domainName,
                                    this.ivObjectGridName, msn, "" + pid,
                                    replicaReadable, totalTime);
                }

                // Both selection paths end here, so failing to find any target raises
                // ClientServerTransactionCallbackException.
                if (sri == null)
                {
                    throw new ClientServerTransactionCallbackException("Client Services - Error finding target member in replication group for ObjectGrid "
                         + ivObjectGridName);
                }

                // Context and message get the same read-only flag, so a read routed to a replica
                // is marked read-only end to end.
                orbCtxData.setReadOnly(replicaReadable);
                outGoingMessage.setReadOnly(replicaReadable);

                IShard target = sri.getShard();
                orbCtxData.setSelectedTarget(target, sri.getRoutingTags(), "");

            } // end if context previously assigned

            // Every path through setContext, reused or new, ends by attaching the context to the
            // message.
            outGoingMessage.setContext(orbCtxData);
        }
    }
}
