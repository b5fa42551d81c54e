using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Reflection;
using System.Text;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;
using IBM.VeltaNor.Caching;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Manages transaction timeouts.  There are ten TransactionManager timers that are selected in a round
    /// robin fashion.
    /// 
    /// This class also maintains a counter of non-timed (no tx-timeout) transactions since those transactions do not require
    /// continuous monitoring.
    /// </summary>
    /// <remarks>
    /// When a timed transaction is started, we perform the following actions:
    /// 
    /// o Calculate the bucket that corresponds to the timeout and store the TxID in that bucket.
    /// o Store the bucket number in the TxID's task group slot,
    ///   this is later used to locate the TxID
    /// o If the transaction type is "Untimed", we place the TxID in the untimed transaction table.
    ///   We need to track this so that all untimed transactions are rolled back when shutdown
    /// 
    /// When a transaction End event is fired, we perform the following actions:
    /// 
    /// o Remove the TxID from the bucket associated with the expiration time:
    ///    Fast removal can be achieved because we know which bucket the TxID was stored,
    ///    using the bucket number that was stored with the TxID.
    /// 
    /// o If the transaction type is "Untimed", we remove the TxID from the untimed transaction table
    /// </remarks>
    internal class TransactionManager
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "TransactionManager");
        private static readonly string CLASSNAME = MethodInfo.GetCurrentMethod().ReflectedType.Name; //used in FFDC
        /// <summary>
        /// Both extra-time values are added to a transaction's timeout before it is divided by
        /// INTERVAL, which pushes the transaction into a later bucket. The local value also sets
        /// the interval for short grid timeouts and caps each drainAll sleep at one second.
        /// </summary>
        private const long extraSessionTime = 1000L; // accounts for delay on the server side regarding storing the session on the server.  This is to prevent session not found messages, although it may be enough time to miss miss the session timeout the session will still time out the session on the client
        private const long extraRemoteSessionTime = 5000L; // accounts for delay on the server side regarding storing the session on the server.  This is to prevent session not found messages, although it may be enough time to miss miss the session timeout the session will still time out the session on the client
        private const int NUMBER_OF_TIMERS = 10; // number of timers to cycle through in round robin fashion
        /// <summary>
        /// There are MAX_BUCKET + 1 bucket indexes, 0 through 60. Wrapped indexes subtract this
        /// count, so it must stay equal to MAX_BUCKET + 1.
        /// </summary>
        private const int TOTAL_BUCKETS = 61;
        /// <summary>
        /// Slot marker for a transaction held in the outlier bucket rather than in a numbered
        /// bucket. It must never equal a valid bucket index.
        /// </summary>
        private const int OUTLIER = -1;

        private readonly long INTERVAL;
        private readonly System.Timers.Timer timer; // this instance's timer
        private readonly System.Threading.Timer reaperTimer; // keeps the reaper schedule reachable
        private readonly TimeoutReaper reaper;  // holds a reaper method to evict timed out sessions
        private readonly SynchronizedHashTable<int, HashSet<TxID>> buckets; // TxID buckets keyed by bucket index
        private int nextBucketToReap; // array bucket index of next bucket to reap
        /// <summary>
        /// The outlier bucket is scanned only when the reaped bucket index is a multiple of this
        /// value. With INTERVAL = 10000 it is 1, so the scan happens on every tick. With INTERVAL =
        /// 6000 it is 1 as well, because integer division gives 10000 / 6000 = 1. With INTERVAL =
        /// 1000 it is 10.
        /// </summary>
        private readonly int outlierBucketRollbackModulo; // dynamic value which is modulo as compared to nextBucketToReap
        private readonly IDictionary<TxID, long> outlierBucket = new SynchronizedHashTable<TxID, long>(); // for transaction timeouts too long for round robin buckets
        private AtomicInteger outlierCounter = new AtomicInteger();  // statistical counter of the number of times a transaction was added to the outlier bucket
        private readonly IDictionary<TxID, int> untimedTx; //Track untimed transactions only for shutdown purposes
        private string partInfo = "";
        private AtomicInteger quiesceMode = new AtomicInteger(0);
        private AtomicInteger resyncReapersRunning = new AtomicInteger(0);

        // Slot on TaskGroup for TransactionManager 
        protected readonly int taskGroupSlot;
        private readonly TransactionTimeoutListener txTimeoutListener;

        internal TransactionManager(TransactionTimeoutListener txTimeoutListener, ObjectGrid og)
        {
            this.untimedTx = new SynchronizedHashTable<TxID, int>();
            this.txTimeoutListener = txTimeoutListener;

            // This object must reserve a slot in the ObjectGrid's TaskGroup.  Each transaction MUST
            // be able to keep track of its respective TransactionManager object for cleanup purposes
            this.taskGroupSlot = ((ObjectGridImpl)og).reserveSlot("IBM_TXID");

            // This value is in seconds. INTERVAL below is in milliseconds.
            int txTimeout = og.getTxTimeout();

            // Determine the Interval duration (in millis)
            // The array of session buckets is 60 element long, therefore a transaction timeout less that 60s would cause
            // the interval value to be zero and the calculation to have a division by zero, ie the modulo calculation.

            if (txTimeout < MAX_BUCKET) {
                this.INTERVAL = extraSessionTime;
            }
            else if (txTimeout >= 600)
                this.INTERVAL = 10000L;// 10 seconds
            else { 
                // Example: timeout = 300 seconds
                // bucketInterval (in seconds) = (300 / 60) = 5 + 1 = 6 seconds
                // So desired timeout (tranTimeout) falls in the middle of a bucket
                this.INTERVAL = (txTimeout / MAX_BUCKET) * 1000 + (extraSessionTime);
            }
            // INTERVAL is always at least 1000, so this never divides by zero, and the result is
            // at least 1.
            this.outlierBucketRollbackModulo = (int) (10000 / INTERVAL);

            // Select a timer to use
            this.timer = timers[getNextTimerIndex()];

            // Create the buckets
            this.buckets = new SynchronizedHashTable<int, HashSet<TxID>>();

            reaper = new TimeoutReaper(this);
            TimerCallback cb = new TimerCallback(reaper.run);

            // The reaper fires every INTERVAL ms and each tick processes one bucket. One full
            // rotation therefore takes 61 * INTERVAL ms. Example: INTERVAL 6000 gives about 366 s.
            this.reaperTimer = new System.Threading.Timer(cb, null, INTERVAL, INTERVAL);//Shedule the transaction manager based on an interval defined. 

            if (logger.IsDebugEnabled)
                logger.Debug("init {0}", new object[] { txTimeoutListener, taskGroupSlot, timer, INTERVAL });
        }


        private object nextBucketToReapLock = new object();
        /// <summary>
        /// Reaper class which is called when a timeout is reached.  
        /// </summary>
        public class TimeoutReaper : System.Timers.Timer
        {
            private readonly TransactionManager tm;
            private bool stop;

            /// <summary>
            /// Inline class which holds a run method that evict timed out sessions.  
            /// </summary>
            /// <param name="tm">TransactionManager object</param>
            public TimeoutReaper(TransactionManager tm)
            {
                this.tm = tm;
            }

            public void setDestroy()
            {
                this.stop = true;
            }

            /// <summary>
            /// A shared field hands the bucket number to the queued PoolTask. If a later tick
            /// overwrites it before the pool runs, that task reads the newer bucket number.
            /// </summary>
            private int processBucket;

            /// <summary>
            /// This runs on a thread-pool thread so the timer callback returns quickly. Exceptions
            /// are logged here so they do not escape the pool thread.
            /// </summary>
            public void PoolTask(Object StateInfo)
            {
                try
                {
                    tm.rollbackNextBucket(RollbackReason.Timeout, processBucket);
                }
                catch (System.Exception e)
                {
                    logger.FirstFailException(CLASSNAME + ".TimeoutReaper.PoolTask()", e);
                }
            }

            public void run(Object stateinfo)
            {
                try
                {
                    //-- first lets check to see if this connReaper needs to be destroyed
                    if (stop)
                    {
                        if (tm.reaperTimer != null)
                            tm.reaperTimer.Dispose();
                        this.Dispose();
                        return;
                    }

                    //-- now process if not destroyed
                    // get next rollbackNextBucket
                    int bucketNumber;

                    // The cursor walks 0..60 and then wraps to 0. The same lock guards the offset
                    // calculation in timeableTransactionStarted, so both see a consistent cursor.
                    lock (tm.nextBucketToReapLock)
                    {
                        bucketNumber = tm.nextBucketToReap;
                        tm.nextBucketToReap++;
                        if (tm.nextBucketToReap > MAX_BUCKET)
                            tm.nextBucketToReap = 0;
                    }

                    processBucket = bucketNumber;                  

                    System.Threading.ThreadPool.QueueUserWorkItem(this.PoolTask);
                }
                catch (System.Exception e)
                {
                    logger.FirstFailException(CLASSNAME + ".TimeoutReaper.run()", e);
                }
            }
        }  //-- end TimeoutReaper class

        /**
        * Call this method to release all resources and stop all pending transactions.
        */
        public void destroy()
        {
            // zero as waitTime and force = true to stop all pending transactions
            drainAll(0, true);

            // Remove only deletes entries from the table. The rollback itself has already happened
            // in drainAll, which runs first.
            for (int i = 0; i < TOTAL_BUCKETS; ++i) {
                buckets.Remove(i);    
            }
        }

        #region methods used by txTimeoutListener objects when transactions are started or stopped
        /// <summary>
        /// Processes the initation of a timed transaction. Adds a transaction ID to a bucket,
        /// requires properties regarding the transactions timeout and whether is its remote or not
        /// </summary>
        /// <param name="txid"></param>
        /// <param name="expirationTime"></param>
        /// <param name="tranTimeout"></param>
        /// <param name="remoteTran"></param>
        internal void timeableTransactionStarted(TxID txid, long expirationTime, long tranTimeout, bool remoteTran)
        {
            // First determine which bucket this transaction should be placed into
            long extraTime = remoteTran ? extraRemoteSessionTime : extraSessionTime;

            if (logger.IsDebugEnabled)
                logger.Debug("timeableTransactionStarted - " + txid + ", tranTimeout=" + tranTimeout + ", expiration time=" + expirationTime + ", extra time=" + extraTime);

            // Get the bucket ID
            int bucketID = (int)((tranTimeout + extraTime)/ INTERVAL);

            // Check for outlier transaction timeout which will cause the bucket ID to be larger
            // than the array size
            if (bucketID > MAX_BUCKET)
            {
                outlierBucket[txid] = expirationTime;
                //Update txid so that transaction knows it has been added to a bucket
                txid.putSlot(this.taskGroupSlot, OUTLIER);
                outlierCounter.IncrementAndGet();
                return;
            }

            int intbucketsIndex;
            int nextBucketToReapLocal;
            lock (nextBucketToReapLock)
            {
                intbucketsIndex = bucketID + nextBucketToReap;
                // An offset of 0 would land in the bucket being reaped right now, which would roll
                // the transaction back almost at once. Moving it one bucket ahead prevents that.
                if (intbucketsIndex == nextBucketToReap)
                    intbucketsIndex++;
                nextBucketToReapLocal = nextBucketToReap;
            }

            // Indexes past 60 wrap around the ring. Example: cursor 40 with offset 50 gives 90,
            // which becomes 90 - 61 = 29.
            if (intbucketsIndex > MAX_BUCKET)
            {
                intbucketsIndex -= TOTAL_BUCKETS;
                if (logger.IsDebugEnabled && intbucketsIndex >= nextBucketToReapLocal)
                    logger.Debug("timeableTransactionStarted: error: bucketsIndex is: " + intbucketsIndex +
                                  " but nextBucketToReap was: " + nextBucketToReapLocal);
            }

            add(txid, intbucketsIndex);
            // The slot records which bucket holds the transaction, so timeableTransactionEnded can
            // remove it without scanning every bucket.
            txid.putSlot(taskGroupSlot, intbucketsIndex);
        }


        /// <summary>
        /// This TransactionManager fields to be able to track the number of untimed transactions
        /// so that when shutdown is called, all non-timed transactions can be stopped.
        /// </summary>
        /// <param name="txid"></param>
        internal void transactionStarted(TxID txid)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("transactionStarted - " + txid + ", not a timed transaction");
            // Duplicate starts are ignored. The stored value is never read, because the map only
            // serves as a set.
            if (!untimedTx.ContainsKey(txid))
            {
                untimedTx[txid] = untimedValue;
            }
        }

        /// <summary>
        /// This transactionManager must be called when an untimed transaction is ended
        /// </summary>
        /// <param name="txid"></param>
        /// <param name="isCommit"></param>
        internal void transactionEnded(TxID txid, bool isCommit)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("transactionEnded - " + txid + ", not timed transaction , isCommit=" + isCommit);

            untimedTx.Remove(txid);
        }

        /// <summary>
        /// Called whenver a timeable transaction is ended
        /// </summary>
        /// <param name="txid"></param>
        /// <param name="isCommit"></param>
        /// <param name="expirationTime"></param>
        internal void timeableTransactionEnded(TxID txid, bool isCommit, long expirationTime)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("timeableTransactionEnded - " + txid + ", isCommit " + isCommit +
                              ", expirationTime=" + expirationTime);

            object bucketIndexObj = txid.getSlot(taskGroupSlot);
            // A missing or non-integer slot means the transaction was never bucketed, or a
            // rollback already cleared the slot.
            if (bucketIndexObj == null || !(bucketIndexObj is int))
            {
                //We never placed this transaction on a bucket 
                return;
            }

            int bucketIndexVal = (int)bucketIndexObj;
            // A transaction filed in bucket 0 also stores 0, so this test leaves it in bucket 0
            // until that bucket is reaped.
            if (bucketIndexVal != 0)
            {

                //Reset the slot
                txid.putSlot(taskGroupSlot, null);

                if (bucketIndexVal == OUTLIER)
                    outlierBucket.Remove(txid);
                else
                    remove(txid, bucketIndexVal);
            }
        }
        #endregion

        // our rollback actions:
        enum RollbackReason
        {
            Timeout = 0, Quiesce = 1
        }

        private void rollbackNextBucket(RollbackReason reason, int bucketIdToRollback)
        {
            HashSet<TxID> bucket;
            buckets.TryGetValue(bucketIdToRollback, out bucket);


            if (bucket != null)
            {
                LinkedList<TxID> txIDsToPurge = new LinkedList<TxID>();

                lock (bucket)
                {
                    foreach (TxID txID in new List<TxID>(bucket))
                    {
                        // Only entries this call actually removed are rolled back. This keeps each
                        // transaction from being rolled back twice.
                        if (bucket.Remove(txID))
                            txIDsToPurge.AddLast(txID);

                    }
                }

                if (logger.IsDebugEnabled && txIDsToPurge.Count != 0)
                    logger.Debug("Doing rollback for bucket " + bucketIdToRollback + " " + this.partInfo);

                while (txIDsToPurge.Count != 0)
                {
                    // This TxID entry has been removed
                    TxID txID = txIDsToPurge.Last.Value; 
                    txIDsToPurge.RemoveLast();
                    // Process the transaction, it could fail because connections are 
                    // not idle or because the TxID has expired already
                    processAsyncRollback(txID, reason);
                }
            }

            // We must deal with the outlier bucket to determine if there are any
            // sessions there which have expired.  This check is less frequent than the simple checks above
            // because the whole outlier bucket must be scanned.
            if (bucketIdToRollback % this.outlierBucketRollbackModulo == 0 || reason == RollbackReason.Quiesce)
                rollbackOutlierBucket(reason, bucketIdToRollback);
        }

        private void rollbackOutlierBucket(RollbackReason reason, int bucketToRollback)
        {
            if (logger.IsDebugEnabled && outlierBucket.Count != 0 && bucketToRollback % 30 == 0)
                logger.Debug("rollbackOutlierBucket: Cumulative total entries in outlier bucket: " + outlierCounter + " " + this.partInfo);

            if (reason == RollbackReason.Timeout)
            {
                long now = XioDotNetUtils.currentTimeMillis();

                // The keys are copied before iterating so that removing entries inside the loop
                // does not invalidate the enumeration.
                HashSet<TxID> keySet = new HashSet<TxID>(outlierBucket.Keys);

                foreach (TxID txID in keySet)
                {
                    long expirationTimestamp = outlierBucket[txID];
                    // A zero expiration is treated as no expiry and is skipped.
                    if (txID != null && expirationTimestamp != 0 && expirationTimestamp <= now)
                    {
                        outlierBucket.Remove(txID);
                        processAsyncRollback(txID, RollbackReason.Timeout);
                    }
                }
            }
            else if (reason == RollbackReason.Quiesce)
            {
                HashSet<TxID> keySet = new HashSet<TxID>(outlierBucket.Keys);
                foreach (TxID txID in keySet)
                {
                    outlierBucket.Remove(txID);
                    if (txID != null)
                        processAsyncRollback(txID, RollbackReason.Quiesce);
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static int getNextTimerIndex()
        {
            // Cycles 0..9. The Synchronized attribute locks the type, so concurrent constructors
            // get distinct consecutive indexes.
            int next = timerIndex++;
            if (timerIndex == NUMBER_OF_TIMERS)
                timerIndex = 0;
            return next;
        }

        #region rollback helper method
        /// <summary>
        /// Returns true only when the session was actually cleaned for rollback. Every early exit
        /// returns false, and exceptions are logged instead of thrown.
        /// </summary>
        private bool processAsyncRollback(TxID txid, RollbackReason reason)
        {
            SessionImpl session = (SessionImpl) txid.getSession();
            if (session == null)
            {
                //Session was never established, nothing to do here
                return false;
            }
            bool purged = false;

            try
            {
                if (logger.IsTraceEnabled)
                    logger.Trace("Rollback event <" + reason + "> fired for transaction (" + txid + " currently markedRollback " + session.isMarkedRollbackOnly() + ")");

                bool shouldContinue = true;

                // Perform the rollback first, then make the transaction 'clean'
                if (reason == RollbackReason.Timeout)
                {
                    try
                    {
                        // A false result means the session reports there is nothing further to do
                        // for this transaction.
                        shouldContinue = session.transactionTimedOut(txid);
                    }
                    catch (InvalidOperationException)
                    {
                        // In the event an invalidOperation exception happens, we can assume the transaction is completed/nolonger active somehow, so 
                        // no further processing is required.  Write a message to the trace for reference if trace is turned on, do not log this message because it is expected
                        // to occur at some point in time.   
                        if (logger.IsTraceEnabled)
                            logger.Trace("Rollback event <" + reason + "> cancelled for transaction (" + txid + "), the transaction was already completed");
                        shouldContinue = false;
                    }
                }
                else if (reason == RollbackReason.Quiesce)
                {
                    session.markRollbackOnly(new IBM.VeltaNor.Caching.TransactionException("The current state of the ObjectGrid instance caused the transaction to end.", false));
                }


                if (shouldContinue)
                {
                    //Make sure no transaction has been committed or rolled back by the time we trying to rollback,
                    TxID curTxID = session.internalGetTxID();
                    // The session may already have moved on to another transaction. Rolling back
                    // then would hit the wrong one, so it is left alone.
                    if (curTxID == null || false == curTxID.Equals(txid))
                    {
                        if (logger.IsTraceEnabled)
                            logger.Trace("Rollback event <" + reason + "> fired for transaction " + txid + " was cancelled, transaction was finished");
                        return false;
                    }
                    
                    if ( !(session.isTransactionActive() && !session.isCommitting()) )
                    {
                        if (logger.IsTraceEnabled)
                            logger.Trace("Rollback event <" + reason + "> fired for transaction " + txid + " was cancelled, transaction was already completed");
                        return false;
                    }

                    // Remove the slot so that txEnded doesn't find it again..
                    txid.putSlot(taskGroupSlot, null);
                    
                    try {
                        session.makeCleanForRollbackOnly(txid);
                        purged = true;
                    } catch (NoActiveTransactionException nate) {
                        //In the (very rare) race condition where a client has started a new transaction already
                        //(In which case the txid on the session has changed from this transaction id), leave that
                        //new transaction alone:
                        if(logger.IsDebugEnabled) logger.Debug("makeCleanForRollbackOnly threw {0} '{1}'", nate.GetType(), nate.Message);
                       return false;
                    }

                    if (reason == RollbackReason.Timeout && this.txTimeoutListener != null)
                    {
                        txTimeoutListener.txTimedOut(txid);
                    }

                    string msgKey = "TRANSACTION_ROLLED_BACK_CWOBJ0061W";
                    object[] msgVariables = null;
                    ObjectGridImpl og = (ObjectGridImpl)session.getObjectGrid();
                    string ogString = og.getDomainName() + ":" + og.getName() + ":" + og.getMapSetName();
                    if (reason == RollbackReason.Quiesce)
                    {
                        // CWOBJ0066W=The transaction {0} was roll back by the ObjectGrid {1} because the current state of the ObjectGrid instance caused the transaction to end.  \nObjectGrid: {2}
                        msgKey = "TRANSACTION_ROLLED_BACK_STATE_CWOBJ0066W";
                        msgVariables = new object[] { txid, session.getObjectGrid().getName(), ogString };
                    }
                    else
                    {
                        // CWOBJ0061W=Transaction {0} was rolled back by watchdog {1} because the application exceeded the configured time out value. \nObjectGrid: {2}"
                        msgVariables = new object[] { txid, getThreadName(txid), ogString };
                    }
                    logger.Warn(new MessageKey ( msgKey ), msgVariables);
                }
                else
                {
                    if (logger.IsTraceEnabled)
                        logger.Trace("Rollback event <" + reason + "> skipped for transaction (" + txid + "), the transaction was already completed");
                }
            }
            catch (Exception e)
            {
                logger.FirstFailException(CLASSNAME + ".processAsyncRollback", e);
                if (logger.IsTraceEnabled)
                    logger.Trace("unexpected {0} '{1}'", e.GetType(), e.Message);
            }

            return purged;
        }

        private string getThreadName(TxID tx)
        {
            Thread th = ((TxIDImpl)tx).getThread();
            if (th == null)
                return "unknown";

            StringBuilder name = new StringBuilder();
            name.Append(XioDotNetUtils.PadCharLeftToString(th.ManagedThreadId.ToString(), 4, '0'));
            name.Append(" <");
            name.Append(th.Name);
            name.Append('>');
            return name.ToString();
        }
        #endregion

        /**
        * This method drains all transactions.  It is used at shutdown time, and should not otherwise be used.
        * It allows you to wait for a specified amount of time ({@code waitTime}, and then optionally force
        * the drain of all active transactions.
        * 
        * @param waitTime - amount of time in millis to wait to allow all transaction to complete.  A value
        *            of zero or less means no waiting.
        * 
        * @param force - indicates if all transactions should be rolled back by force.
        *            
        * @return always true
        */
        public bool drainAll(long waitTime, bool force)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("drainAll: entry, waitTime=" + waitTime + ", force=" + force);

            // Wait for transactions to finish, break out every second. 
            // if shutting is configured as forced, we skip this period of time for all transactions to stop themselves

            if (waitTime > 0)
            {
                long  start = XioDotNetUtils.currentTimeMillis();
                long end = start + waitTime;
                long now = start;
                int debugTrackCounter = 0;

                // The loop polls at most once per second and stops at the deadline or when nothing
                // is running.
                for (; now <= end;
                                now = XioDotNetUtils.currentTimeMillis())
                {
                    long timeLeft = end - now;
                    if (timeLeft <= 0)
                    {
                        break; // done waiting
                    }

                    int numberTrans = anyRunningTrans();
                    if (numberTrans == 0)
                        break; // no transactions left to process

                    if (logger.IsDebugEnabled && debugTrackCounter % 5 == 0)
                    {
                        logger.Debug("drainAll: detected at least " + numberTrans + " active transaction(s)" + this.partInfo);
                        logger.Debug("drainAll: waiting for transactions to complete" + this.partInfo + " waitTime=" + waitTime + ", timeLeft=" + timeLeft);
                    }
                    debugTrackCounter++;

                    try
                    {
                        Thread.Sleep((int)(timeLeft > extraSessionTime ? extraSessionTime : timeLeft)); // sleep the remaining time up to 1 second
                    }
                    catch (ThreadInterruptedException e)
                    {
                        logger.FirstFailException(CLASSNAME + ".drainAll", e);
                    }
                }
            }

            if (logger.IsDebugEnabled)
                logger.Debug("drainAll wait time expired or all transactions complete; " + this.partInfo);

            // A flag that indicates we've timed out, so we'll rollback any in flights, but also log messages
            while (force && untimedTx.Count > 0)
            {
                // If the force flag it true, the application did not wait for all the trans to time out
                // so we'll force the non-timed out transactions to finish
                if (logger.IsDebugEnabled)
                    logger.Debug("drainAll ending all untimed transactions; " + this.partInfo);

                // This removes from untimedTx while enumerating it. That is only valid if
                // SynchronizedHashTable's enumerator tolerates changes during enumeration.
                foreach( KeyValuePair<TxID, int> entry in untimedTx)
                {
                    try
                    {
                        processAsyncRollback(entry.Key, RollbackReason.Quiesce);
                    }
                    catch (Exception e)
                    {
                        logger.FirstFailException(CLASSNAME + ".drainAll", e);
                    }
                    untimedTx.Remove(entry.Key);
                }
            } // end while

            if (force)
            {
                // The reaper stops on its next tick. From here on, timed transactions are rolled
                // back in the loop below.
                this.reaper.setDestroy();
                if (logger.IsDebugEnabled)
                    logger.Debug("drainAll() ending all timed transactions; " + this.partInfo);

                // Sweeping all 61 buckets plus the outlier map repeats until the count reaches
                // zero. If the count never reaches zero, this loop does not end.
                while (anyRunningTrans() > 0)
                {
                    try
                    {
                        for (int i = 0; i < TOTAL_BUCKETS; i++)
                        {
                            rollbackNextBucket(RollbackReason.Quiesce, i); // kick out all because there could still be timed sessions still
                        }
                    }
                    catch (Exception e)
                    {
                        logger.FirstFailException(CLASSNAME + ".drainAll", e);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// determines if any running trans exist by checking the untimed transactions, the buckets and the outlier bucket.
        /// </summary>
        /// <returns>zero for no running transactions, else the number of running transactions remaining in the TransactionManager object</returns>
        private int anyRunningTrans()
        {
            // The result is a lower bound that stops at the first non-empty source. It answers
            // whether anything is running, not how much.
            int runningTrans = 0;

            // Check for untimed transactions
            runningTrans += this.untimedTx.Count;
            if (runningTrans > 0)
                return runningTrans;

            for (int i = 0; i < TOTAL_BUCKETS; ++i) {
                runningTrans += containsATx(i);
                if (runningTrans > 0)
                    return runningTrans;
            }

            runningTrans += outlierBucket.Count;
            return runningTrans;
        }

        private int containsATx(int bucketId)
        {
            HashSet<TxID> bucket;
            buckets.TryGetValue(bucketId, out bucket);

            if (bucket == null)
            {
                return 0;
            }
            return bucket.Count;
        }


        private HashSet<TxID> add(TxID txid, int bucketId)
        {
            HashSet<TxID> bucket = getCreateBucket(bucketId);

            lock (bucket)
                bucket.Add(txid);

            return bucket;
        }

        private bool remove(TxID txid, int bucketId)
        {
            HashSet<TxID> bucket;
            buckets.TryGetValue(bucketId, out bucket);

            if (bucket == null)
                return false;

            bool removed;
            lock (bucket)
                removed = bucket.Remove(txid);

            return removed;
        }


        /// <summary>
        /// A newly created bucket is stored in the table before it is returned.
        /// </summary>
        private HashSet<TxID> getCreateBucket(int bucketId)
        {
            HashSet<TxID> bucket;
            lock (buckets)
            {
                buckets.TryGetValue(bucketId, out bucket);

                if (bucket != null)
                    return bucket;

                // no matching bucket so create a bucket
                HashSet<TxID> newBucket = new HashSet<TxID>();
                buckets[bucketId] = newBucket;
                // Return the new bucket
                return newBucket;
            }
        }

        public static void shutdown()
        {
            // currently we don't have anything to do here
        }

        private static readonly System.Timers.Timer[] timers = new System.Timers.Timer[NUMBER_OF_TIMERS];

        //-- maintainance/bookkeeping for the timer selection
        private static int timerIndex = 0;


        private static readonly int MAX_BUCKET = 60;


        private static readonly int untimedValue = 0;

    }
}
