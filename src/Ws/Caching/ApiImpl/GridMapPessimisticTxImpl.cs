using System;
using System.Collections;
using System.Collections.Generic;
using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Map;
using IBM.VeltaNor.Caching.Security;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Xio;

namespace IBM.Ws.Caching.ApiImpl
{
    /// <summary>
    /// A concrete implementation of the <see cref="IGridMapPessimisticTx{TKey,TValue}"/> and
    /// <see cref="ITransactionable"/> interfaces
    /// </summary>
    /// <typeparam name="TKey">
    /// The type of the Map's key
    /// </typeparam>
    /// <typeparam name="TValue">
    /// The type of the Map's value
    /// </typeparam>
    internal class GridMapPessimisticTxImpl<TKey, TValue> : IGridMapPessimisticTx<TKey, TValue>
    {
        #region Private fields
        /// <summary>
        /// One logger shared by every instance of this generic class. Every log call is guarded by
        /// its level check so the message is only built when that level is on.
        /// </summary>
        private static readonly ClientLogger LOGGER =
            ClientLogger.GetClientLogger("Client.ApiImpl", "GridMapPessimisticTxImpl");

        private readonly IGrid myMapGrid;
        private readonly TtlType defaultTtlType;
        private readonly TimeSpan defaulttl;
        private readonly TimeSpan defaultlocktimeout;
        private readonly TxnIsolationLevel defaulttxisolationlevel;
        private readonly TimeSpan defaulttxtimeout;
        private TtlType _ttlType;
        private TimeSpan _ttl;
        private TimeSpan _lockTimeout;
        /// <summary>
        /// A null session marks this instance as unusable: either Dispose ran, or a configuration
        /// check failed in the constructor. checkClosed tests only this field.
        /// </summary>
        private Session gridSession;
        private IGridTransaction _transaction;
        /// <summary>
        /// Every entry operation goes through this ObjectMapImpl. The constructor casts to it so it
        /// can reach baseMap and the backing map.
        /// </summary>
        private readonly ObjectMapImpl gridObjectMap;
        IPartitionManager<TKey, TValue> _partitionManager;
        #endregion

        #region Private methods
        /// <summary>
        /// Validate state prior to processing
        /// </summary>
        private void checkClosed()
        {
            // Every public member except Dispose calls this first. Once the session is gone, each
            // of them throws instead of reaching the closed session.
            if (gridSession == null)
            {
                throw new InvalidOperationException("This instance of GridMapPessimisticTx has been disposed");
            }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="grid">
        /// The owning <see cref="IGrid"/>
        /// </param>
        /// <param name="mapName">
        /// The target map name
        /// </param>
        /// <param name="credentialGenerator">Credential generator for this map
        /// (can be <code>null</code>)</param>
        public GridMapPessimisticTxImpl(IGrid grid, string mapName, ICredentialGenerator credentialGenerator = null)
        {
            // The session and map must exist before the configuration check, because the check
            // reads the map's settings and closes this session if it rejects them.
            this.gridSession = ((ObjectGridImpl)grid).getSession(credentialGenerator);
            this.gridObjectMap = (ObjectMapImpl)this.gridSession.getMap(mapName);
            // The partition manager is built here and built again inside
            // CheckForIncompatibleConfiguration. The field holds the second instance once the
            // checks pass.
            _partitionManager = new PartitionManagerImpl<TKey,TValue>(this.gridObjectMap.baseMap.getPartitionManager());

            // If any check fails, the session is closed and the exception escapes the constructor,
            // so no defaults or transaction are ever set up for a rejected map.
            CheckForIncompatibleConfiguration(grid, mapName);

            // Each default is captured once, from the map's settings at construction. The live
            // value is kept in a separate field so ResetToDefaults can restore it.
            this.defaultTtlType = this._ttlType = (TtlType)this.gridObjectMap.baseMap.getTtlEvictorType().getId();
            // The map reports time-to-live and lock timeout in whole seconds. For example, a value
            // of 30 becomes TimeSpan 00:00:30.
            this.defaulttl = this._ttl = TimeSpan.FromSeconds(this.gridObjectMap.baseMap.getTimeToLive());
            this.defaultlocktimeout = this._lockTimeout = TimeSpan.FromSeconds(this.gridObjectMap.baseMap.getLockTimeout());
            this.myMapGrid = grid;
            this.defaulttxtimeout = myMapGrid.TransactionTimeout;
            // The transaction is tied to this session and map, so it becomes unusable once Dispose
            // closes the session.
            this._transaction = new GridTransactionImpl(this.gridSession, this.gridObjectMap);
            // The isolation level is read from the session and stored both as the default and on
            // the transaction in one assignment.
            this.defaulttxisolationlevel =
                this._transaction.TransactionIsolationLevel = (TxnIsolationLevel)this.gridSession.getTransactionIsolation();
            // The transaction timeout is read from the session here, but the default saved for
            // ResetToDefaults comes from the grid's TransactionTimeout two lines above.
            this._transaction.TransactionTimeout = TimeSpan.FromSeconds(this.gridSession.getTransactionTimeout());
        }

        /// <summary>
        /// Rejects map settings this pessimistic-transaction view cannot serve. Every rejection
        /// follows the same pattern: log at debug, close the session, null it, then throw. The
        /// session must be closed here because the constructor that opened it never completes.
        /// </summary>
        private void CheckForIncompatibleConfiguration(IGrid grid, string mapName)
        {
            // Only the PESSIMISTIC lock strategy is accepted. Any other strategy is named in the
            // message.
            if (this.gridObjectMap.baseMap.getLockStrategy() != LockStrategy.PESSIMISTIC)
            {
                var exMsg = "IGridMapPessimisticTx does not support the " +
                            this.gridObjectMap.baseMap.getLockStrategy().ToString() +
                            " lock strategy mode.";
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug(exMsg);
                }
                this.gridSession.close();
                this.gridSession = null;
                throw new LockStrategyNotSupportedException(exMsg);
            }

            // A map that may hold null values needs a TValue that can hold null.
            if (this.gridObjectMap.baseMap.getNullValuesSupported())
            {
                // default(TValue) is null only for reference types and Nullable<T>. For TValue =
                // int, default is 0, so the check rejects it, while int? passes.
                if (default(TValue) != null)
                {
                    var exMsg = "The grid map is configured to support null values; but the IGridMapPessimisticTx" +
                                " generic data type " + typeof(TValue).Name + " is not nullable.";
                    if (LOGGER.IsDebugEnabled)
                    {
                        LOGGER.Debug(exMsg);
                    }
                    this.gridSession.close();
                    this.gridSession = null;
                    throw new GridConfigurationException(exMsg);
                }
            }

            // Maps of an internal grid are refused.
            if (this.gridObjectMap.baseMap.daddy.isInternal())
            {
                var exMsg = "IGridMapPessimisticTx does not support the " +
                            this.gridObjectMap.baseMap.daddy.isInternal() + " internal mode.";
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug(exMsg);
                }
                this.gridSession.close();
                this.gridSession = null;
                throw new GridConfigurationException(exMsg);
            }

            // Both conditions must hold: the XDF copy-to-bytes flag, and a backing map copy mode
            // of COPY_TO_BYTES. If either one is missing, the map is rejected.
            if ((!this.gridObjectMap.baseMap.isCopyToBytesXDF()) ||
                (!this.gridObjectMap.getBackingMap().getCopyMode().Equals(com.ibm.ws.xs.xio.protobuf.CopyMode.COPY_TO_BYTES)))
            {
                var exMsg = "IGridMapPessimisticTx does not support the copy mode '" +
                            this.gridObjectMap.baseMap.getCopyMode().ToString() +
                            "' that is configured for map '" + mapName + "'.";
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug(exMsg);
                }
                this.gridSession.close();
                this.gridSession = null;
                throw new GridConfigurationException(exMsg);
            }

            this._partitionManager = new PartitionManagerImpl<TKey, TValue>(this.gridObjectMap.baseMap.getPartitionManager());

            // The map set configuration may be absent. In that case the placement and plugin
            // checks are skipped entirely.
            IMapSet mapset = this.gridObjectMap.baseMap.daddy.getMapSetConfig();

            if (mapset != null)
            {
                // Either this placement strategy value or this placement scope value is enough to
                // reject the map. The message names the strategy through MapSetImpl.
                if (mapset.getPlacementStrategy() == 1 ||
                    mapset.getPlacementScope() == 4)
                {
                    var exMsg = "IGridMapPessimisticTx does not support the "
                                + ((MapSetImpl)mapset).getPlacementStrategyString()
                                + " placement strategy that is configured for map '"
                                + mapName + "'.";
                    if (LOGGER.IsDebugEnabled)
                    {
                        LOGGER.Debug(exMsg);
                    }
                    this.gridSession.close();
                    this.gridSession = null;
                    throw new GridConfigurationException(exMsg);
                }

                // The plugins are read from this map's own backing map configuration inside the
                // map set.
                IBackingMapConfiguration mapconfig = (IBackingMapConfiguration) mapset.getMap(mapName);
                IList<Plugin> pluginTypes = mapconfig.getPlugins();

                // Any one of the serializer, object transformer or optimistic callback plugins
                // rejects the map, and the first one found is reported. An empty plugin list
                // passes.
                foreach (Plugin pluginType in pluginTypes)
                {
                    if (PluginTypeImpl.MAP_SERIALIZER_PLUGIN.Equals(pluginType.getPluginType())
                        || PluginTypeImpl.OBJECT_TRANSFORMER.Equals(pluginType.getPluginType())
                        || PluginTypeImpl.OPTIMISTIC_CALLBACK.Equals(pluginType.getPluginType()))
                    {
                        var exMsg = "IGridMapPessimisticTx does not support the '" + pluginType.getPluginType().ToString()
                                    + "' plugin type found in map '" + mapName + "'";

                        if (LOGGER.IsDebugEnabled)
                        {
                            LOGGER.Debug(exMsg);
                        }
                        this.gridSession.close();
                        this.gridSession = null;
                        throw new GridConfigurationException(exMsg);
                    }
                }
            }

            // The override configuration is fetched by grid name. Any entity configuration map
            // present on it, even an empty one, causes rejection.
            IObjectGridConfiguration overrideConfig = (IObjectGridConfiguration)((Grid) grid).CDcontext.getOverrideConfigs(grid.Name);

            if (overrideConfig.getEntityConfigMap() != null)
            {
                var exMsg = "Map '" + mapName + "' is configured for entity mapping which is not supported" +
                            " by the IGridMapPessimisticTx interface.";
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug(exMsg);
                }
                this.gridSession.close();
                this.gridSession = null;
                throw new GridConfigurationException(exMsg);
            }
        }

        #region Implementation of IGridMap<TKey,TValue>
        /// <summary>
        /// Return the name of this map
        /// </summary>
        public string Name
        {
            get
            {
                checkClosed();
                return this.gridObjectMap.getName();
            }
        }

        /// <summary>
        /// The TTL evictor type that is in effect for this map
        /// </summary>
        public TtlType TtlEvictorType
        {
            get
            {
                checkClosed();
                return this._ttlType;
            }
            // Private because it is only meant for internal use. Each TtlType maps one to one onto
            // the map's TTLType. An undefined value throws before _ttlType changes, so the field
            // keeps the last value that was applied.
            private set
            {
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("switching TtlEvictorType from '{0}' to '{1}' for map '{2}'", this._ttlType, value, this.Name);
                }
                checkClosed();
                switch (value)
                {
                    case TtlType.None:
                        this.gridObjectMap.baseMap.setTtlEvictorType(TTLType.NONE);
                        break;

                    case TtlType.LastUpdateTime:
                        this.gridObjectMap.baseMap.setTtlEvictorType(TTLType.LAST_UPDATE_TIME);
                        break;

                    case TtlType.LastAccessTime:
                        this.gridObjectMap.baseMap.setTtlEvictorType(TTLType.LAST_ACCESS_TIME);
                        break;

                    case TtlType.CreationTime:
                        this.gridObjectMap.baseMap.setTtlEvictorType(TTLType.CREATION_TIME);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                this._ttlType = value;
            }
        }

        /// <summary>
        /// The Time To Live expressed in <see cref="TimeSpan"/> terms
        /// </summary>
        public TimeSpan TimeToLive
        {
            get
            {
                checkClosed();
                return this._ttl;
            }
            // The map accepts only whole seconds, and the cast truncates. For example, 1.9 s is
            // sent as 1 while _ttl keeps 1.9 s, so the getter can differ from what the map
            // actually uses.
            set
            {
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("switching TimeToLive from '{0}' to '{1}' for map '{2}'", this._ttl, value, this.Name);
                }
                // The debug line above reads Name, which itself calls checkClosed. So on a
                // disposed instance with debug logging on, the throw happens there first.
                checkClosed();
                this._ttl = value;
                this.gridObjectMap.setTimeToLive((int)this._ttl.TotalSeconds);
            }
        }

        /// <summary>
        /// The lock timeout expressed in <see cref="TimeSpan"/> terms
        /// </summary>
        public TimeSpan LockTimeout
        {
            get
            {
                checkClosed();
                return this._lockTimeout;
            }
            set
            {
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("switching LockTimeout from '{0}' to '{1}' for map '{2}'", this._lockTimeout, value, this.Name);
                }
                checkClosed();
                // Zero is allowed; only negative spans are refused, and the field is left
                // unchanged in that case.
                if (value.CompareTo(TimeSpan.Zero) < 0)
                {
                    throw new ArgumentException("LockTimeout must be >= 0");
                }
                this._lockTimeout = value;
                // Truncated to whole seconds like TimeToLive. For example, 500 ms reaches the map
                // as 0 while _lockTimeout stays 500 ms.
                this.gridObjectMap.setLockTimeout((int)this._lockTimeout.TotalSeconds);
            }
        }

        /// <summary>
        /// Convenience indexer method that returns the <see cref="Get(TKey)"/>
        /// result
        /// </summary>
        /// <param name="key">
        /// The target map key
        /// </param>
        /// <returns>
        /// The value corresponding with the target map key
        /// </returns>
        public TValue this[TKey key]
        {
            // Behaves exactly as Get, including the active-transaction requirement and the
            // rollback-only marking on a type mismatch.
            get
            {
                checkClosed();
                return Get(key);
            }
            // Setting through the indexer inserts or updates, because it delegates to Put, not Add
            // or Replace.
            set
            {
                checkClosed();
                Put(key, value);
            }
        }

        /// <summary>
        /// The grid client's <see cref="IGridTransaction"/> instance
        /// </summary>
        public IGridTransaction Transaction
        {
            get
            {
                checkClosed();
                return _transaction;
            }
        }

        public IPartitionManager<TKey, TValue> PartitionManager
        {
            get
            {
                checkClosed();
                return this._partitionManager;
            }
        }

        /// <summary>
        /// Add an entry to the map
        /// </summary>
        /// <param name="key">
        /// The map key
        /// </param>
        /// <param name="value">
        /// The map value
        /// </param>
        public void Add(TKey key, TValue value)
        {
            // Every entry operation requires both an open instance and an active transaction. The
            // check order decides which exception a caller sees when both are missing.
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("Add: key '{0}'", key);
            }
            // Uses insert rather than upsert, which is what separates Add from Put and Replace.
            this.gridObjectMap.insert(key, value);
        }

        /// <summary>
        /// Add a collection of entries to the map
        /// </summary>
        /// <param name="entries">
        /// The collection of key / value pairs to store into the map
        /// </param>
        public void AddAll(IOrderedDictionary<TKey, TValue> entries)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (entries == null)
            {
                throw new ArgumentException("Null entries");
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("AddAll: {0} entries", entries.Count);
            }
            // Entries are inserted one at a time in dictionary order. If one insert throws, the
            // earlier ones already sit in the current transaction. An empty dictionary inserts
            // nothing.
            var e2 = entries.GetEnumerator();
            while (e2.MoveNext())
            {
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("AddAll: Adding '{0}'", e2.Current.Key);
                }
                this.gridObjectMap.insert(e2.Current.Key, e2.Current.Value);
            }
        }

        /// <summary>
        /// Determine whether the map contains a specified key
        /// </summary>
        /// <param name="key">
        /// The map key
        /// </param>
        /// <returns>
        /// <code>true</code> if the map contains the specified key or <code>false</code>
        /// if it does not
        /// </returns>
        public bool ContainsKey(TKey key)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            // The lookup runs inside the active transaction.
            return this.gridObjectMap.containsKey(key);
        }

        /// <summary>
        /// Determine whether the map contains all of a specified collection of keys
        /// </summary>
        /// <param name="keyList">
        /// The collection of keys to verify
        /// </param>
        /// <returns>
        /// A collection of booleans that indicate by order whether the map contains
        /// the corresponding key specified by the input collection
        /// </returns>
        public IList<bool> ContainsKeyAll(IList<TKey> keyList)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (keyList == null)
            {
                throw new ArgumentException("Null key list");
            }
            if (LOGGER.IsEntryEnabled)
            {
                LOGGER.Entry("ContainsKeyAll: {0} keys", keyList.Count);
            }
            // Results line up with keyList by position. Duplicate keys each get their own entry,
            // and an empty list yields an empty result.
            IList<bool> result = new List<bool>(keyList.Count);
            foreach (var key in keyList)
            {
                var b_retval = this.gridObjectMap.containsKey(key);
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("ContainsKeyAll: '{0}' {1}", key, b_retval);
                }
                result.Add(b_retval);
            }
            if (LOGGER.IsExitEnabled)
            {
                LOGGER.Exit("ContainsKeyAll");
            }
            return result;
        }

        /// <summary>
        /// Retrieve the value corresponding to the input map key
        /// </summary>
        /// <param name="key">
        /// The map key to find
        /// </param>
        /// <returns>
        /// The value corresponding to the input map key
        /// </returns>
        public TValue Get(TKey key)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("Get: '{0}'", key);
            }
            // The typed read can still come back as an object that is not a TValue, so the cast
            // below is guarded.
            var value = this.gridObjectMap.get<TValue>(key);
            try
            {
                // A null result when TValue is a value type also fails this cast and takes the
                // catch path, with "null" in the message.
                return (TValue)value;
            }
            catch (Exception ex)
            {
                var message = "Actual data type "
                              + (value == null ? "null" : value.GetType().Name)
                              + " does not match generic data type " + typeof(TValue).Name;
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("Get: " + message + " Exception = " + ex);
                }
                var cex = new InvalidCastException(message);

                // The transaction is marked rollback-only before throwing, so the caller cannot
                // commit work after a failed cast, even if it catches the exception.
                Transaction.MarkRollbackOnly(cex);

                throw cex;
            }
        }

        /// <summary>
        /// Get all of the values corresponding to the input collection of keys
        /// </summary>
        /// <param name="keyList">
        /// The collection of target keys
        /// </param>
        /// <returns>
        /// A corresponding collection of values
        /// </returns>
        public IList<TValue> GetAll(IList<TKey> keyList)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (keyList == null)
            {
                throw new ArgumentException("Null key list");
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("GetAll: {0} entries", keyList.Count);
            }
            // The IList cast passes keyList to the untyped map API as is. The returned list is
            // cast back to IList<TValue> below.
            var values = this.gridObjectMap.getAll<TValue>((IList)keyList);
            try
            {
                // The cast checks the list object as a whole. A list that is not IList<TValue>
                // fails here and marks the transaction rollback-only.
                return (IList<TValue>)values;
            }
            catch (Exception ex)
            {
                var message = "Actual data type "
                              + (values == null ? "null" : values.GetType().Name)
                              + " does not match generic data type IList<" + typeof(TValue).Name + ">";
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("GetAll: " + message + " Exception = " + ex);
                }
                var cex = new InvalidCastException(message);

                Transaction.MarkRollbackOnly(cex);

                throw cex;
            }
        }

        /// <summary>
        /// Get the value associated with the input key and, if a value exists, lock the map entry
        /// using the <see cref="LockMode"/> mode provided.
        /// </summary>
        /// <param name="key">
        /// The target key
        /// </param>
        /// <param name="lockMode">
        /// The lock mode to use
        /// </param>
        /// <returns>
        /// The type <typeparamref name="TValue"/> value that is associated with the input key
        /// </returns>
        public TValue GetAndLock(TKey key, LockMode lockMode)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            object result;
            // A Shared lock is a plain get. Upgradable uses getForUpdate. Exclusive, or any other
            // value, is refused before the map is touched.
            if (lockMode == LockMode.Shared)
            {
                result = this.gridObjectMap.get<TValue>(key);
            }
            else if (lockMode == LockMode.Upgradable)
            {
                result = this.gridObjectMap.getForUpdate<TValue>(key);
            }
            else
            {
                throw new ArgumentException(
                    "Exclusive locking is not currently supported by this API");
            }
            try
            {
                // The same cast and rollback-only handling as Get.
                return (TValue)result;
            }
            catch (Exception ex)
            {
                var message = "Actual data type "
                              + (result == null ? "null" : result.GetType().Name)
                              + " does not match generic data type " + typeof(TValue).Name;
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("GetAndLock: " + message + " Exception = " + ex);
                }
                var cex = new InvalidCastException(message);

                Transaction.MarkRollbackOnly(cex);

                throw cex;
            }
        }

        /// <summary>
        /// Get all of the values corresponding to the input collection of keys and, if present, at the same time
        /// lock entries for the corresponding keys using the <see cref="LockMode"/> mode specified.
        /// </summary>
        /// <param name="keyList">
        /// A collection of keys to return
        /// </param>
        /// <param name="lockMode">
        /// The lock mode to use
        /// </param>
        /// <returns>
        /// A collection of values corresponding to the input keys
        /// </returns>
        public IList<TValue> GetAndLockAll(IList<TKey> keyList, LockMode lockMode)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (keyList == null)
            {
                throw new ArgumentException("Null key list");
            }
            // Exclusive is refused up front, so the final else below is only reached by a LockMode
            // value outside the named members.
            if (lockMode == LockMode.Exclusive)
            {
                throw new ArgumentException(
                    "Exclusive locking is not currently supported by this API");
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("GetAndLockAll: {0} entries", keyList.Count);
            }

            IList results = null;
            // An as-cast. The later calls receive whatever it yields.
            var dkeyList = keyList as IList;
            if (lockMode == LockMode.Shared)
            {
                results = this.gridObjectMap.getAll<TValue>(dkeyList);
            }
            else if (lockMode == LockMode.Upgradable)
            {
                results = this.gridObjectMap.getAllForUpdate<TValue>(dkeyList);
            }
            else
            {
                // On that path results stays null, the cast of null succeeds, and the method
                // returns null after logging.
                LOGGER.FirstFail(GetType().FullName + ".GetAndLockAll: Invalid LockMode " + lockMode);
            }
            try
            {
                return (IList<TValue>)results;
            }
            catch (Exception ex)
            {
                var message = "Actual data type "
                              + (results == null ? "null" : results.GetType().Name)
                              + " does not match generic data type IList<" + typeof(TValue).Name + ">";
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("GetAndLockAll: " + message + " Exception = " + ex);
                }
                var cex = new InvalidCastException(message);

                Transaction.MarkRollbackOnly(cex);

                throw cex;
            }
        }

        /// <summary>
        /// Invalidate a map entry
        /// </summary>
        /// <param name="key">
        /// The map key to invalidate
        /// </param>
        public void Invalidate(TKey key)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("Invalidate: '{0}'", key);
            }
            // The second argument is passed as true here and in InvalidateAll, so both behave the
            // same way.
            this.gridObjectMap.invalidate(key, true);
        }

        /// <summary>
        /// Invalidate a collection of map entries
        /// </summary>
        /// <param name="keyList">
        /// The collection of map keys to invalidate
        /// </param>
        public void InvalidateAll(IList<TKey> keyList)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (keyList == null)
            {
                throw new ArgumentException("Null key list");
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("InvalidateAll: {0} keys", keyList.Count);
            }
            this.gridObjectMap.invalidateAll((IList)keyList, true);
        }

        /// <summary>
        /// Acquires a lock for the key associated with the map entry using the given lock mode.
        /// </summary>
        /// <param name="key">
        /// The lock key
        /// </param>
        /// <param name="lockMode">
        /// The <see cref="LockMode"/> to apply
        /// </param>
        /// <returns>
        /// <code>true</code> if the lock successfully applied or <code>false</code> if the lock could not
        /// be applied
        /// </returns>
        public bool Lock(TKey key, LockMode lockMode)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("Lock: '{0}'", key);
            }
            // Any LockMode value is passed straight to the map. The Exclusive restriction applies
            // only to GetAndLock and GetAndLockAll.
            return this.gridObjectMap.Lock(key, lockMode);
        }

        /// <summary>
        /// Acquires a lock for all keys associated with the entire list of map entries.
        /// A set of booleans is returned in the same order as the list of keys.
        /// </summary>
        /// <param name="keyList">
        /// The collection of keys over which to acquire locks
        /// </param>
        /// <param name="lockMode">
        /// The <see cref="LockMode"/> to apply
        /// </param>
        /// <returns>
        /// A collection of boolean indicators as to whether a lock was applied across the corresponding
        /// input collection of keys
        /// </returns>
        public IList<bool> LockAll(IList<TKey> keyList, LockMode lockMode)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (keyList == null)
            {
                throw new ArgumentException("Null key list");
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("LockAll: {0} keys", keyList.Count);
            }
            // The returned booleans follow the order of keyList.
            return this.gridObjectMap.lockAll((IList)keyList, lockMode);
        }

        /// <summary>
        /// Insert or update a map entry
        /// </summary>
        /// <param name="key">
        /// The map key
        /// </param>
        /// <param name="value">
        /// The map value
        /// </param>
        public void Put(TKey key, TValue value)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("Put: '{0}'", key);
            }
            // An upsert: it inserts a missing key or overwrites an existing one, unlike Add
            // (insert) and Replace (update).
            this.gridObjectMap.upsert(key, value);
        }

        /// <summary>
        /// Insert or update a collection of map entries
        /// </summary>
        /// <param name="entries">
        /// The collection of key / value pairs to store into the map
        /// </param>
        public void PutAll(IOrderedDictionary<TKey, TValue> entries)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (entries == null)
            {
                throw new ArgumentException("Null entries");
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("PutAll: {0} entries", entries.Count);
            }
            // The entries are handed over as one IDictionary in a single call, unlike AddAll and
            // ReplaceAll, which loop entry by entry.
            this.gridObjectMap.upsertAll((IDictionary)entries);
        }

        /// <summary>
        /// Remove an entry from the map
        /// </summary>
        /// <param name="key">
        /// The entry key to remove
        /// </param>
        public void Remove(TKey key)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("Remove: '{0}'", key);
            }
            this.gridObjectMap.remove(key);
        }

        /// <summary>
        /// Remove a collection of entries from the map
        /// </summary>
        /// <param name="keyList">
        /// The key collection to remove
        /// </param>
        public void RemoveAll(IList<TKey> keyList)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (keyList == null)
            {
                throw new ArgumentException("Null key list");
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("RemoveAll: {0} keys", keyList.Count);
            }
            this.gridObjectMap.removeAll((IList)keyList);
        }

        /// <summary>
        /// Update a map entry
        /// </summary>
        /// <param name="key">
        /// The target key of the entry to update
        /// </param>
        /// <param name="value">
        /// The new value to store with the map entry
        /// </param>
        public void Replace(TKey key, TValue value)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("Replace: '{0}'", key);
            }
            // Uses update, so it acts on an existing entry rather than creating one.
            this.gridObjectMap.update(key, value);
        }

        /// <summary>
        /// Update a collection of map entries
        /// </summary>
        /// <param name="entries">
        /// The collection of key / value pairs to update in the map
        /// </param>
        public void ReplaceAll(IOrderedDictionary<TKey, TValue> entries)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (entries == null)
            {
                throw new ArgumentException("Null entries");
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("ReplaceAll: {0} entries", entries.Count);
            }
            // Updates run in dictionary order. If one throws, the earlier updates remain in the
            // current transaction.
            foreach (var pair in entries)
            {
                this.gridObjectMap.update(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Reset all attributes to their defaults
        /// </summary>
        public void ResetToDefaults()
        {
            // Name calls checkClosed, so with debug logging on, a disposed instance throws here
            // before the explicit check.
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("Resetting defaults for map '{0}'", Name);
            }
            checkClosed();
            // Restores the transaction timeout, the isolation level, the time-to-live and the lock
            // timeout. The TTL evictor type is not reset here. The last two go through the public
            // setters, so they are logged and truncated to whole seconds again.
            this._transaction.TransactionTimeout = this.defaulttxtimeout;
            this._transaction.TransactionIsolationLevel = this.defaulttxisolationlevel;
            // Only a changed time-to-live is set back: the map refuses the setter for evictors
            // other than last access and last update time.
            if (this._ttl != this.defaulttl)
                this.TimeToLive = this.defaulttl;
            this.LockTimeout = this.defaultlocktimeout;
        }

        /// <summary>
        /// Update the map entry's TTL value so that its TTL is now counted down starting at the
        /// current time.
        /// </summary>
        /// <param name="key">
        /// The entry to update
        /// </param>
        public void Touch(TKey key)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("Touch: '{0}'", key);
            }
            this.gridObjectMap.touch(key);
        }

        /// <summary>
        /// Update the map entry's TTL value so that its TTL is now counted down starting at the
        /// current time.
        /// </summary>
        /// <param name="keyList">
        /// A collection of keys for the entries to update
        /// </param>
        public void TouchAll(IList<TKey> keyList)
        {
            checkClosed();
            if (!_transaction.Active)
            {
                throw new NoActiveTransactionException();
            }
            if (keyList == null)
            {
                throw new ArgumentException("Null key list");
            }
            if (LOGGER.IsDebugEnabled)
            {
                LOGGER.Debug("TouchAll: {0} keys", keyList.Count);
            }
            // Each key is touched separately in list order. An empty list does nothing.
            foreach (var key in keyList)
            {
                this.gridObjectMap.touch(key);
            }
        }
        #endregion

        #region Implementation of IDisposable
        /// <summary>
        /// Disposable pattern method that frees resources held by this instance
        /// </summary>
        public void Dispose()
        {
            // Safe to call more than once: a second call finds the session already null and does
            // nothing.
            if (this.gridSession != null)
            {
                this.gridSession.close();
                this.gridSession = null;
            }
        }
        #endregion

        #region Implementation of IGridMap<TKey,TValue>
        /// <summary>
        /// The grid instance
        /// </summary>
        public IGrid Grid
        {
            get
            {
                checkClosed();
                return myMapGrid;
            }
        }
        #endregion
    }
}
