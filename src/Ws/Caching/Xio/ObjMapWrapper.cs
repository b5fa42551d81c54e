/*
 * Wraps one ObjectMap from a Session so that get, getForUpdate, putAll, containsKey and put retry
 * failed calls until a per-wrapper time limit passes. Each operation records a deadline of now
 * plus timeoutMS and whether a transaction was active at the start. It then loops: check that the
 * transaction is still active, call the map, and on failure ask isRetryableException whether to
 * try again. Retryable failures sleep one second and loop, while other failures, or retryable ones
 * after the deadline, are rethrown. A timeoutMS of Int64.MaxValue disables the deadline, so
 * retries go on until success or a non-retryable error.
 */
namespace IBM.Ws.Caching.Xio
{
    using IBM.Ws.Caching.Logging;
    using IBM.VeltaNor.Caching;
    using System.Collections;
    using System.Threading;

    using IBM.VeltaNor.Caching.Map;
    using System;
    using IBM.Ws.Caching.Utils;

    class ObjMapWrapper
    {
        /// <summary>
        /// Shared by all wrappers and used only for debug messages about retries and timeouts.
        /// </summary>
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "ObjMapWrapper");
        private readonly Session session;
        private readonly ObjectMap objMap;
        private readonly long timeoutMS;
        /// <summary>
        /// 1000 milliseconds, so attempts are about one second apart plus the time each call takes.
        /// </summary>
        private readonly TimeSpan retryIntervalMS = new TimeSpan(0, 0, 0, 0, 1000);

        private ObjMapWrapper(Session session, ObjectMap objMap, long timeoutMS)
        {
            this.session = session;
            this.objMap = objMap;
            this.timeoutMS = timeoutMS;
        }

        /// <summary>
        /// Looks the map up once; every later operation on the wrapper goes to that same ObjectMap.
        /// </summary>
        internal static ObjMapWrapper getObjectMapWrapper(Session session, String mapName, long timeoutMS)
        {
            ObjectMap objMap = session.getMap(mapName);
            return new ObjMapWrapper(session, objMap, timeoutMS);
        }

        /// <summary>
        /// Returns true when e is one of the four listed timeout or availability exceptions, and
        /// otherwise walks the InnerException chain recursively. For example, a wrapper exception
        /// whose inner exception is a LockTimeoutException counts as retryable. A chain that
        /// reaches a null InnerException without a match returns false.
        /// </summary>
        public static bool isRetryableException(Exception e)
        {
            bool retVal = false;

            if (e is UnavailableServiceException || e is LockTimeoutException || e is TargetNotAvailableException || e is MessageTimeOutException)
            {
                return true;
            }

            Exception cause = e.InnerException;
            retVal = (cause != null) ? isRetryableException(cause) : retVal;

            return retVal;
        }

        public Object get<T>(Object key)
        {
            int count = 0;
            long currentTimeMillis = XioDotNetUtils.currentTimeMillis();
            // Deadline in milliseconds: a start of 10000 with timeoutMS 5000 gives 15000. With
            // timeoutMS Int64.MaxValue the sum overflows, so the checks below ignore the deadline
            // for that value.
            long timeoutMs = currentTimeMillis + timeoutMS;
            // A transaction active at the start marks this call as transactional. If that
            // transaction is no longer active on a later attempt, the loop stops with
            // TransactionTimeoutException instead of retrying against a finished transaction.
            bool isRegularTran = !session.isTransactionActive();
            // The transaction ID is captured only when a transaction is active, for use in the
            // timeout exception.
            String tran = isRegularTran ? "" : session.getTxID().ToString();
            while (true)
            {
                try
                {
                    if (!isRegularTran && !session.isTransactionActive())
                    {
                        // Raised inside the try, so it passes through the catch blocks below and
                        // is rethrown unless isRetryableException accepts it.
                        throw new TransactionTimeoutException("Transaction timed-out", tran);
                    }
                    return objMap.get<T>(key);
                }
                catch (GridException e)
                {
                    if (!isRetryableException(e))
                    {
                        throw e;
                    }
                    currentTimeMillis = XioDotNetUtils.currentTimeMillis();
                    // With a deadline of 15000, a failure at 15001 is rethrown, while one at 14500
                    // sleeps and retries.
                    if (timeoutMS != Int64.MaxValue && currentTimeMillis > timeoutMs)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Timeout exceeded.  Current Time=" + currentTimeMillis + "; Timeout time=" + timeoutMs + "; Rethrowing exception." + e);
                        }
                        throw;
                    }

                    try
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Retrying ObjectMap operation: get(Object). Retry count=" + count);
                        }
                        // Pauses one second before the next attempt; the loop runs on the calling
                        // thread, so that thread is blocked for the whole retry period.
                        Thread.Sleep(this.retryIntervalMS);
                    }
                    catch (Exception)
                    {
                        // If the sleep itself fails, the failure that triggered the retry is
                        // rethrown in its place.
                        throw e;
                    }
                }
                catch (Exception e)
                {
                    // Non-grid exceptions follow the same retry rules; this block is reached only
                    // for exceptions not already caught as GridException.
                    if (!isRetryableException(e))
                    {
                        throw e;
                    }
                    if (timeoutMS != Int64.MaxValue && XioDotNetUtils.currentTimeMillis() > timeoutMs)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Timeout Exceeded. Rethrowing exception.", e);
                        }
                        throw;
                    }
                    try
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Retrying ObjectMap operation: get(Object). Retry count=" + count);
                        }
                        Thread.Sleep(this.retryIntervalMS);
                    }
                    catch (Exception)
                    {
                        throw e;
                    }
                }
            }
        }

        /// <summary>
        /// Same retry loop as get, but only GridException is examined for retry; any other
        /// exception leaves the method at once.
        /// </summary>
        public Object getForUpdate<T>(Object key)
        {
            int count = 0;
            long currentTimeMillis = XioDotNetUtils.currentTimeMillis();
            long timeoutMs = currentTimeMillis + timeoutMS;
            bool isRegularTran = !session.isTransactionActive();
            String tran = session.getTxID().ToString();
            while (true)
            {
                try
                {
                    if (!isRegularTran && !session.isTransactionActive())
                    {
                        throw new TransactionTimeoutException("Transaction timed-out", tran);
                    }
                    return objMap.getForUpdate<T>(key);
                }
                catch (GridException e)
                {
                    if (!isRetryableException(e))
                    {
                        throw e;
                    }
                    if (timeoutMS != Int64.MaxValue && XioDotNetUtils.currentTimeMillis() > timeoutMs)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Timeout Exceeded. Rethrowing exception.", e);
                        }
                        throw;
                    }
                    try
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Retrying ObjectMap operation: get(Object). Retry count=" + count);
                        }
                        Thread.Sleep(this.retryIntervalMS);
                    }
                    catch (Exception)
                    {
                        throw e;
                    }
                }
            }
        }

        /// <summary>
        /// Writes all entries through one ObjectMap.putAll call per attempt, so a retry resends the
        /// whole dictionary.
        /// </summary>
        public void putAll(IDictionary map)
        {
            int count = 0;
            long currentTimeMillis = XioDotNetUtils.currentTimeMillis();
            long timeoutMs = currentTimeMillis + timeoutMS;
            bool isRegularTran = !session.isTransactionActive();
            String tran = session.getTxID().ToString();

            while (true)
            {
                try
                {
                    if (!isRegularTran && !session.isTransactionActive())
                    {
                        throw new TransactionTimeoutException("Transaction timed-out", tran);
                    }
                    objMap.putAll(map);
                    // Leaves the retry loop; putAll returns nothing, so success is signalled only
                    // by reaching this line.
                    break;
                }
                catch (GridException e)
                {
                    if (!isRetryableException(e))
                    {
                        throw;
                    }
                    if (timeoutMS != Int64.MaxValue && XioDotNetUtils.currentTimeMillis() > timeoutMs)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Timeout Exceeded. Rethrowing exception.", e);
                        }
                        throw;
                    }
                    try
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Retrying ObjectMap operation: get(Object). Retry count=" + count);
                        }
                        Thread.Sleep(this.retryIntervalMS);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Retries like getForUpdate and returns the ObjectMap answer from the first attempt that
        /// does not throw.
        /// </summary>
        public Boolean containsKey(Object key)
        {
            int count = 0;
            long currentTimeMillis = XioDotNetUtils.currentTimeMillis();
            long timeoutMs = currentTimeMillis + timeoutMS;
            bool isRegularTran = !session.isTransactionActive();
            String tran = session.getTxID().ToString();

            while (true)
            {
                try
                {
                    if (!isRegularTran && !session.isTransactionActive())
                    {
                        throw new TransactionTimeoutException("Transaction timed-out", tran);
                    }
                    return objMap.containsKey(key);
                }
                catch (GridException e)
                {
                    if (!isRetryableException(e))
                    {
                        throw e;
                    }
                    if (timeoutMS != Int64.MaxValue && XioDotNetUtils.currentTimeMillis() > timeoutMs)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Timeout Exceeded. Rethrowing exception.", e);
                        }
                        throw;
                    }
                    try
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Retrying ObjectMap operation: get(Object). Retry count=" + count);
                        }
                        Thread.Sleep(this.retryIntervalMS);
                    }
                    catch (Exception)
                    {
                        throw e;
                    }
                }
            }
        }

        /// <summary>
        /// Same retry loop as getForUpdate, returning whatever ObjectMap.put returns on the first
        /// attempt that does not throw; each retry sends the same key and value again.
        /// </summary>
        public Object put(Object key, Object value)
        {
            int count = 0;
            long currentTimeMillis = XioDotNetUtils.currentTimeMillis();
            long timeoutMs = currentTimeMillis + timeoutMS;
            bool isRegularTran = !session.isTransactionActive();
            String tran = session.getTxID().ToString();

            while (true)
            {
                try
                {
                    if (!isRegularTran && !session.isTransactionActive())
                    {
                        throw new TransactionTimeoutException("Transaction timed-out", tran);
                    }
                    return objMap.put(key, value);
                }
                catch (GridException e)
                {
                    if (!isRetryableException(e))
                    {
                        throw;
                    }
                    if (timeoutMS != Int64.MaxValue && XioDotNetUtils.currentTimeMillis() > timeoutMs)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Timeout Exceeded. Rethrowing exception.", e);
                        }
                        throw;
                    }
                    try
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Retrying ObjectMap operation: get(Object). Retry count=" + count);
                        }
                        Thread.Sleep(this.retryIntervalMS);
                    }
                    catch (Exception)
                    {
                        throw e;
                    }
                }
            }
        }
    }
}
