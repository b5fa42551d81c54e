/*
 * Tests client connections made through the grid manager. A port with no listener must fail with
 * ConnectException. A running server must report its domain, grid name, map names, security flag
 * and transaction timeout, and the context must disconnect only once. Connect builds a loopback
 * catalog address from the port and passes the property strings through TestLog.Write.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using IBM.VeltaNor.Caching.Stubs;
using Xunit;

namespace IBM.VeltaNor.Caching.Tests
{
    public class ConnectTests
    {
        internal static IClientConnectionContext Connect(int port, params string[] properties)
        {
            IGridManager gm = GridManagerFactory.GetGridManager();
            return gm.Connect(gm.CatalogDomainManager.CreateCatalogDomainInfo("127.0.0.1:" + port), TestLog.Write(properties));
        }

        internal static int FreePort()
        {
            // Port 0 makes the system pick an unused port, and the listener stops at once so
            // nothing is left listening there.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        [Fact]
        public void ConnectWhereNothingListensGivesConnectException()
        {
            // FreePort's port has no listener, so the connection attempt itself must throw.
            Assert.Throws<ConnectException>(() => Connect(FreePort(), "logPruningEnabled=false", "xioTimeout=5"));
        }

        [Fact]
        public void ConnectOpenGridAndDisconnect()
        {
            GridServerStandIn server = new GridServerStandIn(new GridServerOptions
                { Port = 0, Grid = "G1", Maps = new[] { "M1", "M2" }, Partitions = 2, Domain = "D1" });
            // The options ask for port 0, so the port the client needs is the one Start returns.
            int port = server.Start();
            try
            {
                IGridManager gm = GridManagerFactory.GetGridManager();
                IClientConnectionContext context = Connect(port, "logPruningEnabled=false", "xioTimeout=5");
                Assert.Equal("D1", context.DomainName);
                IGrid grid = gm.GetGrid(context, "G1");
                Assert.Equal("G1", grid.Name);
                // Map names are sorted first, so the check does not depend on the order the grid
                // returns them in.
                Assert.Equal(new[] { "M1", "M2" }, grid.GetGridMapNames().OrderBy(n => n));
                Assert.False(grid.IsSecurityEnabled);
                Assert.Equal(System.TimeSpan.FromSeconds(600), grid.TransactionTimeout);
                // Disconnect rejects a null context, returns true for a connected context and
                // false once that context is already disconnected.
                Assert.Throws<System.ArgumentException>(() => gm.Disconnect(null));
                Assert.True(gm.Disconnect(context));
                Assert.False(gm.Disconnect(context));
            }
            finally
            {
                server.Stop();
            }
        }

        /// <summary>A grid opened with a client-side configuration takes the server's deployment with the override merged over it.</summary>
        [Fact]
        public void OpenGridWithAnOverrideConfiguration()
        {
            using (TestGrid g = new TestGrid(1))
            {
                IClientConnectionContext context = Connect(g.Port, "logPruningEnabled=false", "xioTimeout=5");
                IGridManager gm = GridManagerFactory.GetGridManager();
                Ws.Caching.Xio.ObjectGridConfigurationImpl config = new Ws.Caching.Xio.ObjectGridConfigurationImpl("G1");
                config.setTxTimeout(30);
                ((Ws.Caching.Xio.ObjectGridManagerImpl)gm).getObjectGrid(context, "G1", config);
                // getObjectGrid opened G1 with the 30-second override, so GetGrid reports that
                // timeout for the same context.
                Assert.Equal(System.TimeSpan.FromSeconds(30), gm.GetGrid(context, "G1").TransactionTimeout);
                gm.Disconnect(context);
            }
        }
    }
}
