/*
 * Checks that the client's partition manager assigns keys the same way the server stores them. For
 * string keys it compares GetPartitionAll over a list and over a dictionary with per-key
 * GetPartition and with the server's per-partition counts after PutAll. For ShipmentKey, whose
 * PartitionKey attributes name two nested fields, it checks that keys differing only in Id share a
 * partition. Each test uses a fresh TestGrid with four partitions, disposed at the end.
 */
using System.Linq;
using IBM.VeltaNor.Caching.Map;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    public class Address
    {
        public string Zip;
        public string City;
    }

    /// <summary>
    /// Order gives Zip first and City second; Id is not named, so it plays no part in partitioning.
    /// </summary>
    [PartitionKey("Addr.Zip", Order = 1)]
    [PartitionKey("Addr.City", Order = 2)]
    public class ShipmentKey
    {
        public Address Addr;
        public string Id;
    }

    public class PartitionTests
    {
        [Fact]
        public void KeysReachTheirPartitionOnTheServer()
        {
            using (TestGrid g = new TestGrid(4))
            {
                IGridMapPessimisticAutoTx<string, string> map = g.Open().GetGridMapPessimisticAutoTx<string, string>("M1");
                IPartitionManager<string, string> pm = map.PartitionManager;
                Assert.Equal(4, pm.NumPartitions);
                OrderedDictionary<string, string> entries = new OrderedDictionary<string, string>();
                for (int i = 0; i < 20; i++) entries["k" + i] = "v" + i;
                // The list and dictionary overloads are computed before PutAll, so they come from
                // the client alone.
                var byList = pm.GetPartitionAll(entries.Keys.ToList());
                var byDict = pm.GetPartitionAll(entries);
                map.PutAll(entries);
                // More than one non-empty partition shows the 20 keys actually spread out, so the
                // per-partition checks are not trivially true.
                Assert.True(byList.Count(p => p.Value.Count > 0) > 1);
                for (int p = 0; p < 4; p++)
                {
                    // Keys must appear in the same order as in entries, which the test builds as
                    // k0 to k19.
                    Assert.Equal(entries.Keys.Where(k => pm.GetPartition(k) == p), byList[p]);
                    Assert.Equal(byList[p], byDict[p].Keys);
                    // The server's count per partition must match, showing the client routed each
                    // key where the server expects it.
                    Assert.Equal(byList[p].Count, g.Server.Count("M1", p));
                }
            }
        }

        [Fact]
        public void KeysPartitionByTwoFieldsOfANestedObject()
        {
            using (TestGrid g = new TestGrid(4))
            {
                IGridMapPessimisticAutoTx<ShipmentKey, string> map = g.Open().GetGridMapPessimisticAutoTx<ShipmentKey, string>("M1");
                ShipmentKey a = new ShipmentKey { Addr = new Address { Zip = "12345", City = "Oslo" }, Id = "a" };
                ShipmentKey b = new ShipmentKey { Addr = new Address { Zip = "12345", City = "Oslo" }, Id = "b" };
                map.Put(a, "first");
                // a and b differ only in Id, so their Zip and City, 12345 and Oslo, must give the
                // same partition.
                Assert.Equal(map.PartitionManager.GetPartition(a), map.PartitionManager.GetPartition(b));
                Assert.Equal("first", map.Get(a));
                Assert.Equal(1, g.Server.Count("M1", map.PartitionManager.GetPartition(a)));
            }
        }
    }
}
