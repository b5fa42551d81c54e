using System.Linq;
using IBM.VeltaNor.Caching.Map;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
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
                var byList = pm.GetPartitionAll(entries.Keys.ToList());
                var byDict = pm.GetPartitionAll(entries);
                map.PutAll(entries);
                Assert.True(byList.Count(p => p.Value.Count > 0) > 1);
                for (int p = 0; p < 4; p++)
                {
                    Assert.Equal(entries.Keys.Where(k => pm.GetPartition(k) == p), byList[p]);
                    Assert.Equal(byList[p], byDict[p].Keys);
                    Assert.Equal(byList[p].Count, g.Server.Count("M1", p));
                }
            }
        }
    }
}
