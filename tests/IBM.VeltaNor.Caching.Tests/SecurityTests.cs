/*
 * Checks credential authentication against a GridServerStandIn that accepts one user and password.
 * Secure builds the properties for a TCP/IP connection that requires credentials from
 * UserPasswordCredentialGenerator. Open connects with given properties and returns grid "Grid",
 * and TlsTests reuses it. The test writes with the right credential and uses another right
 * credential per map. A wrong credential per map must fail at commit and leave the stored value
 * unchanged. A wrong credential at connect must fail with ConnectException. Both failures must
 * have InvalidCredentialException as their innermost cause.
 */
using System;
using IBM.VeltaNor.Caching.Map;
using IBM.VeltaNor.Caching.Security;
using IBM.VeltaNor.Caching.Stubs;
using Xunit;

// Connect keeps its properties and security context in process-wide state (the one GridManager, the
// transport factory), so tests that connect with different properties must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IBM.VeltaNor.Caching.Tests
{
    public class SecurityTests
    {
        /// <summary>
        /// The returned grid is tied to a new connection each call.
        /// </summary>
        internal static IGrid Open(GridServerStandIn server, params string[] properties)
        {
            return GridManagerFactory.GetGridManager().GetGrid(ConnectTests.Connect(server.Port, properties), "Grid");
        }

        /// <summary>
        /// credentialGeneratorProps carries the user and password separated by a space, as the
        /// generator class named here reads them.
        /// </summary>
        static string[] Secure(string credential)
        {
            return new[] { "logPruningEnabled=false", "securityEnabled=true", "transportType=TCP/IP", "credentialAuthentication=Required",
                "credentialGeneratorAssembly=IBM.VeltaNor.Caching",
                "credentialGeneratorClass=IBM.VeltaNor.Caching.Security.UserPasswordCredentialGenerator",
                "credentialGeneratorProps=" + credential };
        }

        [Fact]
        public void ServerAcceptsTheRightCredentialAndRefusesAWrongOne()
        {
            GridServerStandIn server = new GridServerStandIn(new GridServerOptions { User = "alice", Password = "secret", Domain = "SecureDomain" });
            server.Start();
            try
            {
                IGrid grid = Open(server, Secure("alice secret"));
                IGridMapPessimisticAutoTx<string, string> map = grid.GetGridMapPessimisticAutoTx<string, string>("Map1");
                map.Put("k", "v");
                // A generator passed per map can supply its own credential on a connection opened
                // with another.
                Assert.Equal("v", grid.GetGridMapPessimisticAutoTx<string, string>("Map1", new UserPasswordCredentialGenerator("alice", "secret")).Get("k"));
                // A session that a right credential used goes back to the pool when its map is disposed.
                using (IGridMapPessimisticTx<string, string> right = grid.GetGridMapPessimisticTx<string, string>("Map1", new UserPasswordCredentialGenerator("alice", "secret")))
                {
                    right.Transaction.Begin(); right.Put("k", "v"); right.Transaction.Commit();
                }
                // A wrong per-map credential does not fail when the map is obtained; the failure
                // comes once the transaction runs.
                IGridMapPessimisticTx<string, string> wrong = grid.GetGridMapPessimisticTx<string, string>("Map1", new UserPasswordCredentialGenerator("alice", "guess"));
                Exception e = Record.Exception(() => { wrong.Transaction.Begin(); wrong.Put("k", "w"); wrong.Transaction.Commit(); });
                Assert.IsType<TransactionException>(e);
                Assert.IsType<InvalidCredentialException>(TestGrid.Root(e));
                // The refused commit must leave the value written with the right credential in
                // place.
                Assert.Equal("v", map.Get("k"));
                // The same wrong pair given at connect time is refused during Connect itself.
                e = Record.Exception(() => Open(server, Secure("alice guess")));
                Assert.IsType<ConnectException>(e);
                Assert.IsType<InvalidCredentialException>(TestGrid.Root(e));
            }
            finally { server.Stop(); }
        }
    }
}
