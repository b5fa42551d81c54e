// Stand-in for the grid's catalog and container servers: command line start (stubs/, see README).
using System;
using System.Threading;

namespace IBM.VeltaNor.Caching.Stubs
{
    static class Program
    {
        /// <summary>GridServer [--host 127.0.0.1] [--port 2809] [--grid Grid] [--maps Map1,Map2] [--partitions 3] [--domain DefaultDomain] [--lock-timeout 10]
        /// [--user u --password p] [--cert server.pfx --cert-password pw]</summary>
        static int Main(string[] args)
        {
            GridServerOptions o = new GridServerOptions { Port = 2809 };
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--host": o.Host = v; break;
                    case "--port": o.Port = int.Parse(v); break;
                    case "--grid": o.Grid = v; break;
                    case "--maps": o.Maps = v.Split(','); break;
                    case "--partitions": o.Partitions = int.Parse(v); break;
                    case "--domain": o.Domain = v; break;
                    case "--lock-timeout": o.LockTimeout = int.Parse(v); break;
                    case "--user": o.User = v; break;
                    case "--password": o.Password = v; break;
                    case "--cert": o.Certificate = v; break;
                    case "--cert-password": o.CertificatePassword = v; break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }
            int port = new GridServerStandIn(o).Start();
            Console.WriteLine("Grid server stand-in: grid {0}, maps {1}, {2} partition(s), domain {3}, listening on {4}:{5}{6}{7}",
                              o.Grid, string.Join(",", o.Maps), o.Partitions, o.Domain, o.Host, port,
                              o.Certificate == null ? "" : " (TLS)", o.User == null ? "" : ", user " + o.User);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
