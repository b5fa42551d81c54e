/*
 * Wraps one grid session and its object map behind the auto-commit map interface. Every public
 * member goes through Call, which takes the instance lock, refuses use once Dispose has cleared
 * the session, logs the target at debug level and runs the delegate. Single-key calls go straight
 * to the object map. Bulk writes go through PerPartition, which splits the keys into partition
 * groups and brackets each group with begin and commit, rolling back on failure. The Try forms
 * wrap the throwing forms and turn a GridException into false. Time-to-live and lock timeout are
 * read from the base map at construction, cached and kept as defaults so ResetToDefaults can
 * restore them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Map;
using IBM.VeltaNor.Caching.Security;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.ApiImpl
{
    using IBM.Ws.Caching.Xio;

    /// <summary>
    /// A concrete implementation of the <see cref="IGridMapPessimisticAutoTx{TKey,TValue}"/> interface.
    /// Each call runs in its own transaction: a single-key call in the session's auto-commit
    /// transaction, a bulk write in one transaction per partition, because one transaction may
    /// write a single partition only. Calls are serialized, since a session serves one thread at a time.
    /// </summary>
    internal class GridMapAutoTxImpl<TKey, TValue> : IGridMapPessimisticAutoTx<TKey, TValue>
    {
        private static readonly ClientLogger LOGGER =
            ClientLogger.GetClientLogger("Client.ApiImpl", "GridMapAutoTxImpl");

        /// <summary>
        /// Shared by Call and Dispose, so a call and a close never overlap; Monitor locks are
        /// reentrant, which lets ResetToDefaults reach the property setters from inside Call.
        /// </summary>
        private readonly object sync = new object();
        private readonly IGrid myMapGrid;
        private readonly TtlType _ttlType;
        private readonly TimeSpan defaulttl;
        private readonly TimeSpan defaultlocktimeout;
        /// <summary>
        /// Last value set, not truncated; the getter returns this and does not ask the map.
        /// </summary>
        private TimeSpan _ttl;
        private TimeSpan _lockTimeout;
        /// <summary>A null session marks this instance as disposed.</summary>
        private Session gridSession;
        private readonly ObjectMapImpl gridObjectMap;
        /// <summary>
        /// Built once here; the property hands out the same wrapper every time.
        /// </summary>
        private readonly IPartitionManager<TKey, TValue> _partitionManager;

        /// <summary>
        /// The throwaway transactional map is built first, so if its construction throws, this
        /// instance never opens a session.
        /// </summary>
        public GridMapAutoTxImpl(IGrid grid, string mapName, ICredentialGenerator credentialGenerator = null)
        {
            // The explicit-transaction map refuses the same map configurations; building one runs
            // its checks, and it is closed again at once.
            new GridMapPessimisticTxImpl<TKey, TValue>(grid, mapName, credentialGenerator).Dispose();
            // The grid must be an ObjectGridImpl; any other IGrid fails this cast.
            this.gridSession = ((ObjectGridImpl)grid).getSession(credentialGenerator);
            this.gridObjectMap = (ObjectMapImpl)this.gridSession.getMap(mapName);
            this._partitionManager = new PartitionManagerImpl<TKey, TValue>(this.gridObjectMap.baseMap.getPartitionManager());
            this._ttlType = (TtlType)this.gridObjectMap.baseMap.getTtlEvictorType().getId();
            // Current and default values start equal, in whole seconds from the base map.
            this.defaulttl = this._ttl = TimeSpan.FromSeconds(this.gridObjectMap.baseMap.getTimeToLive());
            this.defaultlocktimeout = this._lockTimeout = TimeSpan.FromSeconds(this.gridObjectMap.baseMap.getLockTimeout());
            this.myMapGrid = grid;
        }

        #region Private methods
        /// <summary>
        /// The disposed check sits inside the lock, so a concurrent Dispose either runs before the
        /// check or waits until the call has finished.
        /// </summary>
        private T Call<T>(string operation, object target, Func<T> call)
        {
            lock (sync)
            {
                if (gridSession == null)
                {
                    throw new InvalidOperationException("This instance of GridMapPessimisticAutoTx has been disposed");
                }
                // Property getters pass a null target, so they are never logged.
                if (LOGGER.IsDebugEnabled && target != null)
                {
                    LOGGER.Debug("{0}: '{1}'", operation, target);
                }
                return call();
            }
        }

        private void Call(string operation, object target, Action call)
        {
            Call<object>(operation, target, () => { call(); return null; });
        }

        /// <summary>
        /// Groups the keys by partition and runs the call once per partition that has keys, each
        /// time in its own transaction. Partitions committed before a failure stay committed.
        /// </summary>
        private void PerPartition(string operation, ICollection<TKey> keys, Action<IList> call)
        {
            // Checked before Call, so a null list gives ArgumentException even on a disposed
            // instance.
            if (keys == null)
            {
                throw new ArgumentException("Null key list");
            }
            Call(operation, keys.Count + " keys", () =>
            {
                // Keys are copied into a new list before grouping. With keys a, b, c where a and c
                // share partition 0 and b is in partition 1, there are two groups and two
                // transactions.
                IList partitions = this.gridObjectMap.baseMap.getPartitionManager().getPartitionLists(new List<TKey>(keys));
                foreach (IList partKeys in partitions)
                {
                    // Empty groups are skipped, so no transaction is begun for a partition without
                    // keys.
                    if (partKeys.Count == 0)
                    {
                        continue;
                    }
                    this.gridSession.begin();
                    try
                    {
                        call(partKeys);
                        // Each group commits before the next begins; in the example, a failure on
                        // b's group leaves a and c committed.
                        this.gridSession.commit();
                    }
                    catch
                    {
                        // A failed commit has rolled back already.
                        if (this.gridSession.isTransactionActive())
                        {
                            this.gridSession.rollback();
                        }
                        // The bare throw keeps the original exception and stack for the caller, or
                        // for Try to inspect.
                        throw;
                    }
                }
            });
        }

        private void PerPartition(string operation, IDictionary<TKey, TValue> entries, Action<object, object> call)
        {
            if (entries == null)
            {
                throw new ArgumentException("Null entries");
            }
            // Groups are formed on the dictionary's keys; each value is looked up again by key
            // inside the group's transaction.
            PerPartition(operation, entries.Keys, partKeys =>
            {
                foreach (TKey key in partKeys)
                {
                    call(key, entries[key]);
                }
            });
        }

        /// <summary>The Try forms: false where the call fails with a grid exception.</summary>
        private static bool Try(Action call)
        {
            // Only GridException becomes false; ArgumentException for null input,
            // InvalidOperationException after Dispose and other exceptions still propagate. No
            // lock is taken here, because the wrapped call takes it.
            try
            {
                call();
                return true;
            }
            catch (GridException ex)
            {
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("Try: {0} '{1}'", ex.GetType(), ex.Message);
                }
                return false;
            }
        }
        #endregion

        #region Implementation of IGridMap<TKey,TValue>
        public string Name
        {
            // Even plain getters go through Call, so they throw once the instance is disposed.
            get { return Call("Name", null, () => this.gridObjectMap.getName()); }
        }

        public IGrid Grid
        {
            get { return Call("Grid", null, () => myMapGrid); }
        }

        public IPartitionManager<TKey, TValue> PartitionManager
        {
            get { return Call("PartitionManager", null, () => _partitionManager); }
        }
        #endregion

        #region Implementation of IGridMapPessimisticAutoTx<TKey,TValue>
        public TtlType TtlEvictorType
        {
            get { return Call("TtlEvictorType", null, () => _ttlType); }
        }

        public TValue this[TKey key]
        {
            get { return Get(key); }
            // The setter is Put, so it goes through upsert.
            set { Put(key, value); }
        }

        /// <summary>The map takes whole seconds; the cast truncates.</summary>
        public TimeSpan TimeToLive
        {
            get { return Call("TimeToLive", null, () => _ttl); }
            set
            {
                Call("TimeToLive", value, () =>
                {
                    // The map gets the truncated seconds, but _ttl keeps the full value: setting
                    // 1.9 s sends 1, and the getter returns 1.9 s. _ttl changes only after the map
                    // call returns.
                    this.gridObjectMap.setTimeToLive((int)value.TotalSeconds);
                    this._ttl = value;
                });
            }
        }

        public TimeSpan LockTimeout
        {
            get { return Call("LockTimeout", null, () => _lockTimeout); }
            set
            {
                Call("LockTimeout", value, () =>
                {
                    // Zero is accepted; only a negative span is refused, before anything is
                    // stored.
                    if (value.CompareTo(TimeSpan.Zero) < 0)
                    {
                        throw new ArgumentException("LockTimeout must be >= 0");
                    }
                    // Here the cached value is stored before the map call; 2.5 s is sent as 2.
                    this._lockTimeout = value;
                    this.gridObjectMap.setLockTimeout((int)this._lockTimeout.TotalSeconds);
                });
            }
        }

        public void Add(TKey key, TValue value)
        {
            Call("Add", key, () => this.gridObjectMap.insert(key, value));
        }

        public void AddAll(IDictionary<TKey, TValue> entries)
        {
            PerPartition("AddAll", entries, this.gridObjectMap.insert);
        }

        public bool ContainsKey(TKey key)
        {
            return Call("ContainsKey", key, () => this.gridObjectMap.containsKey(key));
        }

        /// <summary>Results line up with keyList by position; each key is looked up on its own.</summary>
        public IList<bool> ContainsKeyAll(IList<TKey> keyList)
        {
            // Same check as PerPartition, so ArgumentException comes before the disposed check.
            if (keyList == null)
            {
                throw new ArgumentException("Null key list");
            }
            // No per-partition transactions here: each key is checked on its own under one lock,
            // and result i belongs to keyList[i].
            return Call("ContainsKeyAll", keyList.Count + " keys", () =>
            {
                IList<bool> result = new List<bool>(keyList.Count);
                foreach (var key in keyList)
                {
                    result.Add(this.gridObjectMap.containsKey(key));
                }
                return result;
            });
        }

        public TValue Get(TKey key)
        {
            var value = Call("Get", key, () => this.gridObjectMap.get<TValue>(key));
            try
            {
                // The cast runs outside the lock, after Call has returned.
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
                // Any failure of the cast is reported as InvalidCastException naming the actual
                // type, or "null" when nothing came back.
                throw new InvalidCastException(message);
            }
        }

        public IList<TValue> GetAll(IList<TKey> keyList)
        {
            if (keyList == null)
            {
                throw new ArgumentException("Null key list");
            }
            // The caller's list is copied before it is passed to the map.
            var values = Call("GetAll", keyList.Count + " keys", () => this.gridObjectMap.getAll<TValue>(new List<TKey>(keyList)));
            try
            {
                // The whole result is cast as one list; it fails as a unit, not per element.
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
                throw new InvalidCastException(message);
            }
        }

        public void Invalidate(TKey key)
        {
            Call("Invalidate", key, () => this.gridObjectMap.invalidate(key, true));
        }

        public void InvalidateAll(IList<TKey> keyList)
        {
            // Each partition's key list is passed whole to one invalidateAll call inside that
            // partition's transaction.
            PerPartition("InvalidateAll", keyList, partKeys => this.gridObjectMap.invalidateAll(partKeys, true));
        }

        public void Put(TKey key, TValue value)
        {
            Call("Put", key, () => this.gridObjectMap.upsert(key, value));
        }

        public void PutAll(IDictionary<TKey, TValue> entries)
        {
            PerPartition("PutAll", entries, this.gridObjectMap.upsert);
        }

        public void Remove(TKey key)
        {
            Call("Remove", key, () => this.gridObjectMap.remove(key));
        }

        public void RemoveAll(IList<TKey> keyList)
        {
            // As with InvalidateAll, one removeAll per partition group.
            PerPartition("RemoveAll", keyList, partKeys => this.gridObjectMap.removeAll(partKeys));
        }

        public void Replace(TKey key, TValue value)
        {
            Call("Replace", key, () => this.gridObjectMap.update(key, value));
        }

        public void ReplaceAll(IDictionary<TKey, TValue> entries)
        {
            PerPartition("ReplaceAll", entries, this.gridObjectMap.update);
        }

        /// <summary>
        /// Restores the lock timeout, and the time-to-live if it was changed: the map refuses any
        /// time-to-live for an evictor other than last access or last update time.
        /// </summary>
        public void ResetToDefaults()
        {
            // The nested setters each run their own Call on the same thread; the lock is
            // reentrant, and gridSession was already checked by the outer Call.
            Call("ResetToDefaults", null, () =>
            {
                if (this._ttl != this.defaulttl)
                {
                    this.TimeToLive = this.defaulttl;
                }
                // Lock timeout is always restored, even when it was never changed.
                this.LockTimeout = this.defaultlocktimeout;
            });
        }

        public void Touch(TKey key)
        {
            Call("Touch", key, () => this.gridObjectMap.touch(key));
        }

        public void TouchAll(IList<TKey> keyList)
        {
            // Keys are touched one at a time, but all keys of a partition share that partition's
            // transaction.
            PerPartition("TouchAll", keyList, partKeys =>
            {
                foreach (object key in partKeys)
                {
                    this.gridObjectMap.touch(key);
                }
            });
        }

        /// <summary>
        /// Each Try form returns true only when the wrapped call finished without a GridException.
        /// </summary>
        public bool TryAdd(TKey key, TValue value) { return Try(() => Add(key, value)); }

        public bool TryAddAll(IDictionary<TKey, TValue> entries) { return Try(() => AddAll(entries)); }

        public bool TryInvalidate(TKey key) { return Try(() => Invalidate(key)); }

        public bool TryInvalidateAll(IList<TKey> keyList) { return Try(() => InvalidateAll(keyList)); }

        public bool TryPut(TKey key, TValue value) { return Try(() => Put(key, value)); }

        public bool TryPutAll(IDictionary<TKey, TValue> entries) { return Try(() => PutAll(entries)); }

        public bool TryRemove(TKey key) { return Try(() => Remove(key)); }

        public bool TryRemoveAll(IList<TKey> keyList) { return Try(() => RemoveAll(keyList)); }

        public bool TryReplace(TKey key, TValue value) { return Try(() => Replace(key, value)); }

        public bool TryReplaceAll(IDictionary<TKey, TValue> entries) { return Try(() => ReplaceAll(entries)); }

        public bool TryTouch(TKey key) { return Try(() => Touch(key)); }

        public bool TryTouchAll(IList<TKey> keyList) { return Try(() => TouchAll(keyList)); }
        #endregion

        #region Implementation of IDisposable
        /// <summary>
        /// A second Dispose does nothing. After the first, every member that goes through Call
        /// throws InvalidOperationException.
        /// </summary>
        public void Dispose()
        {
            lock (sync)
            {
                if (this.gridSession != null)
                {
                    this.gridSession.close();
                    this.gridSession = null;
                }
            }
        }
        #endregion
    }
}
