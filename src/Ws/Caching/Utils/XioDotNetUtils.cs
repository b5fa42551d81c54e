using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Utils
{
    /// <summary>
    /// Static helpers the transport and grid code share: host:port lists, addresses, time and
    /// exception-chain lookups.
    /// </summary>
    internal static class XioDotNetUtils
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Utils", "XioDotNetUtils");

        /// <summary>Connect timeout used by PingHost, in milliseconds.</summary>
        private const int PING_TIMEOUT_MS = 2000;

        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly Random random = new Random();
        private static int threadPoolLowCount = 0;

        /// <summary>Milliseconds since 1970-01-01 UTC, as Java's System.currentTimeMillis.</summary>
        public static long currentTimeMillis()
        {
            return (long)(DateTime.UtcNow - epoch).TotalMilliseconds;
        }

        /// <summary>
        /// Splits "host:port" into { host, port }; the port is null when absent. An IPv6 host is
        /// written in brackets ("[::1]:2809"); an unbracketed address with several colons has no port.
        /// </summary>
        public static string[] getHostPort(string hostPort)
        {
            string s = hostPort.Trim();
            if (s.StartsWith("["))
            {
                int end = s.IndexOf(']');
                string host = s.Substring(1, end - 1);
                string rest = s.Substring(end + 1);
                return new string[] { host, rest.StartsWith(":") && rest.Length > 1 ? rest.Substring(1) : null };
            }
            int colon = s.IndexOf(':');
            if (colon < 0 || colon != s.LastIndexOf(':'))
            {
                return new string[] { s, null };
            }
            string port = s.Substring(colon + 1).Trim();
            return new string[] { s.Substring(0, colon).Trim(), port.Length == 0 ? null : port };
        }

        /// <summary>Splits a comma separated list, trimming each entry and dropping empty ones.</summary>
        public static string[] splitAndTrim(string list)
        {
            List<string> result = new List<string>();
            foreach (string part in list.Split(','))
            {
                string t = part.Trim();
                if (t.Length > 0) result.Add(t);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Rewrites each "host:port" with the host's first usable numeric address, so that lists naming
        /// the same servers differently compare equal. An entry whose host does not resolve is kept.
        /// </summary>
        public static string[] convertHostPortsToNumerics(string[] hostPorts)
        {
            string[] result = new string[hostPorts.Length];
            for (int i = 0; i < hostPorts.Length; i++)
            {
                string[] hp = getHostPort(hostPorts[i]);
                try
                {
                    IPAddress ip = FindUsableIP(Dns.GetHostAddresses(hp[0]));
                    string host = ip.AddressFamily == AddressFamily.InterNetworkV6 ? "[" + ip + "]" : ip.ToString();
                    result[i] = hp[1] == null ? host : host + ":" + hp[1];
                }
                catch (Exception e)
                {
                    if (logger.IsDebugEnabled) logger.Debug("convertHostPortsToNumerics: " + hostPorts[i] + " not resolved: " + e.Message);
                    result[i] = hostPorts[i];
                }
            }
            return result;
        }

        public static bool haveCommonElement(string[] a, string[] b)
        {
            HashSet<string> set = new HashSet<string>(a, StringComparer.OrdinalIgnoreCase);
            foreach (string s in b)
            {
                if (set.Contains(s)) return true;
            }
            return false;
        }

        /// <summary>True when both arrays hold the same entries, the same number of times, in any order.</summary>
        public static bool arrayEqualsIgnoreOrder(string[] a, string[] b)
        {
            if (a == null || b == null) return a == b;
            if (a.Length != b.Length) return false;
            Dictionary<string, int> counts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (string s in a)
            {
                int c;
                counts.TryGetValue(s, out c);
                counts[s] = c + 1;
            }
            foreach (string s in b)
            {
                int c;
                if (!counts.TryGetValue(s, out c) || c == 0) return false;
                counts[s] = c - 1;
            }
            return true;
        }

        /// <summary>Shuffles the list in place and returns it.</summary>
        public static IList<T> shuffle<T>(IList<T> list)
        {
            lock (random)
            {
                for (int i = list.Count - 1; i > 0; i--)
                {
                    int j = random.Next(i + 1);
                    T tmp = list[i];
                    list[i] = list[j];
                    list[j] = tmp;
                }
            }
            return list;
        }

        /// <summary>Returns a shuffled copy of the array.</summary>
        public static string[] shuffle(string[] array)
        {
            string[] copy = (string[])array.Clone();
            shuffle((IList<string>)copy);
            return copy;
        }

        /// <summary>
        /// Picks the address to connect to: the first IPv4 address, else the first IPv6 address that
        /// is not link-local, else the first one.
        /// </summary>
        public static IPAddress FindUsableIP(IPAddress[] addresses)
        {
            if (addresses == null || addresses.Length == 0)
            {
                throw new ArgumentException("No IP address to choose from");
            }
            foreach (IPAddress ip in addresses)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork) return ip;
            }
            foreach (IPAddress ip in addresses)
            {
                if (!ip.IsIPv6LinkLocal) return ip;
            }
            return addresses[0];
        }

        /// <summary>Drops the IPv6 link-local addresses, unless nothing else is left.</summary>
        public static void VerifyHostEntryIP(ref IPAddress[] addresses)
        {
            List<IPAddress> usable = new List<IPAddress>();
            foreach (IPAddress ip in addresses)
            {
                if (!ip.IsIPv6LinkLocal) usable.Add(ip);
            }
            if (usable.Count > 0) addresses = usable.ToArray();
        }

        public static string GetFqdnHostName(string host)
        {
            return Dns.GetHostEntry(host).HostName;
        }

        /// <summary>True when a TCP connection to host:port opens within PING_TIMEOUT_MS.</summary>
        public static bool PingHost(string host, int port)
        {
            try
            {
                using (System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient())
                {
                    IAsyncResult ar = client.BeginConnect(host, port, null, null);
                    if (!ar.AsyncWaitHandle.WaitOne(PING_TIMEOUT_MS)) return false;
                    client.EndConnect(ar);
                    return true;
                }
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled) logger.Debug("PingHost " + host + ":" + port + " failed: " + e.Message);
                return false;
            }
        }

        /// <summary>The first exception of type T in the chain of e and its inner exceptions, or null.</summary>
        public static T GetException<T>(Exception e) where T : Exception
        {
            for (Exception cur = e; cur != null; cur = cur.InnerException)
            {
                if (cur is T) return (T)cur;
            }
            return null;
        }

        /// <summary>Java's unsigned shift (value &gt;&gt;&gt; shift).</summary>
        public static long JavaTripleShiftLeft(long value, int shift)
        {
            return (long)((ulong)value >> shift);
        }

        public static string PadCharLeftToString(string s, int width, char pad)
        {
            return s.PadLeft(width, pad);
        }

        /// <summary>
        /// Logs a warning when the share of busy pool threads (worker or I/O) has reached
        /// minLevelPercent on repeatCount calls in a row; the count then starts again.
        /// </summary>
        public static void CheckAndLogThreadPoolLevels(int minLevelPercent, int repeatCount)
        {
            int maxWorker, maxIo, freeWorker, freeIo;
            ThreadPool.GetMaxThreads(out maxWorker, out maxIo);
            ThreadPool.GetAvailableThreads(out freeWorker, out freeIo);
            int busyWorker = (int)((maxWorker - freeWorker) * 100L / Math.Max(1, maxWorker));
            int busyIo = (int)((maxIo - freeIo) * 100L / Math.Max(1, maxIo));
            if (busyWorker < minLevelPercent && busyIo < minLevelPercent)
            {
                Interlocked.Exchange(ref threadPoolLowCount, 0);
                return;
            }
            if (Interlocked.Increment(ref threadPoolLowCount) >= repeatCount)
            {
                Interlocked.Exchange(ref threadPoolLowCount, 0);
                logger.Warn("Thread pool usage is high: worker threads " + busyWorker + "% busy (" + freeWorker + " of " + maxWorker
                    + " free), I/O threads " + busyIo + "% busy (" + freeIo + " of " + maxIo + " free)");
            }
        }
    }
}
