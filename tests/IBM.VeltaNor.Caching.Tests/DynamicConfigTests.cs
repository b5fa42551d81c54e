/*
 * Checks that editing a client properties file while a connection is open changes the
 * RequestRetryTimeout seen by an open grid. It does so only when enableDynamicConfiguration=true.
 * It starts a GridServerStandIn, connects through a file written by TestLog, opens a map, and
 * rewrites the file twice. After each rewrite it polls the grid's properties until the new value
 * appears, then disconnects. server.Stop runs in finally so a failed assertion does not leave the
 * server listening.
 */
using System.IO;
using System.Threading;
using IBM.Ws.Caching.ApiImpl;
using IBM.VeltaNor.Caching.Stubs;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    public class DynamicConfigTests
    {
        [Fact]
        public void ChangedRequestRetryTimeoutReachesOpenGrids()
        {
            GridServerStandIn server = new GridServerStandIn(new GridServerOptions { Domain = "DynamicDomain" });
            server.Start();
            try
            {
                // logPruningEnabled=false keeps the pruner from starting. requestRetryTimeout=5000
                // is the starting value the later rewrites are compared against.
                string file = TestLog.Write("logPruningEnabled=false", "enableDynamicConfiguration=true", "requestRetryTimeout=5000");
                // The client watches the folder before the last '\' of the path (MONO_IOMAP maps it).
                string path = TestLog.Dir + "\\" + Path.GetFileName(file);
                IGridManager gm = GridManagerFactory.GetGridManager();
                // The connect call takes the properties path, and this is the path whose folder is
                // watched for changes.
                IClientConnectionContext ctx = gm.Connect(gm.CatalogDomainManager.CreateCatalogDomainInfo("127.0.0.1:" + server.Port), path);
                Grid grid = (Grid)gm.GetGrid(ctx, "Grid");
                // A map is opened before the properties are read through grid.CDcontext.
                grid.GetGridMapPessimisticAutoTx<string, string>("Map1");
                Assert.Equal(5000, grid.CDcontext.getClientProperties(grid.Name).RequestRetryTimeout);
                File.WriteAllLines(file, new[] { "logPruningEnabled=false", "enableDynamicConfiguration=true", "requestRetryTimeout=9000" });
                // The loop waits up to 100 polls of 100 ms, about 10 s, for the watcher to pick up
                // the change. The assertion after it fails if the value never arrives.
                for (int i = 0; i < 100 && grid.CDcontext.getClientProperties(grid.Name).RequestRetryTimeout != 9000; i++) Thread.Sleep(100);
                Assert.Equal(9000, grid.CDcontext.getClientProperties(grid.Name).RequestRetryTimeout);
                // Back to the value the client started with.
                File.WriteAllLines(file, new[] { "logPruningEnabled=false", "enableDynamicConfiguration=true", "requestRetryTimeout=5000" });
                // Rewriting back to 5000 shows that a second change is also picked up, not only
                // the first one after connect.
                for (int i = 0; i < 100 && grid.CDcontext.getClientProperties(grid.Name).RequestRetryTimeout != 5000; i++) Thread.Sleep(100);
                Assert.Equal(5000, grid.CDcontext.getClientProperties(grid.Name).RequestRetryTimeout);
                gm.Disconnect(ctx);
            }
            finally { server.Stop(); }
        }
    }
}
