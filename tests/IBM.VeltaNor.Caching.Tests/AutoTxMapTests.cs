/*
 * Tests the pessimistic auto-transaction map through several clients opened on one TestGrid, each
 * write by one client checked through a second client opened with g.Open(). The tests cover single
 * writes and their failures, time to live with touch and invalidate, and bulk calls that split per
 * partition.
 */
using System.Collections.Generic;
using System.Linq;
using IBM.VeltaNor.Caching.Map;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    public class AutoTxMapTests
    {
        [Fact]
        public void AutoTxWritesAreReadBackByASecondClient()
        {
            using (TestGrid g = new TestGrid(3))
            {
                IGridMapPessimisticAutoTx<string, string> map = g.Open().GetGridMapPessimisticAutoTx<string, string>("M1");
                map.Put("a", "1");
                map["b"] = "2";
                map.Add("c", "3");
                map.Replace("b", "22");
                map.Remove("c");
                // The throwing forms wrap the cause in a TransactionException; TestGrid.Root
                // unwraps it to the duplicate-key or missing-key root.
                Assert.IsType<DuplicateKeyException>(TestGrid.Root(Assert.Throws<TransactionException>(() => map.Add("a", "x"))));
                Assert.IsType<CacheKeyNotFoundException>(TestGrid.Root(Assert.Throws<TransactionException>(() => map.Replace("c", "x"))));
                // The Try forms report the same two refusals as false instead of throwing.
                Assert.False(map.TryAdd("a", "x"));
                Assert.False(map.TryReplace("c", "x"));
                IGridMapPessimisticAutoTx<string, string> other = g.Open().GetGridMapPessimisticAutoTx<string, string>("M1");
                // "c" was added and then removed, so the second client reads null for it.
                Assert.Equal(new[] { "1", "22", null }, other.GetAll(new[] { "a", "b", "c" }));
            }
        }

        /// <summary>The map's time to live goes with each write; a touch restarts it, an invalidate drops the entry.</summary>
        [Fact]
        public void TimeToLiveTouchAndInvalidate()
        {
            using (TestGrid g = new TestGrid(3))
            {
                IGridMapPessimisticAutoTx<string, string> map = g.Open().GetGridMapPessimisticAutoTx<string, string>("M1");
                IGridMapPessimisticAutoTx<string, string> other = g.Open().GetGridMapPessimisticAutoTx<string, string>("M1");
                // The 4 s time to live rides with each later write. On the timeline, t and u
                // expire at 4 s; the touch at 2.5 s moves t's expiry to 6.5 s.
                map.TimeToLive = System.TimeSpan.FromSeconds(4);
                map.PutAll(new Dictionary<string, string> { { "t", "1" }, { "u", "2" }, { "i", "3" } });
                map.Invalidate("i");
                Assert.Equal(new[] { true, true, false }, other.ContainsKeyAll(new[] { "t", "u", "i" }));
                System.Threading.Thread.Sleep(2500);
                other.Touch("t");
                Assert.False(other.TryTouch("i"));
                System.Threading.Thread.Sleep(2500);
                // At about 5 s, u has expired and t has not.
                Assert.Equal(new[] { true, false }, other.ContainsKeyAll(new[] { "t", "u" }));
                // After the reset, the next write no longer carries the 4 s time to live, so u
                // outlives the 4.2 s wait. Meanwhile t passes its 6.5 s expiry.
                map.ResetToDefaults();
                map.Put("u", "4");
                System.Threading.Thread.Sleep(4200);
                Assert.Equal("4", other.Get("u"));
                Assert.False(other.ContainsKey("t"));
            }
        }

        /// <summary>A bulk write runs one transaction per partition: a refused partition leaves the others written.</summary>
        [Fact]
        public void BulkCallsSplitPerPartition()
        {
            using (TestGrid g = new TestGrid(3))
            {
                IGridMapPessimisticAutoTx<string, string> map = g.Open().GetGridMapPessimisticAutoTx<string, string>("M1");
                List<string> keys = new List<string> { "k0", "k1", "k2", "k3", "k4", "k5", "k6", "k7" };
                Dictionary<string, string> entries = keys.ToDictionary(k => k, k => k + "v");
                map.AddAll(entries);
                IGridMapPessimisticAutoTx<string, string> other = g.Open().GetGridMapPessimisticAutoTx<string, string>("M1");
                Assert.Equal(entries.Values, other.GetAll(keys));
                other.RemoveAll(new[] { "k0" });
                // "k0" is missing, so k0's partition refuses the replace. Keys sharing that
                // partition keep their k+"v" values, k0 stays null, and every other key becomes
                // "x".
                Assert.False(map.TryReplaceAll(keys.ToDictionary(k => k, k => "x")));
                int refused = map.PartitionManager.GetPartition("k0");
                Assert.Equal(keys.Select(k => k == "k0" ? null : map.PartitionManager.GetPartition(k) == refused ? k + "v" : "x"), other.GetAll(keys));
            }
        }
    }
}
