using System;
using IBM.Ws.Caching.Utils;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using IBM.Ws.Caching.Logging;
using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Map;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
    ///
    ///  Divides BackingMap data into sections that are specific to individual
    ///  transactions
    /// 
    /// 
    ///  A map of object keys to DiffMapValue objects.
    ///  <p/>
    ///  A separate DiffMap is constructed for every combination of map name and
    ///  transaction. This secondary map is used to cache modified values of objects
    ///  from the backing map. The values are stored in the DiffMap until the updates
    ///  are committed. The changes are then copied into the backing map.
    ///  <p/>
    ///  The DiffMap is not a true map because it does not hold a copy of the
    ///  unmodified version of the object. It holds information needed to lock the
    ///  backing map entry. This design is used to reduce storage overhead and minimize
    ///  transaction blocking. In a large map, there are many objects that are
    ///  read but not modified and some times locked. This design allows these
    ///  accesses to happen with minimal overhead on the object grid server
    ///  and backing maps.
    /// 
    internal class DiffMap
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger
            ("Client.Xio", "DiffMap");

        private readonly SystemMap pMap; // back reference to the system map
        private readonly BackingMap backingMap;
        private readonly String name;
        private readonly ObjectGridImpl objectGrid;
        private readonly SessionImpl session;

        private readonly LogSequenceImpl emptyLogSequence;

        private int ivTimeToLive = -1;
        private long ivLockTimeout = -1;
        private int ivOverrideLockTimeout = -1;
        private int ivOverrideTranIsolationLevel = -1;
        private readonly int ivDefaultIsolationLevel = 0;

        private readonly bool isClient;

        //  Shared Empty DiffMap
        //
        //  A transaction scoped map that is reset is pointed at this single shared,
        //  empty map instead of allocating a new map for every transaction.
        //
        //  Please!   never ever "do" anything @ all on the EMPTY_DIFFMAP object - for example, by adding a key and seeing
        //  what happens...
        //
        private static readonly LinkedHashMap<Object, DiffMapValue> EMPTY_DIFFMAP =
            new LinkedHashMap<Object, DiffMapValue>(); 
        //
        //  'diffMap'
        //  A map of object keys to DiffMapValue objects.
        //
        // This variable, "diffMap", is declared volatile because it is accessed in a number
        // of thread-unsafe ways for performance reasons.  Make sure you understand the
        // volatile semantics before you decide to change its declaration.
        private volatile LinkedHashMap<Object, DiffMapValue> diffMap; 
                                         
        private KeyConversion keyConversion = KeyConversionNoop.instance;

        private readonly DataObjectContextExtensions dataObjectContext;
        private readonly DataObjectValueFactoryExtensions serializedValueFactory;

        ///
        ///  underlying BaseMap
        ///  Transaction
        ///  default isolation level
        public DiffMap(SystemMap map, SessionImpl session,
            int defaultIsolationLevel)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("DiffMap ctor");
            }
            this.pMap = map;
            diffMap = new LinkedHashMap<Object, DiffMapValue>();
            backingMap = map.getBackingMap();
            name = backingMap.getName();
            objectGrid = (ObjectGridImpl)backingMap.getObjectGrid();
            this.session = session;
            ivDefaultIsolationLevel = defaultIsolationLevel;
            // Cast to BaseMap, so get* methods can be called, which is not available
            // through the SystemMap interface.
            BaseMap baseMap = (BaseMap)map;
            emptyLogSequence = baseMap.getEmptyLogSequence();
            isClient = baseMap.isClient();
            keyConversion = new KeyConversionCacheImpl(pMap); 
            dataObjectContext = pMap.getSerializerContext(); 
            serializedValueFactory = (DataObjectValueFactoryExtensions)dataObjectContext.getValueFactory(); 
            if (logger.IsExitEnabled)
            {
                logger.Exit("DiffMap ctor");
            }
        }

        //
        //  Builds the log sequence holding the entries of this DiffMap that need to be
        //  logged. The shared empty log sequence is returned when there is nothing to log.
        // 
        internal LogSequenceImpl getSequence()
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("getSequence");
            }
            
            int preallocatedCount = diffMap.Count;
            bool localEntryExists = false;
            bool hasFetchedFromLoader = false;
            DiffMapValue[] logElements = null;
            LogSequenceImpl sequence = null;
            // Nothing to log when the map holds no entries, so the shared empty log sequence is
            // reused instead of allocating a new one.
            if (preallocatedCount == 0) 
            {
                //  completely empty DiffMap; shortcut logic here
                sequence = emptyLogSequence;
            }
            else
            {
                long time = XioDotNetUtils.currentTimeMillis();
                // The array is sized for the worst case, where every entry is logged. Skipped
                // entries leave the tail unused, and the array is trimmed below.
                logElements = new DiffMapValue[preallocatedCount];
                int count = 0;
                //  DiffMap wasn't empty - repopulate the LogElement array
                foreach (DiffMapValue dmv in diffMap.Values)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("getSequence: dmv " + dmv);
                    }
                    int operation = dmv.operation;
                    //
                    //  Entries in this state are not logged
                    //
                    if (operation == State.K_ET)
                    {
                        continue;
                    }
                    // Every logged entry gets the same timestamp, taken once before the loop.
                    dmv.lastAccessTime = time;

                    switch (operation)
                    {
                        case StateImpl.get_clean_state:
                            logElements[count++] = dmv;
                            break;
                        // A loader fetch whose result was KEY_NOT_FOUND carries nothing worth
                        // logging. Only a real loaded value is logged, and only that value sets
                        // hasFetchedFromLoader.
                        case StateImpl.evict_state:
                            if (dmv.updatedValue != LoaderConstants.KEY_NOT_FOUND)
                            {
                                logElements[count++] = dmv;
                                hasFetchedFromLoader = true;
                            }
                            break;
                        // These states, and any state in the default branch, mark the sequence as
                        // holding a local change. Clean reads and evicted reads do not.
                        case State.K_D:
                        case State.K_DP:
                        case State.K_EG:
                        case State.K_T:
                            logElements[count++] = dmv;
                            localEntryExists = true;
                            break;
                        default:
                            logElements[count++] = dmv;
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("getSequence: add to c for dmv" + dmv);
                            }
                            localEntryExists = true;
                            break;
                    }
                }
                // If every entry was skipped, the shared empty sequence is returned. A zero-length
                // sequence is never built.
                if( count == 0 )
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("getSequence: empty log sequence");
                    }
                    logElements = null;
                    sequence = emptyLogSequence;
                }
                else if( preallocatedCount != count )
                {
                    DiffMapValue[] newSizedLogElements 
                        = new DiffMapValue[count];
                    Array.Copy(logElements, newSizedLogElements, count);
                    logElements = newSizedLogElements;
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("getSequence: size->" + preallocatedCount + ", newSize->" + count);
                    }

                }
            }

            // Only the non-empty path reaches this point with sequence still null.
            if (sequence == null)
            {
                sequence = new LogSequenceImpl(objectGrid,
                    name,backingMap, 
                    logElements,localEntryExists, hasFetchedFromLoader );
            }

            if (logger.IsExitEnabled)
            {
                logger.Exit<LogSequenceImpl>("getSequence {0}", sequence );
            }
            return sequence;
        }

        private State calcNextStateForDiffValue(DiffMapValue value, int operation)
        {
            // A key with no entry in the map is treated as clean_state when computing the next
            // state.
            return State.getNextState(value == null ? StateImpl.clean_state : value.operation, operation);
        }

        protected Object convertInputValue(long context, Object value)
        {
            // Null passes through unchanged, so callers can store a null value without serializing
            // it.
            if (value == null)
            {
                return value;
            }
            return serializedValueFactory.createValueFromObject(value);
        }

        public Object get<T>(TxID tx, Object key, bool forUpdate, Thread currentThread,
            bool autoCommit, bool dirtyRead, long context, bool returnValue)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("get: tx=" + tx + ", key=" + key 
                    + ", forUpdate=" + forUpdate
                    + ", autoCommit=" + autoCommit
                    + ", dirtyRead=" + dirtyRead
                    + ", context=0x" + context
                    + ", returnValue=" + returnValue);
            }
            // All map access uses the internal key form. lookForKeyReturnStatus converts again, so
            // the conversion must give the same result when applied to a key that is already
            // internal.
            key = keyConversion.getInternalKey(dataObjectContext, key);
            
            DiffMapValue dmv = lookForKey(tx, key, forUpdate, currentThread, false, autoCommit, dirtyRead);
                        
            if (dmv == null)
            {
                return null;
            }
            // A dirty read does not record the entry in the diff map, so nothing about it is
            // logged or locked at commit.
            if (!dirtyRead)
            {
                putDiffMap(key, dmv);
            }
            dmv.setTTL(ivTimeToLive);
            // When returnValue is false the caller receives the DiffMapValue itself rather than
            // the deserialized object.
            if (!returnValue)
            {
                if (logger.IsExitEnabled)
                {
                    logger.Exit("get dmv=" + dmv);
                }
                return dmv;
            }
            Object value = dmv.getCurrentValue(false);
            // A key the loader reported as KEY_NOT_FOUND reads as null, the same as an absent
            // value.
            if (LoaderConstants.KEY_NOT_FOUND == dmv.updatedValue
                || value == null)
            {
                return null;
            }
            if (logger.IsDebugEnabled)
            {
                logger.Debug("get: Invoking:SerializedValue.getObject()");
            }
            value = ((DataObjectEntry)(SerializedValue) value).getObject<T>();
            
            if (logger.IsExitEnabled)
            {
                logger.Exit("get: currentValueType=" + (value == null ? null : value.GetType()));
            }
            return value;
        }

        ///
        /// 
        ///  This method puts(updates) an entry in the DiffMap. 
        ///
        ///  key to load
        ///  dmv
        private DiffMapValue putDiffMap(Object key, DiffMapValue dmv)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("putDiffMap key=" + key + ", dmv=" + dmv);
            }
            
            DiffMapValue prevEntry = null;
            // The key is converted again here. Callers already pass internal keys, so the
            // conversion must leave an already-internal key unchanged.
            object internalKey = keyConversion.getInternalKey(dataObjectContext, key); 
            // The previous entry is returned so that callers can carry over its lock mode.
            if (diffMap.Contains(internalKey))
            {
                prevEntry = diffMap[internalKey];
            }
            diffMap[internalKey] = dmv;
            return prevEntry;
        }

        // 
        //   
        //  Using the given key, finds the diff map value in the diffMap. If the
        //  operation that is being performed needs the old value, the backing map is
        //  checked for the entry and the backing map entry is locked at the necessary
        //  level.
        //  
        //  transaction to use for find
        //  key to find 
        //  thread that is the owner of the lock
        //  diffMapValue containing the current value
        //
        internal DiffMapValue implicitGet(TxID txid, Object keyIn, 
            bool autoCommit, Thread thread)
        {
            object key = keyConversion.getInternalKey(dataObjectContext, keyIn);
            // An implicit get runs at READ_UNCOMMITTED with no lock mode, see
            // lookForKeyReturnStatus. It is used to fetch the current value before an update,
            // remove or invalidate.
            object[] returnVals = lookForKeyReturnStatus(txid, key, false, thread, true,
                        autoCommit, false);
            DiffMapValue dmv = null;
            if (returnVals != null)
            {
                dmv = (DiffMapValue) returnVals[0];
            }
            return dmv;
        }

        //
        //  This method will look for the existence of a mapping of a key to dmv in the
        //  diff map. If one is not found then the method will check the backing map and
        //  load into the diff map.
        //
        //  @param tx
        //                the id of the transaction associated.
        //  @param key
        //                key to look for
        //  @param forUpdate
        //                boolean indicating if this is a normal get with an intent to
        //                work (forUpdate==true) or this get is just a plain get
        //                (forUpdate==false)
        //  @param currentThread
        //                Thread of the current get . This is used by the locking
        //                mechanism.
        //
        private DiffMapValue lookForKey(TxID tx, Object key, bool forUpdate,
            Thread currentThread, bool implicitGetOperation,
            bool autoCommit, bool dirtyRead)
        {
            Object[] returnVals = lookForKeyReturnStatus(tx, key, forUpdate,
                currentThread, implicitGetOperation, autoCommit,dirtyRead);

            // Null means the key is absent, or the state machine rejected the get.
            if (returnVals == null)
            {
                return null;
            }

            DiffMapValue dmv = (DiffMapValue) returnVals[0];
            return dmv;
        }
        //
        //  This method will lock the key with the intent of modifying it in the grid.
        //  For proper concurrency control this method must be called on top of a
        //  locking strategy of Pessimistic or Optimistic.
        // 
        internal bool Lock(TxID tx, Object key, LockMode lockMode, Thread currentThread,
            bool autoCommit)
        {
            key = keyConversion.getInternalKey(dataObjectContext, key);
            // The lookup must yield null for a missing key, because the null check below relies on
            // it.
            DiffMapValue dmv = diffMap[key];
            // The next state is computed before any lock is taken, from the state the entry had
            // before locking.
            State state = calcNextStateForDiffValue(dmv, (int) StateOperation.lock_op);
            byte mode = LockManager.convertLockModeToByte(lockMode);
            LockResult lockResult = null;

            // The grid is asked for a lock only when there is no entry, the held mode is weaker
            // than requested, or the entry is in state 7. Otherwise the state advances locally and
            // no call is made.
            if (dmv == null || dmv.ivLockMode < mode || dmv.operation == State.K_ET)
            {
                lockResult = pMap.lockAndCheckExistence(tx, key, mode, ivLockTimeout, currentThread);
                if (dmv != null)
                {
                    dmv.upgradeLockMode(mode);
                    dmv.operation = state.next_state;
                    // The cached entry is replaced only when the lock call returned a value. A
                    // lock on an absent key keeps the existing entry.
                    if (lockResult.State == LockResult.ExistenceState.EXISTS_WITH_VALUE)
                    {
                        dmv.setRawCacheEntry(lockResult.cacheEntry);
                    }
                    dmv.setFlag(DiffMapValue.FLAG_lockedEntryExists, lockResult.Exists.exists());
                }
                else
                {
                    // For a new entry the stored value is a marker, not the data. NOT_SET means
                    // the key exists but was not fetched. KEY_NOT_FOUND means the key is absent.
                    SystemCacheEntry ce = pMap.createCacheEntry(this.session, key, null);
                    dmv = new DiffMapValue(key, pMap, state.next_state, ce,
                        lockResult.Exists.exists() ? SystemCacheEntryConstants.NOT_SET : LoaderConstants.KEY_NOT_FOUND, null,
                        ivTimeToLive, getPartitionId(key), mode);
                    dmv.setFlag(DiffMapValue.FLAG_lockedEntryExists, lockResult.Exists.exists());
                    putDiffMap(key, dmv);
                }
            }
            else
            {
                dmv.operation = state.next_state;
            }
            return dmv.getLockReturnValue();
        }

        public IList<bool> lockAll(TxID tx, System.Collections.IList keys, LockMode lockMode, Thread currentThread, bool autoCommit)
        {
            if (logger.IsEntryEnabled) 
            {
                logger.Entry("lockAll: " + tx);
            }
            // Pass one sorts the keys. Keys already locked at the requested mode or higher only
            // advance their state. All other keys are collected for a single batched lock call.
            int keySize = keys.Count;
            IDictionary<Object, bool> lockedAlreadyMap = new Dictionary<Object, bool>();
            ArrayList notLockedAlreadyList = null;
            byte mode = LockManager.convertLockModeToByte(lockMode);
            ArrayList internalKeys = new ArrayList(keySize);
            for (int i = 0; i < keySize; ++i) {
                Object key = keys[i];
                key = keyConversion.getInternalKey(dataObjectContext, key);
                internalKeys.Add(key);

                DiffMapValue dmv = diffMap[key];
                if (dmv == null || dmv.ivLockMode < mode) {
                    if( notLockedAlreadyList == null )
                    {
                        notLockedAlreadyList = new ArrayList(keys.Count);
                    }
                    notLockedAlreadyList.Add(key);                    
                } else {
                    State state = calcNextStateForDiffValue(dmv, (int) StateOperation.lock_op);
                    dmv.operation = state.next_state;
                    lockedAlreadyMap[key] = dmv.getLockReturnValue();
                }
            }
            if (notLockedAlreadyList != null) 
            {
                // The results are assumed to line up by position with notLockedAlreadyList.
                LockResult[] lockResults = pMap.lockAllAndCheckExistence(tx, notLockedAlreadyList, mode, ivLockTimeout, currentThread);
                for (int i = 0; i < notLockedAlreadyList.Count; ++i) {
                    Object key = notLockedAlreadyList[i];
                    LockResult lockResult = lockResults[i];
                    DiffMapValue dmv = diffMap[key];
                    State state = calcNextStateForDiffValue(dmv, (int) StateOperation.lock_op);
                    if (dmv != null) {
                        dmv.upgradeLockMode(mode);
                        dmv.operation = state.next_state;
                        if (lockResult.State == LockResult.ExistenceState.EXISTS_WITH_VALUE)
                        {
                            dmv.setRawCacheEntry(lockResult.cacheEntry);
                        }
                        dmv.setFlag(DiffMapValue.FLAG_lockedEntryExists, lockResult.Exists.exists());
                    } else {
                        SystemCacheEntry ce = pMap.createCacheEntry(this.session, key, null);
                        dmv = new DiffMapValue(key, pMap, state.next_state, ce,
                            lockResult.Exists.exists() ? SystemCacheEntryConstants.NOT_SET : LoaderConstants.KEY_NOT_FOUND,
                            null,
                            ivTimeToLive, getPartitionId(key), mode);
                        dmv.setFlag(DiffMapValue.FLAG_lockedEntryExists, lockResult.Exists.exists());
                        putDiffMap(key, dmv);
                    }
                    lockedAlreadyMap[key] = dmv.getLockReturnValue();
                }
            }
            // Results are returned in the order of the input keys. If a key appears twice, both
            // positions get the same value.
            IList<bool> results = new List<bool>(keySize);

            for (int i = 0; i < keySize; i++)
            {
                // Every internal key is in lockedAlreadyMap at this point, because both passes
                // store each key they handle.
                results.Add(lockedAlreadyMap[internalKeys[i]]);
            }

            if (logger.IsExitEnabled) {
                logger.Exit("lockAll");
            }
            return results;
        }

        /*
        * This method will look for the existence of a mapping of a key to dmv in
        * the diff map. If one is not found then the method will check the backing
        * map and load into the diff map.
        * 
        * @param tx
        *                the id of the transaction associated.
        * @param key
        *                key to look for
        * @param forUpdate
        *                boolean indicating if this is a normal get with an intent to
        *                work (forUpdate==true) or this get is just a plain get
        *                (forUpdate==false)
        * @param currentThread
        *                Thread of the current get . This is used by the locking
        *                mechanism.
        *                
        * @return Object[], where element [0] is the DiffMapValue, and [1] set to 
        * true if the DiffMapValue was newly created from a caching entry, or false 
        * if the DiffMapValue already existed.
        */
        private Object[] lookForKeyReturnStatus(TxID tx,Object key, bool forUpdate, Thread currentThread,
            bool implicitGetOperation, bool autoCommit, bool dirtyRead)
        {
            if (logger.IsEntryEnabled) 
            {
                logger.Entry("lookForKeyReturnStatus: " + tx);
            }
            DiffMapValue dmvOriginal = null;
            object internalKey = keyConversion.getInternalKey(dataObjectContext, key);
            if (diffMap.Contains(internalKey))
            {
                dmvOriginal = diffMap[internalKey];
            }
            // determine if the logic exception is thrown
            State state = calcNextStateForDiffValue(dmvOriginal, (int) StateOperation.get_op);
            // When the state machine rejects a get, either an exception is thrown or false is
            // returned. False means the key reads as absent.
            bool shouldProcess = state.throwExceptionIfNeeded(objectGrid, name, key);
            if (!shouldProcess) 
            {
                if (logger.IsExitEnabled) 
                {
                    logger.Exit("lookForKeyReturnStatus: not found");
                }
                return null;
            }
            // createNewDmv is true only when a new DiffMapValue was built from a fetched cache
            // entry.
            bool createNewDmv = false;
            int levelToUse = 0;
            byte lockModeToUse = 0;
            // The order of this chain sets precedence: a dirty read first, then an implicit get,
            // then an update under REPEATABLE_READ, then the session override, then the default.
            // Only REPEATABLE_READ requests a lock mode.
            if (dirtyRead) //Query API takes precedence over ConnectionOptions API
            {
                levelToUse = (int) TranIsol.READ_UNCOMMITTED;
                lockModeToUse = 0;
            } else if (implicitGetOperation) {
                levelToUse = (int) TranIsol.READ_UNCOMMITTED;
                lockModeToUse = 0;
            } else if (forUpdate && ivDefaultIsolationLevel == (int)TranIsol.REPEATABLE_READ) 
            {                
                levelToUse = (int) TranIsol.REPEATABLE_READ;
                lockModeToUse = LockManager.LOCK_MODE_ULOCK;
            } 
            else if (ivOverrideTranIsolationLevel != -1)
            {
                levelToUse = ivOverrideTranIsolationLevel;
                lockModeToUse = 0;
            } else {
                levelToUse = ivDefaultIsolationLevel;
                if ( levelToUse == (int) TranIsol.REPEATABLE_READ ) {
                    lockModeToUse = LockManager.LOCK_MODE_SLOCK;
                } else {
                    lockModeToUse = 0;
                }
            }

            /**
             * Ask the base map for the value if any of the following is true:
             * 1) The key does not have a DiffMapValue.
             * 2) isEvicted() returns true.
             * 3) The key has a DiffMapValue whose state holds no usable value
             * 4) The lockModeRequired is greater than 0 and the lock mode set
             *    for the DiffMapValue is 0 and the state of the DiffMapValue indicates
             *    that it was first introduced in the transaction as part of a 
             *    read or VALUE_NOT_FOUND operation in a previous request.
             * 5) The lock mode held by the DiffMapValue is lower than the required one.
             */
            bool valueNotFound = dmvOriginal == null || dmvOriginal.isEvicted() || dmvOriginal.operation == State.K_T || dmvOriginal.operation == State.K_L ||
                (lockModeToUse != 0 && dmvOriginal.ivLockMode == 0 
                 && (dmvOriginal.operation == StateImpl.get_clean_state || dmvOriginal.operation == StateImpl.evict_state));
            // An existing entry that holds only a weaker lock is also refetched, so that the
            // stronger lock is taken in the grid.
            if (valueNotFound || dmvOriginal.ivLockMode < lockModeToUse) 
            {
                SystemCacheEntry raw = null;
                // Global invalidation is forwarded so that the fetch does not reuse a value
                // invalidated elsewhere.
                bool globalInvalidation = dmvOriginal != null && dmvOriginal.isEvictedGlobally();
                // For READ_COMMITTED and for the default branch, autoCommit is passed only on an
                // implicit get or an update. REPEATABLE_READ passes it unchanged.
                if (levelToUse == (int) TranIsol.READ_COMMITTED) {
                    raw = pMap.getRaw(tx, key, forUpdate, globalInvalidation,
                        implicitGetOperation, ivOverrideLockTimeout,
                         implicitGetOperation || (forUpdate ? autoCommit : false),
                        ivOverrideTranIsolationLevel);
                } else if (levelToUse == (int) TranIsol.REPEATABLE_READ) {
                    raw = pMap.getRaw(tx, key, forUpdate, globalInvalidation,
                        implicitGetOperation, ivOverrideLockTimeout,
                        autoCommit,
                        ivOverrideTranIsolationLevel);
                } else
                {
                    raw = pMap.getRaw(tx, key, forUpdate, globalInvalidation, 
                        implicitGetOperation, ivOverrideLockTimeout,
                        implicitGetOperation || (forUpdate ? autoCommit : false),
                        ivOverrideTranIsolationLevel);
                }

                // The entry already had a usable value and only needed a lock upgrade. The value
                // is kept, and the existence flag is updated only if the mode actually rose.
                if (!valueNotFound) 
                {
                    if (dmvOriginal.upgradeLockMode(lockModeToUse)) {
                        dmvOriginal.setFlag(DiffMapValue.FLAG_lockedEntryExists, raw != null && raw.getValue() != LoaderConstants.KEY_NOT_FOUND);
                    }
                }
                else
                {
                    if (raw != null) 
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("lookForKeyReturnStatus have ce, createNewDmv: levelToUse=" + levelToUse + ", valueNotFound=" + valueNotFound + ", isFromLoader=" + raw.isFromLoader());
                        }
                        createNewDmv = true;
                        Object committedValue = raw.getCommittedValue();
                        byte[] bytes = null;
                        Object cachedVal = SystemCacheEntryConstants.NOT_SET;                        
                        // The stronger of the requested mode and the mode already held is kept.
                        // This stops a refetch from lowering a lock the transaction already owns.
                        byte dmvLockModeToUse = (dmvOriginal != null && dmvOriginal.ivLockMode > lockModeToUse) ? dmvOriginal.ivLockMode : lockModeToUse; 
                        if (!raw.isFromLoader()) 
                        { // from backing map
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("lookForKeyReturnStatus ce in backingmap");
                            }
                            // A value from the backing map comes either as raw bytes or as a
                            // SerializedValue. The serialized form is also cached, to avoid
                            // deserializing it again.
                            if (committedValue is byte[]) {
                                if (logger.IsDebugEnabled)
                                {
                                    logger.Debug("lookForKeyReturnStatus committed value is byte[]");
                                }
                                bytes = (byte[]) committedValue;
                            } else if (committedValue is SerializedValue) {
                                if (logger.IsDebugEnabled)
                                {
                                    logger.Debug("lookForKeyReturnStatus committed value is SerializedValue " + committedValue);
                                }
                                cachedVal = committedValue;
                                bytes = ((SerializedEntryExtensions)committedValue).getDirectUnsafeArray();
                            }
                            dmvOriginal = new DiffMapValue(key, pMap, 
                                state.next_state, // The get in SystemMap does not know
                                // if this key already exists in this
                                // DiffMap, or not
                                raw, cachedVal, bytes, ivTimeToLive, getPartitionId(key), dmvLockModeToUse);
                            dmvOriginal.setFlag(DiffMapValue.FLAG_lockedEntryExists, true);

                        } else { // from Loader
                            // The loader reported the key as absent. A first sighting is recorded
                            // as an eviction entry holding KEY_NOT_FOUND. If an entry already
                            // exists, it is only flagged and the caller receives null.
                            if (LoaderConstants.KEY_NOT_FOUND == committedValue) {
                                if (dmvOriginal == null) 
                                {
                                    dmvOriginal = new DiffMapValue(key, pMap,
                                        StateImpl.evict_state, // The get in
                                        // SystemMap does not know if
                                        // this key already exists in
                                        // this DiffMap, or not
                                        raw, LoaderConstants.KEY_NOT_FOUND, null,
                                         ivTimeToLive, getPartitionId(key), dmvLockModeToUse);
                                    dmvOriginal.setFlag(DiffMapValue.FLAG_lockedEntryExists, false);
                                } else 
                                {
                                    dmvOriginal.setFlag(DiffMapValue.FLAG_fetchedFromLoader, true);
                                    dmvOriginal.setFlag(DiffMapValue.FLAG_lockedEntryExists, false);
                                    if (logger.IsExitEnabled) 
                                    {
                                        logger.Exit("lookForKeyReturnStatus: key not found");
                                    }
                                    return null;
                                }
                            } else 
                            {
                                int newState = state.next_state;
                                // A value that came from the loader is logged as an eviction
                                // rather than a clean get. getSequence then logs it only when it
                                // holds a real value.
                                if (newState == StateImpl.get_clean_state) {
                                    newState = StateImpl.evict_state;
                                }
                                bytes = (byte[]) committedValue;
                                dmvOriginal = new DiffMapValue(key, pMap, newState, 
                                    raw,  // The get in SystemMap does not
                                    // know if this key already exists
                                    // in this DiffMap, or not
                                  cachedVal, bytes,
                                   ivTimeToLive, getPartitionId(key), dmvLockModeToUse);
                                dmvOriginal.setFlag(DiffMapValue.FLAG_lockedEntryExists, true);
                            }
                        }
                    }                       
                    else {
                        if (logger.IsExitEnabled) 
                        {
                            logger.Exit("lookForKeyReturnStatus: cache entry not found");
                        }
                        return null;
                    }
                }
            }
            if (logger.IsDebugEnabled)
            {
                logger.Debug("lookForKeyReturnStatus dmv=" + dmvOriginal + ", createNewDmv=" + createNewDmv);
            }
            Object[] returnVal = new Object[] {dmvOriginal, createNewDmv};
            if (logger.IsExitEnabled) 
            {
                logger.Exit("lookForKeyReturnStatus");
            }
            return returnVal;
        }

        public IList getAll<T>(TxID tx, IList keyListIn, bool forUpdate, Thread currentThread,
            bool autoCommit, int overrideIsolationLevel, bool returnValues, long context)
        {
            if (logger.IsEntryEnabled) 
            {
                logger.Entry("getAll: " + tx);
            }
            int resultSize = keyListIn.Count;
            IDictionary values = new Hashtable();
            IList unknownKeys = null;
            IList getLockKeys = null;
            int levelToUse = 0;
            byte lockModeToUse = 0;

            // The order of this chain sets precedence: an explicit override argument, then an
            // update under REPEATABLE_READ, then the session override, then the default.
            // autoCommit survives only where a read lock is taken or the call is an update.
            if (overrideIsolationLevel != -1) 
            {
                levelToUse = overrideIsolationLevel;
                lockModeToUse = 0;
                autoCommit = (forUpdate ? autoCommit : false);
            }
            else if (forUpdate && ivDefaultIsolationLevel == (int) TranIsol.REPEATABLE_READ) 
            {                
                levelToUse = (int) TranIsol.REPEATABLE_READ;
                lockModeToUse = LockManager.LOCK_MODE_ULOCK;
            }
            else if (ivOverrideTranIsolationLevel != -1) 
            {
                levelToUse = ivOverrideTranIsolationLevel;
                lockModeToUse = 0;
                autoCommit = (forUpdate ? autoCommit : false);
            } 
            else 
            {
                levelToUse = ivDefaultIsolationLevel;
                if (levelToUse == (int) TranIsol.REPEATABLE_READ) 
                {
                    lockModeToUse = LockManager.LOCK_MODE_SLOCK;
                    // NOTE: a valid case where autoCommit == true is
                    // when a query request is presened.
                    // (i.e scoped session has no transaction)
                } else {
                    lockModeToUse = 0;
                    autoCommit = (forUpdate ? autoCommit : false);
                }
            }
            IList internalKeys = new ArrayList(resultSize);
            // Iterate first to get those cached in DiffMap
            foreach (Object keyIn in keyListIn) 
            {
                Object key = keyConversion.getInternalKey(dataObjectContext, keyIn);
                internalKeys.Add(key);
                DiffMapValue dmv = null;
                if (diffMap.Contains(key))
                {
                    dmv = diffMap[key];
                }
                // determine if the logic exception is thrown
                State state = calcNextStateForDiffValue(dmv, (int) StateOperation.get_op);
                bool shouldProcess = state.throwExceptionIfNeeded(objectGrid,
                    name, key);
                if (!shouldProcess) 
                {
                    values[key] = null;
                    continue;
                }
                // Keys in state 8 are fetched in a second batch with ignoreBaseMap set, separate
                // from the ordinary unknown keys.
                if (dmv != null && dmv.operation == State.K_EG) {
                    if (getLockKeys == null)
                    {
                        getLockKeys = new List<Object>(20);
                    }
                    getLockKeys.Add(key);
                }
                else if (dmv == null || dmv.operation == State.K_ET || dmv.operation == State.K_T || dmv.operation == State.K_L
                    || (lockModeToUse != 0 && dmv.ivLockMode == 0 && (dmv.operation == StateImpl.get_clean_state
                        || dmv.operation == StateImpl.evict_state)))
                { // not in
                    // DiffMap, or
                    // need to
                    // upgrade
                    // lock level
                    // from the
                    // backingmap
                    if (unknownKeys == null)
                    {
                        unknownKeys = new List<Object>(20);
                    }
                    unknownKeys.Add(key);
                } 
                else 
                {
                    if (!returnValues) 
                    {
                        values[key] = dmv;
                    } 
                    else if (LoaderConstants.KEY_NOT_FOUND != dmv.updatedValue) 
                    {
                        Object value = dmv.getCurrentValue(false);
                        values[key] = value;
                    }
                    dmv.setTTL(ivTimeToLive);
                }
            }
            // Then, ask the BackingMap to locate the unknown ones.
            if (unknownKeys != null) 
            {
                // Unknown keys are fetched before the state-8 keys. Both batches write into the
                // same values dictionary.
                batchFetchToDiffMap(tx, unknownKeys, values, forUpdate, false,
                    lockModeToUse, autoCommit, returnValues);
            }
            if (getLockKeys != null)
            {
                batchFetchToDiffMap(tx, getLockKeys, values, forUpdate, true,
                    lockModeToUse, autoCommit, returnValues);
            }
            // Results follow the order of the input keys. A key not in values yields null.
            IList results = new List<T>(resultSize);
            foreach (Object key in internalKeys) {
                Object ret = null;
                if (values.Contains(key))
                {
                    ret = values[key];
                    if (ret != null)
                    {
                        ret = ((DataObjectEntry)(SerializedValue)ret).getObject<Object>();
                    }
                }
                // The list is typed by T, so an element of another type fails on Add. That failure
                // is reported as an InvalidCastException.
                try
                {
                    results.Add(ret);
                }
                catch (Exception e)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("getAll: Data type mismatch likely. Unexpected exception caught adding cv=" + (ret==null?"null":ret.GetType().FullName) + 
                            "' to IList<" + typeof(T).FullName + ">; e = " + e);
                    }
                    throw new InvalidCastException("Actual data type IList<" + (ret==null?"null":ret.GetType().FullName)
                        + "> does not match generic data type IList<" + typeof(T).FullName + ">", e);
                }
            }

            if (logger.IsExitEnabled) 
            {
                logger.Exit("getAll");
            }
            return results;            
        }

        private void batchFetchToDiffMap(TxID tx, IList unknownKeys, IDictionary values,bool forUpdate, 
            bool ignoreBaseMap, byte lockMode, bool autoCommit, bool returnValues) {
            if (logger.IsEntryEnabled) 
            {
                logger.Entry("batchFetchToDiffMap: " + tx);
            }
            IList<CacheEntry> result = pMap.getAllRaw(tx, unknownKeys, forUpdate, ignoreBaseMap,
                ivOverrideLockTimeout, autoCommit, ivOverrideTranIsolationLevel);

            // A null values argument would take the query path, which works only on keys that
            // already have entries.
            if (values == null) 
            { // from getAll in query
                for (int i = 0; i < unknownKeys.Count; i++) 
                {
                    DiffMapValue dmv = null;
                    if (diffMap.Contains(unknownKeys[i]))
                    {
                        dmv = diffMap[unknownKeys[i]];
                    }
                    // Check must be first else possible short circuit of the
                    // method call.
                    if (dmv.upgradeLockMode(lockMode))
                    {
                        SystemCacheEntry ce = (SystemCacheEntry) result[i];
                        if (ce == null) 
                        {
                            dmv.setFlag(DiffMapValue.FLAG_lockedEntryExists, false);
                        } 
                        else {
                            object committedValue = ce.getCommittedValue();
                            if (LoaderConstants.KEY_NOT_FOUND == committedValue)
                            {
                                // Entry value KEY_NOT_FOUND means the entry is not found.
                                dmv.setFlag(DiffMapValue.FLAG_lockedEntryExists, false);
                            }
                            else 
                            {
                                dmv.setFlag(DiffMapValue.FLAG_lockedEntryExists, true);
                            }
                        }
                    }
                    dmv.setTTL(ivTimeToLive);
                }
            } else {
                // Here result[i] is matched by position to unknownKeys[i]. A null entry means the
                // key was not found, and the key is left out of values and the diff map.
                for (int i = 0, size = unknownKeys.Count; i < size; i++) 
                {
                    Object key = unknownKeys[i];
                    SystemCacheEntry ce = (SystemCacheEntry) result[i];
                    if (ce != null) {
                        // If already exists, replace the old value and update
                        // the values.
                        Object committedValue = ce.getCommittedValue();
                        bool notFound = LoaderConstants.KEY_NOT_FOUND 
                            == committedValue;
                        Object cachedVal = SystemCacheEntryConstants.NOT_SET;
                        byte[] bytes = null;
                        if (notFound) {
                            // load returned false
                            cachedVal = LoaderConstants.KEY_NOT_FOUND;
                        } else
                        {
                            bool assignBytes = true;
                            // Byte arrays go to the byte slot. Any other committed value, such as
                            // a SerializedValue, becomes the cached value.
                            bytes = committedValue as byte[];
                            if (bytes != null)
                            {
                                assignBytes = false;
                            }
                            if( assignBytes )
                            {
                                cachedVal = committedValue;
                            }
                        }
                        DiffMapValue dmv = new DiffMapValue(key, pMap, StateImpl.clean_state, ce, cachedVal, bytes, ivTimeToLive, getPartitionId(key), lockMode);
                        if (lockMode != 0) {
                            dmv.setFlag(DiffMapValue.FLAG_lockedEntryExists, !notFound);
                        }

                        if (!returnValues) {
                            values[key] = dmv;
                        } else if (!notFound) {
                            values[key] = dmv.getCurrentValue(false);
                        }

                        // On the normal path the operation records where the value came from: a
                        // clean get from the backing map, or an eviction from the loader. On the
                        // ignoreBaseMap path, only keys that were found are stored, as operation
                        // 3.
                        if (!ignoreBaseMap) {
                            if (!ce.isFromLoader()) {
                                dmv.operation = StateImpl.get_clean_state;
                            } else {
                                dmv.operation = StateImpl.evict_state;
                                dmv.setFlag(DiffMapValue.FLAG_fetchedFromLoader, true);
                            }
                            // The new entry replaces any existing one but keeps the stronger lock
                            // the transaction already held.
                            DiffMapValue existingValue = putDiffMap(key, dmv);
                            if (existingValue != null)
                            {
                                dmv.upgradeLockMode(existingValue.ivLockMode);
                            }
                        } 
                        else if (!notFound) 
                        {
                            dmv.operation = 3;
                            DiffMapValue existingValue = putDiffMap(key, dmv);
                            if (existingValue != null)
                            {
                                dmv.upgradeLockMode(existingValue.ivLockMode);
                            }
                        }
                    }
                }
            }
            if (logger.IsExitEnabled) 
            {
                logger.Exit("batchFetchToDiffMap");
            }
        }

        public Object put(Object key, Object valueIn, long context, bool returnValue)
        {
            Object prevVal = null;
            key = keyConversion.getInternalKey(dataObjectContext, key);
            DiffMapValue dmv = null;
            if (diffMap.Contains(key))
            {
                dmv = diffMap[key];
            }
            Object value = convertInputValue(context, valueIn);
            // byteArray is always false here, so the byte branches below are never taken.
            bool byteArray = false;
            State state = calcNextStateForDiffValue(dmv, (int) StateOperation.put_op);

            object cacheVal = null;
            bool dmvNotNull = false;
            bool updatedValueNotFound = false;
            if (dmv != null)
            {
                dmvNotNull = true;
                if (returnValue)
                {
                    cacheVal = byteArray ? dmv.getCurrentBytes() : dmv.getCurrentValue(false);
                }
                updatedValueNotFound = LoaderConstants.KEY_NOT_FOUND
                    == dmv.updatedValue;
            }
            // A live entry is modified in place. An absent key, or one known to be KEY_NOT_FOUND,
            // gets a new entry instead.
            if (dmvNotNull && (!updatedValueNotFound))
            {
                prevVal = cacheVal;
                if (byteArray)
                {
                    dmv.setCurrentBytes(( byte[] ) value, true);
                }
                else
                {
                    dmv.setCurrentValue(value, true);
                }
                dmv.operation = state.next_state;
                dmv.setTTL(ivTimeToLive);
            } else {
                SystemCacheEntry ce = pMap.createCacheEntry(this.session, key, null);
                int operationState = state.next_state;
                // A put on a key the loader reported as absent is recorded as operation 2,
                // whatever the state machine returned.
                if (updatedValueNotFound) {
                    operationState = 2;
                }
                Object cachedVal = SystemCacheEntryConstants.NOT_SET;
                byte[] bytes = null;
                if (byteArray) {
                    bytes = (byte[]) value;
                } else {
                    cachedVal = value;
                }
                // A new entry created by put starts with lock mode 0. Any lock mode held by a
                // replaced KEY_NOT_FOUND entry is not carried over.
                dmv = new DiffMapValue(key, pMap, operationState, ce, cachedVal, bytes, ivTimeToLive, getPartitionId(key), (byte) 0);
                diffMap[key] = dmv;
            }
            if( prevVal != null )
            {
                prevVal = ((DataObjectEntry)(SerializedValue)prevVal).getObject<Object>();
            }
            return prevVal;
        }

        public void upsert(Object key, Object valueIn, long context)
        {
            key = keyConversion.getInternalKey(dataObjectContext, key);
            // The lookup must yield null for a missing key, because the null check below relies on
            // it.
            DiffMapValue dmv = diffMap[key];
            Object value = convertInputValue(context, valueIn);
            bool byteArray = false;
            State state = calcNextStateForDiffValue(dmv, (int) StateOperation.upsert_op);

            bool dmvNotNull = false;
            bool updatedValueNotFound = false;
            if (dmv != null)
            {
                dmvNotNull = true;
                updatedValueNotFound = LoaderConstants.KEY_NOT_FOUND
                    == dmv.updatedValue;

            }
            if (dmvNotNull && (!updatedValueNotFound))
            {
                if (byteArray)
                {
                    dmv.setCurrentBytes((byte[])value, true);
                }
                else
                {
                    dmv.setCurrentValue(value, true);
                }
                dmv.operation = state.next_state;
                dmv.setTTL(ivTimeToLive);
                return;
            }
            // Unlike put, upsert keeps the state machine's next state even when the previous entry
            // held KEY_NOT_FOUND.
            SystemCacheEntry ce = pMap.createCacheEntry(this.session, key, null);
            int operationState = state.next_state;
            Object cachedVal = SystemCacheEntryConstants.NOT_SET;
            byte[] bytes = null;
            if (byteArray)
            {
                bytes = (byte[])value;
            }
            else
            {
                cachedVal = value;
            }
            dmv = new DiffMapValue(key, pMap, operationState, ce, cachedVal, bytes, ivTimeToLive, getPartitionId(key), (byte)0);
            putDiffMap(key, dmv);
        }

        internal void insert(Object key, Object value, long context)
        {
            key = keyConversion.getInternalKey(dataObjectContext, key);
            DiffMapValue prevDmv = null;
            if (diffMap.Contains(key))
            {
                prevDmv = diffMap[key];
            }
            State state = calcNextStateForDiffValue(prevDmv, (int) StateOperation.insert_op);

            value = convertInputValue(context, value);
            bool prevDmvNotNull = false;
            bool prevUpdatedValueNotFound = false;
            if (prevDmv != null)
            {
                prevDmvNotNull = true;
                prevUpdatedValueNotFound = LoaderConstants.KEY_NOT_FOUND
                    == prevDmv.updatedValue;

            }
            // A key known to be absent through KEY_NOT_FOUND is allowed to be inserted, so the
            // state machine's exception is skipped for it.
            if (!prevUpdatedValueNotFound) 
            {
                state.throwExceptionIfNeeded(objectGrid, name, key);
            }
            SystemCacheEntry ce = pMap.createCacheEntry(this.session, key, null);
            int operationState = state.next_state;
            // An insert over a KEY_NOT_FOUND entry is recorded as operation 2.
            if (prevUpdatedValueNotFound) {
                operationState = 2;
            }
            // The loader-fetched flag is carried to the new entry, so the sequence keeps the fact
            // that the loader saw this key.
            bool fetchedFromLoader = prevDmvNotNull && ((prevDmv.flags & DiffMapValue.FLAG_fetchedFromLoader)
                != 0);
            byte[] bytes = null;
            Object cachedVal = value;            
            DiffMapValue dmv = new DiffMapValue(key, pMap, operationState, ce, cachedVal, bytes, ivTimeToLive, getPartitionId(key), (byte) 0);
            if (fetchedFromLoader)
            {
                dmv.setFlag(DiffMapValue.FLAG_fetchedFromLoader, true);
            }

            // The new entry always replaces the old one, but any non-zero lock mode the old entry
            // held is kept.
            DiffMapValue origDmv = diffMap[key];
            diffMap[key] = dmv;
            if (origDmv != null)
            {
                byte lockMode = origDmv.ivLockMode;
                if (lockMode != 0)
                {
                    dmv.upgradeLockMode(lockMode);
                }
            }            
        }

        //
        //  This method will replace the value for this key with newValue
        //
        internal void update(TxID txid, Object key, Object newValue,
             Object versionValue, Thread thread, 
             long context)
        {
            updateDiffMap(txid, key, newValue, null, versionValue, thread, context,ivTimeToLive);
        }

        private void updateDiffMap(TxID txid, Object key, Object value, 
            SystemCacheEntry ce, Object versionValue, Thread thread, 
            long context, int timeToLive)
        {
            if (logger.IsEntryEnabled) 
            {
                logger.Entry("updateDiffMap: " + txid);
            }

            key = keyConversion.getInternalKey(dataObjectContext, key); 
            DiffMapValue dmv = null;
            if (diffMap.Contains(key)) 
            {
                dmv = diffMap[key];
            }

            bool valueFromBackingMap = false;
            value = convertInputValue(context, value);
            if (logger.IsDebugEnabled)
            {
                logger.Debug("updateDiffMap: convertInputValue " + value);
            }
            bool byteArray = false;
            bool valueAlreadySerialized = value is SerializedValue;

            // With a transaction, an entry with no value in the map is fetched implicitly before
            // the update. A key that is absent raises CacheKeyNotFoundException.
            if (txid != null) 
            {
                if (dmv == null || dmv.isEvicted() || dmv.operation == State.K_T) 
                {
                    dmv = implicitGet(txid, key, false, thread);
                    if( dmv == null ||
                              LoaderConstants.KEY_NOT_FOUND
                        == dmv.updatedValue)
                    {
                        throw new CacheKeyNotFoundException("Unable to find  " +
                            key + " in " + objectGrid.getName() +
                            ":" + name);
                    }
                    valueFromBackingMap = true;
                }
            }

            State state = calcNextStateForDiffValue(dmv, (int) StateOperation.update_op);
            bool shouldProcess = state.throwExceptionIfNeeded(objectGrid, name, key);

            // An update is refused when the state machine rejects it, or when the entry marks the
            // key as absent.
            if( ! shouldProcess || (( dmv != null ) && ( LoaderConstants.KEY_NOT_FOUND
                == dmv.updatedValue)))
            {
                throw new CacheKeyNotFoundException("Unable to find  " +
                      key + " in " + objectGrid.getName() +
                      ":" + name);
            }

            if (dmv != null && (!dmv.isEvicted()) && dmv.operation != State.K_T ) 
            {
                if (byteArray && (!valueAlreadySerialized) && value != null && value is byte[]) {                    
                    dmv.setCurrentBytes((byte[]) value, true);
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("updateDiffMap: setCurrentBytes " + dmv + " " + value);
                    }
                } else {                    
                    dmv.setCurrentValue(value, true);
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("updateDiffMap: setCurrentValue " + dmv + " " + value);
                    }
                }
                dmv.operation = state.next_state;
                dmv.setTTL(timeToLive);

                // An entry fetched by implicitGet is not yet in the map, so it is stored here
                // after being changed.
                if (valueFromBackingMap) 
                {
                    putDiffMap(key, dmv);
                }
            } else {
                if (ce == null) 
                {
                    ce = pMap.createCacheEntry(this.session, key, null);
                }
                byte[] bytes = null;
                Object cachedVal = SystemCacheEntryConstants.NOT_SET;
                if (byteArray && (!(value is XsByteBuffer))) {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("updateDiffMap: copy to bytes path " + dmv + " " + versionValue);
                    }
                    if (!valueAlreadySerialized) {
                        bytes = (byte[]) value;
                    } else 
                    {
                        bytes = SerializedEntryUtils.getDirectUnsafeArray((SerializedValue)value);
                    }
                } else {
                    cachedVal = value;
                }
                // A new entry created here starts with lock mode 0 and then takes any lock mode
                // held by the entry it replaces.
                dmv = new DiffMapValue(key, pMap, state.next_state, ce, cachedVal, bytes, 
                    timeToLive, getPartitionId(key), (byte)0);

                DiffMapValue origDmv = diffMap[key];
                diffMap[key] = dmv;
                if (origDmv != null)
                {
                    byte lockMode = origDmv.ivLockMode;
                    if (lockMode != 0)
                    {
                        dmv.upgradeLockMode(lockMode);
                    }
                }
            }
            // The reset of the initial version is applied last, after the entry has its final
            // value.
            if (MapExtensionContext.isResetInitialVersion(context))
            {
                dmv.resetInitialVersion();
            }
            if (logger.IsDebugEnabled)
            {
                logger.Debug("updateDiffMap: final dmv " + dmv);
            }
            if (logger.IsExitEnabled) 
            {
                logger.Exit("updateDiffMap");
            }
        }

        //
        //  This method will put all the entries into the diffMap. This method will
        //  simply iterate through the entry set and call the put(key, value) method for
        //  each entry.
        //
        public void putAll(IDictionary entries) {
            foreach (DictionaryEntry entry in entries)
            {
                // Each entry gets context 0 and no previous value is returned.
                put(entry.Key, entry.Value, 0, false);
            }
        }

        //
        //  This method will put all the entries into the diffMap. This method will
        //  simply iterate through the entry set and call the upsert(key, value) method for
        //  each entry.
        //
        public void upsertAll(IDictionary entries) 
        {
            foreach (DictionaryEntry entry in entries)
            {
                upsert(entry.Key, entry.Value, 0);
            }
        }


        //  
        //   
        //  This method will remove the value under the key specified.
        //   
        //   
        //  txid of transaction if any 
        //  key to remove 
        //  thread associated with lock or remove call
        //  the current version value
        //  operation context
        public Object remove(TxID txid, Object key, 
            Thread thread, Object versionValue, long context)
        {
            return removeFromDiffMap(txid, key, null, thread, versionValue, 
                context);
        }

        //
        //  This method will remove the specified key from the diff map. 
        //
        //  transaction handle. Can be null to mean the operations
        //  method is called within a local transaction and hence no need to check
        //  global invalidation
        //  key
        //  thread
        //  the current version value
        //
        //  passed to back out code so that a SystemCacheEntry and hence
        //  version value can be saved on first write
        private Object removeFromDiffMap(TxID txid, Object key, 
            SystemCacheEntry ce, Thread thread, 
            Object versionValue, long context)
        {
            if (logger.IsEntryEnabled) 
            {
                logger.Entry("removeFromDiffMap: " + txid);
            }            
            Object retValue = null;
            key = keyConversion.getInternalKey(dataObjectContext, key);
            DiffMapValue dmvOriginal = null;
            if (diffMap.Contains(key))
            {
                dmvOriginal = diffMap[key];
            }
            DiffMapValue dmv = null;
            bool found = false;
            // With a transaction, an entry with no usable value is fetched with a lock first.
            // found marks that the fetch happened.
            if (txid != null) {
                if (dmvOriginal == null || dmvOriginal.isEvicted() ||
                    dmvOriginal.operation == State.K_T ||
                    dmvOriginal.operation == State.K_L) 
                {
                    // we need to go to the backing grid to
                    // get the lock
                    dmv = implicitGet(txid, key, false, thread);
                    found = true;
                } else 
                {
                    dmv = dmvOriginal;
                }
            }
            else 
            {
                dmv = dmvOriginal;
            }
            // An implicitly fetched entry stands in as the original when none existed or the
            // original was in state 11. The state is then computed from it.
            if (dmvOriginal == null || dmvOriginal.operation == State.K_T) 
            {
                dmvOriginal = dmv;
            }

            State state = calcNextStateForDiffValue(dmvOriginal, (int) StateOperation.remove_op);
            bool shouldProcess = state.throwExceptionIfNeeded(objectGrid, name, key);
            if (!shouldProcess) 
            {
                return null;
            }
            bool updatedValueNotFound = (dmv == null
                || (LoaderConstants.KEY_NOT_FOUND == dmv.updatedValue));

            // Retrieve the old value if the session is transactional
            if (!updatedValueNotFound && txid != null) 
            {
                // Do not attempt re-load from loader in the write-behind and
                // no write-through
                // case.
                if ( !found || this.session.isWriteThroughEnabled() 
                    || !dmv.cacheEntry.isFromLoader()) 
                {
                    retValue = dmv.getCurrentValue(false);
                }
            }

            // Reuse the existing entry and clear its value when it is a different object from dmv,
            // or when it holds a value. Otherwise a fresh entry is built with a KEY_NOT_FOUND or
            // NOT_SET marker.
            if (dmvOriginal != null && (dmvOriginal != dmv || (!updatedValueNotFound))) 
            {
                dmvOriginal.operation = state.next_state;
                dmvOriginal.clean(false);
                if (found) 
                {
                    // An implicitly fetched entry is not yet in the map, so it is stored after its
                    // state changes.
                    putDiffMap(key, dmvOriginal);
                }
            }
            else
            {
                if (ce == null) 
                {
                    ce = pMap.createCacheEntry(this.session, key, null); 
                }
                object cachedVal = SystemCacheEntryConstants.NOT_SET;
                if ( dmv != null && (LoaderConstants.KEY_NOT_FOUND
                                               == dmv.updatedValue))
                {
                    cachedVal = LoaderConstants.KEY_NOT_FOUND;
                }
                dmvOriginal = new DiffMapValue(key, pMap, state.next_state,
                    ce, cachedVal, null, ivTimeToLive, getPartitionId(key), (byte) 0);

                DiffMapValue origDmv = diffMap[key];
                diffMap[key] = dmvOriginal;
                if (origDmv != null)
                {
                    byte lockMode = origDmv.ivLockMode;
                    if (lockMode != 0)
                    {
                        dmvOriginal.upgradeLockMode(lockMode);
                    }
                }
            }
            if( retValue != null )
            {
                retValue = ((DataObjectEntry)(SerializedValue)retValue).getObject<Object>();
            }
          
            if (logger.IsExitEnabled) 
            {
                logger.Exit("removeFromDiffMap");
            }
            return retValue;
        }

        //
        //  This method will iterate through the key list and call remove on
        //  each key.
        //
        //  key list
        public void removeAll(IList keyList) 
        {
            if (logger.IsEntryEnabled) 
            {
                logger.Entry("removeAll");
            }
            foreach (Object obj in keyList)
            {
                // Removes in a batch run without a transaction, so no old value is fetched and no
                // lock is taken.
                remove(null, obj, null, null, 0);
            }
            if (logger.IsExitEnabled) 
            {
                logger.Exit("removeAll");
            }
        }

        public void reset(bool isTranScopedMap) 
        {
            if(logger.IsEntryEnabled) 
            {
                logger.Entry("reset");
            }

            // reset swaps or clears the map under the same monitor that processLogSequence holds.
            // This keeps a replicated merge from seeing a half-reset map.
            lock(this)
            {
                if(isTranScopedMap)
                {
                    // A transaction-scoped map is pointed at the shared empty instance and must
                    // not be written to afterwards.
                    diffMap = EMPTY_DIFFMAP;
                }
                else if( diffMap.Count > 25)
                {
                    diffMap = new LinkedHashMap<Object, DiffMapValue>();
                }
                else
                {
                    diffMap.Clear();
                }
                if (keyConversion != null)
                {
                    keyConversion.clear();
                }
            }

            if(logger.IsExitEnabled) 
            {
                logger.Exit("reset");
            }
        }

        
        //
        //  This method marks the key for deletion. If the isGlobal flag is set to true,
        //  it'll indicate to other servers that the underlying data has been updated.
        //
        //  transaction handle
        //  key to invalidate
        //  invalidation type
        //  thread
        private void internalInvalidate(TxID txid, Object key, bool isGlobal,
            Thread thread)
        {
            if (logger.IsEntryEnabled) 
            {
                logger.Entry("internalInvalidate: " + txid);
            }

            key = keyConversion.getInternalKey(dataObjectContext, key);

            DiffMapValue dmvOriginal = null;
            if (diffMap.Contains(key))
            {
                dmvOriginal = diffMap[key];
            }
            bool isImplicitGet = false;
            // Only a global invalidate in a transaction fetches the entry first. A local
            // invalidate of an absent key does nothing.
            if (txid != null) {
                if (isGlobal) {
                    if (dmvOriginal == null || dmvOriginal.isEvicted() || dmvOriginal.operation == State.K_T) {
                        dmvOriginal = implicitGet(txid, key, false, thread);
                        isImplicitGet = true;
                    }
                }
            }

            State state = calcNextStateForDiffValue(dmvOriginal, isGlobal ? (int) StateOperation.invalidate_global_op
                        : (int) StateOperation.invalidate_op);
            if (dmvOriginal != null) 
            {
                dmvOriginal.operation = state.next_state;
                if (dmvOriginal.isEvicted()) 
                {
                    // The value is cleared only when the new state is an eviction. The flag passed
                    // is true for a local invalidate.
                    dmvOriginal.clean(!isGlobal);
                }
                if (isImplicitGet) 
                {
                    putDiffMap(key, dmvOriginal);
                }
            } else if (isGlobal) 
            {
                SystemCacheEntry ce = pMap.createCacheEntry(this.session, key, null);
                dmvOriginal = new DiffMapValue(key, pMap, state.next_state, ce, SystemCacheEntryConstants.NOT_SET, null, ivTimeToLive, 
                    getPartitionId(key), (byte) 0);
                diffMap[key] = dmvOriginal;
            }

            if (logger.IsExitEnabled) 
            {
                logger.Exit("internalInvalidate");
            }
        }
        
        //
        //  This method marks the key for deletion from this transaction only.
        //
        //  transaction handle
        //  key to invalidate
        //  thread
        internal void invalidate(TxID txid, Object key, bool isGlobal, Thread thread)
        {
            internalInvalidate(txid, key, isGlobal, thread);
        }

        //
        //  This method iterates through the all the keys in the collection. 
        //
        //  transaction handle
        //  collection of keys to invalidate
        //  invalidation type
        //  thread
        internal void invalidateAll(TxID txid, System.Collections.ICollection keys, bool isGlobal, Thread thread)
        {
            if (logger.IsEntryEnabled) {
                logger.Entry("invalidateAll");
            }
            foreach (Object obj in keys)
            {
                internalInvalidate(txid, obj, isGlobal, thread);
            }
            if (logger.IsExitEnabled) 
            {
                logger.Exit("invalidateAll");
            }
        }

        public bool containsKey(TxID txid, Object key, bool autoCommit, Thread thread)
        {
            DiffMapValue dmv;
            try {
                dmv = implicitGet(txid, key, autoCommit, thread);
            } catch (GridException)
            {
                throw;
            }
            // A key the loader reported as absent counts as not contained.
            if (dmv == null
                || (LoaderConstants.KEY_NOT_FOUND
                == dmv.updatedValue))
            {
                return false;
            }
            return true;
        }

        internal DiffMapValue touch(Object keyIn, byte lockMode, 
            bool getLock, bool throwException)
        {
            if (logger.IsEntryEnabled) 
            {
                logger.Entry("touch");
            }
            Object key = keyConversion.getInternalKey(dataObjectContext, keyIn);
            DiffMapValue dmvOriginal = null;
            if (diffMap.Contains(key))
            {
                dmvOriginal = diffMap[key];
            }
            State state = calcNextStateForDiffValue(dmvOriginal, (int) StateOperation.touch_op);
            DiffMapValue dmv;
            if (dmvOriginal != null) 
            {
                dmvOriginal.operation = state.next_state;
                // A touch never lowers the lock mode an entry already holds.
                dmvOriginal.upgradeLockMode(lockMode);
                dmv = dmvOriginal;
            } else 
            {
                SystemCacheEntry ce = pMap.createCacheEntry(this.session, key, null);
                dmv = new DiffMapValue(key, pMap, state.next_state, ce,
                    SystemCacheEntryConstants.NOT_SET, null, ivTimeToLive, 
                    getPartitionId(key), lockMode);
                diffMap[key] = dmv;
            }
            dmv.setFlag(DiffMapValue.FLAG_getLockForTouch, getLock);
            dmv.setFlag(DiffMapValue.FLAG_throwExceptionForTouch, throwException);
            if (logger.IsExitEnabled) 
            {
                logger.Exit("touch");
            }
            return dmv;
        }

        //
        //  This method sets the time to live for the Diffmap associated with this transaction.
        //  All records updated/snapshot in this diffmap will be automatically expired after 
        //  the TTL has expired. It is worth reemphasize that this does NOT apply to the entries
        //  in the underlying map.
        //
        //  time to live in seconds.
        internal void setTimeToLive(int ttl) 
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("setTimeToLive: " + ttl + "seconds");
            }
            this.ivTimeToLive = ttl;
        }

        //
        //  This method sets the lock timeout for all lock operations 
        //  initiated by this session.
        //
        //  the timeout value for the lock. If a timeout occurs the lock request
        //  will be abandoned Specified in seconds.
        //
        //  the timeout value in milliseconds for the lock. If a timeout
        //  occurs the lock request will be abandoned Used in conjunction with the
        //  "timeout" parameter. This value must be in the range of 0-999.
        public void setLockTimeout(int seconds, long milliseconds)
        {
            // The seconds value goes to the override used by the get paths. The milliseconds value
            // is the timeout used by Lock and lockAll.
            this.ivOverrideLockTimeout = seconds;
            this.ivLockTimeout = milliseconds;
        }

        internal void setTransactionIsolationLevel(int level)
        {
            this.ivOverrideTranIsolationLevel = level;
        }

        //
        //  This method returns the number of modified values in DiffMap
        //
        //  size of diffMap
        public int size() 
        {
            return this.diffMap.Count;
        }

        //
        //  This method checks if a key is already in DiffMap
        //  
        //  key
        //  true if the key is in the DiffMap
        public bool isKeyInDiffMap(Object key)
        {
            return this.diffMap.Contains(keyConversion.getInternalKey(dataObjectContext, key));
        }

        /*
         * Return the partitionId for the given key. This uses the PartitionManager in the backingMap.
         */
        private int getPartitionId(Object key) {
            return backingMap.getPartitionManager().getPartition(key);
        }

        //
        //  Update the DiffMap with the log received via replication.  The
        //  updates are merged
        //
        //  LogSequence containing the updates
        public void processLogSequence( LogSequenceImpl lsImpl) {
            if (logger.IsEntryEnabled) 
            {
                logger.Entry("processLogSequence");
            }            
            DiffMapValue[] changes = lsImpl.getChanges();
            // The merge runs under the same monitor as reset.
            lock(this) 
            {
                // Iterate through the changes in the log sequence.
                for (int i = 0, size = changes.Length; i < size; ++i) {
                    DiffMapValue dmvChange = changes[i];
                    Object key = dmvChange.getKey();
                    DiffMapValue dmv = null;
                    if (diffMap.Contains(key))
                    {
                        dmv = diffMap[key];
                    }
                    int operation;
                    // Each logged state is mapped back to the operation that produces it, so it
                    // can be replayed through the state machine. An unknown state aborts the merge
                    // with the changes applied so far already in place.
                    switch (dmvChange.operation)
                    {
                        case State.K_I:
                        case State.K_IP:
                            operation = (int) StateOperation.insert_op;
                            break;
                        case State.K_U:
                        case State.K_UP:
                            operation = (int) StateOperation.update_op;
                            break;
                        case State.K_D:
                        case State.K_DP:
                            operation = (int) StateOperation.remove_op;
                            break;
                        case State.K_EG:
                            operation = (int) StateOperation.invalidate_global_op;
                            break;
                        case StateImpl.get_clean_state:
                        case StateImpl.evict_state:
                            operation = (int) StateOperation.get_op;
                            break;
                        case State.K_T:
                            operation = (int) StateOperation.touch_op;
                            break;
                        default:
                            throw new InvalidOperationException("unknown LogElement operation " 
                                + dmvChange.operation);
                    }

                    State nextState = State.getNextState(dmv == null ? StateImpl.clean_state : dmv.operation, operation);
                    int p = nextState.next_state;                                
                    // Changes that are illegal in the current state are skipped. They are logged
                    // only at debug level.
                    if (p != StateImpl.illegal_state) 
                    {
                        if (dmv == null) 
                        {
                            // A clone is stored so that this map does not share the instance held
                            // by the log sequence.
                            DiffMapValue dmvx = (DiffMapValue) dmvChange.Clone();
                            dmvx.operation = p;
                            putDiffMap(key, dmvx);
                        } else {    
                            // When a merge reaches state 7, or a global invalidate lands on an
                            // entry in state 2, the key is dropped from the map entirely.
                            if (p == State.K_ET
                                || ( operation == (int) StateOperation.invalidate_global_op
                                && dmv.operation == State.K_IP )) 
                            {
                                diffMap.Remove(key);
                            } else 
                            {                                        
                                // An insert arriving over a state-8 entry is merged as state 4.
                                if (operation == (int) StateOperation.insert_op && dmv.operation == State.K_EG) {
                                    p = State.K_UP;
                                }
                                dmv.merge(operation, p, dmvChange);
                            }
                        }
                    } else if (logger.IsDebugEnabled) 
                    {                            
                        StringBuilder buffer = new StringBuilder();
                        buffer.Append("Incorrect state to apply key on the replica for ");
                        buffer.Append(backingMap.getObjectGrid());
                        buffer.Append(':').Append(backingMap.getMapSetName());
                        buffer.Append(':').Append(backingMap.getName());
                        buffer.Append(". If a locking strategy of NONE is set, review the client code for proper locking and transaction concurrency.");
                        logger.Debug(buffer.ToString());
                    }
                }
            }
            if (logger.IsExitEnabled)
            {
                logger.Exit("processLogSequence");
            }
        }

        public bool isEmpty() 
        {
            return this.diffMap.Count == 0;
        }
    }
}
