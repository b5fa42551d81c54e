using System;
using System.Collections.Generic;
using IBM.VeltaNor.Caching.Stubs;

namespace IBM.VeltaNor.Caching.Tests
{
    /// <summary>The stand-in server on a free loopback port, with a domain of its own, and the clients connected to it.</summary>
    internal sealed class TestGrid : IDisposable
    {
        internal readonly GridServerStandIn Server;
        internal readonly int Port;
        private readonly List<IClientConnectionContext> contexts = new List<IClientConnectionContext>();

        internal TestGrid(int partitions, int lockTimeout = 10)
        {
            Server = new GridServerStandIn(new GridServerOptions { Grid = "G1", Maps = new[] { "M1" }, Partitions = partitions,
                Domain = "D" + Guid.NewGuid().ToString("N"), LockTimeout = lockTimeout });
            Port = Server.Start();
        }

        /// <summary>A new client's grid G1.</summary>
        internal IGrid Open()
        {
            IClientConnectionContext context = ConnectTests.Connect(Port, "logPruningEnabled=false", "xioTimeout=5");
            contexts.Add(context);
            return GridManagerFactory.GetGridManager().GetGrid(context, "G1");
        }

        /// <summary>The innermost cause: what the server refused with.</summary>
        internal static Exception Root(Exception e)
        {
            while (e.InnerException != null) e = e.InnerException;
            return e;
        }

        public void Dispose()
        {
            foreach (IClientConnectionContext c in contexts) GridManagerFactory.GetGridManager().Disconnect(c);
            Server.Stop();
        }
    }
}
