/*
 * Merges client-side ObjectGrid configurations into the server-side ones by name and returns the
 * server list itself, changed in place. Grids are matched through a hashtable of client
 * definitions keyed by getName; a matched grid first gets its custom properties merged with client
 * values winning, then its backing maps are matched by name within that grid and take merged
 * properties plus any set client TTL, TTL evictor type and near-cache flag, and last the grid's
 * transaction timeout and isolation are copied when set. Server grids or backing maps with no
 * client counterpart are left as they were, and client entries with no server counterpart are
 * ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using NLog;

using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Applies client-side grid configuration on top of the configuration received from the server.
    /// </summary>
    class ConfigurationOverride
    {
        static private ClientLogger LOGGER = ClientLogger.GetClientLogger("Client.Security", "ConfigurationOverride");

        /// <summary>
        /// Overrides the server-side grid configurations with the matching client-side configurations.
        /// </summary>
        public static IList<Object> overrideServerConfig(IList<Object> clientSideConfigurations,
                                       IList<Object> serverSideConfigurations)
        {
            LOGGER.Entry(
                delegate()
                {
                    return "overrideServerConfig {0} ";
                }, "Client Config: " + clientSideConfigurations, "Server Config: " + serverSideConfigurations);

            // Result points at the server list, and every override below is written through
            // setters on its elements, so the caller's server objects carry the changes too.
            IList<Object> result = serverSideConfigurations;
            
            Hashtable clientMap = null;
            Hashtable ogNameMap = null;

            // A null client list returns the server list untouched and skips all lookups.
            if (clientSideConfigurations == null)
            {
                result = serverSideConfigurations;
            }
            else
            {
                clientMap = new Hashtable();
                ogNameMap = new Hashtable();

                // Hashtable.Add throws on a duplicate or null key, so client grid names must be
                // unique and non-null.
                foreach (Object ogOj in clientSideConfigurations)
                {
                    IObjectGridConfiguration ogDefinition = (IObjectGridConfiguration)ogOj;
                    clientMap.Add(ogDefinition.getName(), ogDefinition);
                }

                // A non-null server list is required whenever a client list is given.
                foreach (Object ogOj in serverSideConfigurations)
                {
                     {
                        IObjectGridConfiguration serverSideOGCDefinition = (IObjectGridConfiguration)ogOj;
                        // The Hashtable indexer yields null for a missing name, which marks a
                        // server grid with no client override.
                        IObjectGridConfiguration clientSideOGCDefinition = (IObjectGridConfiguration)clientMap[serverSideOGCDefinition.getName()];
                        if (clientSideOGCDefinition != null)
                        {
                            LOGGER.Trace(delegate() { return "Overriding " + serverSideOGCDefinition.getName(); });
                            //override ogCustomProps
                            IDictionary<string, string> customProps = clientSideOGCDefinition.getCustomProperties();
                            // Copying the server properties first and then overwriting with client
                            // ones lets client values win per key: server {a=1, b=2} with client
                            // {b=3} gives {a=1, b=3}.
                            Dictionary<string, string> finalProps = new Dictionary<string, string>(serverSideOGCDefinition.getCustomProperties());

                            foreach (KeyValuePair<string, string> entry in customProps)
                            {
                                finalProps[entry.Key] = entry.Value;
                            }
                            serverSideOGCDefinition.setCustomProperties(finalProps);

                            /// start of BML override
                            IList serverSideBackingMaps = serverSideOGCDefinition.getBackingMapConfigurations();

                            // This map is created once per call and cleared for each matched grid,
                            // so only this grid's backing maps are looked up.
                            ogNameMap.Clear();
                            foreach (Object bmOj in serverSideBackingMaps)
                            {
                                IBackingMapConfiguration bmDefinition = (IBackingMapConfiguration)bmOj;
                                // Add throws if one server grid holds two backing maps with the
                                // same name.
                                ogNameMap.Add(bmDefinition.getName(), bmDefinition);
                            }

                            IList clientSideBackingMaps = clientSideOGCDefinition.getBackingMapConfigurations();

                            foreach (Object clientBMOj in clientSideBackingMaps)
                            {
                                IBackingMapConfiguration clientSideBMDef = (IBackingMapConfiguration)clientBMOj;
                                IBackingMapConfiguration serverSideBMDef = (IBackingMapConfiguration)ogNameMap[clientSideBMDef.getName()];
                                //there is a match
                                if (serverSideBMDef != null)
                                {
                                    IDictionary<string, string> clientProps = clientSideBMDef.getCustomProperties();
                                    IDictionary<string, string> serverProps = new Dictionary<string, string>(serverSideBMDef.getCustomProperties());

                                    foreach (KeyValuePair<string, string> entry in clientProps)
                                    {
                                        serverProps[entry.Key] = entry.Value;
                                    }
                                    serverSideBMDef.setCustomProperties(serverProps);

                                    // Zero counts as set, so a client TTL of 0 replaces the server
                                    // value; only negative values leave it alone.
                                    if (clientSideBMDef.getTimeToLive() >= 0) //-1 means unset.
                                    {
                                        serverSideBMDef.setTimeToLive(clientSideBMDef.getTimeToLive());
                                    }

                                    // A null client evictor type leaves the server's evictor type
                                    // in place.
                                    if (clientSideBMDef.getTtlEvictorType() != null) //default.
                                    {
                                        serverSideBMDef.setTtlEvictorType(clientSideBMDef.getTtlEvictorType());
                                    }

                                    //client not configure anything, nullable has no value in this case, otherwise, its value is true/false
                                    bool? clientNearCacheEnabled = clientSideBMDef.isNearCacheEnabled();
                                    if (clientNearCacheEnabled.HasValue)
                                    {
                                        serverSideBMDef.setNearCacheEnabled(clientSideBMDef.isNearCacheEnabled());
                                    }
                                }
                            }
                            /// end of BML override

                            int clientTimeout = clientSideOGCDefinition.getTxTimeout();

                            // As with TTL, any non-negative timeout, 0 included, overrides the
                            // server value; a negative one leaves it alone.
                            if (clientTimeout >= 0)
                            {
                                serverSideOGCDefinition.setTxTimeout(clientTimeout);
                            }

                            int clientIsolation = clientSideOGCDefinition.getTxIsolation();

                            // Isolation follows the same rule: any non-negative client value
                            // replaces the server's.
                            if (clientIsolation >= 0)
                            {
                                serverSideOGCDefinition.setTxIsolation(clientIsolation);
                            }
                        }
                        else
                        {
                            LOGGER.Debug<string>(delegate()
                            {
                                return "Not overriding {0}";
                            }, serverSideOGCDefinition.getName());
                        }
                    }
                }

                LOGGER.Debug(delegate()
                {
                    return "********* OVERRIDE CLIENT CONFIG **************";
                });

                LOGGER.Debug<string>(delegate()
                {
                    return "{0}";
                }, result.ToString());
            }

            // Reached on both branches, so entry and exit logging stay paired.
            LOGGER.Exit("overrideServerConfig");
            return result;
        }

        //used for testing, when calling code loses reference to actual list of configs.
        public static ObjectGridConfiguration overrideServerConfig(ObjectGridConfiguration clientSideConfigurations,
                                       ObjectGridConfiguration serverSideConfigurations)
        {
            // Each configuration goes in as a list of one.
            IList<Object> resultList = overrideServerConfig(new List<Object> { clientSideConfigurations }, new List<Object> { serverSideConfigurations });
            if (resultList != null)
            {
                // The element returned is the server configuration that was passed in, now
                // carrying the overrides, because the list overload hands back the server list.
                return (ObjectGridConfiguration)resultList[0];
            }

            return null;
        }

        private static bool isNullOrEmpty(String s)
        {
            // True for null or whitespace-only strings, since Trim reduces those to length 0.
            return s == null || s.Trim().Length == 0;
        }
    }
}
