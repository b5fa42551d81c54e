using IBM.VeltaNor.Caching;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Security;
using IBM.Ws.Caching.Transport;
using IBM.Ws.Caching.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Provides a set of configurable properties for a ObjectGrid.
    /// </summary>
    internal sealed class ObjectGridConfigurationImpl : IObjectGridConfiguration, ObjectGridConfiguration, ICompatibleConfig
    {
        /// <summary>
        /// One logger is shared by all instances and by the static configureBackingMap and
        /// validateTxIsolation.
        /// </summary>
        private static readonly ClientLogger logger =
          ClientLogger.GetClientLogger("Client.Xio.Config", "ObjectGridConfigurationImpl");

        /// <summary>
        /// Lock strategy codes compared against a map configuration's ivLockStrategy in
        /// configureBackingMap. Any other code leaves the map's lock strategy as it was.
        /// </summary>
        private const int LockStrategyNone = 50;
        private const int LockStrategyPessimistic = 52;

        /// <summary>
        /// Stays null until set. getClusteredObjectGrid refuses to build a grid while it is null.
        /// </summary>
        private string ivObjectGridname = null;
        /// <summary>
        /// Keeps backing map configurations in insertion order, which is the order
        /// completeInitialization defines the maps in. addBackingMapConfiguration and
        /// removeBackingMapConfiguration keep it in step with backingMapMap.
        /// </summary>
        private IList<IBackingMapConfigurationBase> listOfBMs;
        private IList<Plugin> listOfPlugins = new List<Plugin>();

        public bool _isInternal = false;

        /// <summary>
        /// -1 means not set, and ToString then prints "no value specified".
        /// </summary>
        private int ivPermissionCheckPeriod = -1;
        private int ivAuthorizationMechanism = -1;

        private IDictionary<string, IMapSet> mapSetMap = new Dictionary<string, IMapSet>();
        private IList<IMapSet> mapSetList;

        /// <summary>
        /// -1 means not set, so completeInitialization leaves the grid's own transaction timeout
        /// alone.
        /// </summary>
        private int ivTxTimeout = -1;
        private bool ivSecurityEnabled = false;

        /// <summary>
        /// Name index over the same entries as listOfBMs. It is used for duplicate checks and
        /// lookups by name.
        /// </summary>
        private IDictionary<string, IBackingMapConfigurationBase> backingMapMap;

        private bool isClientConfiguration = false;

        /// <summary>
        /// -1 means not set.
        /// </summary>
        int ivAccessByCreatorOnlyMode = -1;

        /// <summary>
        /// This Metadata enum indicates where the configuration came from so that XSValidator can
        /// decide whether or not applications are allowed to write to specified configuration options.
        /// Application code is not allowed to write to System configurations.
        /// </summary>
        private ConfigMetadata configMetadata = ConfigMetadata.DEFAULT;

        private IDictionary<object, object> entityConfigMap;
        /// <summary>
        /// Stays null until setCustomProperties is called. ToString skips the section when it is
        /// null or empty.
        /// </summary>
        private IDictionary<string, string> customProperties = null;
        /// <summary>
        /// Transaction Isolation applied to all ObjectMaps involved in transaction.
        /// This is an IBM specific extension and is not part of the Java GridSession
        /// interface.
        /// </summary>
        private int ivTxIsolation = 0; // 0 means not set

        /// <summary>
        /// The default constructor.
        /// </summary>
        public ObjectGridConfigurationImpl() : this(null)
        {

        }

        /// <summary>
        /// The constructor taking the name of the ObjectGrid as an argument.
        /// </summary>
        /// <param name="objectGridname"></param> the name of the ObjectGrid.
        public ObjectGridConfigurationImpl(string objectGridname)
        {
            ivObjectGridname = objectGridname;

            /**
             * Create the collection to save all BackingMapConfiguration.
             */
            listOfBMs = new List<IBackingMapConfigurationBase>();
            backingMapMap = new Dictionary<string, IBackingMapConfigurationBase>();

            // Every configuration starts with these system maps. Adding a user map with one of
            // these names therefore throws the duplicate-name GridException.
            string[] mapList = { "IBM_SYSTEM_ENTITYMETADATA_LOOKUP",
                                 "IBM_SYSTEM_ENTITYMETADATA_CACHE",
                                 "IBM_SYSTEM_ENTITYMETADATA_ID_CACHE" };

            for (int i = 0, l = mapList.Length; i < l; i++)
            {
                IBackingMapConfiguration map = InternalConfigFactory.createBackingMapConfiguration(mapList[i], true);
                if (mapList[i].Equals("IBM_SYSTEM_ENTITYMETADATA_LOOKUP"))
                {
                    // Only the lookup map gets the pessimistic code. The other system maps keep
                    // whatever lock strategy the factory gives them.
                    map.setLockStrategy(LockStrategyPessimistic);
                }
                // Marks the map as a system map so application code may not write its options.
                // Cascading is not needed because the map is fresh.
                map.setConfigMetadata(ConfigMetadata.SYSTEM, false); // don't cascade - it's already set
                addBackingMapConfiguration(map);
            }

            // Added after the loop, without a lock strategy override.
            IBackingMapConfiguration map2 = InternalConfigFactory.createBackingMapConfiguration("IBM_SYSTEM_CLASS_DESCRIPTORS_CACHE", true);
            map2.setConfigMetadata(ConfigMetadata.SYSTEM, false);
            addBackingMapConfiguration(map2);
        }


        /// <summary>
        ///  Set the name of the ObjectGrid.
        /// </summary>
        /// <param name="objectGridname"></param> the name of the ObjectGrid.
        public void setName(string objectGridname)
        {
            ivObjectGridname = objectGridname;
        }

        /// <summary>
        /// Get the name of the ObjectGrid.
        /// </summary>
        /// <returns></returns> returns the name of the ObjectGrid.
        public string getName()
        {
            return ivObjectGridname;
        }

        public ConfigMetadata getConfigMetadata()
        {
            return configMetadata;
        }

        public void setConfigMetadata(ConfigMetadata configMetadata, bool applyToChildren)
        {
            // The check runs before the assignment, so configMetadata is never left null.
            if (configMetadata == null)
            {
                throw new NullReferenceException("ConfigMetadata must not be null");
            }
            this.configMetadata = configMetadata;
            // When cascading, each child is cast to BackingMapConfigurationImpl. A child of
            // another type throws InvalidCastException after this object's metadata has already
            // changed.
            if (applyToChildren)
            {
                // Back maps
                foreach (IBackingMapConfigurationBase backingMapConfig in listOfBMs)
                {
                    ((BackingMapConfigurationImpl)backingMapConfig).setConfigMetadata(configMetadata, true);
                }
                foreach (IBackingMapConfigurationBase backingMapConfig in backingMapMap.Values)
                {
                    ((BackingMapConfigurationImpl)backingMapConfig).setConfigMetadata(configMetadata, true);
                }
            }
        }

        /// <summary>
        /// Add a BackingMapConfiguration to this ObjectGridConfiguration.
        /// </summary>
        /// <param name="backingMapConfiguration"></param> the backingMapConfiguration need to be added.
        public void addBackingMapConfiguration(IBackingMapConfigurationBase backingMapConfiguration)
        {
            // The cast runs before the duplicate check, so a configuration of the wrong type
            // throws InvalidCastException and nothing is added.
            IBackingMapConfiguration backingMapConfigImpl = (IBackingMapConfiguration)backingMapConfiguration;
            IBackingMapConfigurationBase existingBackingMap = null;
            // Names are matched with the dictionary's default string comparer, so "A" and "a" are
            // different maps. A null name throws from the dictionary.
            if (!backingMapMap.TryGetValue(backingMapConfiguration.getName(), out existingBackingMap))
            {
                // The parent link is set only on a successful add. A rejected duplicate keeps its
                // previous parent.
                backingMapConfigImpl.setParentObjectGridConfig(this);
                listOfBMs.Add(backingMapConfiguration);
                backingMapMap[backingMapConfiguration.getName()] = backingMapConfiguration;
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("addBackingMapConfiguration: BackingMapConfiguration '{0}' is added to ObjectGridConfiguration '{1}",
                                 backingMapConfiguration.getName(), ivObjectGridname);
                }
            }
            else
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("addBackingMapConfiguration: BackingMapConfiguration '{0}' already exists in ObjectGridConfiguration '{1}",
                                 backingMapConfiguration.getName(), ivObjectGridname);
                }
                // CWOBJ2404=The "{0}" BackingMapConfiguration already exists in the "{1}" ObjectGridConfiguration.
                throw new GridException("The \"" + backingMapConfiguration.getName() + "\" BackingMapConfiguration already exists" +
                                        " in the \"" + ivObjectGridname + "\" ObjectGridConfiguration.");
            }
        }

        /// <summary>
        /// Remove a BackingMapConfiguration from this ObjectGridConfiguration.
        /// </summary>
        /// <returns></returns> the removed BackingMapConfiguration.
        public IBackingMapConfigurationBase removeBackingMapConfiguration(string backingMapConfigName)
        {
            IBackingMapConfigurationBase removedBackingMapConfig = null;

            // Linear scan in list order. Returns null when no map has the name. A null name throws
            // NullReferenceException at Equals.
            for (int i = 0; i < listOfBMs.Count; i++)
            {
                IBackingMapConfigurationBase entityObj = listOfBMs[i];

                if (backingMapConfigName.Equals(entityObj.getName()))
                {
                    removedBackingMapConfig = entityObj;

                    IBackingMapConfiguration backingMapConfigImpl = (IBackingMapConfiguration)removedBackingMapConfig;
                    listOfBMs.RemoveAt(i);
                    backingMapMap.Remove(entityObj.getName());
                    // Detaches the removed configuration so it can be added to another grid
                    // configuration.
                    backingMapConfigImpl.setParentObjectGridConfig(null);

                    return removedBackingMapConfig;
                }
            }
            return removedBackingMapConfig;
        }

        /// <summary>
        /// This method will return a list of BackingMapConfiguration, which was
        /// built by calling addBackingMapConfiguration API.
        /// </summary>
        /// <returns></returns> the list of BackingMapConfiguration.
        public IList getBackingMapConfigurations()
        {
            // Returns the live internal list, not a copy.
            return (IList)listOfBMs;
        }

        /// <summary>
        /// This method will return a list of BackingMapConfiguration, which was
        /// built by calling addBackingMapConfiguration API.
        /// </summary>
        /// <returns></returns> the list of non-template BackingMapConfiguration.
        public IList<IBackingMapConfigurationBase> getNonTemplateBackingMapConfigurations()
        {
            // Builds a new list on each call, keeping the insertion order of listOfBMs.
            IList<IBackingMapConfigurationBase> nonTemplateBackingMapConfigs = new List<IBackingMapConfigurationBase>();
            for (int i = 0; i < listOfBMs.Count; i++)
            {
                IBackingMapConfigurationBase backingMapConfig = listOfBMs[i];
                if (((IBackingMapConfiguration)backingMapConfig).isTemplate() == false)
                {
                    nonTemplateBackingMapConfigs.Add(backingMapConfig);
                }
            }
            return nonTemplateBackingMapConfigs;
        }


        public IBackingMapConfigurationBase getBackingMapConfiguration(string backingMapConfigName)
        {
            IBackingMapConfigurationBase backingMapConfig = null;
            // Returns null when the name is unknown.
            backingMapMap.TryGetValue(backingMapConfigName, out backingMapConfig);
            return backingMapConfig;
        }

        /// <summary>
        /// This method will add a list of BackingMapConfigurations to this
        /// ObjectGridConfiguration.
        /// </summary>
        /// <param name="backingMapConfigList"></param>
        public void setBackingMapConfigurations(IList backingMapConfigList)
        {
            // Clearing also drops the system maps added by the constructor. They survive only if
            // the new list contains them. A duplicate in the list throws partway through and
            // leaves the earlier entries added.
            this.listOfBMs.Clear();
            this.backingMapMap.Clear();

            for (int i = 0; i < backingMapConfigList.Count; i++)
            {
                IBackingMapConfiguration bm = (IBackingMapConfiguration)backingMapConfigList[i];
                this.addBackingMapConfiguration(bm);
            }
        }
        /// <summary>
        /// This method will add a plugin to this ObjectGridConfiguration.
        /// </summary>
        /// <param name="plugin"></param>
        public void addPlugin(Plugin plugin)
        {
            // Just add to the list
            listOfPlugins.Add(plugin);
        }

        /// <summary>
        /// This method will add a list of Plugins to this
        /// ObjectGridConfiguration.
        /// </summary>
        /// <param name="pluginList"></param>
        public void setPlugins(IList<Plugin> pluginList)
        {
            listOfPlugins.Clear();
            // The count is read once at the start of the loop.
            for (int i = 0, l = pluginList.Count; i < l; i++)
            {
                Plugin plugin = (Plugin)pluginList[i];
                try
                {
                    this.addPlugin(plugin);
                }
                catch (InvalidCastException icex)
                {
                    // Logs only when both trace and debug are enabled. The entry is skipped either
                    // way.
                    if (logger.IsTraceEnabled && logger.IsDebugEnabled)
                    {
                        logger.Debug("ClassCastException " + icex);
                        // CWOBJ2405=Unexpected class that does not implement  Plugin Interface
                        logger.Debug("Unexpected class that does not implement  Plugin Interface");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live list, so callers see later addPlugin calls.
        /// </summary>
        public IList<Plugin> getPlugins()
        {
            return listOfPlugins;
        }


        public override string ToString()
        {
            string eoln = Constants.EOLN;
            string NO_VALUE_SPECIFIED = "no value specified";
            StringBuilder buf = new StringBuilder();
            string INDENT = "        ";
            buf.Append("ObjectGrid: ");
            buf.Append(ivObjectGridname);
            buf.Append(eoln).Append(INDENT).Append("SecurityEnabled: ").Append(ivSecurityEnabled);
            buf.Append(eoln).Append(INDENT).Append("TransactionTimout: ").Append(ivTxTimeout);
            buf.Append(eoln).Append(INDENT).Append("AccessByCreatorOnly Mode: ").Append(ivAccessByCreatorOnlyMode);
            buf.Append(eoln).Append(INDENT).Append("Has 1 or more entity configuration maps: " + (getEntityConfigMap() != null));
            buf.Append(eoln).Append(INDENT).Append("PermissionCheckPeriod: ");
            // -1 is the not-set sentinel shared with the field's initial value.
            if (ivPermissionCheckPeriod != -1)
            {
                buf.Append(ivPermissionCheckPeriod);
            }
            else
            {
                buf.Append(NO_VALUE_SPECIFIED);
            }
            buf.Append(eoln).Append(INDENT).Append("-----------------------");
            buf.Append(eoln).Append(INDENT).Append("ObjectGrid Plugins");
            buf.Append(eoln).Append(INDENT).Append("-----------------------").Append(eoln);
            if (customProperties != null && customProperties.Count > 0)
            {
                buf.Append(eoln).Append(INDENT).Append("-----------------------");
                buf.Append(eoln).Append(INDENT).Append("Custom Properties");
                buf.Append(eoln).Append(INDENT).Append("-----------------------").Append(eoln);
                foreach (String name in customProperties.Keys)
                {
                    buf.Append(INDENT).Append(name).Append(" -> ").Append(customProperties[name]).Append(eoln);
                }
                buf.Append(eoln);
            }

            buf.Append(INDENT);
            buf.Append("****** Backing Maps ********").Append(eoln);
            IList backingMapConfigs = getBackingMapConfigurations();
            for (int i = 0; i < backingMapConfigs.Count; i++)
            {
                buf.Append(INDENT).Append(backingMapConfigs[i].ToString());
            }
            return buf.ToString();
        }

        /// <summary>
        /// Return a new clustered ObjectGrid instance.
        /// </summary>
        /// <returns></returns> a new clustered ObjectGrid instance.
        public ObjectGridImpl getClusteredObjectGrid(ObjectGridManagerImpl mgr, bool isServer, IMapSet mapSetConfig, int partitionId,
                                                     String domainName, bool isInternal, XsTransportType transportType)
        {
            return getClusteredObjectGrid(mgr, isServer, mapSetConfig, partitionId, domainName, isInternal, null, transportType);
        }

        public ObjectGridImpl getClusteredObjectGrid(ObjectGridManagerImpl mgr, bool isServer, IMapSet mapSetConfig, int partitionId,
                                                     String domainName, bool isInternal, String containerName, XsTransportType transportType)
        {
            // Checked before any call to the manager, so no grid is created for an unnamed
            // configuration.
            if (ivObjectGridname == null)
            {
                throw new GridException("ObjectGrid name undefined. It is null.");

            }

            if (logger.IsDebugEnabled)
            {
                logger.Debug("getClusteredObjectGrid: ******ObjectGrid Configuration*****");
                logger.Debug("getClusteredObjectGrid: {0}", this.ToString());
            }

            // Client grids mark this configuration as a client configuration before the grid is
            // created. Server grids never do.
            if (!isServer)
            {
                setClientConfiguration();
            }

            // From here on, any initialization failure destroys this grid before the exception
            // leaves the method.
            ObjectGridImpl objGrid = mgr.createClusteredObjectGrid(domainName, ivObjectGridname, partitionId, mapSetConfig, isInternal);

            try
            {
                // Servers pass their map set name and clients pass null. With isServer true,
                // mapSetConfig must not be null.
                completeInitialization(objGrid, isServer ? mapSetConfig.getName() : null);
            }
            catch (Exception ex)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("getClusteredObjectGrid: Error initializing, {0} {1}",
                                 ex.GetType(), ex.Message);
                }

                try
                {
                    // A failure while destroying is only logged, so the caller sees the original
                    // initialization exception.
                    objGrid.destroy();
                }
                catch (Exception ex2)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("getClusteredObjectGrid: {0}", ex2.ToString());
                    }
                }

                // GridExceptions are rethrown unchanged. Any other exception is wrapped in a
                // GridException, so callers only need to catch GridException.
                GridException gridEx = ex as GridException;
                if (gridEx != null)
                {
                    throw gridEx;
                }

                throw new GridException(ex);
            }
            return objGrid;
        }

        /// <summary>
        /// This method will complete the initialization of ObjectGrid.
        /// </summary>
        /// <exception cref="GridException"></exception> thrown if data grid is not
        /// configured correctly.
        private void completeInitialization(ObjectGridImpl objectGrid, String serverMapSetName)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("completeInitialization");
            }

            // Passed through even when null.
            objectGrid.setCustomProperties(customProperties);

            if (ivTxTimeout != -1)
            {
                objectGrid.setTxTimeout(ivTxTimeout);
            }

            // 0 means not set, matching the field's initial value.
            if (ivTxIsolation != 0)
            {
                objectGrid.setTxIsolation(ivTxIsolation);
            }

            if (logger.IsDebugEnabled)
            {
                logger.Debug("completeInitialization: serverMapSetName = '{0}'", serverMapSetName);
            }

            IList backingMaps = getBackingMapConfigurations();

            // Maps are defined in list order. For a freshly constructed configuration, this puts
            // the system maps first.
            for (int i = 0; i < backingMaps.Count; i++)
            {
                // Every entry must be a BackingMapConfigurationImpl, or this cast throws
                // InvalidCastException.
                BackingMapConfigurationImpl ebmc = (BackingMapConfigurationImpl)backingMaps[i];
                BackingMap bm;

                // The internal flag wins over the template flag. An internal map is always defined
                // as internal, even if it is also a template.
                if (ebmc.isInternalMap() == false)
                {
                    if (ebmc.isTemplate() == false)
                    {
                        bm = objectGrid.defineMap(ebmc.getName());
                    }
                    else
                    {
                        bm = objectGrid.defineTemplateMap(ebmc.getName());
                    }
                }
                else
                {
                    bm = objectGrid.defineInternalMap(ebmc.getName());
                }

                // A null map from the grid is skipped without configuration.
                if (bm != null)
                {
                    try
                    {
                        configureBackingMap(ebmc, bm);
                    }
                    catch (Exception ex)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("completeInitialization: Error configuring map, {0} {1}",
                                         ex.GetType(), ex.Message);
                        }
                        // Only the map that failed is destroyed here. The whole grid is torn down
                        // by getClusteredObjectGrid when the exception reaches it.
                        try
                        {
                            ((BaseMap)bm).destroy(0);
                        }
                        catch (Exception ex2)
                        {
                            logger.FirstFail("completeInitialization: unexpected execption " + ex2.ToString());
                        }

                        GridException gridEx = ex as GridException;
                        if (gridEx != null)
                        {
                            throw gridEx;
                        }

                        throw new GridException(ex);
                    }
                }
            }

            // Built after every map is defined, so it reflects the full set of configurations.
            TemplateComparison templateComparison = new TemplateComparison(this);
            objectGrid.setTemplateComparison(templateComparison);

            if (logger.IsExitEnabled)
            {
                logger.Exit("completeInitialization");
            }

        }

        /// <summary>
        /// Supplies a BackingMap instance with configuration properties from a BackingMapConfiguration.
        /// </summary>
        /// <param name="ebmc">the source configuration</param>
        /// <param name="bm">where configuration is applied</param>
        public static void configureBackingMap(BackingMapConfigurationImpl ebmc, BackingMap bm)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("configureBackingMap, backingMapName: " + ebmc.getName());
            }

            // Custom properties apply only when the map is a BaseMap.
            BaseMap baseMap = bm as BaseMap;
            if (baseMap != null)
            {
                baseMap.setCustomProperties(ebmc.getCustomProperties());
            }

            // Only non-default values are pushed: read-only when true, and null support when
            // false.
            if (ebmc.getReadOnly())
            {
                baseMap.setReadOnly(true);
            }
            if (ebmc.getNullValuesSupported() == false)
            {
                baseMap.setNullValuesSupported(false);
            }
            int copyMode = ebmc.getCopyMode();
            // The integer copy mode is converted to a CopyMode and applied on every call.
            bm.setCopyMode(CopyModeUtil.CreateCopyModeFromBackingMapCopyMode(copyMode), null);

            int lckStrategy = ebmc.ivLockStrategy;
            LockStrategy updateLockStatus = null;
            if (lckStrategy == LockStrategyNone)
            {
                updateLockStatus = LockStrategy.NONE;
            }
            else if (lckStrategy == LockStrategyPessimistic)
            {
                updateLockStatus = LockStrategy.PESSIMISTIC;
            }
            if (updateLockStatus != null)
            {
                bm.setLockStrategy(updateLockStatus);
            }

            int lockTimeout = ebmc.getLockTimeout();
            // A negative timeout means not set. Zero is applied as a real value.
            if (lockTimeout >= 0)
            {
                bm.setLockTimeout(lockTimeout);
            }

            TTLType ttlType = ebmc.getTtlEvictorType();
            // A null or NONE evictor type leaves the map's evictor type untouched.
            if ((ttlType != null) && (ttlType != TTLType.NONE))
            {
                if (ttlType == TTLType.CREATION_TIME)
                {
                    baseMap.setTtlEvictorType(TTLType.CREATION_TIME);
                }
                else if (ttlType == TTLType.LAST_ACCESS_TIME)
                {
                    baseMap.setTtlEvictorType(TTLType.LAST_ACCESS_TIME);
                }
                else if (ttlType == TTLType.LAST_UPDATE_TIME)
                {
                    baseMap.setTtlEvictorType(TTLType.LAST_UPDATE_TIME);
                }
            }

            int ttl = ebmc.getTimeToLive();

            // A negative time-to-live means not set. Zero is applied.
            if (ttl >= 0)
            {
                baseMap.setTimeToLive(ttl);
            }

            if (logger.IsEntryEnabled)
            {
                logger.Exit("configureBackingMap");
            }
        }


        /// <summary>
        /// A boolean value of true will turn on the ObjectGrid security.
        /// </summary>
        /// <param name="securityEnabled"></param> if true, this will turn on the ObjectGrid security.
        public void setSecurityEnabled(bool securityEnabled)
        {
            ivSecurityEnabled = securityEnabled;
        }

        /// <summary>
        /// Returns true if the ObjectGrid security is turned on.
        /// </summary>
        /// <returns></returns> true if the ObjectGrid security is turned on.
        public bool getSecurityEnabled()
        {
            return ivSecurityEnabled;
        }

        public void setPermissionCheckPeriod(int period)
        {
            ivPermissionCheckPeriod = period;
        }

        public int getPermissionCheckPeriod()
        {
            return ivPermissionCheckPeriod;
        }

        public void setAuthorizationMechanism(int authMech)
        {
            ivAuthorizationMechanism = authMech;
        }

        public int getAuthorizationMechanism()
        {
            return ivAuthorizationMechanism;
        }


        public IList<IMapSet> getMapSetConfigurations()
        {
            return mapSetList;
        }

        public IMapSet getMapSetConfiguration(string mapSetConfigName)
        {
            IMapSet mapSet = null;
            mapSetMap.TryGetValue(mapSetConfigName, out mapSet);
            return mapSet;
        }

        /// <summary>
        /// This method may be removed in future release.
        /// </summary>
        /// <returns></returns>
        public IList<IMapSet> getMapSets()
        {
            return getMapSetConfigurations();
        }

        /// <summary>
        /// Set the transaction timeout to the specified number of seconds.
        /// 
        /// Note: transaction timeouts are supported for Clients but not Servers.  Server-side
        /// operations are not wrapped in transactions.
        /// </summary>
        /// <param name="seconds">The transaction timeout in seconds.</param>
        public void setTxTimeout(int seconds)
        {
            // No range check is done here. A value of -1 behaves as not set when the grid is
            // initialized.
            ivTxTimeout = seconds;
        }

        /// <summary>
        /// Returns the transaction timeout in effect.
        /// </summary>
        /// <returns></returns> Transaction timeout in seconds.
        public int getTxTimeout()
        {
            return ivTxTimeout;
        }

        #region deprecated methods

        /// <summary>
        /// This method has been deprecated in VeltaNor eXtreme Scale V7.
        /// It will no longer have any effect.
        /// Sets the minimum thread pool size. The default is 5.
        /// </summary>
        /// <param name="size">The size set for the minimum thread pool.</param>
        public void setMinThreadPoolSize(int size)
        {
            // Only logs a deprecation warning. The size is ignored.
            logger.Warn("DEPRECATED_CLUSTER_XML_ATTRIBUTE_CWOBJ2417", new string[] { "minThreadPoolSize" });
        }

        /// <summary>
        /// Returns the minimum thread pool size.
        /// </summary>
        /// <returns>The size set for the minimum thread pool.</returns>
        public int getMinThreadPoolSize()
        {
            logger.Warn("DEPRECATED_CLUSTER_XML_ATTRIBUTE_CWOBJ2417", new string[] { "minThreadPoolSize" });
            // Always returns -1 after the warning.
            return -1;
        }

        /// <summary>
        /// This method has been deprecated in VeltaNor eXtreme Scale V7.
        /// It will no longer have any effect.
        /// Sets the maximum thread pool size. The default is 60.
        /// </summary>
        /// <param name="size">The size set for the maximum thread pool.</param>
        public void setMaxThreadPoolSize(int size)
        {
            logger.Warn("DEPRECATED_CLUSTER_XML_ATTRIBUTE_CWOBJ2417", new string[] { "maxThreadPoolSize" });
        }

        /// <summary>
        /// Returns the maximum thread pool size.
        /// </summary>
        /// <returns></returns>the size set for the maximum thread pool.
        public int getMaxThreadPoolSize()
        {
            logger.Warn("DEPRECATED_CLUSTER_XML_ATTRIBUTE_CWOBJ2417", new string[] { "maxThreadPoolSize" });
            return -1;
        }
        #endregion deprecated methods

        public void setEntityConfigMap(IDictionary<object, object> entityConfigMap)
        {
            this.entityConfigMap = entityConfigMap;
        }

        public IDictionary<object, object> getEntityConfigMap()
        {
            return this.entityConfigMap;
        }

        /// <summary>
        /// This method will be called if this ObjectGridConfiguration is used by
        /// the client ObjectGrid. The isClientConfiguration variable will be set to
        /// true with this method.
        /// </summary>
        public void setClientConfiguration()
        {
            // Runs its body only on the first call. Later calls do nothing.
            if (!this.isClientConfiguration)
            {
                this.isClientConfiguration = true;

                // Loop through each mapConfig 
                IList allMapConfigs = getBackingMapConfigurations();
                for (int i = 0, l = allMapConfigs.Count; i < l; i++)
                {
                    IBackingMapConfigurationBase backingMapConfig = (IBackingMapConfigurationBase)allMapConfigs[i];

                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("setClientConfiguration: Processing client side BackingMap '{0}'",
                                     backingMapConfig.getName());
                    }
                }
            }
        }

        public void setAccessByCreatorOnlyMode(int accessByCreatorOnlyMode)
        {
            ivAccessByCreatorOnlyMode = accessByCreatorOnlyMode;
        }

        public int getAccessByCreatorOnlyMode()
        {
            return ivAccessByCreatorOnlyMode;
        }

        /// <summary>
        /// Set custom properties for the ObjectGrid.
        /// </summary>
        /// <param name="customProps"></param>
        public void setCustomProperties(IDictionary<string, string> customProps)
        {
            // Stores the helper's validated result, not the caller's dictionary.
            customProperties = IBM.Ws.Caching.Utils.CustomPropertyHelper.getValidatedProperties(customProps);
        }

        /// <summary>
        /// Read-only map of custom properties.
        /// </summary>
        /// <returns></returns>
        public IDictionary<string, string> getCustomProperties()
        {
            // Callers get a read-only view and must use setCustomProperties to change values.
            return IBM.Ws.Caching.Utils.CustomPropertyHelper.getReadOnlyProperties(customProperties);
        }

        /// <summary>
        /// This method will dump the content of a list into a string.
        /// For example, [aaa, bbb, ccc, ...]
        /// </summary>
        /// <param name="list"></param> the list should be dumped.
        /// <returns></returns> the content of the list as a string.
        public string getListString(IList list)
        {
            StringBuilder strbuf = new StringBuilder();
            int size = list.Count;
            strbuf.Append('[');
            for (int i = 0; i < size; i++)
            {
                // A comma goes before every item after the first, with no space. For example, aaa,
                // bbb and ccc give "[aaa,bbb,ccc]", and an empty list gives "[]".
                if (strbuf.Length > 1)
                {
                    strbuf.Append(',');
                }
                strbuf.Append(list[i]);
            }
            strbuf.Append(']');
            return strbuf.ToString();
        }

        /// <summary>
        /// Transaction Isolation applied to all ObjectMaps involved in transaction.
        /// This is an IBM specific extension and is not part of the Java GridSession
        /// interface.
        /// </summary>
        /// <param name="level">(Sessions.ContainerTransaction.TRANSACTION_REPEATABLE_READ, Sessions.ContainerTransaction.TRANSACTION_READ_COMMITTED or Sessions.ContainerTransaction.TRANSACTION_READ_UNCOMMITTED) to apply to the Local Transaction</param>
        public void setTxIsolation(int level)
        {
            // 0 resets the level to not set and skips validation. Any other value must pass
            // validateTxIsolation, or the field keeps its old value.
            if (level != 0)
            {
                validateTxIsolation(level);
            }
            ivTxIsolation = level;
        }

        /// <summary>
        /// Returns the transaction isolation level that is associated with all
        /// backing maps.
        /// Transaction Isolation applied to all ObjectMaps involved in transaction.
        /// This is an IBM specific extension and is not part of the Java GridSession
        /// interface.
        /// </summary>
        /// <returns></returns>the transaction isolation level.
        public int getTxIsolation()
        {
            return ivTxIsolation;
        }

        /// <summary>
        /// Validates that the transaction isolation level is valid.
        /// </summary>
        /// <param name="level"> (INTEGER of Sessions.ContainerTransaction.TRANSACTION_REPEATABLE_READ, Sessions.ContainerTransaction.TRANSACTION_READ_COMMITTED or Sessions.ContainerTransaction.TRANSACTION_READ_UNCOMMITTED) to apply to the Local Transaction</param>
        public static void validateTxIsolation(int level)
        {
            switch (level)
            {
                // Only 1, 2 and 4 are accepted. Every other value, including 3, throws
                // ArgumentException.
                case SessionConstants.TRANSACTION_READ_UNCOMMITTED:
                case SessionConstants.TRANSACTION_READ_COMMITTED:
                case SessionConstants.TRANSACTION_REPEATABLE_READ:
                    break;
                default:
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("validateTxIsolation: Invalid Txn isolation level '{0}'", level);
                    }
                    // CWOBJ2403=Invalid transaction isolation level provided:
                    throw new ArgumentException("Invalid transaction isolation level provided: " + level
                        + ".  Valid values are the TRANSACTION_REPEATABLE_READ, TRANSACTION_READ_COMMITTED, and "
                        + "TRANSACTION_READ_UNCOMMITTED constants on the Session interface");
            }
        }

        public void setStripEntityClassesEnabled(bool stripEntityClasses)
        {
            this.stripEntityClasses = stripEntityClasses;
        }

        /// <summary>
        /// Marked NonSerialized, so the flag is not carried by serialization that honors that
        /// attribute.
        /// </summary>
        [NonSerialized()]
        private bool stripEntityClasses = false;

        public bool isStripEntityClassesEnabled()
        {
            return this.stripEntityClasses;
        }

        public bool isInternal()
        {
            return _isInternal;
        }


        public void setInternal(bool isInternal)
        {
            _isInternal = isInternal;
        }

        public void createXDFInternalMaps()
        {
            // Delegates to XDFHelper, passing this configuration.
            XDFHelper.createBackingMapConfiguration(this);
        }
    }
}
