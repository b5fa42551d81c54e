/*
 * Holds a list of host:port entries. When shuffling is requested, it reorders them so that entries
 * naming this machine come first, with each group in shuffled order. The static constructor starts
 * a background thread that fills a set with this machine's address strings and host names. Shuffle
 * sorts entries against that set and refills it on the spot if it is still empty. HasLocals
 * reports whether that sorting found any local entry, and ToString gives a comma-joined form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using IBM.Ws.Caching.Logging;
using System.Collections;

namespace IBM.Ws.Caching.Utils
{
    internal class HostPortHolder
    {
        private static readonly ClientLogger logger;

        private bool _shuffle;
        private String _hostAndPortsString;
        private object _lock = new object();
        /// <summary>
        /// Set only by Shuffle, so it stays false when shuffling is off.
        /// </summary>
        private bool hasLocals;
        /// <summary>
        /// Volatile because the HostPort getter reads it without taking _lock.
        /// </summary>
        private volatile string[] _hostColonPort;
        /// <summary>
        /// Read by Shuffle while the background thread may still be filling it. PopulateIpAddresses
        /// builds a separate set and swaps in the reference, so readers see either the old set or
        /// the complete new one.
        /// </summary>
        private static HashSet<string> ips;

        static HostPortHolder()
        {
            logger = ClientLogger.GetClientLogger("Common.Utils", "HostPortHolder");
            
            ips = new HashSet<string>();
            Thread thread = new Thread(new ThreadStart(PopulateIpAddresses));
            thread.Start();
        }

        public static HashSet<string> getIps()
        {
            return ips;
        }

        private static void PopulateIpAddresses()
        {
            if (logger.IsDebugEnabled)
                logger.Debug("PopulateIpAddresses: Try InetAddress lookup");
            try

            {
                String myself = Dns.GetHostName();
                IPAddress[] allips = Dns.GetHostAddresses(myself);
                XioDotNetUtils.VerifyHostEntryIP(ref allips);
                HashSet<string> ips = new HashSet<string>();
                for (int i = 0; i < allips.Length; i++)
                {
                    // An address whose reverse lookup gives an IPv6 link-local first address is
                    // skipped. For every other address, both the address text and the resolved
                    // host name count as local.
                    IPHostEntry entry = Dns.GetHostEntry(allips[i]);
                    if ( entry.AddressList.Length > 0 &&
                         entry.AddressList[0].IsIPv6LinkLocal)
                      continue;
                    
                    ips.Add(allips[i].ToString());
                    ips.Add(entry.HostName);                            
                }
                HostPortHolder.ips = ips;
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled)
                  logger.Debug("Error setting up address list, {0} {1}", e.GetType(), e.Message);
                // The local set declared in the try block is out of scope here, so this adds
                // "localhost" to the static set.
                ips.Add("localhost");
            }
        }

        public bool HasLocals
        {
            get { return hasLocals; }
        }

        public HostPortHolder(string hostAndPortsString, bool shuffle)
        {
            _shuffle = shuffle;
            // The lowercased original string is kept for ToString. The array is split from the
            // unlowercased string.
            _hostAndPortsString = hostAndPortsString.ToLower();
            if (shuffle)
            {
                _hostColonPort = Shuffle(XioDotNetUtils.splitAndTrim(hostAndPortsString));
            }
            else
            {
                _hostColonPort = XioDotNetUtils.splitAndTrim(hostAndPortsString);
            }
        }

        /// <summary>
        /// _hostAndPortsString stays null here, so ToString builds and caches the joined form on
        /// its first call.
        /// </summary>
        public HostPortHolder(string[] hostColonPort, bool shuffle)
        {
            _shuffle = shuffle;
            if (shuffle)
            {
                _hostColonPort = Shuffle(hostColonPort);
            }
            else
            {
                _hostColonPort = hostColonPort;
            }
        }

        public string[] HostPort
        {
            get { return _hostColonPort; }

            // Uses XioDotNetUtils.shuffle instead of the local-first Shuffle, so hasLocals is not
            // updated by this setter.
            set
            {
                lock (_lock)
                {
                    if (_shuffle)
                    {
                        _hostColonPort = XioDotNetUtils.shuffle(value);
                    }
                    else
                    {
                        _hostColonPort = value;
                    }
                }
            }
        }
        /// <summary>
        /// Entries are split into local and remote groups, and the result has the locals first. For
        /// example, with ips holding "myhost", the input ["far:1", "localhost:1", "myhost:1"] gives
        /// the two local entries in slots 0 and 1 and "far:1" in slot 2.
        /// </summary>
        private string[] Shuffle(string[] arr)
        {
            String[] ne = new String[arr.Length];

            IList<string> remote = new List<string>();
            IList<string> local = new List<string>();
            for (int i = 0; i < arr.Length; i++)
            {
                if (logger.IsDebugEnabled)
                  logger.Debug("HPH seeing if " + arr[i] + " contains something in " + ips);
                // Matches any entry that begins with "localhost", whatever port follows.
                if (arr[i].StartsWith("localhost"))
                {
                    if (logger.IsDebugEnabled)
                      logger.Debug("HPH we have a localhost " + arr[i]);
                    local.Add(arr[i]);
                }
                else if (ips.Count == 0)
                {
                    if (logger.IsDebugEnabled)
                      logger.Debug("HPH we have an empty IP list ... add to nonLocal, try IPS again " + arr[i]);
                    remote.Add(arr[i]);
                    // Runs the lookup synchronously on this thread, so later entries in the same
                    // call can be checked against a filled set.
                    PopulateIpAddresses();
                   
                }
                else
                {
                    
                    // The host is the text before the first ':', looked up in the set with the
                    // default case-sensitive string comparison.
                    String[] splitted = arr[i].Split(':');
                    String host = splitted[0];
                    if (ips.Contains(host))
                    {
                        if (logger.IsDebugEnabled)
                        {
                          logger.Debug("HPH we have a local " + arr[i]);
                        }
                        local.Add(arr[i]);
                    }
                    else
                    {
                      if (logger.IsDebugEnabled)
                        logger.Debug("HPH we have a remote " + arr[i]);
                      remote.Add(arr[i]);
                    }
                }
            }
            if (local.Count > 0)
            {
                hasLocals = true;
                XioDotNetUtils.shuffle(local);
                for (int l = 0; l < local.Count; l++)
                {
                    ne[l] = local[l];
                }
            }
            if (remote.Count > 0)
            {
                XioDotNetUtils.shuffle(remote);
                // Remote entries fill the slots after the locals, from index local.Count through
                // arr.Length - 1.
                for (int i = local.Count; i < arr.Length; i++)
                {
                    ne[i] = remote[i - local.Count];
                }
            }
            if (logger.IsDebugEnabled)
            {
              string k = "";
              for (int i = 0; i < ne.Length; i++)
                k += ne[i] + ";"; 
              
              logger.Debug("HPH  shuffle returning " + k);
            }

            return ne;
        }


        /// <summary>
        /// Joins the entries with "," on first use and caches the result. When the string
        /// constructor was used, the lowercased original string is returned instead, not the
        /// shuffled order.
        /// </summary>
        public override string ToString()
        {
            if (_hostAndPortsString == null)
            {
                _hostAndPortsString = _hostColonPort[0];
                for (int i = 1; i < _hostColonPort.Length; i++)
                {
                    _hostAndPortsString = _hostAndPortsString + "," + _hostColonPort[i];
                }
            }
            return _hostAndPortsString;
        }

    }
}
