/*
 * Disposable key-value map contract with eviction type, time-to-live and lock-timeout settings,
 * and no transaction property. Every named single-key method has an All variant that takes an
 * IList of keys or an IDictionary of entries.
 */
namespace IBM.VeltaNor.Caching.Map
{
    using System;
    using System.Collections.Generic;

    public interface IGridMapPessimisticAutoTx<TKey, TValue> : IGridMap<TKey, TValue>, IDisposable
    {
        TtlType TtlEvictorType { get; }

        /// <summary>
        /// The indexer gets and sets by key alongside Get and Put, and has no bulk form.
        /// </summary>
        TValue this[TKey key] { get; set; }

        TimeSpan TimeToLive { get; set; }

        TimeSpan LockTimeout { get; set; }

        void Add(TKey key, TValue value);

        /// <summary>
        /// Bulk writes here take IDictionary, where the transactional map takes IOrderedDictionary.
        /// </summary>
        void AddAll(IDictionary<TKey, TValue> entries);

        bool ContainsKey(TKey key);

        IList<bool> ContainsKeyAll(IList<TKey> keyList);

        TValue Get(TKey key);

        IList<TValue> GetAll(IList<TKey> keyList);

        void Invalidate(TKey key);

        void InvalidateAll(IList<TKey> keyList);

        void Put(TKey key, TValue value);

        void PutAll(IDictionary<TKey, TValue> entries);

        void Remove(TKey key);

        void RemoveAll(IList<TKey> keyList);

        void Replace(TKey key, TValue value);

        void ReplaceAll(IDictionary<TKey, TValue> entries);

        /// <summary>
        /// This is the only void operation without a Try counterpart.
        /// </summary>
        void ResetToDefaults();

        void Touch(TKey key);

        void TouchAll(IList<TKey> keyList);

        /// <summary>
        /// Try forms return bool where the plain form returns void.
        /// </summary>
        bool TryAdd(TKey key, TValue value);

        bool TryAddAll(IDictionary<TKey, TValue> entries);

        bool TryInvalidate(TKey key);

        bool TryInvalidateAll(IList<TKey> keyList);

        bool TryPut(TKey key, TValue value);

        bool TryPutAll(IDictionary<TKey, TValue> entries);

        bool TryRemove(TKey key);

        bool TryRemoveAll(IList<TKey> keyList);

        bool TryReplace(TKey key, TValue value);

        bool TryReplaceAll(IDictionary<TKey, TValue> entries);

        bool TryTouch(TKey key);

        bool TryTouchAll(IList<TKey> keyList);
    }
}
