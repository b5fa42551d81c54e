/*
 * Serves a client-side backing map that keeps no entries of its own: reads go through the
 * configured Loader and come back as cache entries built by a factory chosen at initialize, and
 * commit-time changes reach the loader's batchUpdate when write-through is on. The expected call
 * order is constructor, then the configuration setters (lock strategy, read-only, null values,
 * lock timeout, TTL), which throw once initialize has run, then initialize, then activate.
 * initialize derives the serializer state (key and value serializer flags, key conversion, context
 * and factories), which createCacheEntry, serializeValueFromLoader, objectToBytes and
 * bytesToObject all read. Loader reads pass per-request options by putting a ClientGetRequestInfo
 * into the transaction's slot just before the loader get and setting it back to null just after.
 */
using IBM.VeltaNor.Caching;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Xio.Plugins.Io;
using System.Threading;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;
using IBM.VeltaNor.Caching.Map;
using XsByteBuffer = IBM.Ws.Caching.Utils.XsByteBuffer;
using XsByteBufferManager = IBM.Ws.Caching.Utils.XsByteBufferManager;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// BaseMap is a client-side BackingMap implementation. Entries that are not
    /// held locally are fetched through the configured Loader, and updates are
    /// written back through it when write-through is enabled.
    /// </summary>
    internal sealed class BaseMap : BackingMapExtensions, BackingMap, SystemMap, ICloneable, KeyConfig, CacheEntryHelper
    {
        /// <summary>
        /// Map name given to the constructor; initialize joins it to the grid name to form
        /// fullName, and it appears in every log line.
        /// </summary>
        public readonly String name;
        /// <summary>
        /// Null until initialize runs, then the grid name, a dot and the map name; for grid "G" and
        /// map "M" it becomes "G.M".
        /// </summary>
        public String fullName;
        //Store element info pMap for pseudocache map.
        private CacheEntryFactory pMap;

        /// <summary>
        /// ObjectGridImpl reference.
        /// </summary>
        public readonly ObjectGridImpl daddy;
        /// <summary>
        /// <c>true</c> if the <see cref="BaseMap.initialize">BaseMap.initialize</see>
        /// method has completed successfully.
        /// </summary>
        private bool ivInitialized = false; //cache initialization status

        /// <summary>
        /// Can only be changed before initialize; while true, writeOperationsAllowed returns false
        /// whatever the activation type.
        /// </summary>
        private bool ivReadOnly;
        /// <summary>
        /// Volatile because getRaw, getAllRaw, applyCacheLoader and writeOperationsAllowed read it
        /// without a lock, while activate writes it under a lock on this map. The loader is
        /// consulted for reads and batch updates only when it equals PrimaryClientOrLocal.
        /// </summary>
        private volatile ActivationType ivActivationType;
        /// <summary>
        /// Checked and then set by destroy, so a repeated destroy call skips
        /// serializerAccessor.destroy.
        /// </summary>
        private volatile bool ivIsDestroyed;

        /// <summary>
        /// Index of the transaction slot that carries a ClientGetRequestInfo for the length of one
        /// loader get; getAllRaw treats -1 as having no slot and then sends no request info.
        /// </summary>
        private readonly int ivClientGetRequestSlot;
        /// <summary>
        /// Reported by isDynamic; nothing else in this class reads it.
        /// </summary>
        private readonly bool _isDynamic;
        /// <summary>
        /// Set to MapConstants.CLIENT by the constructor and never reassigned, so isClient is true
        /// for every instance and the loader's get results are expected to carry one element more
        /// than the keys asked for.
        /// </summary>
        private readonly int mapType;
        private readonly bool ivIsInternal;
        /// <summary>
        /// Public and settable through setLoader; when null, reads produce KEY_NOT_FOUND entries,
        /// applyCacheLoader does nothing and activate skips the preload.
        /// </summary>
        public Loader cacheLoader;
        private String clientID;
        /// <summary>
        /// Fixed at 0 by the constructor; it is only reported through getPartitionId and ToString.
        /// </summary>
        private readonly int partitionId;
        private String mapSetName = null;
        /// <summary>
        /// Stored in seconds exactly as passed to setTimeToLive, with no range check, and only read
        /// back by getTimeToLive.
        /// </summary>
        private int ttlEvictionTimeout = 0;
        private TTLType ttlEvictionType = TTLType.NONE;
        /// <summary>
        /// Starts as the shared single-partition manager; setPartitionManager may replace it at any
        /// time but rejects null.
        /// </summary>
        private PartitionManager partitionManager = singlePartitionManager;
        private CopyMode ivGridCopyMode = CopyMode.COPY_ON_READ_AND_COMMIT;
        /// <summary>
        /// Readonly and set to true, so isCopyToBytesXDF returns true for every instance.
        /// </summary>
        private readonly bool isCopyModeBytesXDF = true;
        private static readonly Ws.Caching.Logging.ClientLogger logger =
            Ws.Caching.Logging.ClientLogger.GetClientLogger(
                "Client.Xio.Map", "BaseMap");

        /// <summary>
        /// Static readonly fields are initialized before any instance is constructed, so the
        /// instance field partitionManager above already sees this shared manager.
        /// </summary>
        private static readonly PartitionManager singlePartitionManager = new PartitionManagerImpl(null, 1, 0);

        /// <summary>
        /// Null until initialize creates it; getEmptyLogSequence returns whatever is present at
        /// call time.
        /// </summary>
        private LogSequenceImpl emptyLogSequence;

        /// <summary>
        /// During initalization it will determine the entryFactory to be use by this BaseMap
        /// </summary>
        private int cacheEntryFactoryMask;
        /// <summary>
        /// Serializer accesor;
        /// </summary>
        public readonly SerializerAccessorImpl serializerAccessor;

        /// <summary>
        /// Pool shared by all maps; every output or input stream taken from it in this class is
        /// handed back inside a finally block.
        /// </summary>
        private static readonly XsDataStreamPool xsDataStreamPool = 
            XsDataStreamPool.getInstance();
        
        /// <summary>
        /// Assigned the shared pseudoHashtable by initialize, so all instances point at the same
        /// table once initialized.
        /// </summary>
        private volatile ObjectGridHashtable<PseudoEntry> cacheEntries;
        private static readonly ObjectGridHashtable<PseudoEntry> pseudoHashtable = new PseudoHashtable();

        /// <summary>
        /// Holds the validated copy produced by setCustomProperties; callers only ever see a
        /// read-only view of it.
        /// </summary>
        private IDictionary<String, String> customProperties;

        /// <summary>
        /// initialize sets this to false before choosing the entry factory, so a value set earlier
        /// through setNearCacheEnabled is overwritten; a later call only changes what
        /// isNearCacheEnabled reports.
        /// </summary>
        private bool nearCacheEnabled;

        /// <summary>
        /// Stays the no-op conversion unless initializeSerializerState finds a key serializer
        /// plugin, which swaps in KeyConversionSimple.
        /// </summary>
        private KeyConversion keyConversion = KeyConversionNoop.instance;

        /// <summary>
        /// These three flags are recomputed together by initializeSerializerState and stay false
        /// when no map serializer plugin exists.
        /// </summary>
        private bool _useKeySerializer = false;
        private bool _useValueSerializer = false;
        private Boolean versionableValueSerializer = false;

        /// <summary>
        /// Context and factories are null until a map serializer plugin is found; getKeyFactory,
        /// getValueFactory and getSerializerContext return them as they are.
        /// </summary>
        private DataObjectContextExtensions dataObjectContext = null;
        private DataObjectValueFactoryExtensions serializedValueFactory = null;
        private DataObjectKeyFactoryExtensions serializedKeyFactory = null;

        /// <summary>
        /// When false, a null value coming back from the loader is rejected with a LoaderException
        /// instead of becoming a cache entry.
        /// </summary>
        private bool ivNullValuesSupported = true;

        /// <summary>
        /// Only changeable before initialize; this class itself only stores and returns it.
        /// </summary>
        private LockStrategy ivLockStrategy = LockStrategy.OPTIMISTIC;
        /// <summary>
        /// The lock wait timeout in milliseconds.
        /// 15 seconds
        /// </summary>
        private long ivLockWaitTimeout = 15000L;

        /// <summary>
        /// Protected constructor so the factory can create new instances.
        /// </summary>
        /// <param name="dad">The <see cref="ObjectGridImpl">ObjectGridImpl</see>
        /// that handles the services around this class.
        /// </param>
        /// <param name="name">The name of this ObjectMap, used at initialization
        /// as a key for Config XML.
        /// </param>
        /// <param name="isDynamicMap">this is a dynamic map</param>
        /// <param name="isTemplateMap">this is a template map</param>
        /// <param name="isInternal">this is an internal map</param>
        /// <param name="clientGetRequestSlot">txn slot object index for ClientGetRequestInfo</param>
        public BaseMap(ObjectGridImpl dad, String name,
                    bool isDynamicMap, bool isTemplateMap, bool isInternal,
                    int clientGetRequestSlot)
        {
            // The entry trace builds an argument array, so it is guarded to avoid that allocation
            // when entry tracing is off.
            if (logger.IsEntryEnabled)
            {
                logger.Entry("<ctor>: ObjectGridImpl = {0}, name = {1}, isDynamicMap = {2}, isTemplateMap = {3}, isInternal = {4}, clientRequestSlot = {5}",
                    new Object[] { dad, name, isDynamicMap, isTemplateMap, isInternal, clientGetRequestSlot });
            }

            this.daddy = dad;
            this.name = name;
            // Every configuration setter checks this flag and throws once it is true, so it must
            // start false.
            ivInitialized = false;
            _isDynamic = isDynamicMap;
            ivIsInternal = isInternal;
            ivClientGetRequestSlot = clientGetRequestSlot;

            // as a client, use the default id because we don't support partitioning.
            partitionId = 0;

            // The accessor is constructed around this instance and is the source of the map
            // serializer plugin that initialize checks or registers.
            serializerAccessor = new SerializerAccessorImpl(this);
            keyConversion = KeyConversionNoop.instance;
            // The map type never changes after this point, which fixes isClient to true and the
            // extra element in loader results.
            mapType = MapConstants.CLIENT;
            if (logger.IsExitEnabled)
            {
                logger.Exit("<ctor>: this BaseMap = '{0}'", this);
            }
        }

        //=============================================================================
        // ObjectMap methods
        //=============================================================================

        public void setLoader(Loader loader)
        {
            // Passing null turns off the loader paths: getRaw then creates KEY_NOT_FOUND entries
            // and activate no longer preloads.
            cacheLoader = loader;
        }

        /// <summary>
        /// Does nothing unless the session has write-through on and a loader is set; the batch
        /// update is sent only while activation is PrimaryClientOrLocal, and the log sequence is
        /// marked written only for a non-client map.
        /// </summary>
        public void applyCacheLoader(SessionImpl session, TxID tx, LogSequenceImpl logSequence)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("applyCacheLoader: tx = '{0}', logSequence = '{1}', map = '{2}'",
                    tx, logSequence, name);
            if (session.isWriteThroughEnabled())
            {
                if (cacheLoader != null)
                {
                    try
                    {
                        if (ivActivationType == ActivationType.PrimaryClientOrLocal)
                        {
                            cacheLoader.batchUpdate(tx, logSequence);
                        }

                        if (!isClient())
                        {
                            logSequence.MarkWritten();
                        }
                    }
                    catch (OptimisticCollisionException)
                    {
                        throw;
                    }
                    catch (LoaderException le)
                    {
                        if (logger.IsDebugEnabled)
                            logger.Debug("applyCacheLoader: caught LoaderException: {0} '{1}'", le.GetType(), le.Message);
                        // A LoaderException is only logged at debug level and then rethrown
                        // unchanged.
                        throw;
                    }
                    catch (Exception e)
                    {
                        // Any other failure is logged as a warning and wrapped in a
                        // LoaderException, so the caller does not see the raw exception type.
                        logger.WarnException(new MessageKey("GENERAL_EXCEPTION_WARNING_CWOBJ0006"), e);
                        throw new LoaderException(e);
                    }
                }
            }
            if (logger.IsExitEnabled)
                logger.Exit("applyCacheLoader:");
        }

        /// <summary>
        /// Marks the session rollback-only with the key-not-found exception; when there is no
        /// active transaction the exception is logged and swallowed, so this method does not throw
        /// for that case.
        /// </summary>
        public void handleKeyNotFoundFailure(Session session, LogSequence logSequence, KeyNotFoundException e, bool isRemote)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("handleKeyNotFoundFailure for map: {0} {1}", name, e);
            try
            {
                session.markRollbackOnly(e);
            }
            catch (NoActiveTransactionException ex)
            {
                logger.FirstFail("BaseMap.handleKeyNotFoundFailure: {0}", ex);   // typical if thrown from get(k) outside a Transaction 
                logger.Warn(new MessageKey("IGNORING_UNEXPECTED_EXCEPTION_CWOBJ0002"), ex, "BaseMap");
            }
            return;
        }

        /// <summary>
        /// Returns -3 without touching any map state; nothing is applied here.
        /// </summary>
        public long applyPMap(TxID tx,LogSequenceImpl ls)
        {
            logger.Entry("applyPMap: for map = '{0}', txid = '{1}'", name, tx);
            long retval = -3L;
            logger.Exit("applyPMap: result = '{0}'", retval);
            return retval;
        }

        /// <summary>
        /// Only traces entry and exit; no state changes after a transaction completes.
        /// </summary>
        public void afterCompletion(SessionImpl session, TxID tx, LogSequenceImpl ls, bool committed)
        {
            logger.Entry("afterCompletion: for Tx = '{0}', map = '{1}', committed = {2}",
                                  tx, name, committed);
            logger.Exit("afterCompletion: for Tx = '{0}'", tx);
        }

        /// <summary>
        /// Only traces; nothing was applied by applyPMap, so there is nothing to undo.
        /// </summary>
        public void undoApplyPMap(TxID tx, LogSequenceImpl ls)
        {
            logger.Entry("undoApplyPMap: for Tx = '{0}', map = '{1}'", tx, name);
            logger.Exit("undoApplyPMap: for tx = '{0}'", tx);
        }

        public ObjectGrid getObjectGrid()
        {
            return daddy;
        }

        public String getName()
        {
            return name;
        }

        /// <summary>
        /// Builds a cache entry for one key by asking the loader, or returns a KEY_NOT_FOUND entry
        /// when no loader is set or the map is not PrimaryClientOrLocal. The lock and commit
        /// arguments pick the request info placed in the transaction slot for the loader call; with
        /// lockTimeoutOverride -1, lockIsolationLevel -1, implicitGetOperation false and autoCommit
        /// false, no request info is sent and the loaded value goes through
        /// serializeValueFromLoader before the entry is built.
        /// </summary>
        public Xio.SystemCacheEntry getRaw(TxID txid, object key, bool forUpdate, bool bypassBaseMap, bool implicitGetOperation, int lockTimeoutOverride, bool autoCommit, int lockIsolationLevel)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("getRaw: txid = '{0}', key = '{1}', forUpdate = '{2}', bypassBaseMap = '{3}', map = '{4}'",
                    txid, key, forUpdate, bypassBaseMap, name);

            // The entry starts null, so the block below always runs and either the loader or the
            // not-found path produces it.
            SystemCacheEntry @entry = null;

            if (@entry == null)
            {
                //Not held locally : consult the loader
                if (cacheLoader != null &&
                      ivActivationType == ActivationType.PrimaryClientOrLocal)
                {
                    // The loader's get works on lists, so the single key is wrapped in a
                    // one-element list.
                    IList keyList = new List<Object>(1);
                    keyList.Add(key);
                    IList results = null;
                    ClientGetRequestInfo cgr;
                    try
                    {
                        // Any explicit lock timeout or isolation level needs its own request
                        // object; e.g. lockTimeoutOverride 5 with isolation -1 builds a new
                        // ClientGetRequestInfo carrying 5.
                        if (lockTimeoutOverride != -1 || lockIsolationLevel != -1)
                        {
                            cgr = new ClientGetRequestInfo(
                                implicitGetOperation, lockTimeoutOverride,
                                autoCommit,
                                lockIsolationLevel,
                                0);
                        }
                        else if (implicitGetOperation)
                        {
                            // special case we can use singletons instead of new object.
                            cgr = autoCommit
                                    ? ClientGetRequestInfo.defaultImplicitGetAutoCommit
                                    : ClientGetRequestInfo.defaultImplicitGetNonAutoCommit;
                        }
                        else
                        {
                            // special case we can use singletons instead of new object.
                            cgr = autoCommit
                                ? (ClientGetRequestInfo.defaultAutoCommit)
                                : null;
                        }

                        // A null request leaves the slot untouched; otherwise the slot is filled
                        // just for this call and cleared right after so a later loader call on the
                        // same transaction does not pick up these options.
                        if (cgr == null)
                        {
                            results =
                                cacheLoader.get(txid, keyList, forUpdate);
                        }
                        else
                        {
                            txid.putSlot(ivClientGetRequestSlot, cgr);
                            results =
                                cacheLoader.get(txid, keyList, forUpdate);
                            txid.putSlot(ivClientGetRequestSlot, (ClientGetRequestInfo )null);
                        }
                    }
                    catch (LoaderException)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        logger.FirstFailException("Error in getRaw", e);
                        logger.WarnException(new MessageKey("GENERAL_EXCEPTION_WARNING_CWOBJ0006"), e);
                        throw new LoaderException(e);
                    }

                    // The loader must always return a list, even for a missing key, so null is
                    // treated as a loader failure.
                    if (results == null)
                    {
                        throw new LoaderException("Loader returned null on a get invocation");
                    }

                    bool isClient = this.isClient();

                    // A client map expects two elements back, a server map one; only the first
                    // element is read as the value, e.g. a returned list of 3 elements fails here.
                    int expectedSize = (isClient ? 2 : 1);

                    if (results.Count != expectedSize)
                    {
                        throw new LoaderException(
                            "Loader returned a list with the wrong number "
                            + "of elements on a get invocation. Expected "
                            + "size was " + expectedSize + ".  Returned "
                            + "size was " + results.Count);
                    }

                    Object value = results[0];

                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("getRaw:  value = '{0}', cacheLoader = '{1}'", value, cacheLoader);
                    }

                    // A null value is accepted only when null values are supported; otherwise the
                    // loader should have returned KEY_NOT_FOUND.
                    if (value == null && !ivNullValuesSupported)
                    {
                        throw new LoaderException("Loader returned null value for key " + key
                            + ", but this BackingMap does not support null values.  Loader should return Loader.KEY_NOT_FOUND if value was not found for a key.");
                    }

                    // Only when no request info was sent is the value converted to serialized form
                    // here; with request info the loader's value is used as returned.
                    if (cgr == null)
                    {
                        value = serializeValueFromLoader(value);
                    }

                    // createCacheEntry applies key conversion and requires the value in serialized
                    // form when a value serializer is active.
                    @entry = createCacheEntry(txid.getSession(), key, value);

                    @entry.markFromLoader();
                }
                else // Key not found
                {
                    //create Cache Entry for key not found.
                    @entry = createCacheEntry(txid.getSession(), key, LoaderConstants.KEY_NOT_FOUND);

                    // The not-found entry is flagged as coming from the loader too, so callers
                    // treat it like a loaded miss.
                    @entry.markFromLoader();
                }

            }

            if (logger.IsExitEnabled)
                logger.Exit("getRaw: rc '{0}'", @entry);

            return @entry;
        }

        /// <summary>
        /// Leaves KEY_NOT_FOUND, DataObjectValue and byte[] values alone, and everything else too
        /// when no value serializer is configured; otherwise writes the value through the value
        /// serializer plugin into a pooled stream and returns the bytes. Any failure, including a
        /// serializer error, surfaces as GridException.
        /// </summary>
        private Object serializeValueFromLoader(Object value)
        {
            if ((value != LoaderConstants.KEY_NOT_FOUND) &&
                !(value is DataObjectValue) &&
                !(value is byte[]))
            {
                try
                {
                    if (_useValueSerializer)
                    {
                        ValueSerializerPlugin valSerializer =
                                serializerAccessor.getMapSerializerPlugin().getValueSerializerPlugin();

                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("BaseMap.serializeValue(): serialize value object using '{0}'", valSerializer.GetType().Name);
                        }

                        XsDataOutputStream output = null;

                        try
                        {
                            output = xsDataStreamPool.getOutputStream();
                            valSerializer.serializeDataObject(
                                dataObjectContext, value, output);
                            // The bytes are copied out before the finally block hands the stream
                            // back to the pool.
                            return output.toByteArray();
                        }
                        finally
                        {
                            if (output != null)
                            {
                                xsDataStreamPool.returnOutputStream(output);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new GridException(e);
                }
            }
            return value;
        }


        /// <summary>
        /// Returns null without any lookup, since this map holds no entries locally.
        /// </summary>
        public Xio.SystemCacheEntry getRaw(object key)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("getRaw: key = '{0}', map = '{1}'", key, name);

            SystemCacheEntry @entry = null;

            if (logger.IsExitEnabled)
                logger.Exit("getRaw: rc '{0}'", @entry);

            return @entry;
        }

        /// <summary>
        /// Always returns null; getAllRaw relies on this to treat every key it checks here as not
        /// held locally.
        /// </summary>
        public Xio.SystemCacheEntry getRaw(Ws.Caching.Xio.TxID txid, object key)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("getRaw: TxID = '{0}' key = '{1}', map = '{2}'", txid, key, name);

            SystemCacheEntry @entry = null;

            if (logger.IsExitEnabled)
                logger.Exit("getRaw: rc '{0}'", @entry);

            return @entry;
        }

        /// <summary>
        /// Returns null for any hash code; no entries are indexed by hash in this map.
        /// </summary>
        public Xio.SystemCacheEntry[] getRawByHash(int hashCode)
        {

            if (logger.IsEntryEnabled)
                logger.Entry("getRawByHash hashCode:" + hashCode + " map:" + name);

            SystemCacheEntry[] entry = null;
            if (logger.IsExitEnabled)
                logger.Exit("getRawByHash");

            return entry;
        }

        /// <summary>
        /// Returns an array with one null slot per key, e.g. three keys give a three-element array
        /// of nulls.
        /// </summary>
        public Xio.SystemCacheEntry[] getAllRaw(object[] keys)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("getAllRaw: keys = '{0}', map = '{1}'", Modify.ToString<object>(keys), name);

            int size = keys.Length;
            SystemCacheEntry[] entries = new SystemCacheEntry[size];

            if (logger.IsExitEnabled)
                logger.Exit("getAllRaw: rc '{0}'", entries);

            return entries;
        }

        /// <summary>
        /// Resolves many keys with one loader call: each key not found locally gets a null
        /// placeholder and is queued, and after the loader returns, the placeholders are filled in
        /// order. Without a loader every key becomes a KEY_NOT_FOUND entry, and when the map is not
        /// PrimaryClientOrLocal the null placeholders are left in the returned list.
        /// </summary>
        public IList<CacheEntry> getAllRaw(TxID txid, IList keys, bool forUpdate, bool bypassBaseMap, int lockTimeoutOverride, bool autoCommit, int lockIsolationLevel)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("getAllRaw: txid = '{0}', keys = '{1}', forUpdate = '{2}', bypassBaseMap = '{3}', map = '{4}'",
                    txid, Modify.ToString(keys), forUpdate, bypassBaseMap, name);

            int size = keys.Count;
            IList<CacheEntry> list = new List<CacheEntry>();

            // Create an list for all the missingKeys
            ArrayList missingKeysPartitionKeys = new ArrayList(size);
            // Both lists receive the same key in the same order, so index i in one matches index i
            // in the other and in the loader's results.
            ArrayList missingKeysList = new ArrayList(size);

            bool containsMissnigKey = false;
            // Read once so the per-key loop and the later loader call agree on whether a loader
            // exists.
            bool hasLoader = (cacheLoader != null);

            for (int i = 0; i < size; ++i)
            {
                SystemCacheEntry value = null;
                Object key = keys[i];
                if (!bypassBaseMap)
                {
                    // With bypassBaseMap set the local lookup is skipped and the value stays null,
                    // sending the key to the loader path.
                    value = getRaw(txid, key);
                }
                if (value != null)
                {
                    list.Add(value);
                }
                else if (hasLoader)
                {
                    // The null placeholder keeps the result list aligned with the input keys; it
                    // is replaced after the loader call.
                    list.Add(value);
                    containsMissnigKey = true;
                    Object partitionKey = key;
                    missingKeysPartitionKeys.Add(key);
                    missingKeysList.Add(partitionKey);

                }
                else // Key not found
                {
                    //create Cache Entry for key not found.
                    value = createCacheEntry(txid.getSession(), key, LoaderConstants.KEY_NOT_FOUND);
                    // Without a loader a missing key is answered right away with a not-found entry
                    // flagged as loaded.
                    value.markFromLoader();
                    list.Add(value);
                }
            }

            if (hasLoader)
            {
                if (containsMissnigKey)
                {
                    // Only a PrimaryClientOrLocal map calls the loader; otherwise the queued keys
                    // keep their null placeholders.
                    if (ivActivationType == ActivationType.PrimaryClientOrLocal)
                    {
                        IList results = null;
                        ClientGetRequestInfo cgr;
                        try
                        {
                            // No request info is sent when no slot is configured or the map is not
                            // a client; the remaining branches mirror getRaw except that implicit
                            // gets are not distinguished.
                            if (ivClientGetRequestSlot == -1 || !this.isClient())
                            {
                                cgr = null;
                            }
                            else if (lockTimeoutOverride != -1 || lockIsolationLevel != -1)
                            {
                                cgr = new ClientGetRequestInfo(
                                    false, lockTimeoutOverride,
                                    autoCommit,
                                    lockIsolationLevel,
                                    0);
                            }
                            else
                            {
                                //ivClientGetRequestSlot != -1 && isClient() &&
                                //lockTimeoutOverride == -1 && lockIsolationLevel == -1
                                cgr = autoCommit
                                        ? ClientGetRequestInfo.defaultAutoCommit
                                        : null;
                            }

                            if (cgr == null)
                            {
                                results = cacheLoader.get(txid, missingKeysList, forUpdate);
                            }
                            else
                            {
                                txid.putSlot(ivClientGetRequestSlot, cgr);
                                results = cacheLoader.get(txid, missingKeysList, forUpdate);
                                txid.putSlot(ivClientGetRequestSlot, (ClientGetRequestInfo )null);
                            }
                        }
                        catch (LoaderException)
                        {
                            throw;
                        }
                        catch (Exception e)
                        {
                            logger.WarnException(new MessageKey("GENERAL_EXCEPTION_WARNING_CWOBJ0006"), e);
                            throw new LoaderException(e);
                        }

                        if (results == null)
                        {
                            throw new LoaderException("Loader returned null on a get invocation");
                        }

                        bool isClient = this.isClient();

                        int missedKeys = missingKeysPartitionKeys.Count;
                        // A client expects one element beyond the missing keys; e.g. three missing
                        // keys need a four-element list, and only the first three are read.
                        int expectedSize = (isClient)
                            ? (missedKeys + 1)
                            : (missedKeys)
                                ;
                        if (results.Count != expectedSize)
                        {
                            throw new LoaderException(
                                "Loader returned a list with the wrong number "
                                + "of elements on a get invocation. Expected "
                                + "size was " + expectedSize + ".  Returned "
                                + "size was " + results.Count);
                        }

                        IList validatedResults = new ArrayList();

                        // Each loaded value is checked against the null-value rule and turned into
                        // a loader-flagged entry in the same order as the keys sent.
                        for (int i = 0; i < missedKeys; i++)
                        {
                            Object value = results[i];

                            if (value == null && !ivNullValuesSupported)
                            {
                                throw new LoaderException("Loader returned null value for key (" + missingKeysList[i] + "), but this BackingMap "
                                                         + "does not support null values.  Loader should return Loader.KEY_NOT_FOUND if value was not found for a key.");
                            }

                            {
                                SystemCacheEntry ce = null;

                                // The entry is keyed by the original key at the same index the
                                // loader saw it.
                                ce = createCacheEntry(txid.getSession(),
                                    missingKeysPartitionKeys[i], value);
                                ce.markFromLoader();
                                validatedResults.Add(ce);
                            }
                        }

                        // Fills placeholders from the end backwards, each null slot taking the
                        // last unused loaded entry. For list [Ea, null, Ec, null] and loaded [Vb,
                        // Vd], index 3 takes Vd, then index 1 takes Vb; this works because
                        // placeholders and queued keys were appended in the same order.
                        int resultIndex = missingKeysPartitionKeys.Count - 1;
                        for (int i = size - 1; i >= 0; i--)
                        {
                            if (list[i] == null)
                            {
                                list[i] = (CacheEntry)(validatedResults[resultIndex]);
                                resultIndex--;
                            }
                        }
                    }
                }
            }
            if (logger.IsExitEnabled)
                logger.Exit("getAllRaw: list = '{0}'", Modify.ToString(list));

            return list;
        }

        /// <summary>
        /// Converts the key to its internal form when a key serializer is active and, with a value
        /// serializer, requires a non-null value other than KEY_NOT_FOUND or byte[] to be a
        /// SerializedValue, replacing it with its raw array; the entry itself comes from the
        /// factory chosen at initialize.
        /// </summary>
        public SystemCacheEntry createCacheEntry(
            Session session, object k, object v)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("createCacheEntry");

            object key = _useKeySerializer ?
                keyConversion.getInternalKey(dataObjectContext, k) : k;
            object value = v;

            if (value != null
                && value != LoaderConstants.KEY_NOT_FOUND
                && _useValueSerializer
                && !(value is byte[]))
            {
                // the value must be in a serialized format...
                if (value is SerializedValue)
                {
                    // The serialized value is stored as its underlying byte array, so entries hold
                    // the same form a byte[] value would.
                    value = ((SerializedEntryExtensions)value).getDirectUnsafeArray();
                }
                else
                {
                    // Any other object type is rejected, so loader values must already be
                    // serialized when a value serializer is configured.
                    throw new InvalidCastException(value.GetType().Name + " cannot be cast to SerializedValue");
                }
            }

            SystemCacheEntry entry =
               CacheEntryFactoryHelper.createEntry(pMap, session, this, key, value);

            if (logger.IsExitEnabled)
                logger.Exit("createCacheEntry");
            return entry;
        }

        public bool isInitialized()
        {
            return ivInitialized;
        }

        public ActivationType getActivationType()
        {
            return ivActivationType;
        }

        /// <summary>
        /// Runs its steps only the first time; later calls just trace. The order matters: the empty
        /// log sequence and serializer state come before the entry factory, and the initialized
        /// flag is set last, so the configuration setters stay usable until everything else is
        /// ready.
        /// </summary>
        public void initialize()
        {
            if (logger.IsEntryEnabled)
                logger.Entry("initialize: map = '{0}'", name);
            if (!ivInitialized)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("initialize:  this BaseMap = '{0}'", this);

                // The empty log sequence is built here so getEmptyLogSequence returns non-null
                // from now on.
                emptyLogSequence = new LogSequenceImpl(daddy, name, this, null, false, false);

                // Serializer flags must be set before any entry is created, since createCacheEntry
                // reads them.
                initializeSerializationPlugins();

                // Forced off so the pseudo-table branch below is always taken.
                nearCacheEnabled = false;

                // The entry factory is chosen from the mask field as it stands at this point, and
                // every instance shares the same pseudo table.
                if (!nearCacheEnabled)
                {
                    // Store element info directly in hashtable.
                    cacheEntries = pseudoHashtable;
                    //setup the cacheentries base on cachevaluekind.
                    pMap = PseudoCacheEntryFactories.getInstance(cacheEntryFactoryMask);


                }

                // Built from the grid name and map name, e.g. "G" and "M" give "G.M".
                System.Text.StringBuilder builder = new System.Text.StringBuilder(daddy.getName());
                builder.Append('.').Append(name);
                fullName = builder.ToString();

                // Set only after all the setup above, so a failure part way leaves the map
                // uninitialized and initialize can be called again.
                ivInitialized = true;
            }
            if (logger.IsExitEnabled)
                logger.Exit("initialize: this = '{0}'", this);
        }


        /// <summary>
        /// Registers a map serializer plugin through XDFHelper when none exists yet, then
        /// initializes the accessor and derives the serializer state; the registration has to come
        /// first because the derived state reads the plugin it leaves behind.
        /// </summary>
        private void initializeSerializationPlugins()
        {
            bool debugLog = logger.IsDebugEnabled;
            if (debugLog)
            {
                logger.Entry("initializeSerializationPlugins");
            }
            if (serializerAccessor.getMapSerializerPlugin() == null)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("initializeSerializationPlugins map:" + name + ", XDF setup");

                XDFHelper.createAndRegisterMapPlugin(this);
            }
            else
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("initializeSerializationPlugins map " + daddy.getName() +
                        ":" + name + ", XDF setup skipped on criteria: mapSerializer==null=" +
                        (serializerAccessor.getMapSerializerPlugin() == null));
            }

            // The accessor is initialized after registration so it sees the plugin just
            // registered.
            serializerAccessor.initialize();
            initializeSerializerState();
        }

        /// <summary>
        /// Public so it can be re-run; it recomputes every serializer field together so they stay
        /// consistent. With no map serializer, everything is switched off and the no-op key
        /// conversion is used.
        /// </summary>
        public void initializeSerializerState()
        {
            if (logger.IsEntryEnabled)
                logger.Entry("initializeSerializerState");

            MapSerializerPlugin mapSerializer = serializerAccessor.getMapSerializerPlugin();

            if (mapSerializer == null)
            {
                _useValueSerializer = false;
                _useKeySerializer = false;
                keyConversion = KeyConversionNoop.instance;
                versionableValueSerializer = false;
                dataObjectContext = null;
                serializedValueFactory = null;
                serializedKeyFactory = null;
                if (logger.IsExitEnabled)
                    logger.Exit("initializeSerializerState");
                return;
            }

            // Both factories are taken from this one context, so keys and values share it.
            dataObjectContext = serializerAccessor.getDefaultContext();

            // A key serializer plugin switches key handling to KeyConversionSimple, which
            // createCacheEntry uses to turn caller keys into internal keys.
            if (mapSerializer.getKeySerializerPlugin() != null)
            {
                _useKeySerializer = true;
                keyConversion = new KeyConversionSimple(this);
                serializedKeyFactory = (DataObjectKeyFactoryExtensions)dataObjectContext.getKeyFactory();
            }
            else
            {
                _useKeySerializer = false;
                keyConversion = KeyConversionNoop.instance;
                serializedKeyFactory = null;
            }

            _useValueSerializer = (mapSerializer.getValueSerializerPlugin() != null);
            if (_useValueSerializer)
            {
                serializedValueFactory = (DataObjectValueFactoryExtensions)dataObjectContext.getValueFactory();
                // True only when the value serializer plugin also implements Versionable.
                versionableValueSerializer =
                    (mapSerializer.getValueSerializerPlugin() is Versionable);
            }
            else
            {
                serializedValueFactory = null;
            }

            if (logger.IsExitEnabled)
                logger.Exit("initializeSerializerState");
        }

        /// <summary>
        /// Stores the copy mode; getCopyMode returns it as is.
        /// </summary>
        public void setCopyMode(CopyMode mode, Object valueInterface)
        {
            ivGridCopyMode = mode;
        }


        public void setLockStrategy(LockStrategy lockStrategy)
        {
            // Lock strategy is fixed once initialize has run.
            if (ivInitialized)
            {
                throw new InvalidOperationException(
                    "setLockStrategy cannot be called after " +
                    "initialize is called on ObjectGrid interface.");
            }

            ivLockStrategy = lockStrategy;
        }

        public LockStrategy getLockStrategy()
        {
            return ivLockStrategy;
        }

        /// <summary>
        /// Locks one key through the loader: the lock mode and timeout travel in the request info,
        /// and the loader's first result element, a bool, tells whether the key exists. The timeout
        /// is given in milliseconds and sent in whole seconds, e.g. 2500 becomes 2, while -1 stays
        /// -1.
        /// </summary>
        public LockResult lockAndCheckExistence(TxID txID, object key, byte lockMode, long lockTimeoutOverride, Thread thread)
        {
            bool exists;


            {
                IList keyList = new ArrayList();
                keyList.Add(key);
                IList loadResult = null;
                try
                {
                    // Integer division truncates, so any override under 1000 milliseconds becomes
                    // 0 seconds.
                    int lockTimeout = lockTimeoutOverride == -1L ? -1 : (int)(lockTimeoutOverride / 1000L);
                    ClientGetRequestInfo cgr =
                      new ClientGetRequestInfo(
                        false, lockTimeout,
                        false,
                        -1,
                        lockMode);
                    txID.putSlot(ivClientGetRequestSlot, cgr);
                    loadResult =
                        cacheLoader.get(txID, keyList, (lockMode > 1));
                    txID.putSlot(ivClientGetRequestSlot, (ClientGetRequestInfo)null);
                }
                catch (LoaderException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    logger.Warn(new MessageKey("GENERAL_EXCEPTION_WARNING_CWOBJ0006"), e);
                    throw new LoaderException(e);
                }

                if (loadResult == null)
                {
                    throw new LoaderException("Loader returned null on a get invocation");
                }
                // The first element must be a boxed bool, or the cast throws InvalidCastException;
                // an empty list fails on the index.
                exists = (bool)(loadResult[0]);
            }
            // Existence maps to the no-near-cache results only, since this map keeps no local
            // copy.
            return exists ? LockResult.NO_NEAR_CACHE_EXISTS : LockResult.NO_NEAR_CACHE_NOT_EXIST;
        }

        /// <summary>
        /// Same as lockAndCheckExistence but for many keys in one loader call; the loader must
        /// return exactly one bool per key, in key order, because the results array is sized by the
        /// key count and filled by position.
        /// </summary>
        public LockResult[] lockAllAndCheckExistence(TxID txID, IList keyList, byte lockMode, long lockTimeoutOverride, Thread thread)
        {
            int numKeys = keyList.Count;
            LockResult[] results = new LockResult[numKeys];
            IList loadResult = null;
            try
            {
                // Milliseconds become whole seconds, e.g. 15000 becomes 15; -1 passes through
                // unchanged.
                int lockTimeout = lockTimeoutOverride == -1L ? -1 : (int)(lockTimeoutOverride / 1000L);
                ClientGetRequestInfo cgr =
                  new ClientGetRequestInfo(
                    false, lockTimeout,
                    false,
                    -1,
                    lockMode);
                txID.putSlot(ivClientGetRequestSlot, cgr);
                loadResult =
                    cacheLoader.get(txID, keyList, (lockMode > 1));
                txID.putSlot(ivClientGetRequestSlot, (ClientGetRequestInfo)null);
            }
            catch (LoaderException)
            {
                throw;
            }
            catch (Exception e)
            {
                logger.Warn(new MessageKey("GENERAL_EXCEPTION_WARNING_CWOBJ0006"), e);
                throw new LoaderException(e);
            }

            if (loadResult == null)
            {
                throw new LoaderException("Loader returned null on a get invocation");
            }
            int index = 0;
            // Each element is unboxed as bool, so a non-bool element throws InvalidCastException;
            // more elements than keys overrun the results array.
            foreach (bool result in loadResult)
            {
                results[index++] = (result) ? LockResult.NO_NEAR_CACHE_EXISTS : LockResult.NO_NEAR_CACHE_NOT_EXIST;
            }

            return results;
        }

        public Loader getLoader()
        {
            return null;
        }

        public CopyMode getCopyMode()
        {
            return ivGridCopyMode;
        }

        public int getPartitionId()
        {
            return partitionId;
        }

        /// <summary>
        /// Read-only mode can only be chosen before initialize.
        /// </summary>
        public void setReadOnly(bool readOnlyEnabled)
        {
            if (ivInitialized)
            {
                throw new InvalidOperationException(
                    "setReadOnly cannot be called after " +
                    "initialize is called on ObjectGrid interface.");
            }
            ivReadOnly = readOnlyEnabled;
        }

        public bool getReadOnly()
        {
            return ivReadOnly;
        }

        /// <summary>
        /// Writes need both a writable map and PrimaryClientOrLocal activation, e.g. a read-only
        /// primary map still returns false.
        /// </summary>
        public bool writeOperationsAllowed()
        {
            return !ivReadOnly && ivActivationType == ActivationType.PrimaryClientOrLocal;
        }

        /// <summary>
        /// Null-value support can only be chosen before initialize; getRaw and getAllRaw enforce it
        /// on loader results.
        /// </summary>
        public void setNullValuesSupported(bool nullValuesSupported)
        {
            if (ivInitialized)
            {
                throw new InvalidOperationException(
                    "setNullValuesSupported cannot be called after " +
                    "initialize is called on ObjectGrid interface.");
            }
            ivNullValuesSupported = nullValuesSupported;
        }

        public bool getNullValuesSupported()
        {
            return ivNullValuesSupported;
        }
        /// <summary>
        /// Sets the lock wait timeout.  This is the amount of time that
        /// a transaction will wait for a lock to be successfully acquired before
        /// returning an error to the calling application.
        /// </summary>
        /// <remarks>
        /// The default value is 15 seconds.
        /// </remarks>
        /// <param name="seconds">The number of seconds that a
        /// transaction will wait for a lock before timing out.  This value can
        /// range from 0 or higher.
        /// </param>
        public void setLockTimeout(int seconds)
        {
            // Both checks throw InvalidOperationException: first for a call after initialize, then
            // for a negative value.
            if (ivInitialized)
            {
                throw new System.InvalidOperationException(
                    "setLockTimeout cannot be called after " +
                    "initialize is called on ObjectGrid interface.");
            }

            if (seconds < 0)
            {
                throw new System.InvalidOperationException(
                    "seconds argument must be >= 0");
            }

            // Widening to long before multiplying keeps large values from overflowing int, e.g.
            // int.MaxValue seconds still fits in milliseconds.
            ivLockWaitTimeout = (long)seconds * 1000L;

            if (logger.IsDebugEnabled)
            {
                logger.Debug("setLockTimeout set timeout to " + seconds + " seconds");
            }
        }

        /// <summary>
        /// Return the lock wait transaction timeout for this OBJECTMAP.
        /// </summary>
        /// <remarks>
        /// See the <see cref="setLockTimeout">setLockTimeout</see> method on other lock timeout semantic is.
        /// </remarks>
        /// <returns>the transaction lock wait timeout.</returns>
        public int getLockTimeout()
        {
            // Converts back to seconds, e.g. 20000 milliseconds returns 20.
            return (int)(ivLockWaitTimeout / 1000);
        }

        /// <summary>
        /// The TTL is stored as given, negatives included; only the initialize check applies.
        /// </summary>
        public void setTimeToLive(int seconds)
        {
            if (ivInitialized)
            {
                throw new InvalidOperationException(
                    "setTimeToLive cannot be called after " +
                    "initialize is called on ObjectGrid interface.");
            }
            ttlEvictionTimeout = seconds;
        }

        /// <summary>
        /// The TTL type can only be set before initialize.
        /// </summary>
        public void setTtlEvictorType(TTLType type)
        {
            if (ivInitialized)
            {
                throw new InvalidOperationException(
                    "setTtlEvictorType cannot be called after " +
                    "initialize is called on ObjectGrid interface.");
            }
            ttlEvictionType = type;
        }

        public TTLType getTtlEvictorType()
        {
            return ttlEvictionType;
        }

        public int getTimeToLive()
        {
            return ttlEvictionTimeout;
        }

        /// <summary>
        /// The destroy type is only used for tracing; the accessor is destroyed only while the
        /// destroyed flag is still false.
        /// </summary>
        public void destroy(int destroyType)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("destroy: destroy type = '{0}', map = '{1}'",
                    ObjectGridImpl.getDestroyType(destroyType), name);

            if (!ivIsDestroyed)
            {
                // The accessor is destroyed before the flag is set, so isDestroyed turns true only
                // once destruction has returned.
                serializerAccessor.destroy();

                // Need to mark this BaseMap is already destroyed.
                ivIsDestroyed = true;
            }
            if (logger.IsExitEnabled)
                logger.Exit("destroy: for map = '{0}'", name);
        }

        public String getObjectGridName()
        {
            return daddy.getName();
        }

        public PartitionManager getPartitionManager()
        {
            return partitionManager;
        }

        /// <summary>
        /// Unlike the other setters this one works after initialize too; null throws
        /// ArgumentException.
        /// </summary>
        public void setPartitionManager(PartitionManager partitionManager)
        {
            if (partitionManager == null)
            {
                throw new ArgumentException("The partitionManager parameter is null!");
            }
            this.partitionManager = partitionManager;
        }

        /// <summary>
        /// Called when this BaseMap activates. The activation type is only changed
        /// while the map is not yet of the primary, client or local type, and the
        /// map is preloaded when a Loader is set.
        /// </summary>
        /// <param name="type">The type of activiaction, i.e. Client, Local, Primary or Backup.</param>
        public void activate(ActivationType type)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("activate: type = '{0}', map = '{1}'", type, name);

            // activate needs the serializer state and entry factory from initialize, so calling it
            // first throws.
            if (!ivInitialized)
            {
                throw new InvalidOperationException("activate cannot be called prior to initialize method");
            }
            // To protect against multiple activation calls.
            lock (this)
            {
                // Once the type is PrimaryClientOrLocal it stays; e.g.
                // activate(PrimaryClientOrLocal) followed by activate with another type keeps
                // PrimaryClientOrLocal.
                if (ivActivationType != ActivationType.PrimaryClientOrLocal)
                {
                    ivActivationType = type;
                }
            }

            // The preload runs on each activate call while a loader is set, even when the type did
            // not change, and outside the lock.
            if (cacheLoader != null)
            {
                doPreloadMap();
            }

            if (logger.IsExitEnabled)
                logger.Exit("activate: for map = '{0}'", name);
        }

        /// <summary>
        /// Hands the grid's preload session and this map to the loader; the result is true whatever
        /// the loader does, unless it throws.
        /// </summary>
        bool doPreloadMap()
        {
            SessionImpl preloadSession = daddy.getPreloadSession();

            cacheLoader.preloadMap(preloadSession, this);

            return true;
        }

        /// <summary>
        /// Delegates with abnormal set to false.
        /// </summary>
        public void deactivate(bool dropState)
        {
            deactivate(dropState, false);
        }

        /// <summary>
        /// Checks that initialize has run and traces; no activation or map state is changed here.
        /// </summary>
        public void deactivate(bool dropState, bool abnormal)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("deactivate: dropState = '{0}', type = '{1}', map = '{2}', partitionid = '{3}'",
                    dropState, ivActivationType, name, partitionId);

            if (!ivInitialized)
            {
                throw new InvalidOperationException("deactivate cannot be called prior to initialize method");
            }

            if (logger.IsExitEnabled)
                logger.Exit("deactivate: for map = '{0}'", name);
        }

        /// <summary>
        /// True for every instance, since the constructor fixes mapType to CLIENT.
        /// </summary>
        public bool isClient()
        {
            return mapType == MapConstants.CLIENT;
        }

        /// <summary>
        /// The first non-null name sticks; e.g. setting "A" then "B" keeps "A" and only logs the
        /// attempted change at debug level. A null first call leaves the field null, so a later
        /// call can still set it.
        /// </summary>
        public void setMapSetName(String mapSetName)
        {
            if (this.mapSetName == null)
            {
                this.mapSetName = mapSetName;
            }
            else
            {
                if (logger.IsDebugEnabled &&
                    !(this.mapSetName.Equals(mapSetName)))
                {
                    logger.Debug(
                       "setMapSetName: Attempting to change mapSetName!! Saved mapSetName = '{0}', new mapSetName = '{1}'",
                            this.mapSetName, mapSetName);
                }
            }
        }

        public String getMapSetName()
        {
            return mapSetName;
        }

        public bool isDestroyed()
        {
            return ivIsDestroyed;
        }

        public bool isDynamic()
        {
            return _isDynamic;
        }

        public int getMapType()
        {
            return mapType;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares the grid, loader, serializer
        /// accessor and pooled structures; the accessor was built around the original instance and
        /// keeps referring to it.
        /// </summary>
        public Object Clone()
        {
            Object result = this.MemberwiseClone();
            return result;
        }

        public bool isInternal()
        {
            return ivIsInternal;
        }


        public String getFullName()
        {
            return fullName;
        }

        /// <summary>
        /// Lists name, grid, map set, partition id and the internal flag.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("BaseMap{name=").Append(name).Append(",grid=")
                .Append(daddy).Append(",mapSet=").Append(mapSetName)
                .Append(",partitionId=").Append(partitionId)
                .Append(",emd=")
                .Append(", ivIsInternal=").Append(ivIsInternal).Append("}");
            return sb.ToString();
        }

        public BackingMap getBackingMap()
        {
            return this;
        }

        public String getMapName()
        {
            return name;
        }

        public String getClientID()
        {
            return clientID;
        }

        public void setClientID(String clientID)
        {
            if (logger.IsDebugEnabled)
                logger.Debug("setClientID:  clientID = '{0}'", clientID);

            this.clientID = clientID;
        }

        public LogSequenceImpl getEmptyLogSequence()
        {
            return emptyLogSequence;
        }

        /// <summary>
        /// Picks the cheapest route to a byte buffer: an XsByteBuffer is returned as is, a byte[]
        /// is wrapped without serializing, a serialized entry hands over its own buffer, and
        /// anything else is serialized through objectToBytes and then wrapped.
        /// </summary>
        public XsByteBuffer objectToByteBuffer(object value, CopyToBytesType type)
        {
            SerializedEntryExtensions serializedBuffer = value as SerializedEntryExtensions;
            XsByteBuffer buffer = value as XsByteBuffer;
            byte[] bytes = value as byte[];
            if (buffer != null)
            {
                return buffer;
            }

            if (bytes != null)
            {
                XsByteBufferManager byteBufManager =
                    XsByteBufferManager.getInstance();
                return byteBufManager.wrap(bytes);
            }
            
            if (serializedBuffer != null)
            {
                return serializedBuffer.getXsBuffer();
            }
            
            XsByteBufferManager byteBuffManager =
                XsByteBufferManager.getInstance();
            
            return byteBuffManager.wrap(objectToBytes(value, type));

        }

        /// <summary>
        /// Serializes a value or key into a byte array: VALUE and DISK_VALUE use the value
        /// serializer plugin, while KEY and DISK_KEY reuse a serialized entry's raw array or else
        /// use the key serializer plugin. Every failure, including an unknown type, reaches the
        /// caller as GridException.
        /// </summary>
        public byte[] objectToBytes(Object value, CopyToBytesType type)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("objectToBytes: Object = '{0}', type = '{1}'", value, type);
            byte[] returnValue = null;
            try
            { 
                Object valueToSerialize = value;
                switch (type)
                {
                    case CopyToBytesType.VALUE:
                    case CopyToBytesType.DISK_VALUE:
                        // The switch block is one scope in C#, so this variable is also assigned,
                        // without a new declaration, in the key case below.
                        XsDataOutputStream output = null;
                        ValueSerializerPlugin valDataSerializer =
                            getValueDataSerializer();

                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("objectToBytes:  serialize value object using '{0}'", valDataSerializer.GetType().Name);
                        }

                        try
                        {
                            output = xsDataStreamPool.getOutputStream();
                            getValueDataSerializer().serializeDataObject(
                                dataObjectContext, valueToSerialize, output);
                            returnValue = output.toByteArray();
                        }
                        finally
                        {
                            if (output != null)
                            {
                                xsDataStreamPool.returnOutputStream(output);
                            }
                        }

                        break;
                    case CopyToBytesType.KEY:
                    case CopyToBytesType.DISK_KEY:
                        // An already serialized key needs no serializer run; its raw array is
                        // returned directly.
                        if (valueToSerialize is SerializedEntry)
                        {
                            returnValue =
                                ((SerializedEntryExtensions)valueToSerialize).getDirectUnsafeArray();

                        }
                        else
                        {

                            output = null;
                            try
                            {
                                output = xsDataStreamPool.getOutputStream();
                                getKeyDataSerializer().serializeDataObject(
                                    dataObjectContext, valueToSerialize, output);
                                returnValue = output.toByteArray();
                            }
                            finally
                            {
                                if (output != null)
                                {
                                    xsDataStreamPool.returnOutputStream(output);
                                }
                            }
                        }
                        break;
                    default:
                        // This ArgumentException is thrown inside the try, so the catch below
                        // wraps it into a GridException.
                        throw new ArgumentException("Invalid type: " + type);
                }
            }
            catch (Exception e)
            {
                // The diagnostic dump is written only at debug level; the exception is always
                // wrapped.
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("objectToBytes() failed to serialize map name={0}, copyToByteType={1}, useKeySerializer={2}, useValSerializer={3}, obj={4}, map={5}",
                        new Object[]{getName(),type, useKeySerializer(), useValueSerializer(), value, this});
                }
                throw new GridException(e);
            }
            if (logger.IsExitEnabled)
                logger.Exit("objectToBytes: returnValue = '{0}'", Modify.ToString(returnValue));

            return returnValue;
        }

        /// <summary>
        /// Turns bytes back into a value or key; null bytes give null without touching a
        /// serializer. Values are inflated as TValue by the value serializer, while keys go through
        /// KeyConversionSimple as Object, so TValue does not affect keys.
        /// </summary>
        public Object bytesToObject<TValue>(byte[] bytes, CopyToBytesType type)
        {
            if (bytes == null)
            {
                return null;
            }
          
            Object res = null;

            try
            {
                switch (type)
                {
                    case CopyToBytesType.VALUE:
                    case CopyToBytesType.DISK_VALUE:

                        XsDataInputStream data = null;
                        try
                        {
                            // The input stream is drawn from the shared pool and handed back in
                            // the finally block.
                            data = xsDataStreamPool.getInputStream(bytes);
                            ValueSerializerPlugin valSerializer = 
                                getValueDataSerializer();
                            
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("bytesToObject:  inflate value object using '{0}'", valSerializer.GetType().Name);
                            }

                            // The value serializer plugin is cast to DataSerializer, so a plugin
                            // without that interface throws InvalidCastException, which the outer
                            // catch wraps.
                            res = ((DataSerializer)valSerializer).
                                inflateDataObject<TValue>(dataObjectContext, data);
                        }
                        finally
                        {
                            xsDataStreamPool.returnInputStream(data);
                        }

                        break;
                    case CopyToBytesType.KEY:
                    case CopyToBytesType.DISK_KEY:

                        res = KeyConversionSimple.convertKeyBytesToPOJO<Object>(
                            dataObjectContext, bytes);

                        break;
                    default:
                        throw new ArgumentException("Invalid type: " + type);
                }
            }
            catch (GridServerRuntimeException)
            {
                // Grid server runtime exceptions pass through unwrapped; every other failure,
                // including an unknown type, becomes GridException.
                throw;
            }
            catch (Exception ee)
            {
                throw new GridException(ee);
            }

            return res;
        }

        public SerializerAccessor getSerializerAccessor()
        {
            return this.serializerAccessor;
        }

        /// <summary>
        /// Both serializer getters ask the accessor each time instead of caching the plugin.
        /// </summary>
        public KeySerializerPlugin getKeyDataSerializer()
        {
            return serializerAccessor.getKeyDataSerializer();
        }

        public bool useKeySerializer()
        {
            return _useKeySerializer;
        }

        public ValueSerializerPlugin getValueDataSerializer()
        {
            return serializerAccessor.getValueDataSerializer();
        }

        public bool useValueSerializer()
        {
            return _useValueSerializer;
        }

        public bool isVersionableValueSerializer()
        {
            return versionableValueSerializer;
        }

        /// <summary>
        /// Only the validated copy is kept, so later changes to the caller's dictionary do not show
        /// up here.
        /// </summary>
        public void setCustomProperties(IDictionary<String, String> customProps)
        {
            customProperties = CustomPropertyHelper.getValidatedProperties(customProps);
        }

        public IDictionary<String, String> getCustomProperties()
        {
            // Returns a read-only view, so callers cannot change the stored properties.
            return CustomPropertyHelper.getReadOnlyProperties(customProperties);
        }

        public KeyConversion getKeyConversion()
        {
            return keyConversion;
        }

        public KeyType getKeyType()
        {
            return serializerAccessor.getKeyType();
        }

        public DataObjectKeyFactory getKeyFactory()
        {
            return serializedKeyFactory;
        }

        /// <summary>
        /// Null when no key serializer is configured; otherwise the key factory must also be a
        /// KeyFactory or the cast throws.
        /// </summary>
        public KeyFactory getUtilKeyFactory()
        {
            return (KeyFactory)serializedKeyFactory;
        }

        public DataObjectValueFactory getValueFactory()
        {
            return serializedValueFactory;
        }

        public DataObjectContextExtensions getSerializerContext()
        {
            return dataObjectContext;
        }

        /// <summary>
        /// Returns the byte representation of a value that was updated. In this map
        /// the passed-in byte representation is treated as consistent with the
        /// value's object representation and is returned unchanged.
        /// </summary>
        /// <param name="updatedValue">
        /// the value's new object version</param>
        /// <param name="type">To indicate if the value is for key or value</param>
        /// <param name="updatedValueBytes">the value's old byte representation</param>
        /// <returns>the value's byte representation</returns>
        public byte[] redoObjectToBytesIfNecessary(
            Object updatedValue, CopyToBytesType type, byte[] updatedValueBytes)
        {
            bool updatedValueBytesIsConsistent = true;
            if (updatedValueBytesIsConsistent)
            {
                return updatedValueBytes;
            }
            else
            {
                return objectToBytes(updatedValue, type);
            }
        }

        /// <summary>
        /// Always true, since the field is readonly and initialized to true.
        /// </summary>
        public bool isCopyToBytesXDF()
        {
            return isCopyModeBytesXDF;
        }

        /// <summary>
        /// Returns whether this BackingMap needs to handle near cache or not.
        /// </summary>
        /// <returns>whether this BackingMap needs to handle near cache or not</returns>
        public bool isNearCacheEnabled()
        {
            return nearCacheEnabled;
        }
        /// <summary>
        /// Only changes what isNearCacheEnabled reports after initialize; before initialize, the
        /// value is reset to false.
        /// </summary>
        public void setNearCacheEnabled(bool nearCacheEnabled)
        {
            this.nearCacheEnabled = nearCacheEnabled;
        }
    }
}
