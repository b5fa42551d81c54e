/*
 * Disposable grid handle that reports whether security is on, its name and a settable transaction
 * timeout. It hands out typed maps by name in two forms, auto-transaction and transactional, and
 * each form has an overload that takes an optional credential generator.
 */
namespace IBM.VeltaNor.Caching
{
    using System;
    using System.Collections.Generic;
    using IBM.VeltaNor.Caching.Map;
    using IBM.VeltaNor.Caching.Security;

    public interface IGrid : IDisposable
    {
        bool IsSecurityEnabled { get; }

        TimeSpan TransactionTimeout { get; set; }

        string Name { get; }

        IGridMapPessimisticAutoTx<TKey, TValue> GetGridMapPessimisticAutoTx<TKey, TValue>(string mapName, ICredentialGenerator credentialGenerator);

        IGridMapPessimisticAutoTx<TKey, TValue> GetGridMapPessimisticAutoTx<TKey, TValue>(string mapName);

        /// <summary>
        /// Returns the transactional form, whose maps expose a Transaction through
        /// ITransactionable.
        /// </summary>
        IGridMapPessimisticTx<TKey, TValue> GetGridMapPessimisticTx<TKey, TValue>(string mapName, ICredentialGenerator credentialGenerator);

        IGridMapPessimisticTx<TKey, TValue> GetGridMapPessimisticTx<TKey, TValue>(string mapName);

        IList<string> GetGridMapNames();
    }
}
