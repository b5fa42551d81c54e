/*
 * Watches a client properties file on a background thread and applies one setting,
 * requestRetryTimeout, when the file changes. MonitorClientProperties splits the path and starts a
 * BackgroundWorker whose handler unpacks a five-entry argument list and passes it to
 * startMonitoring, which keeps a FileSystemWatcher alive. Each change event rereads the file with
 * ReReadFile, compares it with the startup property map that every event shares, updates the
 * ClientProperties object and raises rrthandler. Other changed or removed keys are only logged.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using IBM.Ws.Caching.Logging;
using System.IO;


namespace IBM.Ws.Caching.Properties
{
    class DynamicClientConfiguration
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger
                                                           ("Client.Properties"
                                                           , "DynamicClientConfiguration"
                                                           );

        /// <summary>
        /// Reassigned on every MonitorClientProperties call, so it refers only to the most recently
        /// started worker.
        /// </summary>
        private static System.ComponentModel.BackgroundWorker worker;

        public delegate void RequestRetryTimeoutHandler(ClientProperties prop);
        /// <summary>
        /// Raised after RequestRetryTimeout has been assigned, and handlers receive that same
        /// ClientProperties instance.
        /// </summary>
        public static event RequestRetryTimeoutHandler rrthandler;

        public static void MonitorClientProperties (string propPath, ClientProperties clientProp)
        {
            // Splits at the last backslash, for example C:\conf\client.properties gives the
            // directory C:\conf and the filter client.properties. A path with no backslash makes
            // LastIndexOf return -1, and Substring throws.
            String path = propPath.Substring(0, propPath.LastIndexOf('\\'));
            String filter = propPath.Substring(propPath.LastIndexOf('\\') + 1);
            if (logger.IsDebugEnabled)
            {
                logger.Debug("The Client properties file currently being used is: " + path
                + '\\' + filter);
            }
            worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(bw_StartWork);

            // The order of these entries is the contract with bw_StartWork, which reads them back
            // by index 0 to 4.
            IList<Object> Args = new List<Object>();
            Args.Add (path);
            Args.Add (filter);
            Args.Add (false);
            Args.Add (clientProp.propertyMap);
            Args.Add (clientProp);
            worker.RunWorkerAsync(Args);
        }

        public static void bw_StartWork(Object sender, DoWorkEventArgs e)
        {
            // Expects the List<Object> built by MonitorClientProperties, in the order path,
            // filter, subdirectory flag, property map, ClientProperties.
            IList<Object> genArgs = e.Argument as List<Object>;
			String f_path = genArgs[0] as String;
            String f_filter = genArgs[1] as String;
            String f_subdirs = genArgs[2] as String;
            IDictionary<String, String> f_initial = genArgs[3] as Dictionary<String, String>;
            Object fprop = genArgs[4] as Object;
            startMonitoring(f_path, f_filter, Convert.ToBoolean(f_subdirs), f_initial, (ClientProperties)fprop);
        }

        public static void startMonitoring(string path, string filter, bool includeSubDirs,
                        IDictionary<String, String> initProp, ClientProperties prop)
        {
            using (FileSystemWatcher fswatcher = new FileSystemWatcher())
            {
                fswatcher.Path = path;
			    fswatcher.Filter = filter;
                // The lambda captures initProp and prop, so every change event compares against
                // and updates the same startup map and properties object.
                fswatcher.Changed += new FileSystemEventHandler((s, e)
                                                => FileModified(s, e, initProp, prop));
			    fswatcher.Error += new ErrorEventHandler(FileError);
                fswatcher.IncludeSubdirectories = includeSubDirs;
                fswatcher.EnableRaisingEvents = true;
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Listening for events in the loaded client property file");
                }
                // Blocks this worker thread indefinitely so the using block, and with it the
                // watcher, stays alive.
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite); 
            }
        }

        public static void FileModified(Object o, FileSystemEventArgs e,
                        IDictionary<String, String> iProp, ClientProperties prop)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Event Fired and File {0} has been {1}", e.FullPath, e.ChangeType);
            }
            // Pauses this event callback for two seconds before the file is read.
            System.Threading.Thread.Sleep(2000);
            IDictionary<String, String> nprop;
            try
            {
                // Only IOException is caught here; in that case the event is dropped after logging
                // and nothing is compared.
                nprop = ReReadFile(e.FullPath);
            }
            catch (IOException e2)
            {
                logger.Error("Error while reading Client properties file: " + e2.Message);
                return;
            }
            IDictionary<String, String> diffProp = new Dictionary<String, String>();
            // Only keys loaded at startup are compared, so a key added to the file later is
            // ignored. Values are compared against the startup map, which only records an applied
            // requestRetryTimeout, so another changed value keeps showing as different on every
            // later event.
            foreach (String key in iProp.Keys)
            {
                // A key present at startup but missing from the reread file is logged and left
                // unchanged.
                if (nprop.Keys.Contains(key))
                {
                    if (!iProp[key].Equals(nprop[key]))
                    {
                        diffProp.Add(key, nprop[key]);
                    }
                }
                else 
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Property {0} cannot be dynamically removed at this time.", key);
                    }
                }
            }
            if (logger.IsDebugEnabled)
            {
                foreach (KeyValuePair<String, String> pair in diffProp)
                {
                    logger.Debug("Changed value list, Key: {0}, Value: {1}", pair.Key, pair.Value);
                }
            }
            try
            {
                Boolean containsKey = diffProp.ContainsKey("requestRetryTimeout");
                if (containsKey)
                {
                    // The conversion runs before the startup map is updated, so a non-numeric
                    // value throws, is caught below, and is not recorded. The same value will
                    // still show as changed on the next event.
                    int i = Convert.ToInt32(diffProp["requestRetryTimeout"]);
                    iProp["requestRetryTimeout"] = diffProp["requestRetryTimeout"];
                    // Both branches apply the timeout and raise the event; the second only adds a
                    // log line saying the other changed keys were ignored.
                    if (diffProp.Count == 1)
                    {
                        prop.RequestRetryTimeout = i;
                        if (rrthandler != null)
	                    {
	                        rrthandler(prop);	
	                    }
                    }
                    else
                    {
                        prop.RequestRetryTimeout = i;
                        if (rrthandler != null)
	                    {
	                        rrthandler(prop);	
	                    }
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Only requestRetryTimout is dynamically modifiable at this time.");
                        }
                    }
                }
                else
                {
                    if (logger.IsDebugEnabled)
                    {
                        foreach (KeyValuePair<String, String> pair in diffProp)
                        {
                            logger.Debug("The Property {0} is not dynamically modifiable at this time",
                                                                                        pair.Key);
                        }
                    }
                }
                nprop.Clear();
                diffProp.Clear();
            }
            catch (Exception e1)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Error during Dynamic client configuration requestRetryTimeout() parsing - {0}. {1}", e1.GetType(), e1.Message);
                }
            }
        }

        /// <summary>
        /// Only logs the watcher error; the watcher itself is not restarted.
        /// </summary>
        public static void FileError(Object o, ErrorEventArgs e)
        {
            logger.Error ("Error while monitoring Client properties file: "
                                        + e.GetException().Message);
        }

        public static IDictionary<String, String> ReReadFile (String rfile)
        {
            IDictionary<String, String> newProp = new Dictionary<String, String>();
            foreach (String line in File.ReadAllLines(rfile))
            {
                // A line is used only if it has an equals sign and no # anywhere, so a value
                // containing # is skipped along with comment lines.
                if (line.Contains("=") && (! line.Contains("#")))
                {
                    // Splits at the first equals sign, so "a = b=c" yields key a and value b=c.
                    int i = line.IndexOf('=');
                    String key = line.Substring(0, i).Trim();
                    String val = line.Substring(i + 1).Trim();
                    // Indexer assignment means a key repeated in the file keeps its last value
                    // instead of throwing.
                    newProp[key] = val;
                }
            }
            return newProp;
        }

    }

}
