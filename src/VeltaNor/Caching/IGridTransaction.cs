/*
 * Transaction contract with Begin, Commit and Rollback, a flush step, rollback-only marking that
 * carries an exception, and a settable timeout and isolation level.
 */
namespace IBM.VeltaNor.Caching
{
    using System;

    public interface IGridTransaction
    {
        bool Active { get; }

        void Flush();

        bool MarkedRollbackOnly { get; }

        void MarkRollbackOnly(Exception error);

        TimeSpan TransactionTimeout { get; set; }

        TxnIsolationLevel TransactionIsolationLevel { get; set; }

        void Begin();

        void Commit();

        void Rollback();
    }
}
