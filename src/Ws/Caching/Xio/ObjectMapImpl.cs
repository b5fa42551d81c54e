#region Using
using System;
using System.Text;
using IBM.Ws.Caching.Logging;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Map;
#endregion

namespace IBM.Ws.Caching.Xio
{

/// <summary>
/// The implementation of the ObjectMap interface.
/// This class is bound to a Session so that the target ObjectGrid can be established.
/// </summary>
internal class ObjectMapImpl : ObjectMapExtensions, ObjectMap
{
    /** Class name for logging purposes. */
    private const string CLASS_NAME = "ObjectMapImpl";

    // Logger

    private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Grid",
                                                                               CLASS_NAME);
    
    /**
     * The Session that was used to create me.
     * This session is from the user's thread so any optimistic changes needs to
     * be added back to this session for future retrieval/commit
     */
    private SessionImpl session;

    /**
     * The local cache of objects during a transaction for this ObjectGrid.
     **/
    private DiffMap diffMap;

    /** isOptimistic is only stored here to limit references to BackingMap */
    private bool isOptimistic = false;

    /** isPessimistic is only stored here to limit references to BackingMap */
    private bool _isPessimistic = false;

    /** ivNullValuesSupported is only stored here to limit references to BackingMap */
    private bool ivNullValuesSupported = false;

    /** mapType is only stored here to limit references to BackingMap */
    private int mapType = 0;

    /** baseMap is simply a reference to the same backing map */
    public readonly BaseMap baseMap;

    /** The transaction isolation level for this map */
    private int isolationLevel;

    /**
     * This log sequence records all changes to this map
     * while processing a transaction.  It will be rested to null when
     * this map is to be removed from the transaction
     */
    private LogSequenceImpl lastSequenceGenerated = null;

    /**
     * Holds a value that indicates if this has been dirty
     * during the current active transaction.  This is used
     * to reduce the amount of overhead when enlisting the ObjectMap with the Session.
     */
    private bool markedDirty;

    /**
     * indicates whether or not we are in the process of committing this transaction.
     * this value is needed when a cachloader update
     * is processed during a transaction.
     **/
    private bool isCommitting = false;

    /** ivTimeToLive is only stored here to limit references to BackingMap */
    private int ivTimeToLive = -1;

    /** ivLockTimeout is only stored here to limit references to BackingMap */
    private long ivLockTimeout = -1;

    /** the put mode on the objectMap, set to upsert by default
     **/
    private PutMode putMode = PutMode.UPSERT;

    /// <summary>
    /// A simple constructor that records params
    /// </summary>
    /// <param name="dad">The Session we belong to</param>
    /// <param name="map">The BackingMap we represent</param>
    public ObjectMapImpl(SessionImpl dad,
                         BaseMap map)
    {
        session = dad;

        baseMap = map;
        mapType = map.getMapType();
        LockStrategy strat = map.getLockStrategy();
        isOptimistic = strat == LockStrategy.OPTIMISTIC;
        _isPessimistic = strat == LockStrategy.PESSIMISTIC;

        ObjectGridImpl impl = (ObjectGridImpl)session.getObjectGrid();
        // Optimistic maps are always read committed. Maps with neither strategy are always read
        // uncommitted. Only pessimistic maps take the session's isolation level.
        if (isOptimistic)
        {
            isolationLevel = SessionImpl.ISOLATION_READ_COMMITTED;
            diffMap = new DiffMap(map,
                                      dad,
                                      SessionImpl.ISOLATION_READ_COMMITTED);
        }
        else if (_isPessimistic)
        {
            diffMap = new DiffMap(map, dad, SessionImpl.ISOLATION_REPEATABLE_READ);

            isolationLevel = session.getTransactionIsolation();

            // The pessimistic diff map is created at repeatable read. It is overridden only when
            // the session asks for a different level.
            if (isolationLevel != SessionImpl.ISOLATION_REPEATABLE_READ)
            {
                diffMap.setTransactionIsolationLevel(isolationLevel);
            }
        }
        else
        {
            diffMap = new DiffMap(map,
                                      dad,
                                      SessionImpl.ISOLATION_READ_UNCOMMITTED);
            isolationLevel = SessionImpl.ISOLATION_READ_UNCOMMITTED;
        }

        ivNullValuesSupported = map.getNullValuesSupported();

        if (session == null)
        {
            // Runs the cache loader with no transaction and no log sequence.
            baseMap.applyCacheLoader(session, null, lastSequenceGenerated);
        }
    }

    /*
    * getName
    *
    * Getter for name of backing map
    *
    * @return String representing the name of the backing map
    */
    public String getName()
    {
        return baseMap.getName();
    }

    /**
     * Given a valid key, this method will touch the cache entry to avoid
     * eviction and enlist it in he L2L transaction with IntentionToWrite.
     * The key will be locked if the map is configured as Pessimistic, otherwise the lock
     * block is a no-op.
     * @param key
     */
    public void touch(Object key) { touch(key, true, true); }

    /**
     * Given a valid key, this method will touch the cache entry to avoid
     * eviction. If getLock is true then the key will be enlisted in he L2L
     * transaction with IntentionToWrite. The key will be locked if the map is
     * configured as Pessimistic, otherwise the lock block is a no-op.
     * @param key
     * @param getLock
     * @param throwException
     */
    public void touch(Object key, bool getLock, bool throwException)
    {
        if (null == key)
        {
            throw new ArgumentException("key parameter is null. touch requires non-null key.");
        }

        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        session.checkClosed();
        // Any change to the map invalidates the cached log sequence. The next flush or rollback
        // must regenerate it from the diff map.
        lastSequenceGenerated = null;
        Thread currThread = Thread.CurrentThread;
        GridException firstOGEx = null;
        try
        {
            session.mapPreInvoke(currThread);
            // The map is enlisted with the session only once per transaction. The flag avoids
            // repeated markMapDirty calls, and reset clears it.
            if (!markedDirty)
            {
                session.markMapDirty(this);
                markedDirty = true;
            }

            diffMap.touch(key, 0, getLock, throwException);
        }
        catch (TransactionAlreadyActiveException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("touch: The ObjectGrid runtime detected an attempt to nest transactions.");
            firstOGEx = e;
            throw;
        }
        catch (TransactionException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("touch: An exception occurred while attempting to process a transaction");
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);
            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }
    }

    /**
     * get
     *
     * @return Object
     *
     * @param Object key
     *
     * This method will attempt to find the value for the specified key by checking
     * caches levels in the following order:
     * 1) Look in DiffMap (in case modifications made in this transaction)
     * 2) Look in L1 cache of BackingMap
     *
     */
    public Object get<T>(Object key, bool forUpdate, bool dirtyRead, bool returnValue)
    {
        // Dirty reads are honoured only below repeatable read. They are also dropped when a
        // pessimistic map is read for update, because that read must take a lock and see committed
        // data. Example: pessimistic, forUpdate true, dirtyRead true gives a non-dirty read.
        return getInternal<T>(key, forUpdate, (dirtyRead && ((!_isPessimistic || !forUpdate) && isolationLevel < SessionImpl.ISOLATION_REPEATABLE_READ)), returnValue);
    }

    public Object get<T>(Object key)
    {
        return getInternal<T>(key, false, false, true);
    }

    private Object getInternal<T>(Object key, bool forUpdate, bool dirtyRead, bool returnValue)
    {
        // Make sure the key is not null
        if (null == key)
        {
            throw new ArgumentException("key parameter is null. get requires non-null key.");
        }

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        session.checkClosed();

        // Reads stay allowed during commit when the session permits them. In that case the log
        // sequence is kept, not reset.
        if (checkIfPermittedDuringCommit(false))
        {
            lastSequenceGenerated = null;
        }


        TxID txID = null;
        Object value = null;
        bool recovered = false;

        Thread currThread = Thread.CurrentThread;

        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases
            recovered = session.mapPreInvoke(currThread);

            // Get the transactionId to work with
            txID = session.getTxID();

            // Enlist the ObjectMap with the local transaction if needed
            if (!markedDirty)
            {
                session.markMapDirty(this);
                markedDirty = true;
            }

            long context = 0L;

            // Do the main processing of the get() request
            value = diffMap.get<T>(txID, key, forUpdate, currThread, recovered, dirtyRead, context, returnValue);
        }
        catch (TransactionAlreadyActiveException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("getInternal: The ObjectGrid runtime detected an attempt to nest transactions.");
            firstOGEx = e;
            throw;
        }
        catch (GridException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("getInternal: An exception occurred while attempting to process a transaction");
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);
            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }

        // Return the object found, or null if not found
        return value;
    }


    /*
     * put
     *
     * @return Object
     *
     * @param Object key
     * @param Object value
     *
     * Performs a put for the key/value pair provided by:
     * 1) storing in the DiffMap for inclusion in the transaction and commit
     * 2)invalidating the cached entry (if key/value not bound to Session,
     *                                                  then no need to invalidate)
     *
     */
    public Object put(Object key, Object value)
    {
        return put(key, value, 0L);
    }

    /**
     * The put with context method allows putting a cache entry with an attached context. The context
     * is for internal use only; do not call directly.
     *
     */
    public Object put(Object key, Object value, long context)
    {
        // In upsert mode (the default) put delegates to upsert and always returns null. Only the
        // put modes that are not upsert report a previous value.
        if (putMode == PutMode.UPSERT)
        {
            upsert(key, value, context);
            return null;
        }

        // Make sure the key is not null
        if (null == key)
        {
            throw new ArgumentException("key parameter is null. put requires non-null key.");
        }

        // Make sure the value is not null
        if (!ivNullValuesSupported && (null == value))
        {
            throw new ArgumentException("value parameter is null. null values are not supported by the BackingMap configuration.");
        }

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        // The commit check runs before checkClosed here, the reverse of the read paths. A closed
        // session that is mid-commit reports the commit error.
        checkIfPermittedDuringCommit(true);
        session.checkClosed();

        lastSequenceGenerated = null;

        Object oldValue = null;

        Thread currThread = Thread.CurrentThread;

        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases
            session.mapPreInvoke(currThread);

            // Enlist the ObjectMap with the local transaction if needed
            if (!markedDirty)
            {
                session.markMapDirty(this);
                markedDirty = true;
            }

            // Do the main processing of the put() request
            oldValue = diffMap.put(key, value, context, true);
        }
        catch (TransactionAlreadyActiveException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("internalPut: The ObjectGrid runtime detected an attempt to nest transactions.");
            firstOGEx = e;
            throw;
        }
        catch (TransactionException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("internalPut: An exception occurred while attempting to process a transaction");
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);
            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }

        return oldValue;
    }



    /**
     * get and lock an entry
     * @param key
     */
    public Object getForUpdate<T>(Object key)
    {
        return getInternal<T>(key, true, false, true);
    }

    /**
     * This method removes the entry from this ObjectMap and the underlying
     *  BackingMap when the transaction is committed. Note that this method does not synchronously delete the entry
     * from all of the backingMaps that had a replica of the entry in their
     * BackingMaps.
     *
     */
    public Object remove(Object key)
    {
        return remove(key, null, 0L);
    }

    /**
     *
     * The remove with context method allows removing a cache entry with an attached context. The context
     * is for internal use only; do not call directly.
     *
     */
    public Object remove(Object key, Object versionValue, long context)
    {
        if (logger.IsEntryEnabled)
            logger.Entry("remove");

        // Make sure the key is not null
        if (null == key)
        {
            throw new ArgumentException("key parameter is null. remove requires non-null key.");
        }

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        checkIfPermittedDuringCommit(true);
        session.checkClosed();

        lastSequenceGenerated = null;

        Object oldValue = null;

        Thread currThread = Thread.CurrentThread;

        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases
            session.mapPreInvoke(currThread);

            // Enlist the ObjectMap with the local transaction if needed
            if (!markedDirty)
            {
                session.markMapDirty(this);
                markedDirty = true;
            }

            // Do the main processing of the remove() request
            oldValue = diffMap.remove(session.getTxID(), key, currThread, versionValue, context);
        }
        catch (TransactionAlreadyActiveException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("remove: The ObjectGrid runtime detected an attempt to nest transactions.");
            firstOGEx = e;
            throw;
        }
        catch (GridException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("remove: An exception occurred while attempting to process a transaction");
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);
            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }
        if (logger.IsExitEnabled)
            logger.Exit("remove");

        return oldValue;
    }
    /// <summary>
    /// Reports a failure from mapPostInvoke only when the operation itself succeeded. If an
    /// exception is already propagating (firstOGEx set), the post-invoke failure is swallowed so it
    /// cannot replace the original cause.
    /// </summary>
    private void postInvoke(GridException firstOGEx)
    {
        try
        {
            session.mapPostInvoke();
        }
        catch (GridException)
        {
            if (firstOGEx == null)
                throw;
        }
        catch (System.Exception)
        {
            if (firstOGEx == null)
                throw;
        }
    }

    /**
     * get a collection of the values stored in the object map that correspond to the collection of the keys
     */
    public IList getAll<T>(IList keyList)
    {
        return getAll<T>(keyList, false, -1, true);
    }

    /**
     * get a collection of the values stored in the object map that correspond to the collection of the keys
     * using the given locking strategy.
     */
    public IList getAll<T>(IList keyList, bool forUpdate, int overrideIsolationLevel, bool returnValues)
    {
        if (logger.IsEntryEnabled)
            logger.Entry("getAll");

        // Make sure keyList is not null
        if (null == keyList)
        {
            throw new ArgumentException("keyList parameter is null. getAll requires non-null keyList.");
        }


        session.checkClosed();
        
        // Get number of keys contained in keyList
        int listSize = keyList.Count;

        // If there's only 1 to do, call get() instead
        if (listSize == 1 && overrideIsolationLevel == -1)
        {
            IList singleRetVal = new List<T>(1);
            Object val = getInternal<T>(keyList[0], forUpdate, false, returnValues);

            try
            {
                singleRetVal.Add(val);
            }
            catch (System.Exception e)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("getAll<T>: Data type mismatch likely. Unexpected exception caught adding val=" + (null == val ? "null" : val.GetType().FullName) + "' to IList<" + typeof(T).FullName + ">; e = " + e);

                throw new InvalidCastException("Actual data type IList<" + (null == val ? "null" : val.GetType().FullName) + "> does not match generic data type IList<" + typeof(T).FullName + ">", e);
            }

            return singleRetVal;
        }

        // Make sure all elements of keyList are not null
        if (keyList.Contains(null))
        {
            // The null-element check runs after the single-key shortcut. A one-element list
            // holding null is instead rejected by getInternal's own null-key check.
            throw new ArgumentException("keyList parameter contains null element. getAll requires the keyList contains not-null element.");
        }

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        // If the list is empty, return immediately to save calculations
        if (0 == listSize)
        {
            return new ArrayList(0);
        }

        if (checkIfPermittedDuringCommit(false))
        {
            lastSequenceGenerated = null;
        }

        TxID txID = null;
        IList retVal = null;
        bool recovered = false;

        Thread currThread = Thread.CurrentThread;
        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases
            recovered = session.mapPreInvoke(currThread);

            // Get the transactionId to work with
            txID = session.getTxID();

            // Enlist the ObjectMap with the local transaction if needed
            if (!markedDirty)
            {
                session.markMapDirty(this);
                markedDirty = true;
            }

            long context = 0L;

            // Do the main processing of the getAll() request
            retVal = diffMap.getAll<T>(txID, keyList, forUpdate, currThread, recovered, overrideIsolationLevel, returnValues, context);
        }
        catch (TransactionAlreadyActiveException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("getAll: The ObjectGrid runtime detected an attempt to nest transactions.");
            firstOGEx = e;
            throw;
        }
        catch (GridException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("getAll: An exception occurred while attempting to process a transaction");
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);
            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }

        if (logger.IsExitEnabled)
            logger.Exit("getAll");

        // Return the list containing the values found
        return retVal;
    }

    /**
     * do a get and lock all the objects in the objectmap
     */
    public IList getAllForUpdate<T>(IList keyList)
    {
        return getAll<T>(keyList, true, -1, true);
    }

    /**
     * This method removes the entries from this ObjectMap and underlying
     *  BackingMap when the transaction is committed. It will have the same behavior as remove(Object key) if there is one entry in the collection.
     *
     */
    public void removeAll(IList keyList)
    {
        if (logger.IsEntryEnabled)
        {
            logger.Entry("removeAll");
        }

        // Make sure keyList is not null
        if (null == keyList)
        {
            throw new ArgumentException("keyList parameter is null. removeAll requires non-null keyList.");
        }

        // Make sure all elements of keyList are not null
        if (keyList.Contains(null))
        {
            throw new ArgumentException("keyList parameter contains null element. removeAll requires the keyList contains not-null element.");
        }

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        checkIfPermittedDuringCommit(true);
        session.checkClosed();
        lastSequenceGenerated = null;

        Thread currThread = Thread.CurrentThread;
        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases
            session.mapPreInvoke(currThread);

            // Enlist the ObjectMap with the local transaction if needed
            if (!markedDirty)
            {
                session.markMapDirty(this);
                markedDirty = true;
            }

            // Do the main processing of the removeAll() request
            diffMap.removeAll(keyList);
        }
        catch (TransactionAlreadyActiveException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("removeAll: The ObjectGrid runtime detected an attempt to nest transactions.");
            firstOGEx = e;
            throw;
        }
        catch (CacheKeyNotFoundException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("removeAll: The key was not found during the processing of the ObjectMap operation");
            firstOGEx = e;
            throw;
        }
        catch (GridException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("removeAll: An exception occurred while attempting to process a transaction");
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);
            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }

        if (logger.IsExitEnabled)
        {
            logger.Exit("removeAll");
        }
    }

    /**
     * This method puts all of the ObjectMap objects into the underlying
     *  BackingMap. If the map is null, it throws an illegal argument exception. If
     *  any of the objects within the map does not exist in this ObjectMap then that
     * object/entry will be added to the ObjectMap. If an object is already
     * present in this ObjectMap then its value will be updated with the new value
     * as provided by the passed in map.
     *
     */
    public void putAll(IDictionary map)
    {
        // In upsert mode only a generic type whose definition name contains OrderedDictionary is
        // accepted. A null map passes this check and is then rejected by upsertAll.
        if (putMode == PutMode.UPSERT)
        {
            if (null != map && (!map.GetType().IsGenericType || !map.GetType().GetGenericTypeDefinition().Name.Contains("OrderedDictionary")))
            {
                throw new ArgumentException("map parameter must be of type: OrderedDictionary<>");
            }

            upsertAll(map);
            return;
        }

        // Make sure the map is not null
        if (null == map)
        {
            throw new ArgumentException("map parameter is null. putAll requires non-null map.");
        }

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        checkIfPermittedDuringCommit(true);
        session.checkClosed();

        // Make sure all elements of the map have non-null values
        foreach (Object v in map.Values)
        {
            if ((null != v) || ivNullValuesSupported)
                continue;

            throw new ArgumentException("map parameter contains a null value. null values are not supported by the BackingMap configuration.");
        }

        lastSequenceGenerated = null;

        Thread currThread = Thread.CurrentThread;

        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases
            session.mapPreInvoke(currThread);

            // Enlist the ObjectMap with the local transaction if needed
            if (!markedDirty)
            {
                session.markMapDirty(this);
                markedDirty = true;
            }

            diffMap.putAll(map);
        }
        catch (TransactionAlreadyActiveException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("internalPutAll: The ObjectGrid runtime detected an attempt to nest transactions.");
            firstOGEx = e;
            throw;
        }
        catch (TransactionException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("internalPutAll: An exception occurred while attempting to process a transaction");
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);
            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }

        if (logger.IsExitEnabled)
        {
            logger.Exit("internalPutAll");
        }
    }


    /**
     * invalidate(Object key, boolean isGlobal); call is meant to be used when an application determines a cached object is stale
     * or incorrect but the ObjectGrid can not be aware that it is. The key passed in must be no-null.
     * Only a global invalidation enlists this ObjectMap with the transaction.
     */
    public void invalidate(Object key, bool isGlobal)
    {
        if (logger.IsEntryEnabled)
            logger.Entry("invalidate");

        // Make sure the key is not null
        if (null == key)
        {
            throw new ArgumentException("key parameter is null. invalidate requires non-null key.");
        }

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        checkIfPermittedDuringCommit(true);
        session.checkClosed();
        lastSequenceGenerated = null;

        Thread currThread = Thread.CurrentThread;
        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases
            session.mapPreInvoke(currThread);

            // Enlist the ObjectMap with the local transaction if needed
            if (!markedDirty)
            {
                // Local invalidation does not enlist the map with the transaction, so it adds
                // nothing to commit processing. Only a global one marks the map dirty.
                if (isGlobal)
                {
                    session.markMapDirty(this);
                    markedDirty = true;
                }
            }

            // Do the main processing of the invalidate() request
            diffMap.invalidate(null, key, isGlobal, currThread);
        }
        catch (TransactionAlreadyActiveException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("invalidate: The ObjectGrid runtime detected an attempt to nest transactions.");
            firstOGEx = e;
            throw;
        }
        catch (GridException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("invalidate: An exception occurred while attempting to process a transaction");
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);
            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }
        if (logger.IsExitEnabled)
            logger.Exit("invalidate");
    }

    /**
     * invalidateAll(Collection keys, boolean isGLobal); post a collection of keys to be invalidated in the ObjectGrid.
     * Only a global invalidation enlists this ObjectMap with the transaction.
     */
    public void invalidateAll(IList keys, bool isGlobal)
    {
        if (logger.IsEntryEnabled)
            logger.Entry("invalidateAll");

        // Make sure keys is not null
        if (null == keys)
        {
            throw new ArgumentException("keys parameter is null. invalidateAll requires non-null keys.");
        }

        // Make sure all elements of keys are not null
        if (keys.Contains(null))
        {
            throw new ArgumentException("keys parameter contains null element. invalidateAll requires the keys contains not-null element.");
        }

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        checkIfPermittedDuringCommit(true);
        session.checkClosed();
        lastSequenceGenerated = null;

        Thread currThread = Thread.CurrentThread;
        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases
            session.mapPreInvoke(currThread);

            // Enlist the ObjectMap with the local transaction if needed
            if (!markedDirty)
            {
                // As with invalidate, only a global invalidation enlists the map.
                if (isGlobal)
                {
                    session.markMapDirty(this);
                    markedDirty = true;
                }
            }

            // Do the main processing of the invalidateAll() request
            diffMap.invalidateAll(null, keys, isGlobal, currThread);
        }
        catch (TransactionAlreadyActiveException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("invalidateAll: The ObjectGrid runtime detected an attempt to nest transactions.");
            firstOGEx = e;
            throw;
        }
        catch (GridException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("invalidateAll: An exception occurred while attempting to process a transaction");
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);
            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }
        if (logger.IsExitEnabled)
            logger.Exit("invalidateAll");
    }

    /// <summary>
    /// Modifies the TimeToLive of the ObjectMap and returns the previous value
    /// </summary>
    /// <param name="ttl"></param>
    public int setTimeToLive(int ttl)
    {
        if (logger.IsEntryEnabled)
            logger.Entry("setTimeToLive: " + ttl);

        // USE_MAP_DEFAULT is the lowest accepted value and means "revert to the map's setting".
        if (ttl < ClientConstants.USE_MAP_DEFAULT)
        {
            throw new ArgumentException("Time to live value must be greater than or equal to " + ClientConstants.USE_MAP_DEFAULT);
        }

        // Per-transaction TTL only applies to last-access or last-update-time evictors. Any other
        // evictor type is rejected before any state changes.
        if (baseMap.getTtlEvictorType() != TTLType.LAST_ACCESS_TIME && baseMap.getTtlEvictorType() != TTLType.LAST_UPDATE_TIME)
        {
            throw new InvalidOperationException("ObjectMap.setTimeToLive method can not be used for map with evictor type = " + baseMap.getTtlEvictorType().ToString());
        }

        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        // Returns the effective previous TTL. While no per-map override is set (USE_MAP_DEFAULT),
        // this is the backing map's configured value, not the marker.
        int retVal = (ivTimeToLive == ClientConstants.USE_MAP_DEFAULT ? baseMap.getTimeToLive() : ivTimeToLive);
        ivTimeToLive = ttl;
        diffMap.setTimeToLive(ttl);

        if (logger.IsExitEnabled)
            logger.Exit("setTimeToLive: " + retVal);

        return retVal;
    }

    /**
     * Since this class is part of a Pool that is remotely reused, there
     * is a set of "instance information" that needs to be cleared for
     * good hygiene.  This method is called when the enclosing session
     * is closed.
     */
    public void reset()
    {
        if (logger.IsEntryEnabled)
            logger.Entry("reset");

        // Clearing the enlistment flag lets the next transaction enlist the map again. It also
        // lets setPutMode be called again.
        markedDirty = false;
        // forget any changes we made
        diffMap.reset(false);
        lastSequenceGenerated = null;
        // Clearing isCommitting re-enables writes for the next use of this pooled map.
        isCommitting = false;

        if (logger.IsExitEnabled)
            logger.Exit("reset");
    }

    /**
     * This method resets all map attributes that may have been
     * changed during a transaction.
     *
     * This method is called when the enclosing session has been
     * closed.
     */
    public void resetMapAttributes()
    {
        if (logger.IsEntryEnabled)
            logger.Entry("resetMapAttributes");

        // Reset the transaction time to live
        if (ivTimeToLive != ClientConstants.USE_MAP_DEFAULT)
        {
            ivTimeToLive = ClientConstants.USE_MAP_DEFAULT;
            diffMap.setTimeToLive(ClientConstants.USE_MAP_DEFAULT);
        }

        // Reset the transaction lock timeout
        if (ivLockTimeout != ClientConstants.USE_MAP_DEFAULT)
        {
            ivLockTimeout = ClientConstants.USE_MAP_DEFAULT;
            diffMap.setLockTimeout(ClientConstants.USE_MAP_DEFAULT,
                                   ivLockTimeout);
        }

        // Reset the transaction isolation level
        if (_isPessimistic)
        {
            // The pessimistic default is repeatable read. The diff map is told USE_MAP_DEFAULT
            // rather than the explicit level.
            if (isolationLevel != SessionImpl.ISOLATION_REPEATABLE_READ)
            {
                isolationLevel = SessionImpl.ISOLATION_REPEATABLE_READ;
                diffMap.setTransactionIsolationLevel(ClientConstants.USE_MAP_DEFAULT);
            }
        }

        // The put mode reverts to upsert after every session, whatever the previous transaction
        // chose.
        putMode = PutMode.UPSERT;

        if (logger.IsExitEnabled)
            logger.Exit("resetMapAttributes");
    }

    /// <summary>
    /// Lazily caches the diff map's sequence. Every mutating operation nulls it, so it is rebuilt
    /// after any change.
    /// </summary>
    private void generateLogSequence()
    {
        if (lastSequenceGenerated == null)
        {
            lastSequenceGenerated = diffMap.getSequence();
        }
    }

    public LogSequenceImpl getLastSequence()
    {
        return lastSequenceGenerated;
    }

    public LogSequence getSequence()
    {
        return lastSequenceGenerated;
    }

    public BaseMap getBaseMap()
    {
        return baseMap;
    }

    /**
     * This behaves like the put() method, but it expects the key to not be in the cache. If the
     * key is in the cache, then the insert will fail by throwing a DuplicateKeyException.
     *
     */
    public void insert(Object key, Object value)
    {
        insert(key, value, 0L);
    }

    /**
     * Inserts a key-value pair into the ObjectMap in a deferred way. A key is not inserted into
     * the ObjectMap right away, instead it is done at the time of the commit.
     *
     */
    public void insert(Object key, Object value, long context)
    {
        if (logger.IsEntryEnabled)
            logger.Entry("insert");

        // Make sure the key is not null
        if (null == key)
        {
            throw new ArgumentException("key parameter is null. insert requires non-null key.");
        }

        // Make sure the value is not null
        if (!ivNullValuesSupported && (null == value))
        {
            throw new ArgumentException("value parameter is null. null values are not supported by the BackingMap configuration.");
        }

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        checkIfPermittedDuringCommit(true);
        session.checkClosed();
        lastSequenceGenerated = null;

        Thread currThread = Thread.CurrentThread;

        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases
            session.mapPreInvoke(currThread);

            // Enlist the ObjectMap with the local transaction if needed
            if (!markedDirty)
            {
                session.markMapDirty(this);
                markedDirty = true;
            }

            // Do the main processing of the insert() request
            diffMap.insert(key, value, context);
        }
        catch (TransactionAlreadyActiveException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("insert: The ObjectGrid runtime detected an attempt to nest transactions.");
            firstOGEx = e;
            throw;
        }
        catch (DuplicateKeyException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("insert: A duplicate key exception was detected during the processing of the ObjectMap operation");
            firstOGEx = e;
            throw;
        }
        catch (GridException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("insert: An exception occurred while attempting to process a transaction");
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);
            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }

        if (logger.IsExitEnabled)
            logger.Exit("insert");
    }

    /**
     * Update allows a value for a key to be updated within the cache. It follows the Put semantics for
     * updating cacheEntries
     */
    public void update(Object key, Object value)
    {
        update(key, value, null, 0L);
    }

    /**
     * Updates a key-value pair into the ObjectMap in a deferred way. A key is not updated into
     * the ObjectMap right away, instead it is done at the time of the commit.
     *
     */
    public void update(Object key, Object value, Object versionValue, long context)
    {
        if (logger.IsEntryEnabled)
            logger.Entry("update");

        // Make sure the key is not null
        if (null == key)
        {
            throw new ArgumentException("key parameter is null. update requires non-null key.");
        }

        // Make sure the value is not null
        if (!ivNullValuesSupported && (null == value))
        {
            throw new ArgumentException("value parameter is null. null values are not supported by the BackingMap configuration.");
        }

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        checkIfPermittedDuringCommit(true);
        session.checkClosed();
        lastSequenceGenerated = null;

        Thread currThread = Thread.CurrentThread;

        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases
            session.mapPreInvoke(currThread);

            // Enlist the ObjectMap with the local transaction if needed
            if (!markedDirty)
            {
                session.markMapDirty(this);
                markedDirty = true;
            }

            // Do the main processing of the update() request
            diffMap.update(null, key, value, versionValue, currThread, context);
        }
        catch (CacheKeyNotFoundException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("update: The key was not found during the processing of the ObjectMap operation");
            firstOGEx = e;
            throw;
        }
        catch (TransactionAlreadyActiveException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("update: The ObjectGrid runtime detected an attempt to nest transactions.");
            firstOGEx = e;
            throw;
        }
        catch (GridException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("update: An exception occurred while attempting to process a transaction");
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);
            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }

        if (logger.IsExitEnabled)
            logger.Exit("update");
    }

    /**
     * This is typically used to do a quick test to see if a key exists in the cache
     */
    public bool containsKey(Object key)
    {
        if (logger.IsEntryEnabled)
            logger.Entry("containsKey");

        if (null == key)
        {
            throw new ArgumentException("key parameter is null. containsKey requires non-null key.");
        }

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        session.checkClosed();
        bool retVal = false;
        bool recovered = false;

        if (checkIfPermittedDuringCommit(false))
        {
            lastSequenceGenerated = null;
        }

        Thread currThread = Thread.CurrentThread;

        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases
            recovered = session.mapPreInvoke(currThread);

            // Enlist the ObjectMap with the local transaction if needed
            if (!markedDirty)
            {
                session.markMapDirty(this);
                markedDirty = true;
            }


            // containsKey enlists the map like a read, so it can take part in the transaction's
            // locking.
            retVal = diffMap.containsKey(session.getTxID(), key, recovered, currThread);
        }
        catch (TransactionAlreadyActiveException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("containsKey: The ObjectGrid runtime detected an attempt to nest transactions.");
            firstOGEx = e;
            throw;
        }
        catch (GridException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("containsKey: An exception occurred while attempting to process a transaction");
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);
            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }

        if (logger.IsExitEnabled)
            logger.Exit("containsKey {0}", retVal);

        return retVal;
    }

    public BackingMap getBackingMap()
    {
        return baseMap;
    }
    /**
     * This method will perform all pre-commit processing for all modified
     * objects within this Map
     */
    public void flush()
    {
        if (logger.IsEntryEnabled)
            logger.Entry("flush");

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        session.checkClosed();
        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases

            if (session.mapPreInvoke(Thread.CurrentThread))
            {
                return;
            }

            // Get current default transaction
            TxID txID = session.getTxID();

            // Flush any requests or changes that had been buffered
            if (session.isDirty(this))
            {
                internalFlush(txID, isCommitting);
            }
        }
        catch (GridException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("flush: An exception occurred while attempting to process a transaction");
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("flush: An exception occurred while attempting to process a transaction");
            // Non-grid exceptions are wrapped so callers of flush only ever see GridException from
            // this block.
            firstOGEx = new GridException(t);
            throw firstOGEx;
        }
        finally
        {
            postInvoke(firstOGEx);
        }

        if (logger.IsExitEnabled)
            logger.Exit("flush");
    }

    /** internal flush that does the equivalent of flush and applies pending changes through the CacheLoader
    * @param txID TxID to use for CacheLoader callback
    * @param committing indicates if the tx is flushing as part of commit
    */
    public void internalFlush(TxID txID, bool committing)
    {
        if (logger.IsEntryEnabled)
            logger.Entry("internalFlush");

        // Recording the commit state here makes later writes on this map fail in
        // checkIfPermittedDuringCommit once commit processing has started.
        isCommitting = committing;

        // Now get the log sequence
        generateLogSequence();

        // If dirty, that means we have changes to backingMap
        if (lastSequenceGenerated.isDirty())
        {
            // apply LogSequence, and let CacheLoader update External Source of Record
            if (!baseMap.writeOperationsAllowed() && !session.isSessionAttributeSet(0) && lastSequenceGenerated.hasPendingWriteOperation())
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("internalFlush: Cannot perform update operations on ReadOnly or replica map '{0}':'{1}':'{2}'", baseMap.getObjectGridName(), baseMap.getMapSetName(), baseMap.getName());

                String msg = "Cannot perform update operations on ReadOnly or replica map: " + baseMap.getObjectGridName() +
                             ":" + baseMap.getMapSetName() +
                             ":" + baseMap.getName();

                if (baseMap.getReadOnly())
                {
                    msg += " ReadOnly";
                }

                msg = msg + " Type: " + baseMap.getActivationType();

                throw new ReadOnlyException(msg);
            }

            // The session passed to the CacheLoader comes from the TxID, not from this map's
            // field.
            baseMap.applyCacheLoader((SessionImpl)txID.getSession(),
                                                     txID,
                                                     lastSequenceGenerated);
        }

        if (logger.IsExitEnabled)
            logger.Exit("internalFlush");
    }

    /** checkIfPermittedDuringCommit routes through to the enclosing session.
    *
    * @param writing indicates if the request is into write or not
    *
    * @return boolean indicating if tx is either not commiting or if
    *                 the right flags are set to let read operations through in the pre-commit
    *                 state (typically triggered by the use of the CacheLoader
    */
    private bool checkIfPermittedDuringCommit(bool writing)
    {
        // A write is refused once this map has started committing. Any operation is also refused
        // when the session says it is not permitted at this stage of commit. The timeout check
        // runs first, so a timed-out transaction reports its timeout rather than this generic
        // error.
        if ((writing && isCommitting) || !session.isOperationPermittedDuringCommit(writing))
        {
            session.throwExceptionIfTimedOut();

            throw new InvalidOperationException("Map operation called on a map " + baseMap.getName() +
                                                       " after its changes were processed for commit.  If allowed to complete," +
                                                       " this change would be lost.  If this map operation should be performed during Loader.batchUpdate, flush before" +
                                                       " committing your transaction.");
        }

        // Returns true only for a read made outside commit processing, or while the session is
        // flushing. Read callers then drop the cached log sequence so the next flush rebuilds it.
        // A read made during commit leaves the sequence in place, because it may already have been
        // handed to the CacheLoader.
        return !writing && !isCommitting && (!session.isCommitting() || session.isFlushing());
    }

    /**
     * set the lock timeout
     * @param seconds
     */
    public void setLockTimeout(int seconds)
    {
        // Maps that are neither optimistic nor pessimistic keep no lock timeout. The call is
        // ignored instead of rejected.
        if (!isOptimistic && !_isPessimistic)
        {
            return;
        }

        // convert seconds to milliseconds
        long milis = (seconds < 1) ? seconds : seconds * 1000L;

        // The early return on an unchanged value comes before range validation. Setting the same
        // out-of-range value twice in a row therefore does not throw the second time.
        if (milis == ivLockTimeout)
        {
            return;
        }

        if (seconds < ClientConstants.USE_MAP_DEFAULT)
        {
            throw new ArgumentException("Lock timeout must be greater than or equal to -1 (USE_DEFAULT)");
        }

        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        ivLockTimeout = milis;
        diffMap.setLockTimeout(seconds, milis);
    }

    /**
     * return the sequence for rollback
     */
    public LogSequenceImpl getRollbackSequence()
    {
        // Generates the sequence if none is cached, so rollback always has one to mark.
        LogSequenceImpl sequence = lastSequenceGenerated;
        if (null == sequence)
        {
            generateLogSequence();
            sequence = lastSequenceGenerated;
        }
        sequence.markAsRollingBack();

        return sequence;
    }
    /**
     * @return the session that this objectMap is dedicated to
     */
    public Session getSession()
    {
        return session;
    }

    public int getMapType()
    {
        return mapType;
    }

    public LogSequence getTransactionLogSequence()
    {
        return diffMap.getSequence();

    }

    public DiffMap getDiffMap()
    {
        return diffMap;
    }

    public override String ToString()
    {
        StringBuilder result = new StringBuilder(base.ToString());

        result.Append("{Name=").Append(baseMap.getName()).Append(
                        ", OGName=").Append(baseMap.getObjectGridName()).Append(
                        ", DiffMapSize=").Append(diffMap.size()).Append(
                        ", LockStrategy=").Append(baseMap.getLockStrategy()).Append(
                        ", TTL=").Append(ivTimeToLive).Append("}");
        return result.ToString();
    }

    public void setTransactionIsolationLevel(int newLevel)
    {
        if (_isPessimistic)
        {
            // The isolation level is changed only on pessimistic maps and only when session
            // attribute 4 is set. Otherwise the call is silently ignored.
            if (session.isSessionAttributeSet(4))
            {
                isolationLevel = newLevel;
                // Repeatable read is the diff map's built-in pessimistic level, so it is passed as
                // USE_MAP_DEFAULT rather than as an override.
                diffMap.setTransactionIsolationLevel((newLevel == SessionImpl.ISOLATION_REPEATABLE_READ) ? ClientConstants.USE_MAP_DEFAULT : newLevel);
            }
        }
    }

    public int getTransactionIsolationLevel()
    {
        return isolationLevel;
    }

    public bool isPessimistic()
    {
        return _isPessimistic;
    }

    public void markDirty()
    {
        if (!markedDirty)
        {
            session.markMapDirty(this);
            markedDirty = true;
        }
    }

    public KeyType getKeyType()
    {

        return baseMap.getKeyType();
    }

    public Object getInternalKey(Object key)
    {
        return baseMap.getKeyConversion().getInternalKey(baseMap.getSerializerContext(), key);
    }


    /**
     * Lock the specified key. The lock mode used to lock this key is specified by the
     * lockMode parameter. Only maps configured with the PESSIMISTIC locking strategy
     * can be locked.
     */
    public bool Lock(Object key, LockMode lockMode)
    {
        // Make sure the key is not null
        if (null == key)
        {
            // Unlike get, a null key here raises ArgumentNullException.
            throw new ArgumentNullException("key parameter is null. get requires non-null key.");
        }

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        session.checkClosed();

        // Explicit locks need the pessimistic strategy. Other maps throw instead of returning
        // false.
        if (!(isPessimistic()))
            throw new InvalidOperationException("The BackingMap is not configured with PESSIMISTIC locking strategy.");

        if (checkIfPermittedDuringCommit(false))
        {
            lastSequenceGenerated = null;
        }


        TxID txID = null;
        bool succeed = false;
        bool recovered = false;

        Thread currThread = Thread.CurrentThread;

        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases
            recovered = session.mapPreInvoke(currThread);

            // Get the transactionId to work with
            txID = session.getTxID();

            // Enlist the ObjectMap with the local transaction if needed
            if (!markedDirty)
            {
                session.markMapDirty(this);
                markedDirty = true;
            }
            // Do the main processing of the Lock() request
            succeed = diffMap.Lock(txID, key, lockMode, currThread, recovered);
        }
        catch (GridException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("An exception occurred while attempting to lock a key, {0} '{1}'", e.GetType(), e.Message);
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);
            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }

        return succeed;
    }

    /**
    * Lock a set of keys.  Calling this method is equivalent to calling the <code>Lock</code> method
    * iteratively.
    *
    * @param keyList The keys to lock.
    * @param lockMode The mode in which to lock each of the keys.
    *
    * @return A <code>List</code> of Boolean objects indicating whether the lock was successfully obtained
    *   for each corresponding key in the keyList.
    */
    public IList<bool> lockAll(IList keyList, LockMode lockMode)
    {

        if (null == keyList)
            throw new ArgumentNullException("keyList parameter is null. lockAll requires non-null keyList.");

        int listSize = keyList.Count;

        if (listSize == 0)
            return new List<bool>();

        // A single key is delegated to Lock, which performs its own validation. An empty list
        // returns an empty result before the session is even checked.
        if (listSize == 1)
            return new List<bool>(1) { Lock(keyList[0], lockMode) };

        session.checkClosed();

        if (!(isPessimistic()))
            throw new InvalidOperationException("The BackingMap is not configured with PESSIMISTIC locking strategy.");

        // Make sure all elements of keyList are not null
        foreach (Object key in keyList)
        {
            if (null == key)
                throw new ArgumentNullException("keyList parameter contains null element. lockAll requires the keyList contains not-null element.");
        }

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");

        if (checkIfPermittedDuringCommit(false))
            lastSequenceGenerated = null;


        TxID txID = null;
        IList<bool> succeed = null;
        bool recovered = false;

        Thread currThread = Thread.CurrentThread;

        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases
            recovered = session.mapPreInvoke(currThread);

            // Get the transactionId to work with
            txID = session.getTxID();

            // Enlist the ObjectMap with the local transaction if needed
            if (!markedDirty)
            {
                session.markMapDirty(this);
                markedDirty = true;
            }
            // Do the main processing of the lockAll() request
            succeed = diffMap.lockAll(txID, keyList, lockMode, currThread, recovered);
        }
        catch (TransactionAlreadyActiveException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("The ObjectGrid runtime detected an attempt to nest transactions.");
            firstOGEx = e;
            throw;
        }
        catch (GridException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("An exception occurred while attempting to process a transaction, {0} '{1}'", e.GetType(), e.Message);
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);
            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }

        return succeed;
    }

    public void upsert(Object key, Object value)
    {
        upsert(key, value, 0L);
    }

    /**
     *
     * Upserts a key-value pair into the ObjectMap in a deferred way. A key is not inserted into
     * the ObjectMap right away, instead it is done at the time of the commit based on map mode type.
     *
     */
    public void upsert(Object key, Object value, long context)
    {
        if (null == key)
        {
            throw new ArgumentNullException("key parameter is null. upsert requires non-null key.");
        }

        // Make sure the value is not null
        if (!ivNullValuesSupported && (null == value))
        {
            throw new ArgumentNullException("value parameter is null. null values are not supported by the BackingMap configuration.");
        }

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        checkIfPermittedDuringCommit(true);
        session.checkClosed();
        lastSequenceGenerated = null;

        Thread currThread = Thread.CurrentThread;

        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases
            session.mapPreInvoke(currThread);
            // Enlist the ObjectMap with the local transaction if needed
            if (!markedDirty)
            {
                session.markMapDirty(this);
                markedDirty = true;
            }

            // Do the main processing of the upsert() request
            diffMap.upsert(key, value, context);
        }
        catch (TransactionAlreadyActiveException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("The ObjectGrid runtime detected an attempt to nest transactions.");
            firstOGEx = e;
            throw;
        }
        catch (TransactionException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("An exception occurred while attempting to process a transaction, {0} '{1}'", e.GetType(), e.Message);
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);

            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }
    }

    public void upsertAll(IDictionary map)
    {
        if (null == map)
        {
            throw new System.ArgumentNullException("map parameter is null. upsertAll requires non-null map.");
        }

        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        checkIfPermittedDuringCommit(true);
        session.checkClosed();
        IDictionaryEnumerator iterator = map.GetEnumerator();

        // Make sure all elements of the map have non-null values
        while (iterator.MoveNext())
        {
            // Make sure all elements of the map have non-null keys
            if (null == iterator.Key)
            {
                throw new System.ArgumentNullException("map parameter contains null key. upsertAll requires the map contains not-null key.");
            }

            if (!ivNullValuesSupported && (null == iterator.Value))
            {
                throw new System.ArgumentNullException("map parameter contains a null value. null values are not supported by the BackingMap configuration.");
            }
        }

        lastSequenceGenerated = null;

        Thread currThread = Thread.CurrentThread;

        GridException firstOGEx = null;
        try
        {
            // Has to be called in all non-singleton cases
            session.mapPreInvoke(currThread);

            // Enlist the ObjectMap with the local transaction if needed
            if (!markedDirty)
            {
                session.markMapDirty(this);
                markedDirty = true;
            }

            diffMap.upsertAll(map);
        }
        catch (TransactionAlreadyActiveException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("The ObjectGrid runtime detected an attempt to nest transactions.");
            firstOGEx = e;
            throw;
        }
        catch (TransactionException e)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("An exception occurred while attempting to process a transaction, {0} '{1}'", e.GetType(), e.Message);
            firstOGEx = e;
            throw;
        }
        catch (System.Exception t)
        {
            try
            {
                session.unexpectedThrowable(t);
            }
            catch (GridException e)
            {
                firstOGEx = e;
                throw;
            }
        }
        finally
        {
            postInvoke(firstOGEx);
        }
    }

    /**
     * Set the put mode mode of the ObjectMap to use for subsequent updates.
     *  @param putMode - put mode to use for subsequent puts of the ObjectMap.
     *                 Default is upsert.
     */
    public virtual void setPutMode(PutMode putMode)
    {
        // Do not allow the Map to be used if it has been destroyed
        if (baseMap.isDestroyed())
        {
            throw new InvalidOperationException("The BackingMap associated with this ObjectMap has been destroyed");
        }

        // The put mode can change only before this map is enlisted in the current transaction.
        // Once any operation has marked it dirty, the mode is fixed until reset.
        if (markedDirty)
        {
            throw new TransactionAlreadyActiveException("ObjectMap has already been modified, so cannot call setPutMode");
        }

        this.putMode = putMode;
    }

    /**
     * Return the put mode mode of the ObjectMap to use for subsequent updates.
     *  @return putMode - put mode to use for subsequent puts of the ObjectMap.
     *                 Default is upsert.
     */
    public virtual PutMode getPutMode()
    {
        return putMode;
    }

    /**
    * ObjectMap.getWithSingleRetry retrieves the specified object just like ObjectMap.get,
    * but through an object map wrapper that retries once. It uses the session's
    * RequestRetryTimeout, the client configuration's RequestRetryTimeout, or the
    * TransactionTimeout (at most 30 seconds) to determine how long to wait.
    * 
    * @param key key to retrieve
    * @return Object retrieved; null if key not found
    */
    public Object getWithSingleRetry<T>(Object key)
    {
        long retryTimeout;

        // Get config to use
        ObjectGridImpl og = (ObjectGridImpl)session.getObjectGrid();
        IBM.Ws.Caching.Properties.ClientProperties clientProp = og.getClientConfig();

        // Get appropriate request retry timeout value
        retryTimeout = getRequestTimeout(clientProp);

        if (retryTimeout != 0)
        {
            // Pad timeout with 33%+ (1/3) to ensure that client-side exceptions are thrown rather than being a target for a retryable error.
            retryTimeout = retryTimeout + (retryTimeout / 3);
        }

        // Create a new object map wrapper and let it deal with connection and transaction management
        ObjMapWrapper objMapWrapper = ObjMapWrapper.getObjectMapWrapper(session, this.getName(), retryTimeout);

        return objMapWrapper.get<T>(key);

    }

    // get the request/transaction timeout using various settings from clientconfig
    private long getRequestTimeout(IBM.Ws.Caching.Properties.ClientProperties clientProp)
    {
        if (session.getRequestRetryTimeout() > 0)
        {
            return session.getRequestRetryTimeout();

        }
        else if (clientProp != null && clientProp.RequestRetryTimeout > 0)
        {
            // Use the timeout value from the clientProp object
            return clientProp.RequestRetryTimeout;
        }
        else
        {

            // Use the transaction timeout value, but no greater than 30 secs
            return Math.Min(session.getTransactionTimeout() * 1000L, 30000L);
        }
    }
}
}
