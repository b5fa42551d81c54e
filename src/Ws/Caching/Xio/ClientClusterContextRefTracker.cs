using System.Collections.Generic;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>Counts the open client domain contexts of each catalog domain in this process.</summary>
    internal static class ClientClusterContextRefTracker
    {
        private static readonly Dictionary<string, int> counts = new Dictionary<string, int>();

        public static int incrementDomainRefCount(string domainName)
        {
            lock (counts)
            {
                int c;
                counts.TryGetValue(domainName, out c);
                counts[domainName] = ++c;
                return c;
            }
        }

        /// <summary>Returns the remaining count; a domain whose count reaches 0 is forgotten.</summary>
        public static int decrementDomainRefCount(string domainName)
        {
            lock (counts)
            {
                int c;
                if (!counts.TryGetValue(domainName, out c)) return 0;
                if (--c <= 0) counts.Remove(domainName);
                else counts[domainName] = c;
                return c;
            }
        }
    }
}
