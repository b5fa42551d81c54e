/*
 * Transactional map contract with the same core operations as the auto-transaction map. It adds an
 * IGridTransaction through ITransactionable and explicit locking with a LockMode, for single keys
 * or lists. Bulk writes take IOrderedDictionary, and there are no Try forms.
 */
namespace IBM.VeltaNor.Caching.Map
{
    using System;
    using System.Collections.Generic;

    public interface IGridMapPessimisticTx<TKey, TValue> : IGridMap<TKey, TValue>, ITransactionable, IDisposable
    {
        TtlType TtlEvictorType { get; }

        TValue this[TKey key] { get; set; }

        TimeSpan TimeToLive { get; set; }

        TimeSpan LockTimeout { get; set; }

        void Add(TKey key, TValue value);

        void AddAll(IOrderedDictionary<TKey, TValue> entries);

        bool ContainsKey(TKey key);

        IList<bool> ContainsKeyAll(IList<TKey> keyList);

        TValue Get(TKey key);

        IList<TValue> GetAll(IList<TKey> keyList);

        /// <summary>
        /// GetAndLockAll applies the single lockMode argument to every key in keyList.
        /// </summary>
        TValue GetAndLock(TKey key, LockMode lockMode);

        IList<TValue> GetAndLockAll(IList<TKey> keyList, LockMode lockMode);

        void Invalidate(TKey key);

        void InvalidateAll(IList<TKey> keyList);

        /// <summary>
        /// Lock returns a bool without the value; LockAll returns an IList&lt;bool&gt;.
        /// </summary>
        bool Lock(TKey key, LockMode lockMode);

        IList<bool> LockAll(IList<TKey> keyList, LockMode lockMode);

        void Put(TKey key, TValue value);

        void PutAll(IOrderedDictionary<TKey, TValue> entries);

        void Remove(TKey key);

        void RemoveAll(IList<TKey> keyList);

        void Replace(TKey key, TValue value);

        void ReplaceAll(IOrderedDictionary<TKey, TValue> entries);

        void ResetToDefaults();

        void Touch(TKey key);

        void TouchAll(IList<TKey> keyList);
    }
}
