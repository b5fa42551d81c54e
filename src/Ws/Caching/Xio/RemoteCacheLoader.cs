/// <summary>
/// RemoteCacheLoader is an implementation of the Loader interface and allows a 
/// client ObjectGrid instance to use a server ObjectGrid as its backing cache.
/// 
/// A given instance of this class is tied to a specific client ObjectGrid and a specific map.
/// 
/// This class does not directly manage the connection to the server.  It hands
/// requests off to the RemoteTransactionCallback of the ObjectGrid, which is shared
/// among all instances of RemoteCacheLoader for that ObjectGrid.
/// </summary>

namespace IBM.Ws.Caching.Xio
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using IBM.Ws.Caching.Logging;
    using IBM.Ws.Caching.Utils;
    using IBM.Ws.Caching.Security;
    using IBM.VeltaNor.Caching.Map;
    using IBM.VeltaNor.Caching;
    using Modify = IBM.Ws.Caching.Logging.Modify;

    /// <summary>
    /// Loader bound to a single client map; reads and writes go through the shared transaction
    /// callback, and any request that would touch a second partition within the same read/write
    /// transaction is refused.
    /// </summary>
    internal sealed class RemoteCacheLoader : Loader
    {
        /// <summary>
        /// Standard class name
        /// </summary>
        private static readonly String CLASSNAME = System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name;

        /// <summary>
        /// Reference to the log
        /// </summary>
        private static readonly ClientLogger Log = ClientLogger.GetClientLogger("Client.Xio.Map", "RemoteCacheLoader");

        /// <summary>
        /// Builds a set of excluded commands that is then discarded, so this constructor has no
        /// lasting effect.
        /// </summary>
        static RemoteCacheLoader()
        {
            ICollection<Object> commandsToExclude = new HashSet<Object>();
            commandsToExclude.Add(LogElementConstants.UPDATE);
            commandsToExclude.Add(LogElementConstants.EVICT);
        }

        /**
         * Name of the map
         */
        private String ivMapName;
        private ObjectGridImpl ivObjectGrid;
        private BaseMap ivBackingMap;
        private String ivObjectGridName;
        private RemoteTransactionCallback ivTxCallback;
        private PartitionManagerImpl ivPartitionManager;
        private bool ivIsPessimistic = false;
        private String ivClientID = null;
        private int numberOfPartitions = 1;

        private String mapSetName;
        private int ivGetClientGetRequestSlot = -1;

        private bool isCopyToBytes = false;

        /// <summary>
        /// Class constructor - instantiates RemoteCacheLoader.
        /// </summary>
        public RemoteCacheLoader() : base()
        {
            // do nothing
        }

        /// <summary>
        /// Bind this loader to the given backing map and its ObjectGrid.
        /// </summary>
        /// <param name="session">the Session instance of a manual transaction begin/commit</param>
        /// <param name="backingMap">the BackingMap of the cache instance or backing store to be preloaded</param>
        public void preloadMap(Session session, BackingMap backingMap)
        {
            if (Log.IsEntryEnabled)
            {
                Log.Entry("preloadMap (Remote Loader) for basemap: " + backingMap.getName());
            }

            ivObjectGrid = (ObjectGridImpl)backingMap.getObjectGrid();
            ivObjectGridName = ivObjectGrid.getName();

            // Set only here, so requests made before preloadMap never collect serialization domain
            // info.
            isCopyToBytes = true;
            ivBackingMap = (BaseMap)backingMap;
            ivMapName = backingMap.getName();
            ivPartitionManager = (PartitionManagerImpl)ivBackingMap.getPartitionManager();
            // One partition lets get and batchUpdate skip partition routing and always use
            // partition zero.
            numberOfPartitions = ivPartitionManager.getNumOfPartitions();

            mapSetName = ivBackingMap.getMapSetName();

            if (Log.IsDebugEnabled)
            {
                Log.Debug("preloadMap (Remote Loader) - Partitions  for " + ivMapName + " has " + numberOfPartitions + " partitions");
            }
            // Slot index in the TxID where per-request get settings live; stays -1 until
            // preloadMap has run.
            ivGetClientGetRequestSlot = ivObjectGrid.getClientGetRequestSlot();

            LockStrategy lockStrategy = ivBackingMap.getLockStrategy();
            ivIsPessimistic = lockStrategy == LockStrategy.PESSIMISTIC;
            // The callback is shared by every loader of this ObjectGrid, so the transaction
            // context it hands back is shared across maps.
            ivTxCallback = (RemoteTransactionCallback)ivObjectGrid.internalGetTransactionCallback(false);

            if (Log.IsExitEnabled)
            {
                Log.Exit("preloadMap (Remote Loader) (" + ivMapName + ") - for basemap: " + ivMapName);
            }
        }

        /// <summary>
        /// Get the specified key(s) and return a list of the associated values.
        /// If a key is invalid or a value does not exist in the cache for a specified
        /// key then the return list will contain a LoaderConstants.KEY_NOT_FOUND
        /// value at the index that corresponds with the list index of the requested key.
        /// 
        /// Ex.
        ///   keyList: { "a" , "b" , "c" ..... "z" }
        ///   valueList: { "keyofa" , LoaderConstants.KEY_NOT_FOUND , "keyofc" ..... "keyofz" }
        /// </summary>
        /// <param name="txid">the TxID instance representing a current transaction</param>
        /// <param name="keyList">an IList of one or more keys to load values for</param>
        /// <param name="forUpdate">true indicates this is a get for update</param>
        /// <returns>an IList of values corresponding with the requested keys</returns>
        public IList get(TxID txid, IList keyList, bool forUpdate)
        {
            if (Log.IsEntryEnabled)
            {
                Log.Entry("get (Remote Loader) (" + ivMapName + ") - for TxID: " + txid);
            }

            IList valueList = null;
            ClientTransactionContext tranContext = ivTxCallback.getClientTransactionContext(txid);
            ClientGetRequestInfo requestSettings = (ClientGetRequestInfo)txid.getSlot(ivGetClientGetRequestSlot);
            // Auto-commit requests run on their own, so they neither pin nor check the
            // transaction's partition.
            bool requestIsLocal = requestSettings != null && requestSettings.ivAutoCommit;
            bool requestIsolationSet = requestSettings != null && requestSettings.ivLockIsolationLevel != -1;
            int requestIsolationLevel = requestIsolationSet ? requestSettings.ivLockIsolationLevel : ivObjectGrid.getTxIsolation();
            // Isolation level 4 is the level at which a pessimistic map takes locks on plain
            // reads.
            bool requestIsRepeatableRead = requestIsolationLevel == SessionConstants.TRANSACTION_REPEATABLE_READ;
            byte requestExplicitLock = requestSettings != null ? requestSettings.ivLockMode : (byte)0;

            SessionImpl session = (SessionImpl)txid.getSession();

            int startPartition = -1;
            // With a single partition every key lives in partition zero, so no routing or pin
            // check is needed.
            if (numberOfPartitions == 1)
            {
                startPartition = 0;
            }

            IDictionary<Object, Object> fullMap = null;
            int numKeys = 0;

            if (startPartition == -1)
            {
                numKeys = keyList.Count;
                if (numKeys == 1)
                {
                    // A single key targets exactly one partition, so the get goes straight there
                    // rather than searching.
                    startPartition = ivPartitionManager.getPartition(keyList[0]);

                    // Check for pessimistic tran and establish tran locking
                    if (((ivIsPessimistic && requestIsRepeatableRead) || (requestExplicitLock != 0 || forUpdate)) && !requestIsLocal)
                    {
                        // If we've already accessed a different partition in this transaction 
                        // then raise an exception 

                        if (tranContext.moreThanOneTargetsInTran(mapSetName, startPartition))
                        {
                            throw new MultiplePartitionWriteException("In the same transaction, getForUpdate or pessimistic map operation requests are not allowed for data in different partitions");
                        }
                        // Pins the transaction to this partition, so later locking requests to a
                        // different one are rejected.
                        tranContext.ivPinnedMapSet = mapSetName;
                        tranContext.ivPinnedPartition = startPartition;
                    }
                }
                else
                {
                    // else, map to Partitions
                    valueList = ivPartitionManager.getPartitionLists(keyList);
                    // Records whether a pin existed before this call, so a failed check can undo
                    // only a pin that this call created.
                    bool pinnedToMapSet = tranContext.ivPinnedMapSet != null;

                    // Check for pessimistic tran and establish tran locking if needed for each partition
                    if ((ivIsPessimistic && requestIsRepeatableRead) || (requestExplicitLock != 0 || forUpdate))
                    {

                        if (!requestIsLocal)
                        {
                            int partitionsTouched = 0;
                            // The loop stops once a second partition is touched; the check after
                            // it then throws.
                            for (int i = 0; i < numberOfPartitions && partitionsTouched <= 1; i++)
                            {
                                IList sublist = (IList)valueList[i];
                                if (sublist.Count >= 1)
                                {
                                    // We've actually touched this partition
                                    partitionsTouched++;
                                    startPartition = i;
                                    if (tranContext.moreThanOneTargetsInTran(mapSetName, i))
                                    {
                                        // Clears the pin set earlier in this loop so the failed
                                        // call leaves the transaction unpinned, but only if it was
                                        // unpinned on entry.
                                        if (!pinnedToMapSet)
                                        {
                                            tranContext.ivPinnedMapSet = null;
                                            tranContext.ivPinnedPartition = -1;
                                        }
                                        // If we've already accessed a different partition in this transaction 
                                        // then raise an exception 

                                        throw new MultiplePartitionWriteException("In the same transaction, getForUpdate or pessimistic map operation requests are not allowed for data in different partitions");
                                    }
                                    tranContext.ivPinnedMapSet = mapSetName;
                                    tranContext.ivPinnedPartition = i;
                                }
                            }
                            if (partitionsTouched > 1)
                            {
                                throw new MultiplePartitionWriteException("Read/Write or Pessimistic Read Transaction can only span a particular single Map Set, Partition Set and Replication set. This request included updates to more than one replication group member.");
                            }
                        }
                    }

                    // Gathers the per-partition results by key so they can be put back into the
                    // caller's key order at the end.
                    fullMap = new Dictionary<Object, Object>();
                }
            }

            // After all that mess, lets' do something with the key list.
            IList returnList = null;
            bool isEstablishInPartition = false;
            bool disableWaitToPin = false;

            if (ivIsPessimistic)
            {
                if (requestIsRepeatableRead || (requestExplicitLock != 0 || forUpdate))
                {
                    if (requestIsLocal)
                    {
                        // An auto-commit lock request does not wait to pin, since no transaction
                        // follows it.
                        disableWaitToPin = forUpdate || requestExplicitLock != 0;
                    }
                    else
                    {
                        // Enlists the transaction as read/write in this partition; false means it
                        // is already bound to a different map set or partition.
                        if (!tranContext.establishReadWriteTran(mapSetName, startPartition))
                        {
                            throw new MultiplePartitionWriteException("Read/Write or Pessimistic Read Transaction can only span a particular single Map Set, Partition Set and Replication set. This request included updates to more than one replication group member.");
                        }
                        isEstablishInPartition = true;
                        tranContext.ivPendingReadWriteChanges = true;
                    }
                }
            }

            // True only for a multi-key get on a partitioned map: each partition's sublist is then
            // sent separately.
            bool startPartitionSearch = startPartition == -1;
            IDictionary<Object, SerializationDomainInfo> kolDomainsMap = null;

            // Output serialization domain information only if needed
            if (startPartitionSearch && isCopyToBytes && requestExplicitLock == 0)
            {
                kolDomainsMap = new Dictionary<Object, SerializationDomainInfo>();
            }

            int pinnedPartition = tranContext.ivPinnedPartition;
            ClientTransactionContext tranContextParallelGet = null;
            String sessionTransactionType = session.getTransactionType();
            IList hasLockList = null;

            // Always execute partititions in sequential order from 0 to N
            for (int i1 = 0, numberOfParitionsToSearch = startPartitionSearch ? numberOfPartitions : 1; i1 < numberOfParitionsToSearch && returnList == null; i1++)
            {

                IList keyListToUse = startPartitionSearch ? (IList)valueList[i1] : keyList;
                // The count is left at 0 when there is no search, because the result check below
                // tests !startPartitionSearch first.
                int keyListToUseCount = startPartitionSearch ? keyListToUse.Count : 0;

                if (!startPartitionSearch || keyListToUseCount > 0)
                {
                    ClientGetRequestSystemEvent getRequestMessage = new ClientGetRequestSystemEvent(keyListToUse,
                                                                                        ivBackingMap,
                                                                                        forUpdate,
                                                                                        requestSettings,
                                                                                        sessionTransactionType,
                                                                                        requestIsolationLevel);

                    setLoaderProperties(getRequestMessage);

                    // For client -> server messages, do not wait on the pin
                    int partitionForSearch = startPartition == -1 ? i1 : startPartition;

                    ClientTransactionContext useTransactionContext;
                    // Use a separate outbound transaction for a single get to a partition that is not
                    // part of the current transaction.
                    if (isEstablishInPartition || pinnedPartition == partitionForSearch || pinnedPartition == -1)
                    {
                        useTransactionContext = tranContext;
                    }
                    else
                    {
                        if (tranContextParallelGet == null)
                        {
                            // Created once per call and reused for every partition that is off the
                            // pin.
                            TxIDImpl parallelTxID = new TxIDImpl(txid.getSession(), txid, false);
                            ivTxCallback.beginParallel(parallelTxID);
                            tranContextParallelGet = ivTxCallback.getClientTransactionContext(parallelTxID);
                        }
                        useTransactionContext = tranContextParallelGet;
                    }

                    Response response = null;
                    try
                    {
                        response = ivTxCallback.mapGet(useTransactionContext, ivMapName, mapSetName, getRequestMessage, partitionForSearch, disableWaitToPin);
                    }
                    catch (RetryPrimaryException)
                    {
                        // The client was redirected to a replica for this getForUpdate/get_update_commit request but the replica raised an exception because the request is not valid there
                        // because only reads are valid on replicas. We should try again to get the right value back from the primary.
                        try
                        {
                            // A single retry that waits on the pin; if it throws again, response
                            // stays null and the cast below yields null.
                            response = ivTxCallback.mapGet(useTransactionContext, ivMapName, mapSetName, getRequestMessage, partitionForSearch, true);
                        }
                        catch (RetryPrimaryException)
                        {
                            // This should never happen. This exception means replicas can service GET_UPDATE_COMMIT requests.
                            if (Log.IsDebugEnabled)
                            {
                                Log.Debug("Remote Loader - Redirected request in loader from replica to primary failed again, internal error. " + txid);
                            }
                        }
                    }

                    ClientGetResponseSystemEvent getResponse = (ClientGetResponseSystemEvent)response;
                    IList<SerializationDomainInfo> ivDomainList = null;

                    if (getResponse.lockResult != null)
                    {
                        hasLockList = new List<bool>(getResponse.lockResult);
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug("Using lockResult {0}", Modify.ToString(getResponse.lockResult));
                        }
                    }
                    else if (requestExplicitLock != 0)
                    {
                        IList tempList = getResponse.dataList;
                        int dataListCount = tempList.Count;
                        hasLockList = new ArrayList(dataListCount);
                        // Without lock results from the server, a key counts as locked when a
                        // value came back for it.
                        for (int i = 0; i < dataListCount; i++)
                        {
                            hasLockList.Add(tempList[i] != LoaderConstants.KEY_NOT_FOUND);
                        }
                    }
                    else
                    {
                        hasLockList = getResponse.getDataList();
                        ivDomainList = getResponse.ivDomainOrDomainNameList;

                        // The domain list rides as one extra element at the end of the value list,
                        // so the list is one longer than the key list.
                        hasLockList.Add(ivDomainList);
                    }

                    // When one partition holds every requested key, its list is already in caller
                    // order and is returned as is.
                    if (!startPartitionSearch || numKeys == keyListToUseCount)
                    {
                        returnList = hasLockList;
                    }
                    else
                    {
                        // Note this operates from the end of the original list to
                        // the beginning which is most efficient.  We retain the original
                        // order by doing this as the 'fullMap.Put(key)' will move the
                        // key to the end.
                        for (int j = keyListToUseCount - 1; j >= 0; j--)
                        {
                            Object key = keyListToUse[j];
                            fullMap[key] = hasLockList[j];
                            if (ivDomainList != null)
                            {
                                kolDomainsMap[key] = ivDomainList[j];
                            }
                        }
                    }
                }
            } // End for loop

            // Rebuild the results in the order of the original key list
            if (returnList == null)
            {
                returnList = new List<Object>(numKeys);
                List<SerializationDomainInfo> orderedSerializationDomainList = null;
                if (kolDomainsMap != null)
                {
                    orderedSerializationDomainList = new List<SerializationDomainInfo>(numKeys);
                }

                // Example: keys {a,b,c} split as {a,c} and {b} come back in the order a, b, c. A
                // key missing from fullMap throws KeyNotFoundException.
                for (int i = 0; i < numKeys; i++)
                {
                    Object key = keyList[i];
                    returnList.Add(fullMap[key]);
                    // Sense we had the requestExplict behavior, fullMap is using hasLock which returns SerializationDomainInfo
                    // for an entry/value.  Since we now need to know if the hasLock was for the domain, 
                    // we need to create an ivDomainList at this ordered level ensure it matches the keyList passed in
                    if (orderedSerializationDomainList != null)
                    {
                        SerializationDomainInfo serializationDomainIndexedValue = null;
                        kolDomainsMap.TryGetValue(key, out serializationDomainIndexedValue);
                        orderedSerializationDomainList.Add(serializationDomainIndexedValue);
                    }
                }
                if (orderedSerializationDomainList != null)
                {
                    // As on the single-response path, the domain list is appended after the
                    // values.
                    returnList.Add(orderedSerializationDomainList);
                }
            }

            if (Log.IsExitEnabled)
            {
                Log.Exit("get (Remote Loader) (" + ivMapName + ") - for TxID: " + txid + " " + returnList.Count);
            }

            return returnList;
        }

        /// <summary>
        /// Send the LogSequence to the remote cache instance or backing store.
        ///  
        /// This is a call back method made by the session object responsible for a 
        /// local sessionTranId transaction instance at transaction commit (or rollback).
        /// 
        /// Each instance of this loader type corresponds to a specific name of map.  This
        /// method is called once for each and every map modified within the transaction 
        /// instance across all BackingMaps in the ObjectGrid instance.
        /// </summary>
        /// <param name="txid">the TxID instance representing a current transaction</param>
        /// <param name="sequence">the LogSequence instance (or bulk set of modifications)</param>
        public void batchUpdate(TxID txid, LogSequence sequence)
        {
            string request = "batchUpdate (Remote Loader)";

            if (Log.IsEntryEnabled)
            {
                Log.Entry(request + " (" + this.ivMapName + ") - batchupdate for TxID: " + txid);
            }

            Session session = txid.getSession();
            bool isCommitted = false;

            LogSequence origLogSequence = null;

            LogSequenceImpl seqImpl = sequence as LogSequenceImpl;

            // Sense 6.1.0.1, if it is a commit, use the client log sequence
            if (session.isCommitting())
            {
                origLogSequence = seqImpl.GetClientCommitLogSequence();
            }
            else
            {
                origLogSequence = seqImpl.GetClientFlushLogSequence();
                if (!session.isFlushing())
                {
                    isCommitted = true;
                }
            }

            // A sequence with nothing dirty needs no message and leaves the transaction unpinned.
            if (origLogSequence.isDirty() == false)
            {
                if (Log.IsExitEnabled)
                {
                    Log.Exit(request + " (" + this.ivMapName + ") - batchupdate for TxID: " + txid + " is not dirty");
                }
                return;
            }

            // 
            // At this point we should only have a dirty sequence for the target listener within an ObjectGrid instance
            LogSequence defaultLogSequence = origLogSequence;

            ClientTransactionContext tranContext = ivTxCallback.getClientTransactionContext(txid);

            // Check the partition manager to see if it is not partitioned.. if that is true then default to partition zero
            int writePartition = -1;
            if (numberOfPartitions == 1)
            {
                writePartition = 0;
            }

            // Defaults to partition zero, which is also used when a partitioned sequence has no
            // dirty partition.
            int writeInPartition = 0;

            if (writePartition != -1)
            {
                writeInPartition = writePartition;
            }
            else if (numberOfPartitions > 1)
            {
                // In the event that a getForUpdate occurred in another partition but we are non-dirty in that mode
                // we better make sure we pick the one with data and send that over as a default
                IList<LogSequence> logSequences = ivPartitionManager.partitionLogSequence(origLogSequence);
                int numPartitionsWithChanges = 0;
                for (int i = 0, logSequencesSize = logSequences.Count; i < logSequencesSize; i++)
                {
                    LogSequence inPartitionLogSequence = logSequences[i];
                    if (inPartitionLogSequence.isDirty())
                    {
                        writeInPartition = i;
                        numPartitionsWithChanges++;
                        defaultLogSequence = inPartitionLogSequence;

                        if (numPartitionsWithChanges > 1 || tranContext.moreThanOneTargetsInTran(mapSetName, i))
                        {
                            throw new MultiplePartitionWriteException("Read/Write or Pessimistic Read Transaction can only span a particular single Map Set, Partition Set and Replication set. This request included updates to more than one replication group member. Please verify the configured partitioning for ObjectGrid " + ivObjectGridName + " map " + ivMapName);
                        }
                    }
                }
            }

            // To not burden the upstream callers with multiple sequences, we will track enlisting in a partition
            // During the individual logsequence submits
            if (!tranContext.establishReadWriteTran(mapSetName, writeInPartition))
            {
                throw new MultiplePartitionWriteException("Read/Write or Pessimistic Read Transaction can only span a particular single Map Set, Partition Set and Replication set. This request included updates to more than one replication group member. Please verify the configured partitioning for ObjectGrid " + ivObjectGridName + " map " + ivMapName + ".  Currently pinned to mapset " + tranContext.ivPinnedMapSet + " and partition " + tranContext.ivPinnedPartition + ".  This change is for mapset " + mapSetName + " and partition " + writeInPartition);
            }
            // Buffered changes are sent later as one message at commit, which avoids splitting a
            // transaction across messages.
            if (!isCommitted)
            {
                tranContext.ivPendingReadWriteChanges = true;
                // Store the individual sequence for us in enlist so we will not need to send multiple messages in
                // the event that a partition is split etc.
                this.enlistLogSequence(tranContext, defaultLogSequence, writeInPartition);
            }
            else
            {

                try
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(request + " (" + this.ivMapName + ") - invoke map flush operation for TxID: " + txid);
                    }
                    // The flush reads its sequence and partition from the context; the finally
                    // block clears both even when the flush fails.
                    tranContext.ivMapFlushLogSequence = defaultLogSequence;
                    tranContext.ivMapFlushPartition = writeInPartition;

                    ivTxCallback.mapFlush(tranContext);

                    // Clear old values from the defaultLogSequence
                    ((LogSequenceImpl)defaultLogSequence).MarkWritten();

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(request + " (" + ivMapName + ") - successfully invoked map flush operation for TxID: " + txid);
                    }

                }
                catch (TransactionCallbackException ex)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(request + " (" + ivMapName + ") - encountered an exception while invoking map flush operation for TxID: " + txid);
                        Log.Debug(ex.ToString());
                    }

                    Exception ivException = ex.InnerException;
                    // An optimistic collision is rethrown unwrapped so callers can tell it apart;
                    // every other failure is wrapped.
                    if (ivException != null && ivException is OptimisticCollisionException)
                    {
                        if (Log.IsExitEnabled)
                        {
                            Log.Exit(request + " (" + ivMapName + ") - batchupdate for TxID: " + txid, ex);
                        }
                        throw ((OptimisticCollisionException)ivException);
                    }

                    if (Log.IsExitEnabled)
                    {
                        Log.Exit(request + " (" + ivMapName + ") - batchupdate for TxID: " + txid, ex);
                    }

                    // Anything else is considered as exception for Client Services.
                    throw new ClientServerLoaderException("Client Services - Map Flush exception encountered in transaction " + txid.ToString(), ex);
                }
                finally
                {
                    tranContext.ivMapFlushLogSequence = null;
                    tranContext.ivMapFlushPartition = -1;
                }
            }
            if (Log.IsExitEnabled)
            {
                Log.Exit(request + " (" + this.ivMapName + ") - batchupdate for TxID: " + txid);
            }
        }

        private void enlistLogSequence(ClientTransactionContext tranContext, LogSequence logSequence, int partitionOffset)
        {
            TxID txid = tranContext.ivTxID;
            if (Log.IsEntryEnabled)
            {
                Log.Entry("enlistLogSequence (Remote TCB) for " + logSequence.getMapName() + " in " + txid);
            }

            // The two lists run in parallel, and index i in each describes the same enlisted
            // change.
            IList<LogSequence> logSequencesList = tranContext.ivEnlistedLogSequences;
            ArrayList logSequencePartitionsList = tranContext.ivEnlistedPartitions;
            logSequencesList.Add(logSequence);
            logSequencePartitionsList.Add(partitionOffset);

            if (Log.IsExitEnabled)
            {
                Log.Exit("enlistLogSequence (Remote TCB) for " + logSequence.getMapName() + " in " + txid);
            }
        }

        /// <summary>
        /// Set the client identifier which identifies this ObjectGrid instance.
        /// The identifier is sent with each request made by this loader.
        /// </summary>
        /// <param name="clientID">the client identifier</param>
        public void setClientID(String clientID)
        {
            if (Log.IsDebugEnabled)
            {
                // Logs the identifier being replaced, not the new one.
                Log.Debug("Setting client ID " + this.ivClientID);
            }

            this.ivClientID = clientID;
        }

        private void setLoaderProperties(RequestSystemEvent requestMessage)
        {
            requestMessage.setMapName(ivMapName);
            requestMessage.setClientID(ivClientID);
        }

        internal void markTranContext(TxID txid, bool isDirty)
        {
            ClientTransactionContext tranContext = ivTxCallback.getClientTransactionContext(txid);
            // After the first operation, later requests in this transaction no longer count as the
            // initial read/write one.
            tranContext.ivIsInitialRWTranOperation = false;
            if (isDirty)
            {
                tranContext.ivPendingReadWriteChanges = true;
            }
        }

        internal void resetTranContext(TxID txid)
        {
            ClientTransactionContext tranContext = ivTxCallback.getClientTransactionContext(txid);

            tranContext.resetReadWriteTransaction();
        }
    }
}
