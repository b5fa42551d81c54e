/*
 * Resolves client-side object grids for a connected client context. A grid the context already
 * holds is returned directly. Otherwise the grid's deployment is fetched from the catalog service
 * through the cluster's location service. Any chosen override configuration is merged onto the
 * server configuration. The grid is then created, given a remote message handler and a wrapping
 * transaction callback, and each of its maps is enabled with a remote loader, a map set name and,
 * where needed, a partition manager. The grid is then initialized and added to the context.
 * Per-cluster override lists are the shared instance state; the setter, put and get methods change
 * or read them under lock(this).
 */
using System;
using System.Collections;


namespace IBM.Ws.Caching.Xio
{
    using IBM.Ws.Caching.Logging;
    using NLog;
    using System.Collections.Generic;
    using ClientInfo = IBM.Ws.Caching.Client.ClientInfo;
    
    /// <summary>
    /// Subclasses must implement createClusteredObjectGrid. Grid creation in getObjectGrid goes
    /// through the configuration's getClusteredObjectGrid instead.
    /// </summary>
    internal abstract class ObjectGridManagerImpl
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "ObjectGridManagerImpl");

        
		/// <summary>
		/// Contains overrides for all objectgrid configurations
		/// The overrides are contained in a map keyed by the cluster name
		/// The value under each cluster key is a list of all the override configurations belonging to that cluster
		/// </summary>
		private IDictionary<string, IList<ObjectGridConfiguration>> ivOverrideOgConfigMap = null;

        public abstract ObjectGridImpl createClusteredObjectGrid(string domainName, string objectGridname, int partitionId, IMapSet mapSetConfig, bool isInternal);

        // Remote get OG deployment from catalog service
        internal ObjectGridDeployment getRemoteObjectGridDeployment(ILocationService locationService, string ogName)
        {
            logger.Entry(new LogMessageGenerator(() => "getRemoteObjectGridDeployment - {0}"), ogName);

            IReadOnlyCatalogService readOnlyCatalogSvc = null;
            ClientInfo clientInfo = new ClientInfo();
            ObjectGridDeployment deployment = null;
            try
            {
                // A fresh catalog service handle is requested on every call; with
                // XIOLocationServiceClient this is an Ask to the location actor.
                readOnlyCatalogSvc = locationService.getReadOnlyCatalogService();
                // A newly constructed ClientInfo is sent along with the grid name, and a null
                // reply is handled below.
                deployment = readOnlyCatalogSvc.getOgDeploymentForClient(ogName, clientInfo);
            }
            catch (System.Exception ex)
            {
                logger.Trace("Error in getRemoteObjectGridDeployment, {0} {1}", ex.GetType(), ex.Message);
                // throw; rethrows the original exception with its stack trace, so callers see the
                // catalog failure itself; here it is only traced.
                throw;
            }
            // A missing deployment becomes a GridException, so this method never returns null to
            // its callers.
            if (deployment == null)
            {
                logger.Trace("The catalog server did not contain an ObjectGridDeployment matching the name " + ogName);
                throw new IBM.VeltaNor.Caching.GridException("The catalog server did not contain an ObjectGridDeployment matching the name " + ogName);
            }

            logger.Exit(new LogMessageGenerator(() => "getRemoteObjectGridDeployment : {0}"), deployment);
            return deployment;
        }

        public ObjectGrid getObjectGrid(IBM.VeltaNor.Caching.IClientConnectionContext context, string objectGridName)
        {
            return getObjectGrid(context, objectGridName, false, null);
        }

        public ObjectGrid getObjectGrid(IBM.VeltaNor.Caching.IClientConnectionContext context, string objectGridName,
            ObjectGridConfiguration overrideOgConfig)
        {
            return getObjectGrid(context, objectGridName, false, overrideOgConfig);
        }

        public ObjectGrid getObjectGrid(IBM.VeltaNor.Caching.IClientConnectionContext icontext, string objectGridName, bool isInternal,
            ObjectGridConfiguration overrideOgConfig)
        {
            logger.Entry("getObjectGrid");

            // Arguments are checked before the cast and the lock, so a null argument raises
            // ArgumentException rather than NullReferenceException.
            if (icontext == null)
            {
                logger.Trace("The context argument must not be null.");
                throw new System.ArgumentException("The context argument must not be null.");
            }

            if (objectGridName == null)
            {
                logger.Trace("The objectGridName argument must not be null.");
                throw new System.ArgumentException("The objectGridName argument must not be null.");
            }

            // 188785 - check for disconnect
            ClientDomainContextImpl context = (ClientDomainContextImpl)icontext;
            // Client properties are read before the context lock is taken, and they are applied
            // only when a new grid is built below.
            IBM.Ws.Caching.Properties.ClientProperties clientProps = context.getClientProperties(objectGridName);
            // Locking the context makes the connected check, the cache lookup, the creation and
            // addObjectGrid one step, so concurrent calls for the same name on one context cannot
            // both build a grid.
            lock (context)
            {
                if (!context.isConnected())
                {
                    logger.Trace("The context argument must not be disconnected");
                    throw new System.ArgumentException("The context argument must not be disconnected");
                }

                // A grid the context already holds is returned as is; overrideOgConfig is then
                // ignored and no catalog call is made.
                ObjectGridImpl objectGrid = (ObjectGridImpl)context.getObjectGrid(objectGridName);
                System.Exception cause = null;
                ObjectGridConfigurationImpl effectiveOgConfig = null;

                if (objectGrid == null)
                {    // not found from connection
                    String clusterName = context.getClusterName();
                    ObjectGridDeploymentImpl deployment = null;
                    ObjectGridConfigurationImpl objectGridConfig = null;

                    // Override precedence is the explicit argument first, then the context's
                    // stored override for this name, then the first entry in this cluster's
                    // override list whose getName equals objectGridName. If none applies,
                    // objectGridConfig stays null and the server configuration is used unchanged.
                    if (overrideOgConfig != null)
                    {
                        objectGridConfig = (ObjectGridConfigurationImpl)overrideOgConfig;
                    }
                    else
                    {
                        // This reads the counterpart of the setOverrideConfigs call near the end
                        // of this method, which stores the effective configuration for this grid
                        // name.
                        ObjectGridConfiguration ogLevelOverride = context.getOverrideConfigs(objectGridName);
                        ObjectGridConfiguration discoveryOgLevelOverride = null;
                        IList<ObjectGridConfiguration> ogLevelOverrides = null;

                        if (ogLevelOverride != null)
                        {
                            objectGridConfig = (ObjectGridConfigurationImpl)ogLevelOverride;
                        }
                        else if (ivOverrideOgConfigMap != null)
                        {
                            // The list comes from setOverrideObjectGridConfigurations or
                            // putOverrideObjectGridConfigurations. A cluster with no entry leaves
                            // ogLevelOverrides null, so the loop is skipped.
                            ivOverrideOgConfigMap.TryGetValue(clusterName, out ogLevelOverrides);
                            if (ogLevelOverrides != null)
                                foreach (ObjectGridConfiguration cfg in ogLevelOverrides)
                                    if (cfg.getName().Equals(objectGridName))
                                    {
                                        discoveryOgLevelOverride = cfg;
                                        // break keeps the first match: with two configurations
                                        // named "grid1" in one cluster list, the earlier one wins.
                                        break;
                                    }

                            // If nothing matched, this is null; casting null succeeds and means no
                            // override.
                            objectGridConfig = (ObjectGridConfigurationImpl)discoveryOgLevelOverride;
                        }
                    }

                        {
                            // Remote get OG Deployment either from catalog server
                            ILocationService locationService = LocationServiceFactory.getRemoteLocationService(clusterName);
                            // A failure here propagates unwrapped, because the try below covers
                            // only the code after the deployment has been obtained.
                            deployment = (ObjectGridDeploymentImpl)getRemoteObjectGridDeployment(locationService, objectGridName);

                            if (deployment != null)
                            {
                                try
                                {
                                    ClusterStore.instance().getObjectGridRouteInfo(clusterName, objectGridName);
                                    // The effective configuration starts as the server's
                                    // configuration carried in the deployment.
                                    effectiveOgConfig = (ObjectGridConfigurationImpl)deployment.getObjectGridConfiguration();
                                    if (objectGridConfig != null)
                                    {
                                        // The override is merged onto the server configuration and
                                        // the result is written back into the deployment, so later
                                        // users of deployment, such as the message handler created
                                        // below, get the merged settings.
                                        effectiveOgConfig = (ObjectGridConfigurationImpl)ConfigurationOverride.overrideServerConfig((ObjectGridConfiguration)objectGridConfig, (ObjectGridConfiguration)effectiveOgConfig);
                                        deployment.setObjectGridConfiguration(effectiveOgConfig);
                                    }

                                    // The grid is created for this cluster with the caller's
                                    // isInternal flag and the context's transport type.
                                    objectGrid = effectiveOgConfig.getClusteredObjectGrid(this, false, null, 0, clusterName,
                                        isInternal, context.getTransportType());
                                }
                                catch (System.Exception ex)
                                {
                                    cause = ex;
                                    logger.Debug(new LogMessageGenerator(() => "unexpected error, {0} {1}"), ex.GetType(), ex.Message);
                                    // Any creation failure is rethrown as GridException with the
                                    // same message and the original as its inner exception.
                                    throw new IBM.VeltaNor.Caching.GridException(ex.Message, ex);
                                }
                            }
                        }

                    // Setup order matters: client properties, then the message handler and
                    // transaction callback, then map enabling, then the security configuration,
                    // and initialize last.
                    if (objectGrid != null)
                    {
                        try
                        {
                            objectGrid.setClientConfig(clientProps);

                            // 201599 - security
                            ClientSecurityContext clientSecCtx = context.getClientSecurityContext();

                            // Use CM2 code path
                            ClientCoreMessageHandler ccmh = new XIOClientCoreMessageHandler(objectGrid, deployment, clientSecCtx);
                            // The existing callback is read before it is replaced, so the remote
                            // callback built next can wrap it.
                            TransactionCallback transactionCallback = objectGrid.getTransactionCallback();
                            // A retry count of 0 is handed to the remote callback.
                            short ogtxRetries = 0;
                            TransactionCallback remoteTransactionCallback = new RemoteTransactionCallbackImpl(objectGrid,
                                    transactionCallback, ogtxRetries, clientSecCtx, ccmh);
                            // 201599 - security
                            objectGrid.setTransactionCallback(remoteTransactionCallback);

                            // Loop to enableClientBaseMap
                            // 277148 - Get maps RIGHT away
                            IList<String> allMapNames = objectGrid.getListOfAllMapNames();
                            // Every named map must resolve. A null map aborts with
                            // InvalidOperationException, which the catch below rewraps as
                            // GridException.
                            foreach (String mapName in allMapNames)
                            {
                                BaseMap baseMap = objectGrid.getBaseMap(mapName);
                                if (baseMap == null)
                                {
                                    throw new System.InvalidOperationException("Could not load map: " + mapName);
                                }
                                else
                                {
                                    enableClientBaseMap(deployment, baseMap);
                                }
                            }

                            // Template maps receive the same remote loader, map set and
                            // partitioning setup as concrete maps.
                            IList<String> templateMapNames = objectGrid.getTemplateMapNames();
                            foreach (String templateMapName in templateMapNames)
                            {
                                BaseMap baseMap = (BaseMap)objectGrid.getTemplateMap(templateMapName);
                                if (baseMap == null)
                                {
                                    throw new System.InvalidOperationException("Could not load map: " + templateMapName);
                                }
                                else
                                {
                                    enableClientBaseMap(deployment, baseMap);
                                }
                            }

                            // should be after the enableMap so that the ClientCacheLoader won't be overwritten
                            objectGrid.setClientSecurityConfiguration(context.getClientSecurityConfiguration());

                            // start the OG, post process of OG (setting maps, plugins...etc...) will be done here
                            objectGrid.initialize();
                        }
                        catch (System.Exception ex)
                        {
                            // Failures from map enabling, security setup or initialize all surface
                            // as GridException carrying the original as the inner exception.
                            cause = ex;
                            logger.Debug(new LogMessageGenerator(() => "unexpected error, {0} {1}"), ex.GetType(), ex.Message);
                            throw new IBM.VeltaNor.Caching.GridException(ex.Message, ex);
                        }
                    }
                    else
                    {
                        // Reached only when no grid was created; cause is passed as the inner
                        // exception.
                        throw new IBM.VeltaNor.Caching.GridException("ObjectGrid [" + objectGridName + "] not found.", cause);
                    }

                    // Save the config in the context to support reconnect
                    context.setOverrideConfigs(objectGridName, effectiveOgConfig);

                    // 200917 - top-level ObjectGrid that are connected to remote JVM/Server
                    context.addObjectGrid(objectGrid);
                }

                // Reached either with the grid the context already held or with a new grid, which
                // has been initialized, saved with its effective configuration and added to the
                // context.
                logger.Exit("getObjectGrid");
                return objectGrid;
            } // 188785
        }

        /// <summary>
        /// Points a map at the remote side. The method installs a remote loader, derives the name
        /// used to find the map's map set, records that map set's name, and adds a partition
        /// manager when the map set is partitioned or uses placement strategy 1.
        /// </summary>
        public void enableClientBaseMap(ObjectGridDeployment ogDeployment, BaseMap baseMap)
        {
            string mapName = baseMap.getName();
            // Each enabled map gets a new RemoteCacheLoader, replacing any loader set earlier.
            baseMap.setLoader(new RemoteCacheLoader());

			string prefix = null;
			string systemMapName = null;

			// Check WriteBehind prefixes
			int startIndex;
			// Prefixes are tried in this order, and IndexOf finds them anywhere in the name. The
			// first match wins, so a name containing both a write-behind prefix and the system
			// prefix is treated as write-behind.
			if ((startIndex = mapName.IndexOf(Constants.WRITE_BEHIND_QUEUE_MAP_PREFIX1)) != -1)
			{
				prefix = Constants.WRITE_BEHIND_QUEUE_MAP_PREFIX1;
			}
			else if ((startIndex = mapName.IndexOf(Constants.WRITE_BEHIND_QUEUE_MAP_PREFIX2)) != -1)
			{
				prefix = Constants.WRITE_BEHIND_QUEUE_MAP_PREFIX2;
			}
			else if ((startIndex = mapName.IndexOf(WriteBehindLoaderConstants.WRITE_BEHIND_FAILED_UPDATES_MAP_PREFIX)) != -1)
			{
				prefix = WriteBehindLoaderConstants.WRITE_BEHIND_FAILED_UPDATES_MAP_PREFIX;
			}
			else if ((startIndex = mapName.IndexOf(Constants.SYSTEM_MAP_PREFIX)) != -1)
			{
				// For a system map, the text after the system prefix is what gets passed to
				// getMapSet; a name that is the prefix followed by "orders" looks up "orders".
				systemMapName = mapName.Substring(startIndex + Constants.SYSTEM_MAP_PREFIX.Length);
			}

			// A write-behind name is cut to the text after its prefix: the prefix followed by
			// "accounts" becomes "accounts". That stripped name is used for the lookups below and
			// in the error message.
			if (prefix != null)
			{
				// Strip off the prefix to get to the mapset id
				mapName = mapName.Substring(startIndex + prefix.Length);
			}
            IMapSet mapSet;
			// The lookup is chosen in this order: system maps by their stripped name, then dynamic
			// maps, then ordinary maps by name.
			if (systemMapName != null)
			{
				// Map is a system map and must look up map set using the system map name to ensure it is in the correct mapset
				mapSet = ogDeployment.getMapSet(systemMapName);
			}
			else if (baseMap.isDynamic())
			{
				mapSet = (ogDeployment as ObjectGridDeploymentImpl).getMapSetForDynamicMap(mapName);
			}
			else
			{
				mapSet = (ogDeployment as ObjectGridDeploymentImpl).getMapSetForMap(mapName);
			}
			// A map with no map set stops enabling with a GridException naming the map and the
			// grid.
			if (mapSet == null)
			{
				throw new IBM.VeltaNor.Caching.GridException("A mapSet was not found for map " + mapName + " in ObjectGridDeployment " + ogDeployment.getObjectGridName());
			}
            
			baseMap.setMapSetName(mapSet.getName());

            int numberPartitions = mapSet.getNumberOfPartitions();
            byte placementType = mapSet.getPlacementStrategy();

            // A map set with one partition and placement strategy 0 gets no partition manager. One
            // partition with placement strategy 1, or any count above 1, gets one.
            if ((numberPartitions > 1) || (placementType == 1))
            {
                baseMap.setPartitionManager(new PartitionManagerImpl(baseMap, numberPartitions, placementType));
            }
        } // enableClientBaseMap

        /*===========================================================================
        * Methods:   setOverrideObjectGridConfigurations, putOverrideObjectGridConfigurations
        *           
        * Description:
        *
        *   These methods supply cluster based override configurations
        *   to the ObjectGridManager.  setOverrideObjectGridConfigurations replaces the
        *   whole override map; putOverrideObjectGridConfigurations adds or replaces
        *   the override list of a single cluster.
        *
        * Input:    OverrideConfigurations: 
        *   
        *   The overrides are contained in a map keyed by the cluster name.
        *   Each cluster key contains a list of ObjectGridConfigurations.
        *
        *===========================================================================
        */
        public void setOverrideObjectGridConfigurations(IDictionary<string, IList<ObjectGridConfiguration>> overrideMap)
        {
            // The caller's dictionary itself is stored, not a copy. Passing null clears all
            // cluster overrides, so getObjectGrid skips the per-cluster lookup.
            lock (this)
            {
                ivOverrideOgConfigMap = overrideMap;
            }
        }

        public void putOverrideObjectGridConfigurations(String clusterName, IList<ObjectGridConfiguration> objectGridConfigList)
        {
            lock (this)
            {
                // Validation runs before anything is changed, so a rejected call leaves the map as
                // it was.
                if (clusterName == null)
                {
                    throw new System.ArgumentException("domainName/clusterName cannot be null");
                }
                if (objectGridConfigList == null)
                {
                    throw new System.ArgumentException("objectGridConfigList cannot be null");
                }

                // The map is created on first use, so put works even if set was never called or
                // was called with null.
                if (ivOverrideOgConfigMap == null)
                {
                    ivOverrideOgConfigMap = new Dictionary<string, IList<ObjectGridConfiguration>>();
                }
                // Indexer assignment replaces any earlier list for this cluster rather than
                // appending to it.
                ivOverrideOgConfigMap[clusterName] = objectGridConfigList;
            }
        }
        public IDictionary<string, IList<ObjectGridConfiguration>> getOverrideObjectGridConfigurations()
        {
            lock (this)
            {
                // Returns the stored dictionary itself, so changes made through it are seen by
                // later getObjectGrid calls.
                return ivOverrideOgConfigMap;
            }
        }
    } // ObjectGridManagerImpl
} // namespace IBM.Ws.Caching.Xio
