using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Map;
using IBM.VeltaNor.Caching.Security;
using IBM.Ws.Caching.Properties;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Security;
using IBM.Ws.Caching.Xio;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    internal class SessionImpl : Session
    {
        public const int ISOLATION_READ_UNCOMMITTED = SessionConstants.TRANSACTION_READ_UNCOMMITTED;
        public const int ISOLATION_READ_COMMITTED = SessionConstants.TRANSACTION_READ_COMMITTED;
        public const int ISOLATION_REPEATABLE_READ = SessionConstants.TRANSACTION_REPEATABLE_READ;
        public static class SessionAttribute
        {
            public const int SYSTEM_ACTIVITY_MODE = 0;
            public const int REMOTE_CLIENT = 3;
            public const int INTERNAL_SESSION = 4;
            public const int CLIENT_LOAD_SESSION = 7;
            public const int SECURITY_ENABLED = 8;
            public const int IGNORE_TCB_IS_EXTERNAL_SESSION = 11;
            public const int STATS_COUNT_AS_COMMIT_ON_ROLLBACK = 12;
            public const int POOLED_SESSION = 13;
            public const int TX_TIMEOUT_SET_LOCALLY = 14;
            public const int APPLY_MEMENTO_ON_SYNC_REPLICA = 15;
            public const int DISABLE_TX_TIMEOUT_TIMER = 16;
            public const int NUMBER_OF_SESSION_ATTRIBUTES = 17;
            public const int REMOTE_READ_ONLY = 18;
        }

        /// <summary>
        /// Default retry timeout: 30 seconds.
        /// </summary>
        public const long DEFAULT_RETRY_TIMEOUT = 30000;

        /// <summary>
        /// Indices of the attributes of the current transaction.
        /// </summary>
        private static class TransactionAttribute
        {
            public const int NO_WRITE_THROUGH = 0;
            /// <summary>
            /// Indicates that a flush is in progress.
            /// </summary>
            public const int FLUSH_ACTIVE = 1;
            /// <summary>
            /// Indicates that commit is active.
            /// </summary>
            public const int COMMIT_ACTIVE = 2;
            public const int TRAN_ACTIVE = 3;
            public const int ROLLBACK_ONLY =4;
            public const int TIMER_RUNNING = 5;
            /**
             * Indicates whether the transaction has timed out.
             * This attribute is not set as soon as the timeout occurs, but when the timeout
             * is next checked. If the transaction has already been marked rollback-only,
             * this attribute will never be set.
             */
            public const int TIMEOUT_OCCURRED = 6;
            public const int ROLLED_BACK = 7;
            public const int AFTER_COMPLETION_DONE = 8;
            public const int ROLLBACK_PENDING = 9;
            public const int REENTRANT_EXCEPTION = 10;
            public const int AUTO_COMMIT = 11;
            public const int BEFORE_COMMIT = 14;
            public const int MAP_WRITE_OPERATIONS_NOT_ALLOWED = 15;
            public const int XA_PREPARE_ACTIVE = 16;
            public const int XA_READONLY = 17;
            public const int NUMBER_OF_TRANSACTION_ATTRIBUTES = 18;
        }

        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Grid", "SessionImpl");
        /// <summary>
        /// The time after which commits are refused when the evaluation check is enabled.
        /// </summary>
        private DateTime expireTime;
        private static bool evaluationEnabled = false;
        private static bool commitDisabled = false;
        /// <summary>
        /// Thread-static: each thread has its own parent session, set and cleared around command
        /// execution.
        /// </summary>
        [ThreadStatic]
        private static SessionImpl parentCommandSessions;

        // The grid that owns this session.
        private ObjectGridImpl daddy;

        private bool isRemoteFlushEnabled;

        private TransactionCallback transactionCallback;

        private Dictionary<string, ObjectMapImpl> wpcMaps; // keyed by mapName

        private Object ivRollbackMutex;

        /// <summary>
        /// Default transaction timeout.
        /// </summary>
        private long defaultTxTimeout;
        private ICredentialGenerator ivCredGen;

        /**
         * Current credential for when authentication is active.
         */
        private Object ivCred;
        private StandaloneXDFSerializer cacheClientSerFactory;
        private String type;
        private long ivTxTimeout;

        /// <summary>
        /// The request retry timeout in milliseconds, -1 if not set on this session.
        /// </summary>
        private long requestRetryTimeout;

        private int ivTxIsolationLevel;

        private SessionSecurityContext ivSessSContext;

        /// <summary>
        /// Attributes of the session.
        /// </summary>
        private BitArray sessionAttributes;

        private LinkedHashSet<ObjectMap> dirtyMaps;

        private HashSet<ObjectMapImpl> usedMaps;

        private TransactionManager transactionManager;

        private int numberOfDirtyMaps;

        private TxIDImpl currentTxID;

        /// <summary>
        /// When markRollbackOnly() was called with an exception
        /// as an argument, it gets stored here.
        /// </summary>
        private System.Exception ivRollbackOnlyCause;

        private long ivTxExpirationTime;

        private long ivTxStartTime;


        /// <summary>
        /// Returns null for any code other than 1201 to 1204.
        /// </summary>
        public static String getOperationString(int operationType)
        {
            String opString = null;
            switch (operationType)
            {
                case SystemEventTypeCatalog.TX_COMMIT_OPERATION:
                    opString = "Commit Request";
                    break;
                case SystemEventTypeCatalog.TX_SESSIONFLUSH_OPERATION:
                    opString = "Flush Request";
                    break;
                case SystemEventTypeCatalog.TX_MAPFLUSH_OPERATION:
                    opString = "Map Flush Request";
                    break;
                case SystemEventTypeCatalog.TX_ROLLBACK_OPERATION:
                    opString = "Rollback Request";
                    break;
                default:
                    break;
            }
            return opString;
        }

        /// <summary>
        /// Current Thread that is calling session method. Used to detect reentrant session calls.
        /// </summary>
        private Thread ivInMapMethodThread;
        private int ivInMapMethodCount;

        /// <summary>
        /// Attributes of the current transaction.
        /// </summary>
        private BitArray transactionAttributes;

        private bool closed;

        /// <summary>
        /// Constructor.
        /// </summary>
        internal SessionImpl(ObjectGridImpl objectGrid)
            : base()
        {
            // NOTE: When adding more fields, you MUST also add the new fields into resetSessionAttributes() method below!
            DateTime now = DateTime.Now;
            this.expireTime = now.Add(TimeSpan.FromHours(8.0));
            this.ivRollbackMutex = new Object();
            this.type = "DEFAULT";
            this.requestRetryTimeout = -1L;
            this.ivTxIsolationLevel = -1;

            sessionAttributes = new BitArray(SessionAttribute.NUMBER_OF_SESSION_ATTRIBUTES);
            transactionAttributes = new BitArray(TransactionAttribute.NUMBER_OF_TRANSACTION_ATTRIBUTES);

            daddy = objectGrid;
            isRemoteFlushEnabled = objectGrid.isRemoteFlushEnabled();
            TransactionCallback cb = objectGrid.internalGetTransactionCallback(false);
            // The default callback is stored as null, so callback calls are skipped for grids
            // without their own callback (unless remote flush is enabled).
            transactionCallback = cb == ObjectGridImpl.defaultTransactionCallback ? null : cb;

            // The collection of WPCMaps accessed via this session.  The maps in this
            // collection will be affected by committing or rolling back a transaction
            // that uses this session.
            wpcMaps = new Dictionary<string, ObjectMapImpl>(4);

            dirtyMaps = new LinkedHashSet<ObjectMap>();

            usedMaps = new HashSet<ObjectMapImpl>();

            // The grid timeout is in seconds and is held in milliseconds. For example, 15 becomes
            // 15000.
            defaultTxTimeout = daddy.getTxTimeout() * 1000L;
            ivTxTimeout = defaultTxTimeout;
            this.ivTxIsolationLevel = objectGrid.getTxIsolation();
            this.transactionManager = objectGrid.getTransactionManager();
            setAttributesFromParentSession();
        }

        /// <summary>
        /// Return the transaction expiration or the expiration based on session/client config.
        /// </summary>
        /// <param name="clientProp"></param>
        /// <param name="requestStartTime">start time of the request in milliseconds</param>
        /// <returns>time in milliseconds at which the request expires</returns>
        public long getRequestExpiration(ClientProperties clientProp, long requestStartTime)
        {
            checkClosed();

            if (logger.IsTraceEnabled)
            {
                logger.Trace("getRequestExpiration: req start time {0}, req retry timeout {1}, client req timeout {2}",
                             requestStartTime, requestRetryTimeout, clientProp == null ? -1 : clientProp.RequestRetryTimeout);
            }

            // if retry timeout is set on the command then
            // we use it so long as it doesn't exceed the tx timeout
            long reqExpiration;

            // A retry timeout set on this session takes precedence over the client-wide one. It is
            // used only while it ends before the transaction expiry, or when there is no expiry
            // (0). Otherwise the code falls through to the transaction-based rules. Example: start
            // 1000, retry 5000 gives 6000. With ivTxExpirationTime 4000 the result is not 6000.
            if (requestRetryTimeout != -1L)
            {
                reqExpiration = requestStartTime + requestRetryTimeout;
                if ((ivTxExpirationTime == 0) || (reqExpiration < ivTxExpirationTime))
                {
                    return reqExpiration;
                }
            }
            else
            {
                // A null clientProp is treated like an unset client timeout (-1).
                long clientReqTimeout = (clientProp == null ? -1 : clientProp.RequestRetryTimeout);
                if (clientReqTimeout != -1L)
                {
                    long clientRequestExpirationTime = requestStartTime + clientReqTimeout;
                    if (logger.IsTraceEnabled)
                        logger.Trace("getRequestExpiration: clientRequestExpirationTime {0} ivTxExpirationTime {1}",
                                     clientRequestExpirationTime, ivTxExpirationTime);
                    if ((ivTxExpirationTime == 0) || (clientRequestExpirationTime < ivTxExpirationTime))
                    {
                        return clientRequestExpirationTime;
                    }
                }
            }
            if (logger.IsTraceEnabled)
                logger.Trace("getRequestExpiration: TX_TIMEOUT_SET_LOCALLY {0} daddy.isDefaultTxTimeout {1} ivTxExpirationTime {2} ivTxTimeout {3}",
                             sessionAttributes[SessionAttribute.TX_TIMEOUT_SET_LOCALLY], daddy.isDefaultTxTimeout(), ivTxExpirationTime, ivTxTimeout);

            // The transaction timeout bounds the request only if it was set by the application or
            // the grid timeout is not the default. Otherwise the 30-second default applies,
            // clipped to any earlier transaction expiry.
            bool txTimeoutLocallyOrDynamic = (sessionAttributes[SessionAttribute.TX_TIMEOUT_SET_LOCALLY] || !daddy.isDefaultTxTimeout());
            // A running transaction's absolute expiry is used before the relative ivTxTimeout. The
            // relative value is used only when no expiry was recorded at begin.
            if (ivTxExpirationTime > 0)
            {
                if (txTimeoutLocallyOrDynamic)
                {
                    return ivTxExpirationTime;
                }
            }
            else if (ivTxTimeout > 0)
            {
                if (txTimeoutLocallyOrDynamic)
                {
                    return requestStartTime + ivTxTimeout;
                }
            }
            // Example: start 1000 gives 31000. If the transaction expires at 20000, the function
            // returns 20000 instead.
            long defaultRequestTimeout = requestStartTime + DEFAULT_RETRY_TIMEOUT;
            if (logger.IsTraceEnabled)
                logger.Trace("getRequestExpiration: defaultRequestTimeout {0}", defaultRequestTimeout);
            if (ivTxExpirationTime > 0 && ivTxExpirationTime < defaultRequestTimeout)
            {
                return ivTxExpirationTime;
            }
            return defaultRequestTimeout;
        }

        /// <summary>
        /// Determine whether any flag is on in the session attributes.
        /// </summary>
        /// <param name="flags">boolean session attribute constants</param>
        /// <returns></returns>
        private bool isAnyFlags(params int[] flags)
        {
            // With no flags given, the result is false.
            bool retValue = false;
            foreach (int flag in flags)
            {
                retValue |= sessionAttributes[flag];
            }
            return retValue;
        }

        /// <summary>
        /// Determine whether all flags are on in the session attributes.
        /// </summary>
        /// <param name="flags">boolean session attribute constants</param>
        /// <returns>true if all flags are on, false otherwise.</returns>
        private bool isAllFlags(params int[] flags)
        {
            // With no flags given, the result is true.
            bool retValue = true;
            foreach (int flag in flags)
            {
                retValue &= sessionAttributes[flag];
                if (!retValue)
                    return false;
            }
            return retValue;
        }

        /// <summary>
        /// Start a transaction if one is not active.  Throws if a transaction IS active.
        /// </summary>
        private void startTransactionIfPossible(bool writeThrough, TxID tx, bool autoCommit, UUID uuid, byte[] byteArray)
        {
            // Nested transactions are refused. This check runs before any state is touched, so a
            // rejected begin leaves the current transaction as it was.
            if (transactionAttributes[TransactionAttribute.TRAN_ACTIVE])
            {
                throw new TransactionAlreadyActiveException("transaction already active, sub transactions not supported.");
            }
            // the following is for an edge case where the application tries to start a transaction after the grid has been destroyed.
            if (daddy.isDestroyed())
            {
                throw new System.InvalidOperationException("can not begin transaction after Grid is destroyed.");
            }

            if (!writeThrough)
                transactionAttributes[TransactionAttribute.NO_WRITE_THROUGH] = true;

            // With both uuid and byteArray given, none of these branches runs, and currentTxID
            // stays at its previous value.
            const bool NOT_ORPHANED = false;
            if (uuid == null && byteArray == null)
            {
                // If tx == null, then an alternate constructor is used to create a new Tx id.
                currentTxID = new TxIDImpl(this, tx, NOT_ORPHANED);
            }
            else if (uuid == null && byteArray != null)
            {
                currentTxID = new TxIDImpl(this, tx, byteArray, NOT_ORPHANED);
            }
            else if (byteArray == null && uuid != null)
            {
               currentTxID = new TxIDImpl(this, tx, uuid, NOT_ORPHANED);
            }
            // TRAN_ACTIVE is set before the callback's begin runs. If that callback throws, the
            // session still reports an active transaction.
            transactionAttributes[TransactionAttribute.TRAN_ACTIVE] = true;
            if (autoCommit)
                transactionAttributes[TransactionAttribute.AUTO_COMMIT] = true;
            
            currentTxID.setThread(Thread.CurrentThread);

            // With remote flush enabled, transactionCallback is called even though the constructor
            // sets it to null when the grid uses the default callback.
            if (isRemoteFlushEnabled || transactionCallback != null)
            {
                try
                {
                    transactionCallback.begin(currentTxID);
                }
                catch (TransactionCallbackException tce)
                {
                    throw new TransactionException(tce, false);
                }
                catch (Exception t)
                {
                    logger.WarnException(new MessageKey("GENERAL_EXCEPTION_WARNING_CWOBJ0006"), t);
                    throw new TransactionException(t, false);
                }
            }

            // Start the transaction timer if needed.
            ivTxExpirationTime = 0;
            ivTxStartTime = 0;
            if (ivTxTimeout > 0)
            {
                
                ivTxStartTime = XioDotNetUtils.currentTimeMillis();

                // Example: a 30 s timeout is held as 30000 ms. Starting at t=1000 gives an expiry
                // of 31000.
                ivTxExpirationTime = ivTxStartTime + ivTxTimeout;
                // An auto-commit transaction gets an expiry but no timer. Its timeout is seen only
                // through ivTxExpirationTime, for example in transactionTimedOut.
                if (!autoCommit && !sessionAttributes[SessionAttribute.DISABLE_TX_TIMEOUT_TIMER])
                {
                    transactionAttributes[TransactionAttribute.TIMER_RUNNING] = true;
                    transactionManager.timeableTransactionStarted(currentTxID, ivTxExpirationTime, ivTxTimeout,
                            sessionAttributes[SessionAttribute.SYSTEM_ACTIVITY_MODE]);
                }
            }
            // Transactions without a running timer are registered with the transaction manager here.
            if (ivTxExpirationTime == 0 || autoCommit || (sessionAttributes[SessionAttribute.DISABLE_TX_TIMEOUT_TIMER]))
                transactionManager.transactionStarted(currentTxID);
        }

        /// <summary>
        /// Set all attributes back to defaults (the same as a new session).
        /// </summary>
        private void resetTransaction(ObjectMapImpl[] objectMaps)
        {
            checkClosed();

            if (logger.IsEntryEnabled)
                logger.Entry("resetTransaction: identity '{0}' # DirtMaps '{1}' DirtyMaps '{2}'", 
                    identity(), numberOfDirtyMaps, Modify.ToString(objectMaps));
            // If the caller's array is shorter than the dirty count, it is rebuilt. Otherwise the
            // reset loop below would index past its end when maps became dirty after the array was
            // taken.
            if (objectMaps.Length < numberOfDirtyMaps)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("resetTransaction: wrong number of ObjectMaps passed '{0}' is < '{1}'",
                        objectMaps.Length, numberOfDirtyMaps);
                objectMaps = getDirtyObjectMaps();
                if (logger.IsDebugEnabled)
                    logger.Debug("resetTransaction: new ObjectMap array is '{0}'", Modify.ToString(objectMaps));
            }

            // Reset all attributes and values for the dirty MapImpls.
            if (numberOfDirtyMaps > 0)
            {
                // Only the first numberOfDirtyMaps entries are reset. Any extra entries in a
                // longer array are left alone.
                for (int i = 0; i < numberOfDirtyMaps; i++)
                {
                    objectMaps[i].reset();
                    if (logger.IsDebugEnabled)
                        logger.Debug("resetTransaction: reset objectmap '{0}'", objectMaps[i].getName());
                }

                lock (dirtyMaps)
                {
                    dirtyMaps.Clear();
                    numberOfDirtyMaps = 0;
                }
            }
            
            // Clear the transaction timing.
            ivTxExpirationTime = 0;
            ivTxStartTime = 0;

            // ROLLED_BACK is cleared under the rollback mutex so that it pairs with the
            // check-and-set in rollbackPMapChanges. SetAll below then clears the rest under the
            // session lock.
            lock (ivRollbackMutex)
            {
                transactionAttributes[TransactionAttribute.ROLLED_BACK] = false;
            }

            lock (this)
            {
                transactionAttributes.SetAll(false);
                ivRollbackOnlyCause = null;
            }

            TxIDImpl curTxID = currentTxID;
            if (curTxID != null)
            {
                // The thread is detached from the transaction ID before the reference is dropped,
                // because another holder of that ID may still read it.
                curTxID.setThread(null);
            }

            currentTxID = null;

            if (logger.IsExitEnabled)
                logger.Exit("resetTransaction: # dirty maps = '{0}'", 
                    numberOfDirtyMaps);
        }

        /// <summary>
        /// Begin a transaction with write-through disabled.
        /// </summary>
        public void beginNoWriteThrough()
        {
            checkClosed();
            startTransactionIfPossible(false, null, false, null, null);
        }


        public void markMapDirty(ObjectMapImpl map)
        {
            checkClosed();
            // The separate counter is kept in step with the set under the same lock.
            // getDirtyObjectMaps sizes its array from the counter, so a duplicate add must not
            // increment it.
            lock (dirtyMaps)
            {
                if (!dirtyMaps.Contains(map))
                {
                    dirtyMaps.Add(map);
                    numberOfDirtyMaps++;
                }
            }
        }


        public ObjectMap getMap(String cacheName)
        {
            return internalGetMap(cacheName, true, false);
        }

        public ObjectMap internalGetMap(String cacheName, bool failIfMissing, bool noPessimisticLockOnRead)
        {
            checkClosed();
            if (logger.IsEntryEnabled)
                logger.Entry("internalGetMap: cachename = '{0}'", cacheName);
            ObjectMap resultMap = null;
            ObjectMapImpl map = null;
            // TryGetValue leaves map null when the name is not cached, and the code below then
            // looks it up from the grid.
            wpcMaps.TryGetValue(cacheName, out map);
            BaseMap baseMap = null;
            bool isMapCreated = false;
            if (map != null)
            {
                baseMap = map.baseMap;
                // A dynamic map whose backing map was destroyed is dropped from the cache and
                // looked up again. If this transaction had already written to it, the transaction
                // is made rollback-only, because those writes cannot all reach the new map.
                if (baseMap.isDynamic() && baseMap.isDestroyed())
                {
                    if (isDirty(map))
                    {
                        try
                        {
                            this.markRollbackOnly(new System.InvalidOperationException("The underlying BackingMap changed " + "in midtransaction so not all changes will be reflected in the map, retry the transaction"));
                        }
                        catch (NoActiveTransactionException)
                        {
                            // A dirty map without an active transaction is reported as an
                            // inconsistent state, not as the missing-transaction error.
                            throw new System.InvalidOperationException("Transaction was not active, but there was a dirty map");
                        }
                    }
                    resultMap = null;
                    map = null;
                    baseMap = null;
                    wpcMaps.Remove(cacheName);
                }
            }

            {
                if (map == null)
                {
                    if (baseMap == null)
                    {
                        // force BackingMaps to be auto-plugged when a transaction is started
                        baseMap = (BaseMap)daddy.getMap(cacheName, this, true, true);
                    }

                    // The grid can still return null for an unknown name. failIfMissing chooses
                    // between throwing and returning null.
                    if (baseMap == null)
                    {
                        if (failIfMissing)
                        {
                            if (logger.IsExitEnabled)
                                logger.Exit("internalGetMap: fail since missing");
                            throw new UndefinedMapException("Map " + cacheName + " was not found");
                        }
                        else
                        {
                            if (logger.IsExitEnabled)
                                logger.Exit("internalGetMap: null");
                            return null;
                        }
                    }
                    else
                    {
                        map = new ObjectMapImpl(this, baseMap);
                        wpcMaps[cacheName] = map;
                        isMapCreated = true;
                    }
                }
                resultMap = map;

                // Even if we just created the map, we keep track of it if the
                // session is pooled.
                if (sessionAttributes[SessionAttribute.POOLED_SESSION])
                {
                    usedMaps.Add(map);
                    if (!noPessimisticLockOnRead && !isMapCreated &&
                        ivTxIsolationLevel != SessionConstants.TRANSACTION_REPEATABLE_READ)
                    {
                        map.setTransactionIsolationLevel(ivTxIsolationLevel);
                    }
                }

                // Reads that must not take pessimistic locks switch the map's isolation level.
                if (noPessimisticLockOnRead)
                {
                    // This runs after the pooled-session step and so overrides any level set
                    // there.
                    map.setTransactionIsolationLevel(2);
                }

                if (logger.IsExitEnabled)
                    logger.Exit("internalGetMap");

                return resultMap;
            }
        }

        /// <summary>
        /// Internal utility method to retrieve the identity of the object.
        /// </summary>
        /// <returns>The identity string of the object.</returns>
        public String identity()
        {
            // This is built from the type name and hash code, not from any transaction state, so
            // it is usable even after close.
            return this.GetType().Name + "@" + this.GetHashCode();
        }

        /// <summary>
        /// Begin a transaction.
        /// </summary>
        public void begin()
        {
            checkClosed();

            if (logger.IsEntryEnabled)
                logger.Entry("begin: identity = '{0}'", identity());
            startTransactionIfPossible(true, null, false, null, null);
            if (logger.IsExitEnabled)
                logger.Exit("begin: identity = '{0}'", identity());
        }

        /// <summary>
        /// Begin a transaction with a transaction ID.
        /// </summary>
        /// <param name="uuid"></param>
        public void begin(UUID uuid)
        {
            checkClosed();
            if (logger.IsEntryEnabled)
                logger.Entry("begin(uuid) " + identity() + " for " + uuid);
            startTransactionIfPossible(true, null, false, uuid, null);
            if (logger.IsExitEnabled)
                logger.Exit("begin(uuid) " + identity() + " for " + uuid);
        }

        /// <summary>
        /// Set the transaction state to autocommit=true.
        /// </summary>
        private void beginAutoCommit()
        {

            if (logger.IsEntryEnabled)
                logger.Entry("beginAutoCommit: identity = '{0}'", identity());
            startTransactionIfPossible(true, null, true, null, null);
            if (logger.IsExitEnabled)
                logger.Exit("beginAutoCommit: identity = '{0}'", identity());
        }

        /// <summary>
        /// Disable the timer that tracks the transaction time out.
        /// </summary>
        /// <returns>true if a rollback was already pending, false otherwise</returns>
        public bool disableTimerForTxTimeout(TxID targetTxID, bool commit)
        {
            checkClosed();

            // The expiry is captured before the timer check may clear it. The transaction manager
            // is then told to end the same timeable entry that was registered at begin.
            long startedTimer = -1;
            bool optmisticCollisionOccurredEarlier = false;

            lock (this)
            {
                // Check the transaction timeout.  An expired transaction
                // is marked rollback-only.

                startedTimer = ivTxExpirationTime; // track if we were using a timeable transaction
                if (transactionAttributes[TransactionAttribute.TIMER_RUNNING])
                {
                    transactionAttributes[TransactionAttribute.TIMER_RUNNING] = false;
                    long current = XioDotNetUtils.currentTimeMillis();
                    // An expired timer at completion makes the transaction rollback-only with a
                    // timeout cause, so commit fails on the check below.
                    if (current >= ivTxExpirationTime)
                    {
                        String startEndInfo = getTimeoutInfo(ivTxStartTime, ivTxExpirationTime);
                        if (startEndInfo.Length > 0)
                        {
                            startEndInfo = ". " + startEndInfo;
                        }
                        String timedOutTxID = currentTxID.ToString();
                        markRollbackOnly(new TransactionTimeoutException
                            ("Maximum time limit " + ivTxTimeout + "ms for transaction exceeded for " + timedOutTxID + startEndInfo, timedOutTxID), true);
                    }
                    else
                    {
                        // Clearing the expiry means later timeout checks in this transaction treat
                        // it as having no deadline.
                        ivTxExpirationTime = 0;
                        ivTxStartTime = 0;
                    }
                }

                if (transactionAttributes[TransactionAttribute.ROLLBACK_PENDING] || transactionAttributes[TransactionAttribute.ROLLBACK_ONLY])
                    optmisticCollisionOccurredEarlier = true;

            }//end lock(this)

            // The conditions mirror startTransactionIfPossible: a timer was started only when
            // there was an expiry, the transaction was not auto-commit, and the timer was not
            // disabled. Any other transaction was registered through transactionStarted.
            if ((startedTimer > 0) && !transactionAttributes[TransactionAttribute.AUTO_COMMIT] && !sessionAttributes[SessionAttribute.DISABLE_TX_TIMEOUT_TIMER])
            {
                // if we had started the timer, tell the transaction manager that the
                // transaction has ended so it can stop managing its timer
                transactionManager.timeableTransactionEnded(targetTxID, commit, startedTimer);
            }
            else {
                // otherwise just tell the transaction manager the transaction has ended
                transactionManager.transactionEnded(targetTxID, commit);
            }
            // The pending flag is read inside the lock, so it reflects rollback requests made
            // before the timer was stopped.
            return (optmisticCollisionOccurredEarlier);
        }

        /// <summary>
        /// Commit a transaction to the DataGrid, including all maps in the grid.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void commit()
        {
            if (logger.IsEntryEnabled)
                logger.Entry("commit: Curr TxID = '{0}', session = '{1}'",
                        (currentTxID == null ? "null" : currentTxID.ToString()), this.identity());
            checkClosed();
            if (!transactionAttributes[TransactionAttribute.TRAN_ACTIVE])
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("commit: throwing NoActiveTransactionException, identity = '{0}'",
                        identity());
                throw new NoActiveTransactionException();
            }
            TransactionException te = null;
            bool committedLocally = false;
            ObjectMapImpl[] objectMaps = null;
            try
            {
                SerializationInfoCacheImpl sii = daddy.getSerializationInfoCache();
                // Metadata epoch setup runs only once per grid: when the epoch is still unset
                // (-1), copy-to-bytes is on, the grid type is 2, and no other initialisation is in
                // progress.
                if (sii != null && sii.getGridMDEpoch() == -1L
                    && daddy.isCopyToBytesEnabled()
                    && daddy.getObjectGridType() == ObjectGridConstants.CLIENT
                    && (!sii.isInitializing()))
                {
                    sii.initializeMetadataEpoch(daddy.getActivationType(), -1L);
                }
                // The timer is stopped before anything else in commit, so a timeout cannot fire
                // part-way through the flush.
                bool optmisticCollisionOccurredEarlier = disableTimerForTxTimeout(currentTxID, true);

                if (evaluationEnabled)
                {
                    if (!isCommitDisabled())
                    {
                        // Once the expiry time passes, the static flag turns commit off for every
                        // session in the process, not just this one.
                        if (DateTime.Now >= expireTime)
                        {
                            setCommitDisabled();
                            throw new TransactionException("Transaction Rollback - Caused by transaction attempting to commit after the evaluation version has expired", true);
                        }
                    }
                    else
                        throw new TransactionException("Transaction Rollback - Caused by transaction attempting to commit after the evaluation version has expired", true);
                }

                if (optmisticCollisionOccurredEarlier)
                {// a rollback is already pending for this transaction
                    throw new TransactionException("Transaction was previously marked as rollback only", ivRollbackOnlyCause, true);
                }

                // COMMIT_ACTIVE must be set before internalFlush. It makes maps flush in commit
                // mode, and it suppresses the separate remote-callback flush.
                transactionAttributes[TransactionAttribute.COMMIT_ACTIVE] = true;
                objectMaps = internalFlush();
                // Map writes are blocked only after the flush has pushed all changes. From here
                // on, map operations are limited to reads.
                transactionAttributes[TransactionAttribute.MAP_WRITE_OPERATIONS_NOT_ALLOWED] = true;
                // The loop bound is the live dirty count, not the array length. It relies on
                // internalFlush returning an array that covers every dirty map.
                for (int i = 0; i < numberOfDirtyMaps; i++)
                {
                    ObjectMapImpl objectMap = objectMaps[i];
                    objectMap.getLastSequence(); //just causes the memento for hops information to be created
                }
                bool isInternal = sessionAttributes[SessionAttribute.INTERNAL_SESSION];
                if (isRemoteFlushEnabled || (transactionCallback != null && !isInternal))
                {
                    // The dirty maps may have changed during the callback, so refresh the array if needed.
                    try
                    {
                        transactionCallback.commit(currentTxID);
                    }
                    catch (TransactionCallbackException)
                    {
                        throw;
                    }
                    catch (Exception t)
                    {
                        logger.WarnException(new MessageKey("GENERAL_EXCEPTION_WARNING_CWOBJ0006"), t);
                        throw new TransactionCallbackException(t);
                    }
                    finally
                    {
                        // Callback commit may dirty further maps. The array is refreshed so that
                        // afterCompletion and rollback see all of them.
                        if (!isRemoteFlushEnabled && objectMaps.Length < numberOfDirtyMaps)
                        {
                            objectMaps = getDirtyObjectMaps();
                        }
                    }
                }

                // Rollback is not run once this point is reached. Any later failure is handled
                // only in the finally block.
                committedLocally = true; // no more changes, so rollback delta shouldn't be needed

                transactionAttributes[TransactionAttribute.COMMIT_ACTIVE] = false;
            }
            catch (System.Exception t)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("commit handling an exception for grid {0}, {1} '{2}'", daddy.getName(), t.GetType(), t.Message);
                // The failure may have happened before internalFlush returned, so the maps are
                // gathered here.
                if (objectMaps == null)
                {
                    objectMaps = getDirtyObjectMaps();
                }
                if (t is RemoteOptimisticCollisionException)
                {
                    RemoteOptimisticCollisionException rte = (RemoteOptimisticCollisionException)t;
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug(rte.dumpSelf());
                    }
                }
                else
                {
                    // a missing key on a client grid is reported to the base map of each map
                    System.Collections.Generic.KeyNotFoundException inner =
                        XioDotNetUtils.GetException<KeyNotFoundException>(t);
                    // Missing-key failures are passed on to each map's base map only for client
                    // grids (type 2) with write-through on, and only for maps that have a last
                    // sequence.
                    if (inner != null
                        && daddy.getObjectGridType() == ObjectGridConstants.CLIENT
                        && !transactionAttributes[TransactionAttribute.NO_WRITE_THROUGH])
                    {
                        foreach (ObjectMapImpl m in objectMaps)
                        {
                            LogSequence lastSeq = m.getLastSequence();
                            if (lastSeq != null)
                            {
                                m.baseMap.handleKeyNotFoundFailure(this, lastSeq, inner, true);
                            }
                        }
                    }
                }
                // Any exception from the rollback itself still propagates. It is logged as a first
                // failure and skips the return of te.
                bool completedCleanup = false;
                try
                {
                    if (objectMaps == null)
                    {
                        objectMaps = getDirtyObjectMaps();
                    }
                    te = rollbackPMapChanges(objectMaps, t);
                    completedCleanup = true;
                }
                finally
                {
                    if (!completedCleanup)
                    {
                        logger.FirstFail("commit: unexpected exception caught '{0}' {1}", t.GetType(), t.Message);
                    }
                }
            }
            finally
            {
                // A local commit is recorded as one-phase on the transaction ID before
                // afterCompletion runs.
                if (committedLocally)
                {
                    currentTxID.setXaOp(XAOperation.ONEPHASE);
                }
                try
                {
                    // afterCompletion runs before resetTransaction because it needs currentTxID
                    // and the dirty maps, which the reset clears. Its exceptions are logged and do
                    // not hide the commit outcome.
                    afterCompletion(objectMaps, committedLocally);
                }
                catch (Exception ex)
                {
                    logger.WarnException(new MessageKey("IGNORING_UNEXPECTED_EXCEPTION_CWOBJ0002"), ex);
                    if (logger.IsDebugEnabled)
                        logger.Debug("commit: ignoring afterCompletion exception -'{0} {1}', session = '{2}'",
                            ex.GetType(), ex.Message, "Session [" + daddy.getDomainName() + ":" + daddy.getName() + ":" + daddy.getMapSetName() + "]");
                }
                if (logger.IsDebugEnabled)
                    logger.Debug("commit: '{0}', session = '{1}'",
                        (te == null ? "successful" : "failed"), identity());

                // The transaction is always reset, whether the commit succeeded or failed. The
                // rollback exception is thrown only after the reset, so the session can be reused.
                resetTransaction(objectMaps);

                if (te != null)
                    throw te;
            }

            if (logger.IsExitEnabled)
                logger.Exit("commit");
        }

        /// <summary>
        /// Notify the base map of each ObjectMap that the transaction has completed.
        /// Runs only once per transaction.
        /// </summary>
        /// <param name="objectMaps"></param>
        /// <param name="committed">boolean indicating that commit process is complete</param>
        private void afterCompletion(ObjectMapImpl[] objectMaps, bool committed)
        {
            // The flag is tested and set under the lock, so base maps get at most one completion
            // notification per transaction, even when commit and rollback paths both reach here.
            lock (this)
            {
                if (transactionAttributes[TransactionAttribute.AFTER_COMPLETION_DONE])
                {
                    return;
                }
                else
                {
                    transactionAttributes[TransactionAttribute.AFTER_COMPLETION_DONE] = true;
                }
            }
            if (logger.IsDebugEnabled)
                logger.Debug("SessionImpl.afterCompletion(committed=" + committed + ") transaction type=" + type);
            if (objectMaps.Length < numberOfDirtyMaps)
            {
                objectMaps = this.getDirtyObjectMaps();
            }
            {
                int i = 0;
                int length = objectMaps.Length;
                for (; i < length; i++)
                {
                    ObjectMapImpl objectMap = objectMaps[i];
                    BaseMap baseMap = null;
                    // seq is never assigned, so base maps always receive a null sequence here.
                    LogSequenceImpl seq = null;
                    baseMap = objectMap.baseMap;
                    if (baseMap != null)
                    {
                        baseMap.afterCompletion(this, currentTxID, seq,
                                committed);
                    }
                }
            }
        }

        private TransactionException rollbackPMapChanges(ObjectMapImpl[] objectMaps, Exception t)
        {
            TransactionException te = null;

            if (t != null)
            {
                te = new TransactionException("rolling back transaction, see caused by exception",
                        t, true);
            }

            // Writes are blocked first, so no map operation adds changes while they are being
            // undone.
            transactionAttributes[TransactionAttribute.MAP_WRITE_OPERATIONS_NOT_ALLOWED] = true;

            lock (ivRollbackMutex)
            {
                // When another thread is inside a map method, rollback is deferred. mapPostInvoke
                // sees ROLLBACK_PENDING and performs it on that thread.
                if (ivInMapMethodCount > 0)
                {
                    // Do not allow another thread that passed mapPreInvoke to rollback while
                    // another thread is calling a method on the session.
                    transactionAttributes[TransactionAttribute.ROLLBACK_PENDING] = true;
                    // No need to log a message.  We will throw exception from mapPostInvoke() if
                    // this thread is currently in mapPostInvoke()
                }
                else if (!transactionAttributes[TransactionAttribute.ROLLED_BACK])
                {
                    if (logger.IsEntryEnabled)
                    {
                        if (te != null)
                        {
                            logger.Entry("rollbackPMapChanges: for '{0}', exception/reason = '{1} {2}'",
                                currentTxID, te.GetType(), te.Message);
                        }
                        else
                        {
                            logger.Entry("rollbackPMapChanges: for '{0}'",
                                currentTxID);
                        }
                    }


                    transactionAttributes[TransactionAttribute.ROLLED_BACK] = true;

                    // Reset ivRollbackPending flag
                    if (transactionAttributes[TransactionAttribute.ROLLBACK_PENDING])
                    {
                        transactionAttributes[TransactionAttribute.ROLLBACK_PENDING] = false;
                    }

                    // flushed is always true, so every map's sequence is undone.
                    bool flushed = true;
                    // Delegate the work of undo to the Backing Maps.
                    for (int i = 0, length = objectMaps.Length; i < length; i++)
                    {
                        ObjectMapImpl objectMap = objectMaps[i];
                        // Each map is undone independently. A failure on one map does not stop the
                        // others.
                        try
                        {
                            LogSequenceImpl seq = objectMap.getRollbackSequence();
                            BaseMap baseMap = objectMap.baseMap;
                            if (flushed)
                            {
                                baseMap.undoApplyPMap(currentTxID, seq);
                            }
                        }
                        catch (Exception t2)
                        {
                            // Nothing more can be done at this point, so the exception is ignored.
                            if (logger.IsDebugEnabled)
                                logger.Debug("rollbackPMapChanges: Ignoring caught exception '{0} {1}'",
                                    t2.GetType(), t2.Message);
                        }
                    }
                    if (isRemoteFlushEnabled || (transactionCallback != null && !sessionAttributes[SessionAttribute.INTERNAL_SESSION]))
                    {
                        Exception ignoreMe = null;
                        try
                        {
                            // A failure in the callback's rollback is only traced, so the local
                            // undo still counts as done.
                            transactionCallback.rollback(currentTxID);
                        }
                        catch (Exception t2)
                        {
                            ignoreMe = t2;
                        }
                        if (ignoreMe != null)
                        {
                            if (logger.IsDebugEnabled)
                                logger.Debug("rollbackPMapChanges: TCB rollback failed. Exception caught '{0} {1}'",
                                    ignoreMe.GetType(), ignoreMe.Message);
                        }
                    }
                    if (logger.IsExitEnabled)
                    {
                        if (te != null)
                        {
                            logger.Exit("rollbackPMapChanges: for '{0}', returning exception = '{1} {2}'",
                                currentTxID, te.GetType(), te.Message);
                        }
                        else
                        {
                            logger.Exit("rollbackPMapChanges: for '{0}'",
                                currentTxID);
                        }
                    }
                }
            }
            // te is non-null only when a cause was passed in. A deferred (pending) rollback
            // returns the same te without undoing anything.
            return te;
        }

        /// <summary>
        /// The following call can throw these types of exception:
        ///   transaction has timed out,
        ///   this session is already running on another thread.
        ///
        /// Records the calling thread and reports whether a transaction is already active.
        /// </summary>
        /// <param name="currentThread"></param>
        /// <returns>true if a transaction was already active, false otherwise.</returns>
        public bool checkTransactionActiveAndBeginIfNeeded(Thread currentThread)
        {
            checkClosed();

            lock (this)
            {
                bool tranwasAlreadyActive = transactionAttributes[TransactionAttribute.TRAN_ACTIVE];
                // The calling thread is counted as inside a map method, and the count allows
                // nested calls from that thread. A different thread is rejected, unless the reason
                // to report is a transaction timeout.
                if (currentThread != null)
                {
                    if (ivInMapMethodCount == 0)
                    {
                        ivInMapMethodThread = currentThread;
                        ivInMapMethodCount = 1;
                    }
                    else if (ReferenceEquals(currentThread, ivInMapMethodThread))
                    {
                        ivInMapMethodCount++;
                    }
                    else
                    {
                        // A second thread is told about a timeout in preference to the reentrancy
                        // error. The timeout is also recorded as rollback-only here.
                        if (transactionAttributes[TransactionAttribute.TIMER_RUNNING])
                        {
                            long current = XioDotNetUtils.currentTimeMillis();
                            if (current >= ivTxExpirationTime)
                            {
                                transactionAttributes[TransactionAttribute.TIMER_RUNNING] = false;
                                // We need to timeout the transaction.
                                String timedOutTxID = currentTxID.ToString();

                                String startEndInfo = getTimeoutInfo(ivTxStartTime, ivTxExpirationTime);
                                if (startEndInfo.Length > 0)
                                {
                                    startEndInfo = ". " + startEndInfo;
                                }

                                TransactionTimeoutException te = new TransactionTimeoutException("Maximum time limit " + ivTxTimeout + "ms for transaction exceeded for " + timedOutTxID + startEndInfo, timedOutTxID);

                                markRollbackOnly(te, true);
                                throw te;
                            }
                            // REENTRANT_EXCEPTION tells the paired mapPostInvoke not to decrement
                            // the count, because this call never incremented it.
                            transactionAttributes[TransactionAttribute.REENTRANT_EXCEPTION] = true;
                            throw new NotReentrantException("More than single thread trying to use same Session concurrently");
                        }
                        else if (transactionAttributes[TransactionAttribute.TIMEOUT_OCCURRED])
                        {
                            // When TIMEOUT_OCCURRED is set, the cause was stored as a
                            // TransactionTimeoutException by markRollbackOnly(te, true).
                            throw ivRollbackOnlyCause as TransactionTimeoutException;
                        }
                        transactionAttributes[TransactionAttribute.REENTRANT_EXCEPTION] = true;
                        throw new NotReentrantException("More than single thread trying to use same Session concurrently");
                    }
                }

                // Throw transaction timeout exception if necessary
                if (transactionAttributes[TransactionAttribute.TIMER_RUNNING])
                {
                    long current = XioDotNetUtils.currentTimeMillis();
                    if (current >= ivTxExpirationTime)
                    {
                        String timedOutTxID = currentTxID.ToString();

                        String startEndInfo = getTimeoutInfo(ivTxStartTime, ivTxExpirationTime);
                        if (startEndInfo.Length > 0)
                        {
                            startEndInfo = ". " + startEndInfo;
                        }

                        TransactionTimeoutException te = new TransactionTimeoutException("Maximum time limit " + ivTxTimeout + "ms for transaction exceeded for " + timedOutTxID + startEndInfo, timedOutTxID);

                        transactionAttributes[TransactionAttribute.TIMER_RUNNING] = false;
                        markRollbackOnly(te, true);
                        throw te;
                    }
                }
                else if (transactionAttributes[TransactionAttribute.TIMEOUT_OCCURRED])
                {
                    throw ivRollbackOnlyCause as TransactionTimeoutException;
                }
                bool returnValue = true;
                if (!tranwasAlreadyActive)
                    returnValue = false;
                return returnValue;
            }
        }

        /// <summary>
        /// Determine if a transaction is currently active.
        /// </summary>
        /// <returns>returns true if transaction is active, false otherwise.</returns>
        public bool isTransactionActive()
        {
            checkClosed();
            return transactionAttributes[TransactionAttribute.TRAN_ACTIVE];
        }

        /// <summary>
        /// Determine if a transaction is rolling back.
        /// </summary>
        /// <returns>true if rollback is pending, false otherwise.</returns>
        public bool isRollbackPending()
        {
            checkClosed();
            return transactionAttributes[TransactionAttribute.ROLLBACK_PENDING];
        }

        /// <summary>
        /// Determine if an operation should be permitted during a commit process.
        /// </summary>
        /// <param name="writing">boolean indicating whether an operation is writing to an
        ///                     objectMap or reading from an ObjectMap.</param>
        /// <returns>true if the operation is allowed, false otherwise.</returns>
        public bool isOperationPermittedDuringCommit(bool writing)
        {
            // Reads remain allowed once writes are blocked, but no operation is allowed after
            // afterCompletion has run.
            return (!writing || !transactionAttributes[TransactionAttribute.MAP_WRITE_OPERATIONS_NOT_ALLOWED]) && (!transactionAttributes[TransactionAttribute.AFTER_COMPLETION_DONE]);
        }

        /// <summary>
        /// Roll back a transaction.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void rollback()
        {
            if (logger.IsEntryEnabled)
                logger.Entry("rollback");
            checkClosed();
            ObjectMapImpl[] objectMaps = null;
            try
            {
                // makeCleanForRollbackOnly throws NoActiveTransactionException when no transaction
                // is active. In that case ROLLED_BACK is false and nothing is reset.
                objectMaps = makeCleanForRollbackOnly(currentTxID);
            }
            finally
            {
                bool rolledBack = transactionAttributes[TransactionAttribute.ROLLED_BACK];
                // Reset all attributes and dirty objectMaps.
                if (rolledBack)
                {
                    if (objectMaps == null)
                    {
                        objectMaps = getDirtyObjectMaps();
                    }
                    resetTransaction(objectMaps);
                }
            }
            if (logger.IsExitEnabled)
                logger.Exit("rollback");
        }

        /// <summary>
        /// Undo the changes of the current transaction and run the after-completion processing.
        /// </summary>
        /// <param name="targetTx">The transaction to roll back.</param>
        /// <returns>the dirty ObjectMaps of the transaction</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public ObjectMapImpl[] makeCleanForRollbackOnly(TxID targetTx)
        {

            if (logger.IsEntryEnabled)
                logger.Entry("makeCleanForRollbackOnly: {0} session={1}", targetTx, this.identity());
            checkClosed();
            if (!transactionAttributes[TransactionAttribute.TRAN_ACTIVE])
            {
                throw new NoActiveTransactionException();
            }
            ObjectMapImpl[] objectMaps = this.getDirtyObjectMaps();
            try
            {
                try
                {
                    // The return value is not used. Stopping the timer here still ends the
                    // transaction's registration with the transaction manager.
                    bool optmisticCollisionOccurredEarlier = disableTimerForTxTimeout(targetTx, false);
                    rollbackPMapChanges(objectMaps, null);
                }
                catch (System.Exception t)
                {
                    throw new TransactionException(t, true);
                }
            }
            finally
            {
                bool rolledBack = transactionAttributes[TransactionAttribute.ROLLED_BACK];
                // afterCompletion is skipped when the rollback was deferred to another thread, so
                // that thread reports completion itself.
                if (rolledBack)
                {
                    try
                    {
                        afterCompletion(objectMaps, false);
                    }
                    catch (System.Exception ex)
                    {
                        if (logger.IsDebugEnabled)
                            logger.FirstFail("makeCleanForRollbackOnly:  Session " + this
                                                + ", ObjectMaps " + Modify.ToString(objectMaps)
                                                + "; ignoring afterCompletion exception " + ex.GetType()
                                                + ", " + ex.Message);
                    }
                }
            }
            if (logger.IsExitEnabled)
                logger.Exit("makeCleanForRollbackOnly");
            return objectMaps;
        }

        /// <summary>
        /// Determine if the currently active transaction is write-through enabled.
        /// </summary>
        /// <returns>true if write-through is enabled, false otherwise.</returns>
        public bool isWriteThroughEnabled()
        {
            checkClosed();
            return !transactionAttributes[TransactionAttribute.NO_WRITE_THROUGH];
        }

        /// <summary>
        /// Determine if a transaction is currently running in autocommit mode.
        /// </summary>
        /// <returns>true if a transaction is active and in autocommit=true mode, false otherwise.</returns>
        public bool isAutoCommit()
        {
            checkClosed();
            return transactionAttributes[TransactionAttribute.AUTO_COMMIT];
        }

        /// <summary>
        /// Flush changes to the physical map.
        /// </summary>
        public void flush()
        {
            if (logger.IsEntryEnabled)
                logger.Entry("flush");
            checkClosed();
            if (!transactionAttributes[TransactionAttribute.TRAN_ACTIVE])
            {
                throw new NoActiveTransactionException();
            }
            try
            {
                internalFlush();
            }
            catch (ReadOnlyException re)
            {
                throw new TransactionException(re, false);
            }
            if (logger.IsExitEnabled)
                logger.Exit("flush");
        }

        /// <summary>
        /// Flush changes and apply the delta to the physical maps.
        /// </summary>
        /// <returns>All dirty maps are returned to the caller.</returns>
        private ObjectMapImpl[] internalFlush()
        {

            transactionAttributes[TransactionAttribute.FLUSH_ACTIVE] = true;
            ObjectMapImpl[] objectMaps = getDirtyObjectMaps();
            int curNumberOfDirtyMaps = this.numberOfDirtyMaps;
            try
            {
                // This check comes before any map is flushed, so it can trigger only if another
                // thread dirtied a map between the two statements above.
                if (this.numberOfDirtyMaps > curNumberOfDirtyMaps)
                {
                    objectMaps = getDirtyObjectMaps();
                    curNumberOfDirtyMaps = this.numberOfDirtyMaps;
                }
                // Flushing one map can dirty others. The bound is re-read each pass and the array
                // is refreshed whenever the count grows, so newly dirty maps are flushed in the
                // same call.
                for (int i = 0; i < numberOfDirtyMaps; i++)
                {
                    ObjectMapImpl objMap = objectMaps[i];
                    // Maps flush in final mode during commit or XA prepare, and in interim mode on
                    // a plain flush().
                    objMap.internalFlush(this.currentTxID, transactionAttributes[TransactionAttribute.COMMIT_ACTIVE]
                            || transactionAttributes[TransactionAttribute.XA_PREPARE_ACTIVE]);
                    if (this.numberOfDirtyMaps > curNumberOfDirtyMaps)
                    {
                        objectMaps = getDirtyObjectMaps();
                        curNumberOfDirtyMaps = this.numberOfDirtyMaps;
                    }
                }

                // With remote flush enabled, the remote transaction callback is flushed
                // unless a commit is active or write-through is disabled.
                if (isRemoteFlushEnabled && !transactionAttributes[TransactionAttribute.COMMIT_ACTIVE] && !transactionAttributes[TransactionAttribute.NO_WRITE_THROUGH])
                {
                    // The remote flush is skipped during commit, because commit hands over to the
                    // callback's commit.
                    RemoteTransactionCallback rcb = transactionCallback as RemoteTransactionCallback;
                    rcb.flush(currentTxID);
                }

                return objectMaps;
            }
            catch (ReadOnlyException re)
            {
                throw;
            }
            catch (RemoteOptimisticCollisionException rte)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("internalFlush: Exception caught '{0}'", rte.dumpSelf());
                OptimisticCollisionException oe = rte.getOptimisticCollisionException();
                lock (this)
                {
                    this.markRollbackOnly(oe, false);
                }
                // The second argument is true only when the transaction is no longer active.
                throw new TransactionException(oe, !transactionAttributes[TransactionAttribute.TRAN_ACTIVE]);
            }
            catch (OptimisticCollisionException oe)
            {
                lock (this)
                {
                    this.markRollbackOnly(oe, false);
                }
                throw new TransactionException(oe, !transactionAttributes[TransactionAttribute.TRAN_ACTIVE]);
            }
            catch (System.Exception t)
            {
                throw new TransactionException(t, !transactionAttributes[TransactionAttribute.TRAN_ACTIVE]);
            }
            finally
            {
                // FLUSH_ACTIVE is cleared on every exit path. isFlushing reports false after a
                // failed flush.
                transactionAttributes[TransactionAttribute.FLUSH_ACTIVE] = false;
            }
        }

        /// <summary>
        /// Place the transaction in rollback-only mode.  The only allowed operation after
        /// this is rollback.
        /// </summary>
        /// <param name="t"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void markRollbackOnly(Exception t)
        {
            checkClosed();
            if (!transactionAttributes[TransactionAttribute.TRAN_ACTIVE])
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("markRollbackOnly: throwing NoActiveTransactionException");

                throw new NoActiveTransactionException("markRollbackOnly must be called while there is an active transaction.");

            }
            markRollbackOnly(t, false);
        }

        /// <summary>
        /// Marks the transaction as read-only.
        /// </summary>
        public void markTranReadOnly()
        {
            transactionAttributes[TransactionAttribute.XA_READONLY] = true;
        }

        private void markRollbackOnly(Exception t, bool isTransactionTimeout)
        {
            // The first cause wins. Later calls while already rollback-only neither replace the
            // cause nor set TIMEOUT_OCCURRED.
            if (!transactionAttributes[TransactionAttribute.ROLLBACK_ONLY])
            {
                if (isTransactionTimeout)
                {
                    transactionAttributes[TransactionAttribute.TIMEOUT_OCCURRED] = true;
                }
                transactionAttributes[TransactionAttribute.ROLLBACK_ONLY] = true;
                ivRollbackOnlyCause = t;
            }
        }

        /// <summary>
        /// Get the reference to the ObjectGrid configured for the within this client / container.
        /// </summary>
        /// <returns>An ObjectGrid instance.</returns>
        public ObjectGrid getObjectGrid()
        {
            checkClosed();
            return daddy;
        }

        /// <summary>
        /// Get the Transaction ID.
        /// </summary>
        /// <returns>returns the TxID object if the transaction is active.</returns>
        public TxID getTxID()
        {
            checkClosed();
            if (!transactionAttributes[TransactionAttribute.TRAN_ACTIVE])
            {
                throw new NoActiveTransactionException();
            }
            return currentTxID;
        }

        /// <summary>
        /// This method is useful for those cases where the transaction callback wants to know whether there is a current
        /// transaction or not.
        /// </summary>
        public TxID internalGetTxID()
        {
            checkClosed();
            if (!transactionAttributes[TransactionAttribute.TRAN_ACTIVE])
            {
                return null;
            }
            return currentTxID;
        }

        /// <summary>
        /// Sets the transaction isolation level.
        /// </summary>
        /// <param name="txIsolationLevel">the transaction isolation level.</param>
        /// <exception cref="System.InvalidOperationException">if maps have already been used in the transaction before
        ///             the call to this method</exception>
        public void setTransactionIsolation(int txIsolationLevel)
        {
            checkClosed();
            // An unchanged level returns before validation and before the dirty-map check, so it
            // never throws.
            if (ivTxIsolationLevel == txIsolationLevel)
                return;
            ObjectGridConfigurationImpl.validateTxIsolation(txIsolationLevel);
            // The level is fixed once any map has been written in the current transaction.
            if (dirtyMaps.Count > 0)
            {
                throw new System.InvalidOperationException("Transaction isolation can not be altered " + "after maps have been used in the current transaction");
            }
            this.ivTxIsolationLevel = txIsolationLevel;
            bool usingPool = sessionAttributes[SessionAttribute.POOLED_SESSION];
            int numberUsedMaps = usingPool ? usedMaps.Count : wpcMaps.Count;
            if (numberUsedMaps != 0)
            {
                // Pooled sessions update only the maps used since the session was taken from the
                // pool. Other sessions update every cached map.
                foreach (ObjectMapImpl mi in (usingPool ? (IEnumerable<ObjectMapImpl>)usedMaps : wpcMaps.Values))
                {
                    mi.setTransactionIsolationLevel(txIsolationLevel);
                }
            }
        }

        /// <summary>
        /// Gets the transaction isolation level
        /// </summary>
        /// <returns>the transaction isolation level</returns>
        public int getTransactionIsolation()
        {
            checkClosed();
            return ivTxIsolationLevel;
        }

        /// <summary>
        /// Get the current transactionID used for XAResource interface.
        /// </summary>
        /// <returns></returns>
        public UUID getUUID()
        {
            checkClosed();
            if (!transactionAttributes[TransactionAttribute.TRAN_ACTIVE])
            {
                throw new NoActiveTransactionException();
            }
            return currentTxID.getCurrentID();
        }

        /// <summary>
        /// Determine if a map in in the dirty map list.
        /// </summary>
        /// <param name="dm"></param>
        /// <returns></returns>
        public bool isDirty(ObjectMapImpl dm)
        {
            checkClosed();
            return (dirtyMaps.Contains(dm));
        }

        /// <summary>
        /// Setter method to set transaction type
        /// </summary>
        /// <param name="tranType">: String</param>
        public void setTransactionType(String tranType)
        {
            checkClosed();
            if (tranType == null)
            {
                throw new ArgumentException("Transaction type cannot be null.");
            }
            this.type = tranType;
        }

        /// <summary>
        /// Getter method to return the transaction type
        /// </summary>
        /// <returns>transaction type</returns>
        public string getTransactionType()
        {
            checkClosed();
            return type;
        }
        /// <summary>
        /// Determine if a flush operation is in progress.
        /// </summary>
        /// <returns></returns>
        public bool isFlushing()
        {
            checkClosed();
            return transactionAttributes[TransactionAttribute.FLUSH_ACTIVE];
        }

        /// <summary>
        /// Determine if a commit operation is in progress.
        /// </summary>
        /// <returns></returns>
        public bool isCommitting()
        {
            checkClosed();
            return transactionAttributes[TransactionAttribute.COMMIT_ACTIVE];
        }

        /// <summary>
        /// Determine if the transaction was marked for rollback.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool isMarkedRollbackOnly()
        {
            checkClosed();
            return transactionAttributes[TransactionAttribute.ROLLBACK_ONLY];
        }

        /// <summary>
        /// Set the transaction timeout in seconds.  0 means no timeout.
        /// </summary>
        /// <param name="timeout">The transaction timeout in seconds.  Must not be negative.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// Thrown when negative timeout is given.
        /// </exception>
        public void setTransactionTimeout(int timeout)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("setTransactionTimeout {0}", timeout);
            checkClosed();
            if (timeout < 0)
            {
                throw new System.ArgumentOutOfRangeException("timeout argument must be >= 0.");
            }
            // Stored in milliseconds. For example, 30 becomes 30000. The new value affects only
            // transactions begun afterwards.
            this.ivTxTimeout = timeout * 1000L;
        }


        /// <summary>
        /// Record that the transaction timeout was set by the external application.
        /// </summary>
        public void indicateTransactionTimeoutWasSetByExternalApplication()
        {
            sessionAttributes[SessionAttribute.TX_TIMEOUT_SET_LOCALLY] = true;
        }

        /// <summary>
        /// Get the transaction timeout.
        /// </summary>
        /// <returns>current transaction timeout in seconds</returns>
        public int getTransactionTimeout()
        {
            checkClosed();
            // Integer division truncates. For example, 1500 ms reads back as 1.
            return (int)(ivTxTimeout / 1000);
        }

        /// <summary>
        /// Get the transaction expiration
        /// </summary>
        /// <returns>expiration time for the transaction.  0 means no expiration time.</returns>
        public long getTransactionExpiration()
        {
            checkClosed();
            return ivTxExpirationTime;
        }

        /// <summary>
        /// Get the transaction start
        /// </summary>
        /// <returns>start time for the transaction.  0 means the transaction expiration is not being managed</returns>
        public long getTransactionStartTime()
        {

            checkClosed();
            return ivTxStartTime;
        }




        // PUBLIC METHODS FOR INTERNAL PRE- and POST- map method invocation
        public bool mapPreInvoke(Thread currentThread)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("mapPreInvoke");

            checkClosed();

            // With no active transaction, each map call runs in its own auto-commit transaction,
            // which mapPostInvoke commits.
            bool beganAutoCommit = !checkTransactionActiveAndBeginIfNeeded(currentThread);

            if (beganAutoCommit)
            {
                // if there is no transaction for this method,
                // begin the transaction in auto-commit mode.
                beginAutoCommit();
            }
            else {
                // current transaction is active.  Set currentThread in TxIDImpl.
                TxIDImpl txid = currentTxID;
                if (txid != null) {
                    txid.setThread(currentThread);
                }
            }

            if (logger.IsExitEnabled)
                logger.Exit("mapPreInvoke {0}", beganAutoCommit);

            return beganAutoCommit;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void mapPostInvoke()
        {
            if (logger.IsEntryEnabled)
                logger.Entry("mapPostInvoke");

            checkClosed();

            Exception rollbackOnlyCause = null;
            bool rollbackPending = false;

            // This pairs with a rejected mapPreInvoke from another thread. The flag is cleared,
            // and the count and timeout checks are skipped.
            if (transactionAttributes[TransactionAttribute.REENTRANT_EXCEPTION])
            {
                transactionAttributes[TransactionAttribute.REENTRANT_EXCEPTION] = false;
            }
            else
            {
                if (ivInMapMethodCount > 0)
                {
                    ivInMapMethodCount--;
                    if (ivInMapMethodCount == 0)
                    {
                        ivInMapMethodThread = null;
                    }
                }

                // Check transaction timeout.  That will cause an exception
                // and the transaction will be rolled back below.
                if (transactionAttributes[TransactionAttribute.TIMER_RUNNING])
                {
                    long current = XioDotNetUtils.currentTimeMillis();
                    if (current >= ivTxExpirationTime)
                    {

                        transactionAttributes[TransactionAttribute.TIMER_RUNNING] = false;

                        // We need to timeout the transaction.
                        String timedOutTxID = currentTxID.ToString();

                        String startEndInfo = getTimeoutInfo(ivTxStartTime, ivTxExpirationTime);
                        if (startEndInfo.Length > 0)
                        {
                            startEndInfo = ". " + startEndInfo;
                        }

                        TransactionTimeoutException te = new TransactionTimeoutException("Maximum time limit " + ivTxTimeout + "ms for transaction exceeded for " + timedOutTxID + startEndInfo, timedOutTxID);

                        // Enable rollback-only.
                        markRollbackOnly(te, true);
                    }
                }

                // ROLLBACK_PENDING is checked before TIMEOUT_OCCURRED. A rollback deferred by
                // another thread is performed here and reported as such.
                if (transactionAttributes[TransactionAttribute.ROLLBACK_PENDING])
                {
                    rollbackPending = true;
                    rollbackOnlyCause = ivRollbackOnlyCause;
                }
                else if (transactionAttributes[TransactionAttribute.TIMEOUT_OCCURRED])
                {
                    rollbackOnlyCause = ivRollbackOnlyCause;
                }
            }

            if (rollbackPending)
            {
                try
                {
                    rollback();
                }
                catch (NoActiveTransactionException te)
                {
                    logger.FirstFail("mapPostInvoke: Caught exception: " + te.ToString());
                }
                throw new TransactionException("transaction rolled backed by another thread",
                        rollbackOnlyCause, true);
            }

            // An auto-commit transaction that became rollback-only is rolled back completely, with
            // no commit attempt.
            if (transactionAttributes[TransactionAttribute.AUTO_COMMIT] && ivRollbackOnlyCause != null)
            {
                rollbackOnlyCause = ivRollbackOnlyCause;
                rollback();
                throw new TransactionException("transaction marked rollback only, see caused by exception",
                        rollbackOnlyCause, true);
            }

            // In an explicit transaction, changes are undone but the transaction stays active
            // (false flag). The application is still expected to call rollback.
            if (rollbackOnlyCause != null)
            {
                makeCleanForRollbackOnly(currentTxID);
                throw new TransactionException("transaction marked rollback only, see caused by exception",
                        rollbackOnlyCause, false);
            }

            // This is where the auto commit occurs
            if (ivInMapMethodCount == 0 &&
                    transactionAttributes[TransactionAttribute.AUTO_COMMIT] &&
                    !transactionAttributes[TransactionAttribute.COMMIT_ACTIVE] &&
                    !transactionAttributes[TransactionAttribute.BEFORE_COMMIT])
            {
                commit();
            }

            if (logger.IsExitEnabled)
                logger.Exit("mapPostInvoke");
        }

        /// <summary>
        /// Determine if the transaction corresponding to the txid passed in has
        /// already timed out (based on the current time in milliseconds).
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool transactionTimedOut(TxID targetTxID)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("transactionTimedOut: {0}", targetTxID);
            checkClosed();
            bool txTimedOut = false;
            // A timeout check for a transaction that is not current is ignored, because that
            // transaction has already completed.
            if (currentTxID != null && currentTxID.Equals(targetTxID))
            {
                // Only the current transaction can time out; otherwise it has already completed.
                if (transactionAttributes[TransactionAttribute.TIMER_RUNNING])
                {
                    long current = XioDotNetUtils.currentTimeMillis();
                    if (current >= ivTxExpirationTime)
                    {
                        txTimedOut = true;
                        transactionAttributes[TransactionAttribute.TIMER_RUNNING] = false;
                        String timedOutTxID = targetTxID.ToString();

                        String startEndInfo = getTimeoutInfo(ivTxStartTime, ivTxExpirationTime);
                        if (startEndInfo.Length > 0)
                        {
                            startEndInfo = ". " + startEndInfo;
                        }

                        markRollbackOnly(new TransactionTimeoutException
                            ("Maximum time limit " + ivTxTimeout + "ms for transaction exceeded for " + timedOutTxID + startEndInfo, timedOutTxID), true);

                    }
                }
                else if ((ivTxExpirationTime != 0) && (!transactionAttributes[TransactionAttribute.AUTO_COMMIT]))
                {
                    txTimedOut = true;
                }
            }
            else if (logger.IsDebugEnabled)
                logger.Debug("transactionTimedOut: transaction already completed, timeout avoided - " + targetTxID);

            if (logger.IsExitEnabled)
                logger.Exit("transactionTimedOut {0}", txTimedOut);
            return txTimedOut;
        }


        /// <summary>
        /// Get a string representation of the start and end request timings (i.e. when the transaction was
        /// started and when it is expected to time out).  Also calculate an approximate duration.
        /// </summary>
        public static String getTimeoutInfo(long reqStarted, long reqExpiry)
        {
            // Times are milliseconds since the Unix epoch, so this formats the time of day counted
            // from that epoch, with no time-zone conversion. For example, reqStarted 3723004 is
            // shown as 01h:02m:03s:004ms.
            DateTime epoc = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
            DateTime reqStartTime = epoc.AddMilliseconds(reqStarted);
            DateTime reqEndTime = epoc.AddMilliseconds(reqExpiry);


            string timeInfo = "";
            // Returns an empty string when either time is unset (zero or below) or the range runs
            // backwards, so callers prepend ". " only when the length is above zero.
            if (reqStarted <= 0 || reqExpiry <= 0 || reqStarted > reqExpiry)
            {
                return timeInfo;
            }

            string timeStarted = String.Format("{0:D2}h:{1:D2}m:{2:D2}s:{3:D3}ms",
                 reqStartTime.Hour,
                 reqStartTime.Minute,
                 reqStartTime.Second,
                 reqStartTime.Millisecond);

            string timeEnded = String.Format("{0:D2}h:{1:D2}m:{2:D2}s:{3:D3}ms",
                reqEndTime.Hour,
                reqEndTime.Minute,
                reqEndTime.Second,
                reqEndTime.Millisecond);
            // Adding 500 before the integer division rounds to the nearest second. For example,
            // 1499 ms gives 1 second and 1500 ms gives 2 seconds.
            long reqtime = (reqExpiry - reqStarted + 500) / 1000;
            // The "s" is left off only when the rounded duration is exactly 1, so 0 seconds still
            // reads "seconds".
            timeInfo = "The request started at about " + timeStarted + " and timed-out at about " + timeEnded + " or about " + reqtime + " second" + (reqtime != 1 ? "s" : "");
            return timeInfo;
        }

        /// <summary>
        /// Determine if the current transaction has
        /// already timed out (based on the current time in milliseconds).
        /// </summary>
        public bool transactionTimedOut()
        {
            checkClosed();
            return transactionTimedOut(currentTxID);
        }


        /// <summary>
        /// Check if the transaction is rollback-only due to timeout.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void throwExceptionIfTimedOut()
        {
            if (transactionAttributes[TransactionAttribute.TIMEOUT_OCCURRED])
            {
                throw new TransactionException("transaction marked rollback only, see caused by exception",
                        ivRollbackOnlyCause, false);
            }
        }


        /// <summary>
        /// Internal -- returns the security context the client sent, if needed/available.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public SessionSecurityContext getSessionSecurityContext()
        {
            checkClosed();
            // Returns null when the session has neither a generator nor a credential. The context
            // is created once and reused afterwards.
            if (ivCredGen == null && ivCred == null)
            {
                return null;
            }
            if (ivSessSContext == null)
            {
                ivSessSContext = new SessionSecurityContext();
                regenCredential();
            }
            return ivSessSContext;
        }

        /// <summary>
        /// Internal -- gets the credential generator of this session.
        /// </summary>
        /// <returns>returns ivCredGen (credential generator) object</returns>
        public ICredentialGenerator getCredGenerator()
        {
            return ivCredGen;
        }

        /// <summary>
        /// Gets the current credential.
        /// </summary>
        /// <returns></returns>
        public Object getCredential()
        {
            checkClosed();
            return ivCred;
        }

        /// <summary>
        /// 
        /// Internal
        /// 
        /// Replace the credential of this session.
        /// </summary>
        /// <param name="cred"></param>
        public void setCredential(Object cred)
        {
            checkClosed();
            this.ivCred = cred;
        }

        /// <summary>
        /// Regenerate the credential from the credential generator.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void regenCredential()
        {
            checkClosed();
            try
            {
                // An existing credential, for example one set through setCredential, is kept. The
                // generator is asked only when there is none.
                if (ivCred == null)
                {
                    ivCred = ivCredGen.Credential;
                }
                ivSessSContext.setCredGen(ivCredGen);

                if (daddy.getTransportType() == XsTransportType.XIO)
                {
                    if (cacheClientSerFactory == null)
                    {
                        cacheClientSerFactory = SerializerFactory.createStandaloneXDFSerializer();
                    }
                    XDFSerializedValue xsv = cacheClientSerFactory.serializeAndGetMetadata(ivCred);
                    byte[] credentialBytes = xsv.getSerializedBytes();
                    // An empty serialized credential is not stored, but its descriptor is always
                    // stored.
                    if (credentialBytes != null && credentialBytes.Length > 0)
                    {
                        ivSessSContext.setCredential(credentialBytes);
                    }
                    ivSessSContext.setCredentialSerializedDescriptor(xsv.getSerializedDescriptor());
                }
                // Any single sign-on token is cleared, so the context carries only the new
                // credential.
                ivSessSContext.setSSOToken(null);

            }
            catch (CannotGenerateCredentialException e)
            {
                logger.FirstFail("regenCredential: Caught exception: " + e.ToString());
                throw new GridException(e);
            }
            catch (System.Exception t)
            {
                logger.FirstFail("regenCredential: Caught exception: " + t.ToString());
                logger.WarnException(new MessageKey("GENERAL_EXCEPTION_WARNING_CWOBJ0006"), t);
                throw new GridException(t);
            }
        }


        /// <summary>
        /// Mark the underlying transaction rollback-only if it is still active and
        /// throw a TransactionException, unless it runs in autocommit mode;
        /// otherwise throw a GridException with the nested exception.
        /// </summary>
        /// <param name="t"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void unexpectedThrowable(Exception t)
        {
            checkClosed();
            if (transactionAttributes[TransactionAttribute.TRAN_ACTIVE])
            {
                markRollbackOnly(t, false);
                // In auto-commit mode the exception is left to the caller, and mapPostInvoke rolls
                // the transaction back because a cause is now recorded.
                if (transactionAttributes[TransactionAttribute.AUTO_COMMIT])
                {
                    // The exception is either thrown from a pre/post method or
                    // a commit method in an autocommit mode.
                    return;
                }
                else
                {
                    logger.FirstFail("unexpectedThrowable: An exception occurred while attempting to process a transaction: " + t.ToString());
                    throw new TransactionException("transaction marked rollback only, see caused by exception", t, false);
                }
            }
            else
            {
                logger.FirstFail("unexpectedThrowable: An exception occurred while attempting to process a transaction: " + t.ToString());
                throw new GridException("see caused by exception", t);
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        static void setCommitDisabled()
        {
            commitDisabled = true;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        static bool isCommitDisabled()
        {
            return commitDisabled;
        }

        /// <summary>
        /// Return all the objectMaps that are dirty during the current transaction.
        /// </summary>
        /// <returns>dirty objectMaps in the current transaction</returns>
        public ObjectMapImpl[] getDirtyObjectMaps()
        {
            checkClosed();
            int length = 0;
            lock (dirtyMaps)
            {
                // The array is sized from the counter under the same lock that guards additions,
                // so the count and the contents match.
                ObjectMapImpl[] objectMaps = new ObjectMapImpl[numberOfDirtyMaps];
                foreach (ObjectMapImpl dm in dirtyMaps.Values)
                {
                    objectMaps[length++] = dm;
                }
                return objectMaps;
            }
        }

        /// <summary>
        /// Indicate whether all objectMaps are internal.
        /// </summary>
        /// <param name="maps">the objectMaps to check</param>
        /// <returns>True, if all objectMaps are internal, else False</returns>
        public bool isAllInternalMaps(ObjectMapImpl[] maps)
        {
            checkClosed();
            int size = maps.Length;
            // An empty array counts as not all internal.
            if (size == 0)
            {
                return false;
            }
            for (int i = 0; i < size; i++)
            {
                if (!maps[i].baseMap.isInternal())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        ///  Enable the indicated session attribute.
        /// </summary>
        /// <param name="attributeToEnable">the SessionAttribute to be enabled.</param>
        public void setSessionAttribute(int attributeToEnable)
        {
            checkClosed();
            sessionAttributes[attributeToEnable] = true;
        }

        /// <summary>
        /// Determine whether the indicated session attribute is enabled.
        /// </summary>
        /// <param name="sessionAttribute">the SessionAttribute to check.</param>
        /// <returns>true if the attribute is enabled, false otherwise.</returns>
        public bool isSessionAttributeSet(int sessionAttribute)
        {
            checkClosed();
            return ((bool)sessionAttributes[sessionAttribute]);
        }

        /// <summary>
        ///  Disable the indicated session attribute.
        /// </summary>
        /// <param name="attributeToDisable">the SessionAttribute to be disabled.</param>
        public void unsetSessionAttribute(int attributeToDisable)
        {
            checkClosed();
            sessionAttributes[attributeToDisable] = false;
        }

        /// <summary>
        /// Reset session attributes after the transaction completes or the session times out.
        /// </summary>
        internal void resetSessionAttributes()
        {
            // Each new SessionImpl object has these attributes/defaults.  If modified, a pooled session
            // has this restored when returned to caller.
            // see SessionImpl constructor for default settings.
            if (logger.IsEntryEnabled)
                logger.Entry("resetSessionAttributes");
            // Clearing everything also clears POOLED_SESSION. reOpen sets it again.
            sessionAttributes.SetAll(false);
            ivCredGen = null;
            ivCred = null;
            ivSessSContext = null;
            type = "DEFAULT";
            ivTxTimeout = defaultTxTimeout;
            ivTxIsolationLevel = daddy.getTxIsolation();
            this.requestRetryTimeout = -1L;
            int numberUsedMaps = usedMaps.Count;
            // Pooled sessions reset only the maps they used. Otherwise every cached map is reset.
            if (numberUsedMaps != 0)
            {
                foreach (ObjectMapImpl mi in usedMaps)
                {
                    mi.resetMapAttributes();
                }
                usedMaps.Clear();
            }
            else if (wpcMaps.Count > 0)
            {
                numberUsedMaps = wpcMaps.Count;
                foreach (ObjectMapImpl mi in wpcMaps.Values)
                {
                    mi.resetMapAttributes();
                }
            }
            if (logger.IsExitEnabled)
                logger.Exit("resetSessionAttributes");
        }

        /// <summary>
        /// Used to set authentication attributes after the session is obtained.
        /// </summary>
        /// <param name="credGen">the credential generator to use</param>
        internal void setSecurityAttributes(ICredentialGenerator credGen)
        {
            checkClosed();
            sessionAttributes[SessionAttribute.SECURITY_ENABLED] = true;
            ivCredGen = credGen;
        }

        /// <summary>
        /// Sets the request retry timeout to the specified timeout. <br />
        /// You can set the request retry timeout value to disable the retry timeout configuration for a command.
        /// </summary>
        /// <param name="requestRetryTimeout">the new request retry time out to
        ///                             use, time in milliseconds.</param>
        public void setRequestRetryTimeout(long requestRetryTimeout)
        {
            checkClosed();
            this.requestRetryTimeout = requestRetryTimeout;
        }

        /// <summary>
        /// Returns the Request Retry Timeout associated with this Session. <br />
        /// The retryTimeout value is the time in milliseconds that the ObjectGrid client retries any
        /// command failures that are associated with a data grid server ending or membership.  A network connection
        /// failure between the client and server can also cause a retry.  Global and
        /// per-session values can be configured.  The value you use for a command
        /// overrides the global or session value.
        /// </summary>
        /// <returns>the request retry timeout for this Session</returns>
        public long getRequestRetryTimeout()
        {
            checkClosed();
            return requestRetryTimeout;
        }

        public static void setCommandParentSession(SessionImpl session)
        {
            // The slot is thread-static, so the parent session is seen only by sessions
            // constructed or reopened on the same thread.
            parentCommandSessions = session;
        }

        public static void unsetCommandParentSession()
        {
            parentCommandSessions = null;
        }

        public static SessionImpl getCommandParentSession()
        {
            return parentCommandSessions;
        }



        /// <summary>
        /// Close the session, which returns the session to a pool if the ObjectGrid was configured to do so.
        /// </summary>
        /// <remarks>
        /// All sessions retrieved through the ObjectGrid interface should be closed by the caller to reduce the
        /// memory usage on the server.  If this method is not called for every session, the memory usage will
        /// not be as efficient.
        /// </remarks>
        public void close()
        {
            // close may be called without completing the transaction, so a closed check is not done here.
            if (logger.IsEntryEnabled)
                logger.Entry("close(): session = '{0}'",
                    this.identity());
            try
            {
                // A second close does nothing.
                if (!closed)
                {
                    // An active transaction is rolled back before the session counts as closed.
                    // Only the branch without an active transaction passes the session to
                    // pushClosedSession.
                    if (isTransactionActive())
                    {
                        // The application closed the session with an active transaction;
                        // roll the transaction back.
                        try
                        {
                            rollback();
                        }
                        catch (NoActiveTransactionException)
                        {
                            // ignore -- the transaction is already completed.
                        }
                        catch (TransactionException e)
                        {
                            throw new GridException(e);
                        }
                        finally
                        {
                            closed = true;
                        }
                    }
                    else {
                        closed = true;
                        daddy.pushClosedSession(this);
                    }
                }
            }
            finally
            {
                if (logger.IsExitEnabled)
                    logger.Exit("close(): session = '{0}'",
                        this.identity());
            }
        }


        public bool isClosed()
        {
            return this.closed;
        }


        internal bool setAttributesFromParentSession()
        {
            SessionImpl parentSession = getCommandParentSession();
            // Attributes are inherited only from a parent on the same grid. Only
            // CLIENT_LOAD_SESSION is copied.
            if (parentSession != null && ReferenceEquals(parentSession.daddy, daddy)) // handle same grid only
            {
                if (parentSession.isSessionAttributeSet(SessionAttribute.CLIENT_LOAD_SESSION))
                {
                    setSessionAttribute(SessionAttribute.CLIENT_LOAD_SESSION);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public void reOpen()
        {
            if (logger.IsEntryEnabled)
                logger.Entry("reOpen");
            // The reopened session is always marked pooled, so map usage is tracked for the next
            // reset.
            this.closed = false;
            setSessionAttribute(SessionAttribute.POOLED_SESSION);
            setAttributesFromParentSession();
            if (logger.IsExitEnabled)
                logger.Exit("reOpen");
        }

        public void checkClosed()
        {
            if (isClosed())
                throw new InvalidOperationException("Session is already closed");
        }

        public override string ToString()
        {
            return identity();
        }
    }
}
