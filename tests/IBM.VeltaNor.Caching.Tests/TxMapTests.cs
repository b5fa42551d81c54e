/*
 * Checks transactions on pessimistic transactional maps. Each test uses a TestGrid and one or two
 * client connections to the same map. Calls outside Begin must throw, and flushed but rolled-back
 * changes must vanish. A per-map LockTimeout, not the server's, must bound a blocked lock.
 * Rollback-only or timed-out transactions must fail at commit with the cause as the innermost
 * exception. The order of Begin, Commit and Rollback across the two clients is part of what each
 * test checks.
 */
using System;
using System.Diagnostics;
using System.Threading;
using IBM.VeltaNor.Caching.Map;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    public class TxMapTests
    {
        [Fact]
        public void CommittedChangesAreSeenAndRolledBackOnesAreNot()
        {
            // One partition and a server lock timeout of 2.
            using (TestGrid g = new TestGrid(1, 2))
            {
                IGridMapPessimisticTx<string, string> map = g.Open().GetGridMapPessimisticTx<string, string>("M1");
                // A second connection gives a separate transaction, so what it reads shows only
                // committed state.
                IGridMapPessimisticTx<string, string> other = g.Open().GetGridMapPessimisticTx<string, string>("M1");
                Assert.Throws<NoActiveTransactionException>(() => map.Put("a", "1"));
                Assert.Throws<NoActiveTransactionException>(() => map.Transaction.Flush());
                map.Transaction.Begin();
                map.Put("a", "1");
                map.Add("b", "2");
                map.Transaction.Commit();
                map.Transaction.Begin();
                map.Put("a", "9");
                map.Remove("b");
                // Flush sends the pending changes before Rollback, so the next read shows that
                // rollback undoes flushed work too.
                map.Transaction.Flush();
                map.Transaction.Rollback();
                other.Transaction.Begin();
                // Both values are those committed first: a is 1, not 9, and b was not removed.
                Assert.Equal(new[] { "1", "2" }, other.GetAll(new[] { "a", "b" }));
                other.Put("a", "3");
                other.Transaction.Commit();
                map.Transaction.Begin();
                // Another client's commit must be visible to a transaction begun afterwards.
                Assert.Equal("3", map.Get("a"));
                map.Transaction.Commit();
            }
        }

        /// <summary>The map's lock timeout (1 s), not the server's (10 s), bounds the wait.</summary>
        [Fact]
        public void LockHeldByOneTransactionTimesOutAnother()
        {
            using (TestGrid g = new TestGrid(2))
            {
                IGridMapPessimisticTx<string, string> map = g.Open().GetGridMapPessimisticTx<string, string>("M1");
                IGridMapPessimisticTx<string, string> other = g.Open().GetGridMapPessimisticTx<string, string>("M1");
                map.Transaction.Begin();
                map.Put("a", "1");
                map.Transaction.Commit();
                map.Transaction.Begin();
                // The exclusive lock stays held until map's transaction ends, so other cannot lock
                // a.
                Assert.True(map.Lock("a", LockMode.Exclusive));
                other.LockTimeout = TimeSpan.FromSeconds(1);
                other.Transaction.Begin();
                Stopwatch watch = Stopwatch.StartNew();
                // The innermost cause must be LockTimeoutException. Taking between 900 and 5000 ms
                // shows the 1 s map timeout applied rather than the server's 10 s default.
                Assert.IsType<LockTimeoutException>(TestGrid.Root(Assert.ThrowsAny<Exception>(() => other.GetAndLock("a", LockMode.Upgradable))));
                Assert.InRange(watch.ElapsedMilliseconds, 900, 5000);
                // LockAll in shared mode is also blocked by the exclusive lock.
                Assert.IsType<LockTimeoutException>(TestGrid.Root(Assert.ThrowsAny<Exception>(() => other.LockAll(new[] { "a" }, LockMode.Shared))));
                other.Transaction.Rollback();
                map.Transaction.Rollback();
                other.Transaction.Begin();
                // Once both transactions roll back the lock is released, and the committed value 1
                // is read.
                Assert.Equal("1", other.GetAndLock("a", LockMode.Upgradable));
                other.Transaction.Commit();
            }
        }
   
        /// <summary>A transaction marked rollback-only, or past its timeout, does not commit.</summary>
        [Fact]
        public void RollbackOnlyTransactionDoesNotCommit()
        {
            using (TestGrid g = new TestGrid(1))
            {
                IGridMapPessimisticTx<string, string> map = g.Open().GetGridMapPessimisticTx<string, string>("M1");
                map.Transaction.Begin();
                map.Put("a", "1");
                // After this call, Commit must fail with the given exception as the root cause.
                map.Transaction.MarkRollbackOnly(new InvalidOperationException("no"));
                Assert.IsType<InvalidOperationException>(TestGrid.Root(Assert.Throws<TransactionException>(() => map.Transaction.Commit())));
                // The timeout is set before Begin so the next transaction picks it up.
                map.Transaction.TransactionTimeout = TimeSpan.FromSeconds(1);
                map.Transaction.Begin();
                map.Put("a", "2");
                // Sleeping 1100 ms goes past the 1 s timeout before Commit is tried.
                Thread.Sleep(1100);
                Assert.IsType<TransactionTimeoutException>(TestGrid.Root(Assert.Throws<TransactionException>(() => map.Transaction.Commit())));
                map.Transaction.Begin();
                // Neither put of a was committed, so the key reads as null.
                Assert.Null(map.Get("a"));
                map.Transaction.Commit();
            }
        }
    }
}
