using System.Linq;
using System.Net;
using System.Net.Sockets;
using IBM.VeltaNor.Caching.Stubs;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    public class ConnectTests
    {
        public ConnectTests() { Assert.NotNull(TestLog.Dir); }   // the client's logging starts in the test directory

        private static IClientConnectionContext Connect(IGridManager gm, int port)
        {
            return gm.Connect(gm.CatalogDomainManager.CreateCatalogDomainInfo("127.0.0.1:" + port),
                TestLog.Write("logPruningEnabled=false", "xioTimeout=5"));
        }

        [Fact]
        public void ConnectWhereNothingListensGivesConnectException()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Assert.Throws<ConnectException>(() => Connect(GridManagerFactory.GetGridManager(), port));
        }

        [Fact]
        public void ConnectOpenGridAndDisconnect()
        {
            GridServerStandIn server = new GridServerStandIn(new GridServerOptions
                { Port = 0, Grid = "G1", Maps = new[] { "M1", "M2" }, Partitions = 2, Domain = "D1" });
            int port = server.Start();
            try
            {
                IGridManager gm = GridManagerFactory.GetGridManager();
                IClientConnectionContext context = Connect(gm, port);
                Assert.Equal("D1", context.DomainName);
                IGrid grid = gm.GetGrid(context, "G1");
                Assert.Equal("G1", grid.Name);
                Assert.Equal(new[] { "M1", "M2" }, grid.GetGridMapNames().OrderBy(n => n));
                Assert.True(gm.Disconnect(context));
                Assert.False(gm.Disconnect(context));
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
