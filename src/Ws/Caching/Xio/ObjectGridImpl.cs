/*
 * Implements one object grid and its lifecycle: maps are defined while the grid is uninitialized,
 * then initialize sets up the maps and activates them, and later deactivate and destroy tear them
 * down in a fixed order. Maps are kept in four registries (user, dynamic, system, internal), plus
 * a registry of templates. When getMap is asked for an unknown name that matches a template, it
 * creates the map at runtime through addMap, guarded by a per-name lock and a thread-static record
 * of maps still being built on the current thread. Activation and deactivation take the write side
 * of one grid-wide lock and addMap takes its read side, so a map is never added partway through an
 * activation pass. Sessions are reused through two fixed-size stacks, one for pooled open sessions
 * and one for closed sessions.
 */
using System;
using System.Text;
using System.Collections.Generic;

using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Map;
using IBM.VeltaNor.Caching.Security;

using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Properties;
using IBM.Ws.Caching.Security;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Most lifecycle methods synchronize on the instance itself, and the two session stacks are
    /// locked on their arrays. Many setters refuse to run once isInitializing or isInitialized is
    /// true, so configuration has to happen before the first initialize or getSession call.
    /// </summary>
    internal abstract class ObjectGridImpl : ObjectGridExtensions, ObjectGrid
    {
        /// <summary>
        /// Stays null until setManager is called; addMap dereferences it when a template map is
        /// created on a client grid, so the manager must be attached before such maps are
        /// requested.
        /// </summary>
        public ObjectGridManagerImpl gridManager { get; private set; }

        public abstract IList<string> GetGridMapNames();

        /// <summary>
        /// Convenience constructor with no domain, type 0, partition 0 and no map set
        /// configuration.
        /// </summary>
        internal ObjectGridImpl(String name, Boolean isInternal)
            :
            this(null, name, 0, 0, null, isInternal)
        { }

        /// <summary>
        /// Builds every registry and lock empty and leaves the grid NotActivated, with both
        /// initialization flags false. Maps have to be defined afterwards and initialize called
        /// before activate or deactivate can succeed.
        /// </summary>
        internal ObjectGridImpl(String domainName, String name, int type, int partitionId, IMapSet mapSetConfig, Boolean isInternal)
        {
            this.domainName = domainName;
            this.name = name;
            this.ivInternal = isInternal;
            this.ivObjectGridType = type;
            this.transportType = XsTransportType.XIO;
            this.ivActivationType = ActivationType.NotActivated;

            isInitializing = false;
            isInitialized = false;

            baseMaps = new Dictionary<String, BaseMap>();
            internalMaps = new Dictionary<String, BaseMap>();
            dynamicMaps = new SynchronizedHashTable<String, BaseMap>();
            dynamicMapLocks = new SynchronizedHashTable<string, RWLock>();
            // Lock names combine the grid name and partition id, so a grid "g" on partition 3 gets
            // "g:3_dynamicMapActivationLock" and "g:3_objectGridLock". The names are fixed here
            // and do not follow a later setName.
            addDynamicMapReadLock = new RWLock(name + ":" + partitionId + "_dynamicMapActivationLock");
            systemMaps = new SynchronizedHashTable<String, BaseMap>();

            objectGridScopedLock = new RWLock(name + ":" + partitionId + "_objectGridLock"); ;
            templateMaps = new Dictionary<String, BaseMap>();
            slotManager = new SlotManager();

            this.ivPartitionId = partitionId;
            this.mapSetConfig = mapSetConfig;

            logSeqInfo = new LogSequenceObjectGridInfo(name, this.ivObjectGridType);
            // The slot number reserved here is kept for the life of the grid and handed to every
            // map that createNewMap builds.
            ivClientGetRequestSlot = slotManager.reserveSlot("IBM_TXID");

            //set the XDF Serializer defaults
            xdfSerializerFactory = new SerializerFactory(this);

            // The grid type given to the constructor only selects which debug message is logged
            // here. The same value is kept for the client-side branches in addMap and for the type
            // string.
            if (ivObjectGridType == ObjectGridConstants.LOCAL)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("ObjectGridImpl created : {0} for standalone configuration", this);
                }
            }
            else
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("ObjectGridImpl created : {0} for cluster configuration", this);
                }
            }
        }
        #region Callers Expecting This Interface
        internal void setManager(ObjectGridManagerImpl manager)
        {
            gridManager = manager;
        }

        public Boolean isInternal()
        {
            return ivInternal;
        }

        public ClientProperties getClientConfig()
        {
            if (logger.IsDebugEnabled)
                logger.Debug("getClientConfig {0}", clientConfig);

            return clientConfig;
        }
        
        public void setClientConfig(ClientProperties cp)
        {
            clientConfig = cp;
            if (logger.IsDebugEnabled)
                logger.Debug("setClientConfig {0}", cp);
        }

        public void setTemplateComparison(TemplateComparison comparison)
        {
            templateComparison = comparison;
        }

        /// <summary>
        /// Called by the dev's main line code to activate the grid.
        /// It use to be that the grid was activated on the first call to getSession
        /// or the default TCB.begin method was called.
        /// </summary>
        public void activate(ActivationType type)
        {
            // Entry is logged before the instance lock is taken, so a call that blocks on the lock
            // has already been logged.
            if (logger.IsEntryEnabled)
            {
                logger.Entry("activate({0}) for objectgrid: {1}", type, this);
            }

            // Locking the instance serializes activation with initialize, deactivate and destroy,
            // all of which also lock on this.
            lock (this)
            {
                // Precondition: initialize must have completed and set isInitialized. initialize
                // calls activate itself at its end, so callers usually do not need to.
                if (isInitialized == false)
                {
                    throw new System.InvalidOperationException("activate cannot be called prior to initialize method.");
                }

                Boolean writeLockNeeded = false;
                try
                {
                    // Taking the write side blocks every addMap call, which holds the read side,
                    // so no dynamic map can appear while the registries below are being walked.
                    addDynamicMapReadLock.startWriting();
                    writeLockNeeded = true;

                    // Runs only from NotActivated, so a second call while the grid is active is a
                    // no-op and the requested type is ignored.
                    if (ivActivationType == ActivationType.NotActivated)
                    {
                        try
                        {
                            // The type is stored before any map is activated, so a map that reads
                            // the grid's activation type while it activates already sees the new
                            // value.
                            ivActivationType = type;
                            foreach (BaseMap baseMap in internalMaps.Values)
                            {
                                if (baseMap != null)
                                {
                                    baseMap.activate(type);
                                }
                            }

                            // Must be full before primary.
                            foreach (BaseMap baseMap in baseMaps.Values)
                            {
                                if (baseMap != null)
                                {
                                    baseMap.activate(type);
                                }
                            }

                            foreach (BaseMap dynamicMap in dynamicMaps.Values)
                            {
                                if (dynamicMap != null)
                                {
                                    dynamicMap.activate(type);
                                }
                            }

                            foreach (BaseMap systemMap in systemMaps.Values)
                            {
                                if (systemMap != null)
                                {
                                    systemMap.activate(type);
                                }
                            }
                            // The write lock is released before the XDF cache is activated, and
                            // the flag is cleared so the finally block does not release the lock a
                            // second time.
                            addDynamicMapReadLock.stopWriting();
                            writeLockNeeded = false;
                            xdfSerializerFactory.activateXDFCache(this);
                        }
                        catch (Exception ex)
                        {
                            logger.Warn(new MessageKey("GENERAL_EXCEPTION_WARNING_CWOBJ0006"), ex);
                            // Resetting the type to NotActivated keeps destroy from calling
                            // deactivate, because destroy deactivates only a grid marked
                            // PrimaryClientOrLocal.
                            ivActivationType = ActivationType.NotActivated; //cleanup everything
                            try
                            {
                                destroy();
                            }
                            catch (Exception innerex)
                            {
                                logger.Warn(new MessageKey("GENERAL_EXCEPTION_WARNING_CWOBJ0006"), innerex);
                            }
                            // After a failed activation the grid counts as both initialized and
                            // destroyed. Later getSession calls then throw "previously destroyed"
                            // instead of trying initialize again.
                            isInitialized = true; //prevent another call to destroy cleanup
                            ivDestroyed = true; //destroy already happended.
                            // A GridException passes through unchanged, and any other exception is
                            // wrapped in a new GridException.
                            if (ex is GridException)
                            {
                                throw;  //if ObjectGridException rethrow
                            }
                            throw new GridException(ex);
                        }
                    }
                }
                finally
                {
                    if (writeLockNeeded)
                    {
                        addDynamicMapReadLock.stopWriting();
                        writeLockNeeded = false;
                    }
                }

                if (logger.IsExitEnabled)
                {
                    logger.Exit("activate for objectgrid: {0}", this);
                }
            }
        }

        public void deactivate(Boolean dropState)
        {
            // The public form always takes the dynamic-map write lock and reports a normal (not
            // abnormal) shutdown.
            deactivate(dropState, false, true);
        }

        /// <summary>
        /// When dynamicMapWriteLockNeeded is false the dynamic-map lock is not taken, so the caller
        /// must already exclude addMap in some other way.
        /// </summary>
        void deactivate(Boolean dropState, Boolean abnormal, Boolean dynamicMapWriteLockNeeded)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("deactivate(dropState={0}) {1} for objectgrid: {2}", dropState, ivActivationType, this);
            }

            lock (this)
            {
                // Same precondition as activate: deactivating an uninitialized grid throws.
                if (isInitialized == false)
                {
                    throw new System.InvalidOperationException("deactivate cannot be called prior to initialize method.");
                }

                Boolean writeLockHeld = false;
                try
                {
                    // As in activate, holding the write side keeps addMap from registering a map
                    // while the registries are walked.
                    if (dynamicMapWriteLockNeeded)
                    {
                        addDynamicMapReadLock.startWriting();
                        writeLockHeld = true;
                    }
                    // Must be primary before full.
                    foreach (BaseMap baseMap in baseMaps.Values)
                    {
                        if (baseMap != null)
                        {
                            baseMap.deactivate(dropState, abnormal);
                        }
                    }

                    foreach (BaseMap dynamicMap in dynamicMaps.Values)
                    {
                        if (dynamicMap != null)
                        {
                            dynamicMap.deactivate(dropState, abnormal);
                        }
                    }

                    foreach (BaseMap systemMap in systemMaps.Values)
                    {
                        if (systemMap != null)
                        {
                            systemMap.deactivate(dropState, abnormal);
                        }
                    }

                    // Internal maps go last here, the reverse of activate where they go first.
                    foreach (BaseMap internalMap in internalMaps.Values)
                    {
                        if (internalMap != null)
                        {
                            internalMap.deactivate(dropState, abnormal);
                        }
                    }

                    // The type is reset only when every map deactivated without throwing. If a map
                    // throws, the grid keeps its previous activation type and the lock is still
                    // released by the finally block.
                    ivActivationType = ActivationType.NotActivated;
                }
                finally
                {
                    if (writeLockHeld)
                    {
                        addDynamicMapReadLock.stopWriting();
                        writeLockHeld = false;
                    }
                }

                if (logger.IsExitEnabled)
                {
                    logger.Exit("deactivate for objectgrid: {0}", this);
                }
            }
        }

        public String getDomainName()
        {
            return domainName;
        }

        /// <summary>
        /// Looks in all registries, internal ones included, and never creates a dynamic map. An
        /// UndefinedMapException is swallowed, so an unknown name gives null.
        /// </summary>
        public BaseMap getBaseMap(String mapName)
        {
            BackingMap map = null;
            try
            {
                map = (BackingMap)getMap(mapName, null, true, false);
            }
            catch (UndefinedMapException)
            {
            }
            return (BaseMap)map;
        }

        /// <summary>
        /// Every name gets a trailing ", ", so user maps "a" and "b" with nothing else give "a, b,
        /// ", and a grid with no maps gives an empty string. Template maps are not listed.
        /// </summary>
        public String dumpAllMapNames()
        {
            StringBuilder mapNames = new StringBuilder();
            foreach (String key in baseMaps.Keys)
            {
                mapNames.Append(key).Append(", ");
            }
            foreach (String key in dynamicMaps.Keys)
            {
                mapNames.Append(key).Append(", ");
            }
            foreach (String key in systemMaps.Keys)
            {
                mapNames.Append(key).Append(", ");
            }
            foreach (String key in internalMaps.Keys)
            {
                mapNames.Append(key).Append(", ");
            }
            return mapNames.ToString();
        }

        /// <summary>
        /// These four methods expose the grid-scoped lock directly, so each acquire must be paired
        /// with the matching release by the caller.
        /// </summary>
        public void acquireReaderLock()
        {
            objectGridScopedLock.startReading();
        }

        public void releaseReaderLock()
        {
            objectGridScopedLock.stopReading();
        }

        public void acquireWriterLock()
        {
            objectGridScopedLock.startWriting();
        }

        public void releaseWriterLock()
        {
            objectGridScopedLock.stopWriting();
        }

        /// <summary>
        /// Get a new or returned session
        /// </summary>
        /// <param name="credentialGenerator">This optional param is in support of the CredentialGenerator plugin.</param>
        /// <returns>Session</returns>
        public Session getSession(ICredentialGenerator credentialGenerator = null)
        {
            // The check on ivDestroyed comes first, so a grid whose initialize or activate failed
            // (and was marked destroyed) refuses new sessions.
            if (ivDestroyed)
            {
                throw new System.InvalidOperationException("ObjectGrid [" + name + "] was previously destroyed.");
            }

            // Initializes lazily on first use. The isInitializing check keeps a call made during
            // initialize from starting it again.
            if (false == isInitialized && false == isInitializing)
            {
                initialize();
            }

            // With no client security configuration the default type 2 is used, and
            // setSessionSecurity then does nothing because 2 is neither 1 nor 4. With a
            // configuration, type 4 passes the generator to the session.
            if (ivCsConfig == null)
            {
                return popClosedSession(credentialGenerator, GET_SESSION_DEFAULT);
            }
            else
            {
                return popClosedSession(credentialGenerator, GET_SESSION_WITH_CREDENTIAL_GENERATOR);
            }
        }

        /// <summary>
        /// Only GET_SESSION_WITH_CREDENTIAL_GENERATOR changes the session. GET_NON_SECURE_SESSION
        /// returns at once, and any other value falls through with no effect.
        /// </summary>
        private void setSessionSecurity(SessionImpl session, ICredentialGenerator credGenerator, int securityType)
        {
            if (securityType == GET_NON_SECURE_SESSION)
            {
                return;
            }

            if (securityType == GET_SESSION_WITH_CREDENTIAL_GENERATOR)
            {
                session.setSecurityAttributes(credGenerator);
            }
        }

        public SessionImpl getSessionNoSecurity()
        {
            // Every call builds a new SessionImpl and skips both pools. The pop methods fall back
            // to this when their stack is empty or the grid is destroyed.
            if (false == isInitialized && false == isInitializing)
            {
                initialize();
            }
            return new SessionImpl(this);
        }

        /// <summary>
        /// Get an internal SessionImpl
        /// </summary>
        /// <returns>Session</returns>
        public Session getInternalSession()
        {
            // A fresh, unpooled session that has attribute 4 set on top of the defaults.
            SessionImpl session = getSessionNoSecurity();
            session.setSessionAttribute(4);
            return session;
        }

        /// <summary>
        /// Returns a session for server preload phase
        /// </summary>
        public SessionImpl getPreloadSession()
        {
            // Like getInternalSession, but sets attribute 0 on a new unpooled session.
            SessionImpl session = getSessionNoSecurity();
            session.setSessionAttribute(0);
            return session;
        }

        /// <summary>
        /// Sets two attributes in order on a new unpooled session: 11 first, then 0.
        /// </summary>
        public SessionImpl getIgnoreTCBIsExternalSession()
        {
            SessionImpl session = getSessionNoSecurity();
            session.setSessionAttribute(11); //VERY IMPORTANT.. FOR TUNNELTCB CASE
            session.setSessionAttribute(0);
            return session;
        }

        /// <summary>
        /// Create a new backing map.
        /// </summary>
        internal BaseMap createNewMap(String mapName, Boolean isDynamic, Boolean isTemplate, Boolean isInternal, SessionImpl session)
        {
            // A map is internal if either the grid or the request says so. The session argument is
            // not passed on, and ivClientGetRequestSlot ties every map to the slot the constructor
            // reserved.
            return new BaseMap(this, mapName, isDynamic, isTemplate, (ivInternal | isInternal), ivClientGetRequestSlot);
        }

        /// <summary>
        /// Registers a user map under its name. An existing map of the same name is replaced
        /// without notice, because the dictionary indexer overwrites.
        /// </summary>
        public BackingMap defineMap(String mapName)
        {
            if (isInitialized)
            {
                logger.Error(new MessageKey("ILLEGAL_STATE_EXCEPTION_CWOBJ0001"), "defineMap");
                throw new InvalidOperationException("Past the ObjectGrid initialization state.  Can not define additional Maps.");
            }

            if (mapName == null)
            {
                throw new ArgumentException("The name of a BackingMap cannot be null");
            }

            BaseMap newMap = createNewMap(mapName, false, false, false, null);
            baseMaps[mapName] = newMap;

            return newMap;
        }

        /// <summary>
        /// Template maps are kept apart from the other registries. getMap never returns them
        /// directly; they only serve as the configuration source for dynamic maps.
        /// </summary>
        public BackingMap defineTemplateMap(String mapName)
        {
            if (isInitialized)
            {
                logger.Error(new MessageKey("ILLEGAL_STATE_EXCEPTION_CWOBJ0001"), "defineTemplateMap");
                throw new InvalidOperationException("Past the ObjectGrid initialization state.  Can not define additional Maps.");
            }

            if (mapName == null)
            {
                throw new ArgumentException("The name of a BackingMap cannot be null");
            }

            BaseMap newMap = createNewMap(mapName, false, true, false, null);
            templateMaps[mapName] = newMap;

            return newMap;
        }

        /// <summary>
        /// Each thread has its own insertion-ordered set of dynamic maps it has created but not yet
        /// published. getMap consults it, so code running inside a map's creation on the same
        /// thread can still find that map.
        /// </summary>
        [ThreadStatic]
        private static LinkedHashMap<String, BaseMap> pendingDynamicMaps;

        /// <summary>
        /// Returns the one RWLock shared by all threads for a map name. It returns null when the
        /// current thread is already building that map, so the thread does not wait on a lock it
        /// holds as writer inside addMap.
        /// </summary>
        private RWLock getDynamicMapLock(String mapName)
        {
            String key = mapName;

            LinkedHashMap<String, BaseMap> pending = pendingDynamicMaps;
            if (pending != null)
            {
                if (pending.Contains(key))
                    return null;
            }

            // Locking on the lock table makes the check and the insert atomic, so two threads
            // asking for the same new name receive the same RWLock object.
            lock (dynamicMapLocks)
            {
                RWLock rwlock = null;
                if (dynamicMapLocks.TryGetValue(key, out rwlock))
                    return rwlock;

                rwlock = new RWLock(name + ":" + mapName + ":" + ivPartitionId + "_dynamicMapLock");

                dynamicMapLocks[key] = rwlock;
                return rwlock;
            }
        }

        /// <summary>
        /// Searches in a fixed order: user maps, then dynamic maps, then (only when
        /// checkInternalMaps is true) system and internal maps, then this thread's pending maps.
        /// Only when all of these miss and createDynamic is set does it try to create the map from
        /// a matching template.
        /// </summary>
        public BackingMap getMap(String mapName, Session session, Boolean checkInternalMaps, Boolean createDynamic)
        {
            BaseMap baseMap = null;
            baseMaps.TryGetValue(mapName, out baseMap);

            if (baseMap == null)
            {
                dynamicMaps.TryGetValue(mapName, out baseMap);

                // A dynamic map flagged internal counts as absent unless the caller asked for
                // internal maps, so the method returns null right away instead of searching
                // further.
                if (baseMap != null && (!checkInternalMaps && baseMap.isInternal()))
                {
                    return null;
                }
            }

            if (checkInternalMaps == true)
            {
                if (baseMap == null)
                {
                    systemMaps.TryGetValue(mapName, out baseMap);
                }
                if (baseMap == null)
                {
                    internalMaps.TryGetValue(mapName, out baseMap);
                }
            }

            // A map being built earlier on this same thread is not yet in dynamicMaps, but it is
            // visible here. The same internal-map filter applies to it.
            if (baseMap == null)
            {
                //then it might be one being generated
                LinkedHashMap<String, BaseMap> pending = pendingDynamicMaps;
                if (pending != null)
                {
                    if (pending.Contains(mapName))
                    {
                        baseMap = pending[mapName];
                    }

                    if (baseMap != null && (!checkInternalMaps && baseMap.isInternal()))
                    {
                        return null;
                    }
                }
            }

            // Creation needs a TemplateComparison and a template whose pattern matches the name.
            // Without either, the method returns null for an unknown name.
            if (createDynamic && baseMap == null && templateComparison != null)
            {
                IBackingMapConfiguration mapConfig = templateComparison.matchingTemplate(mapName);
                if (mapConfig != null)
                {
                    // A null lock means this thread is already building the map, so the re-check
                    // under the lock is skipped and addMap is called with a null lock.
                    RWLock liclock = getDynamicMapLock(mapName);
                    if (liclock != null)
                    {
                        //preventing contention.
                        liclock.startReading();
                        try
                        {
                            dynamicMaps.TryGetValue(mapName, out baseMap);
                            if (baseMap == null)
                            {
                                systemMaps.TryGetValue(mapName, out baseMap);
                            }
                        }
                        finally
                        {
                            liclock.stopReading();
                        }
                        // Another thread published the map while this one waited on the read lock.
                        // The lock entry for the name is dropped and the existing map is returned,
                        // still subject to the internal-map filter.
                        if (baseMap != null)
                        {
                            dynamicMapLocks.Remove(mapName);
                            if (!checkInternalMaps && baseMap.isInternal())
                            {
                                return null;
                            }
                            return baseMap;
                        }
                    }
                    try
                    {
                        // The lock is passed on so addMap takes its write side instead of fetching
                        // the lock a second time.
                        baseMap = (BaseMap)addMap(session, mapConfig, mapName, liclock, true);

                        // Creation is logged at info level for maps that are not internal.
                        // Internal ones are logged only when their name matches the global index
                        // prefix checked below.
                        if (!ivInternal && !mapConfig.isInternalMap())
                        {
                            String mapSetName = name + ":" + (mapSetConfig == null ? "" : (mapSetConfig.getName() + ":"));
                            logger.Info(new MessageKey("DYNAMIC_MAP_CREATED_CWOBJ4700"), mapName, mapConfig.getName(), mapSetName);
                        }
                        else
                        {
                            // Compares against the global index map name with its last three
                            // characters removed, so any name that shares that shortened prefix
                            // counts as a match.
                            if (mapName.StartsWith(Constants.GLOBAL_INDEX_BACKINGMAP_NAME.Substring
                                       (0, Constants.GLOBAL_INDEX_BACKINGMAP_NAME.Length - 3)))
                            {
                                String mapSetName = name + ":" + (mapSetConfig == null ? "" : (mapSetConfig.getName() + ":"));
                                logger.Info(new MessageKey("DYNAMIC_MAP_CREATED_CWOBJ4700"), mapName, mapConfig.getName(), mapSetName);
                            }
                        }
                    }
                    catch (UndefinedMapException)
                    {
                        // An UndefinedMapException, which addMap throws for every failure inside
                        // its own body, propagates to the caller unchanged.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure, such as an exception from the logging after addMap
                        // returned, makes the method log the error and return null instead of the
                        // map.
                        if (baseMap != null)
                        {
                            baseMap = null;
                        }
                        logger.Error(new MessageKey("DYNAMIC_MAP_CREATION_ERROR_CWOBJ4702"), mapName, ex);
                        logger.FirstFailException("Unexpected error in getMap: " + mapName, ex);
                    }
                }
            }

            return baseMap;
        }

        /// <summary>
        /// The public lookup hides internal and system maps and never creates dynamic maps. An
        /// undefined name simply gives null.
        /// </summary>
        public BackingMap getMap(String mapName)
        {
            BackingMap map = null;
            try
            {
                map = getMap(mapName, null, false, false);
            }
            catch (UndefinedMapException)
            {
            }
            return map;
        }

        /// <summary>
        /// Returns the template definition registered through defineTemplateMap, or null. Dynamic
        /// maps created from templates are not found here.
        /// </summary>
        public BackingMap getTemplateMap(String mapName)
        {
            BaseMap map = null;
            templateMaps.TryGetValue(mapName, out map);
            return map;
        }

        /// <summary>
        /// Returns a new list, so changes the caller makes to it do not reach the template
        /// registry.
        /// </summary>
        public IList<string> getTemplateMapNames()
        {
            List<String> list = new List<String>();
            list.AddRange(templateMaps.Keys);
            return list;
        }

        public TransactionCallback getTransactionCallback()
        {
            return internalGetTransactionCallback(true);
        }

        /// <summary>
        /// For a customer-facing request while remote flush is enabled, the no-op default callback
        /// is returned instead of the configured RemoteTransactionCallback. In every other case the
        /// configured callback is returned.
        /// </summary>
        public TransactionCallback internalGetTransactionCallback(Boolean customerTranCB)
        {
            if (customerTranCB == true)
            {
                if (ivRemoteFlushEnabled == true)
                {
                    return defaultTransactionCallback;
                }
            }
            return txCallback;
        }

        /// <summary>
        /// Sets up the grid once: fills in timeout defaults, creates the transaction manager,
        /// builds the XDF system maps, initializes the callback and every user and internal map,
        /// and ends by activating as PrimaryClientOrLocal. A second call does nothing once
        /// isInitialized is true.
        /// </summary>
        public void initialize()
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("initialize for objectgrid: {0}", this);
            }

            lock (this)
            {
                if (!isInitialized)
                {
                    try
                    {
                        // A timeout of 0 means none was set, so the default applies and is flagged
                        // as default. setTxTimeout(0) therefore also ends up with the default
                        // value.
                        if (ivTxTimeout == 0)
                        {
                            ivTxTimeout = ObjectGridConstants.DEFAULT_TX_TIMEOUT_VALUE;
                            ivIsDefaultTxTimeout = true;

                            if (ivInternal == false)
                            {
                                // The dictionary is static and shared by every grid in the
                                // process, so the default-timeout message is logged at most once
                                // for each grid name.
                                lock (txTimoutInfoMap)
                                {
                                    if (txTimoutInfoMap.ContainsKey(name) == false)
                                    {
                                        txTimoutInfoMap.Add(name, true);
                                        logger.Info(new MessageKey("DEFAULT_TRANSACTION_TIMEOUT_CWOBJ0059"), name);
                                    }
                                }
                            }
                        }

                        // trigger the transaction manager to wake up and do its thing.
                        transactionManager = new TransactionManager(null, this);

                        // Set only after the timeout defaults are applied. From here on the
                        // setters that check isInitializing reject changes, while defineMap still
                        // works until isInitialized becomes true.
                        isInitializing = true;

                        //initialize the isXDFEligible status before the configuration
                        isXDFEnabled = true;
                        _isXDFEligible = true;
                        if (logger.IsDebugEnabled)
                        {
                            string mapSetName="";
                            if (mapSetConfig != null) {
                                mapSetName = (", mapset=" + mapSetConfig.getName());
                            }
                            logger.Debug("initialize: isXDFEligible for ObjectGrid " + name + mapSetName
                                    + " is " + (_isXDFEligible ? "enabled" : "disabled"));

                            logger.Debug("initialize grid:" + name + ", XDF setup");
                        }

                        // The XDF internal system maps are created before the user and internal
                        // maps are initialized below.
                        XDFHelper.createXDFInternalSystemMaps(this, ivObjectGridType);

                        try
                        {
                            // A TransactionCallbackException passes through as is, and any other
                            // failure is logged and wrapped in one.
                            txCallback.initialize(this);
                        }
                        catch (TransactionCallbackException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            logger.Warn(new MessageKey("GENERAL_EXCEPTION_WARNING_CWOBJ0006"), ex);
                            throw new TransactionCallbackException(ex);
                        }
                        //SerializationInfoCache can be created by the constructor of a sub-class if necessary.
                        //So re-check here before we complain at runtime.
                        if (serializationInfoCache == null)
                        {
                            // Server grids get a cache only for the system entity-manager
                            // map set; with that type, mapSetConfig must not be null.
                            if ((ivObjectGridType != ObjectGridConstants.SERVER) || (mapSetConfig.getName().Equals(Constants.SYSTEM_ENTITYMANAGER_MAPSET_NAME)))
                            {
                                serializationInfoCache = new SerializationInfoCacheImpl(this);
                            }
                        }
                        // Userdefined Backing Maps
                        HashSet<String> mapsToLateActivate = new HashSet<String>();
                        // Each user map's name is gathered into the set as that map is
                        // initialized.
                        foreach (BaseMap userMap in baseMaps.Values)
                        {
                            if (userMap != null)
                            {
                                mapsToLateActivate.Add(userMap.getName());
                                userMap.initialize();
                            }
                        }

                        // Internal MapsMust be after all plugins have the ObjectGrid Configured
                        foreach (BaseMap internalMap in internalMaps.Values)
                        {
                            if (internalMap != null)
                            {
                                internalMap.initialize();
                            }
                        }

                        // isInitialized must be true before the call below, because activate
                        // throws on an uninitialized grid.
                        isInitializing = false;
                        isInitialized = true;
                        activate(ActivationType.PrimaryClientOrLocal);
                    }
                    catch (Exception ex)
                    {
                        // Any failure tears the grid down and marks it initialized and destroyed,
                        // so initialize is not retried and getSession refuses to run.
                        logger.Warn(new MessageKey("GENERAL_EXCEPTION_WARNING_CWOBJ0006"), ex);
                        try
                        {
                            destroy();
                        }
                        catch (Exception innerex)
                        {
                            logger.Warn(new MessageKey("GENERAL_EXCEPTION_WARNING_CWOBJ0006"), innerex);
                        }
                        isInitialized = true;
                        ivDestroyed = true; //clean up everything
                        if (ex is GridException)
                        {
                            throw;  //if ObjectGridException rethrow
                        }
                        throw new GridException(ex);
                    }
                }
            }

            if (logger.IsExitEnabled)
            {
                logger.Exit("initialize for objectgrid: {0}", this);
            }
        }

        /// <summary>
        /// Must be called before initialization. Setting a RemoteTransactionCallback also turns on
        /// remote flush, which changes what getTransactionCallback returns.
        /// </summary>
        public void setTransactionCallback(TransactionCallback callback)
        {
            if (isInitialized || isInitializing)
            {
                logger.Error(new MessageKey("ILLEGAL_STATE_EXCEPTION_CWOBJ0001"), "setTransactionCallback");
                throw new InvalidOperationException("Past the ObjectGrid initialization state.  Can not set the TransactionCallback plugin.");
            }

            if (callback == null)
            {
                throw new ArgumentException("callback parameter can not be null");
            }

            this.txCallback = callback;

            if (this.txCallback is RemoteTransactionCallback)
            {
                ivRemoteFlushEnabled = true;

                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Configurated TCB is {0} enabling client map and session flush() capabilities.",
                            this.txCallback.GetType().AssemblyQualifiedName);
                }
            }
        }
        #endregion
        
        #region ObjectGridExtensions
        public String getName()
        {
            return name;
        }

        /// <summary>
        /// Renaming is allowed only before initialization, and a null name is rejected. Lock names
        /// built in the constructor keep the earlier name.
        /// </summary>
        public void setName(String gridName)
        {
            if (isInitialized || isInitializing)
            {
                logger.Error(new MessageKey("ILLEGAL_STATE_EXCEPTION_CWOBJ0001"), "setName");
                throw new InvalidOperationException("Past the ObjectGrid initialization state.  Can not set the ObjectGrid name.");
            }

            if (gridName == null)
            {
                throw new ArgumentException("The name of an ObjectGrid cannot be null");
            }

            this.name = gridName;
        }

        /// <summary>
        /// Accepts only the literal "IBM_TXID" and throws ArgumentException for any other name,
        /// including null via the Equals call. The slot itself comes from SlotManager.
        /// </summary>
        public Int32 reserveSlot(String containerName)
        {
            if (false == containerName.Equals("IBM_TXID"))
            {
                throw new ArgumentException("Use TxID.SLOT_NAME as an argument on the reserveSlot method");
            }
            return slotManager.reserveSlot(containerName);
        }

        public IList<string> getListOfMapNames()
        {
            return internalGetListOfMapNames(false);
        }

        /// <summary>
        /// With includeInternal false the list holds user maps and only the non-internal dynamic
        /// maps. With true it holds the names of user, dynamic, system and internal maps. Template
        /// names are never included.
        /// </summary>
        private IList<String> internalGetListOfMapNames(Boolean includeInternal)
        {
            List<String> mapNames = new List<String>();

            mapNames.AddRange(baseMaps.Keys);

            if (includeInternal)
            {
                mapNames.AddRange(dynamicMaps.Keys);
                mapNames.AddRange(systemMaps.Keys);
                mapNames.AddRange(internalMaps.Keys);
            }
            else if (dynamicMaps.Count > 0)
            {
                // Dynamic maps are filtered one by one because a dynamic map can be internal when
                // its template configuration says so.
                foreach (BaseMap bm in dynamicMaps.Values)
                {
                    if (!bm.isInternal())
                    {
                        mapNames.Add(bm.getName());
                    }
                }
            }

            return mapNames;
        }

        public Boolean isDestroyed()
        {
            return ivDestroyed;
        }

        /// <summary>
        /// The parameterless form destroys with the default type. The outer lock is harmless
        /// because monitors are reentrant and destroy(int) locks again.
        /// </summary>
        public void destroy()
        {
            lock (this)
            {
                destroy(DESTROY_DEFAULT);
            }
        }

        /// <summary>
        /// Runs at most once: after ivDestroyed is set, later calls only log entry and exit.
        /// </summary>
        public void destroy(int destroyType)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("destroy: {0} {1}", getDestroyType(destroyType), this);
            }

            lock (this)
            {
                if (!ivDestroyed)
                {
                    try
                    {
                        // Only a grid active as PrimaryClientOrLocal is deactivated first. A grid
                        // whose activation failed was reset to NotActivated and skips this step.
                        if (ivActivationType == ActivationType.PrimaryClientOrLocal)
                        {
                            deactivate(false);
                        }

                        foreach (BaseMap baseMap in baseMaps.Values)
                        {
                            if (baseMap != null)
                            {
                                baseMap.destroy(destroyType);
                            }
                        }

                        foreach (BaseMap dynamicMap in dynamicMaps.Values)
                        {
                            if (dynamicMap != null)
                            {
                                dynamicMap.destroy(destroyType);
                            }
                        }

                        foreach (BaseMap systemMap in systemMaps.Values)
                        {
                            if (systemMap != null)
                            {
                                systemMap.destroy(destroyType);
                            }
                        }

                        // Marked destroyed before the internal maps are torn down, so the pop
                        // methods reached while internal maps are being destroyed already fall
                        // back to unpooled sessions.
                        ivDestroyed = true;
                        foreach (BaseMap internalMap in internalMaps.Values)
                        {
                            if (internalMap != null)
                            {
                                internalMap.destroy(destroyType);
                            }
                        }

                        // Only the open-session stack is emptied. The closed-session stack keeps
                        // its entries, but pushClosedSession and popClosedSession stop using it
                        // once the grid is destroyed.
                        flushAllSessions();

                        if (transactionManager != null)
                        {
                            transactionManager.destroy();
                        }
                    }
                    finally
                    {
                        // The finally block sets the flag even when a map's destroy throws, so a
                        // half-finished destroy is never run a second time.
                        ivDestroyed = true;
                    }
                }
            }

            if (logger.IsExitEnabled)
            {
                logger.Exit("destroy: {0}", this);
            }
        }
        #endregion

        #region BackingMapManager Expecting This Interface
        public bool isDefaultTxTimeout()
        {
            return ivIsDefaultTxTimeout;
        }

        public bool isRemoteFlushEnabled()
        {
            return ivRemoteFlushEnabled;
        }

        /// <summary>
        /// Builds a map like defineMap does, but does not register it. The caller has to pass it
        /// back through setMaps for it to become part of the grid.
        /// </summary>
        public BackingMap createMap(String mapName)
        {
            if (isInitialized)
            {
                logger.Error(new MessageKey("ILLEGAL_STATE_EXCEPTION_CWOBJ0001"), "createMap");
                throw new InvalidOperationException("Past the ObjectGrid initialization state.  Can not define additional Maps.");
            }

            if (mapName == null)
            {
                throw new ArgumentException("The name of a BackingMap cannot be null");
            }
            return createNewMap(mapName, false, false, false, null);
        }

        /// <summary>
        /// Replaces the whole user-map registry. Each element must be a BaseMap, and a later
        /// element with the same name overwrites an earlier one.
        /// </summary>
        public void setMaps(System.Collections.IList mapList)
        {
            if (isInitialized)
            {
                logger.Error(new MessageKey("ILLEGAL_STATE_EXCEPTION_CWOBJ0001"), "setMaps");
                throw new InvalidOperationException("Past the ObjectGrid initialization state.  Can not define additional Maps.");
            }

            baseMaps.Clear();
            foreach (BackingMap builder in mapList)
            {
                baseMaps[builder.getName()] = (BaseMap)builder;
            }
        }

        /// <summary>
        /// Stores the value as given and clears the default flag. A value of 0 is still replaced by
        /// the default in initialize, which sets the flag again.
        /// </summary>
        public void setTxTimeout(Int32 seconds)
        {
            if (isInitialized || isInitializing)
            {
                logger.Error(new MessageKey("ILLEGAL_STATE_EXCEPTION_CWOBJ0001"), "setTxTimeout");
                throw new InvalidOperationException("Past the ObjectGrid initialization state.  Can not set the transaction timeout value.");
            }
            ivTxTimeout = seconds;
            ivIsDefaultTxTimeout = false;
        }

        public Int32 getTxTimeout()
        {
            return ivTxTimeout;
        }

        public void setTxIsolation(Int32 level)
        {
            if (this.isInitialized || this.isInitializing)
            {
                logger.Error(new MessageKey("ILLEGAL_STATE_EXCEPTION_CWOBJ0001"), "setTxIsolation");
                throw new InvalidOperationException("Past the ObjectGrid initialization state.  Can not set the transaction isolation value.");
            }
            if (logger.IsDebugEnabled)
            {
                logger.Debug("switching TransactionIsolationLevel from '{0}' to '{1}' for grid '{2}", this.ivTxIsolation, level, this.getName());
            }
            // Validation runs before assignment, so a rejected level leaves the previous isolation
            // value in place.
            ObjectGridConfigurationImpl.validateTxIsolation(level);
            this.ivTxIsolation = level;
        }

        public Int32 getTxIsolation()
        {
            return ivTxIsolation;
        }

        public Int32 getMinReplicasRequired()
        {
            return 0;
        }

        public Int32 getClientGetRequestSlot()
        {
            return ivClientGetRequestSlot;
        }

        /// <summary>
        /// For a grid "g" whose type is LOCAL this gives "ObjectGridImpl{name=g, type=LOCAL}".
        /// </summary>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("ObjectGridImpl{name=").Append(name);
            sb.Append(", type=").Append(getObjectGridTypeString());
            sb.Append('}');

            return sb.ToString();
        }
        #endregion

        public String getClientID()
        {
            return ivClientID;
        }

        /// <summary>
        /// The client ID is kept both here and in the log-sequence info, so the two stay in step.
        /// </summary>
        public void setClientID(String clientID)
        {
            this.ivClientID = clientID;
            this.logSeqInfo.IvClientID = clientID;
        }

        /// <summary>
        /// Creates, configures, initializes and publishes one dynamic or system map. It holds the
        /// per-name write lock for the whole operation and the grid's dynamic-map read lock for the
        /// creation part. If the map already exists it is returned unchanged. On failure the
        /// half-built map is removed and destroyed, and an UndefinedMapException is thrown.
        /// </summary>
        public BaseMap addMap(Session session, IBackingMapConfiguration mapConfig, String mapName, RWLock rwlock, Boolean initializeCheck)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("addMap {0}", session, mapConfig, mapName, mapConfig.isInternalMap());
            }
            // With no lock passed in, the lock is looked up here. It is still null when this
            // thread is already building the same name.
            RWLock l = rwlock != null ? rwlock : getDynamicMapLock(mapName);
            if (mapConfig == null || mapConfig.getName() == null)
            {
                throw new ArgumentException("The BackingMapConfiguration or the name of the map cannot be null");
            }
            // A non-template configuration may omit the map name and takes the configuration's
            // name. A template configuration needs an explicit name and throws otherwise.
            if (mapName == null && !mapConfig.isTemplate())
            {
                mapName = mapConfig.getName();
            }
            else if (mapName == null && mapConfig.isTemplate())
            {
                throw new ArgumentException("The map name cannot be null for a dynamic map.");
            }

            // The per-name write lock blocks other threads' getMap re-checks for this name until
            // the map has been published or the creation has failed.
            if (l != null)
            {
                l.startWriting();
            }

            Boolean locked = false;
            try
            {
                // Another thread may have finished the map while this one waited. In that case the
                // existing map is returned and the name's lock entry is dropped.
                BaseMap newMap = getBaseMap(mapName);
                if (newMap != null)
                {
                    dynamicMapLocks.Remove(mapName);
                    return newMap;
                }

                // the following two functionalities need to be mutually exclusive:
                //    1. activating client BaseMaps (addMap call onwards), this activity goes without synchronizing on the OG.
                //    2. other map activation/deactivation functionalities (activate, deactivate, and/or adding maps to cachedStates library for committed replication), 
                //       these functionalities currently require the OG to be locked.
                // we lock the grid here to synchronize. 
                addDynamicMapReadLock.startReading();
                locked = true;

                try
                {
                    // A grid that is not activated accepts new maps only when initializeCheck is
                    // false. In that case the new map is not activated either, because it would be
                    // activated with the NotActivated type.
                    if (ivActivationType == ActivationType.NotActivated)
                    {
                        if (initializeCheck)
                        {
                            throw new System.InvalidOperationException("Unable to add dynamic map due to the current state of the grid is not activated.");
                        }
                    }

                    // The configuration's template flag is passed as the new map's dynamic flag,
                    // and the template flag passed to createNewMap is false, so the result is a
                    // concrete map rather than a template.
                    newMap = createNewMap(mapName, mapConfig.isTemplate(), false, mapConfig.isInternalMap(), null);

                    BackingMapConfigurationImpl bmc = (BackingMapConfigurationImpl)mapConfig;
                    ObjectGridConfigurationImpl.configureBackingMap(bmc, newMap);

                    // Need to keep track of maps that are defined dynamically and yet to be activated,
                    // so that the client can be directed to the server with these maps.
                    LinkedHashMap<string, BaseMap> pending = pendingDynamicMaps;
                    // The thread-static set is created on first use. Recording the map here makes
                    // it findable by getMap on this thread before it is published.
                    if (pending == null)
                    {
                        pending = new LinkedHashMap<String, BaseMap>();
                        pendingDynamicMaps = pending;
                    }
                    pending[(String)mapName] = newMap;

                    // On a client grid a template-based map is also enabled against the remote
                    // deployment found through the location service for this grid's domain.
                    if (mapConfig.isTemplate() && ivObjectGridType == ObjectGridConstants.CLIENT)
                    {
                        ILocationService locSvc = LocationServiceFactory.getRemoteLocationService(domainName);

                        ObjectGridDeployment deployment = gridManager.getRemoteObjectGridDeployment(locSvc, name);
                        gridManager.enableClientBaseMap(deployment, newMap);

                        // Map creation is sent inside a transaction. When the session has none,
                        // one is started here and committed in the finally block.
                        if (isServerOgSecurityEnabled)
                        {
                            RemoteTransactionCallback txCallback = (RemoteTransactionCallback)this.txCallback;
                            Boolean tranRequired = false;

                            // Create a transaction if this is has not participated in one
                            if (!session.isTransactionActive())
                            {
                                session.begin();
                                tranRequired = true;
                            }
                            try
                            {
                                ClientTransactionContext tranContext = txCallback.getClientTransactionContext(session.getTxID());

                                PartitionManagerImpl pm = (PartitionManagerImpl)newMap.getPartitionManager();
                                String mapSetName = newMap.getMapSetName();

                                int parNum;
                                // A transaction pinned to a partition of this map's map set reuses
                                // that partition. If it is pinned to partition 3 of the same map
                                // set, 3 is used. Otherwise a random partition in the range 0 to
                                // partition count minus 1 is picked.
                                if (tranContext.ivPinnedPartition != -1 && mapSetName.Equals(tranContext.ivPinnedMapSet))
                                {
                                    parNum = tranContext.ivPinnedPartition;
                                }
                                else
                                {
                                    Random random = new Random();
                                    parNum = random.Next(pm.getNumOfPartitions());
                                }

                                txCallback.sendMapCreation(tranContext, (String)mapName, mapSetName, parNum);
                            }
                            finally
                            {
                                //only try to commit file the session was created here
                                if (tranRequired)
                                {
                                    // Commits only the transaction this method began, leaving any
                                    // transaction the caller had open to the caller.
                                    session.commit();
                                }
                            }
                        }
                    }

                    // Template-based maps are also activated with the grid's current activation
                    // type. Maps built from other configurations are initialized but not activated
                    // here.
                    newMap.initialize();

                    if (mapConfig.isTemplate())
                    {
                        newMap.activate(ivActivationType);
                    }

                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Successfully created a dynamic map {0}", mapName);
                    }

                    // Names with the system prefix go into systemMaps, and only this one entry
                    // leaves the pending set. The thread-static reference is cleared once the set
                    // is empty.
                    if (((String)mapName).StartsWith(Constants.SYSTEM_MAP_PREFIX))
                    {
                        pending.Remove((String)mapName);
                        systemMaps[mapName] = newMap;
                        dynamicMapLocks.Remove(mapName);
                        if (pending.Count == 0)
                        {
                            pendingDynamicMaps = null;
                        }
                    }
                    else
                    {
                        // In insertion order, the map and every entry recorded after it move into
                        // dynamicMaps. With pending X, Y, Z and mapName Y, both Y and Z are
                        // published while X stays pending for its own addMap. The thread-static
                        // reference is then cleared.
                        List<String> dynamicMapsAdded = new List<String>();
                        IEnumerator<KeyValuePair<String, BaseMap>> iter = pending.GetEnumerator();
                        while (iter.MoveNext())
                        {
                            KeyValuePair<String, BaseMap> entry = iter.Current;
                            String key = entry.Key;
                            if (mapName.Equals(key))
                            {
                                dynamicMaps[key] = pending[key];
                                dynamicMapsAdded.Add(key);
                                while (iter.MoveNext())
                                {
                                    key = iter.Current.Key;

                                    dynamicMaps[key] = pending[key];

                                    dynamicMapsAdded.Add(key);
                                }

                                dynamicMapLocks.Remove(mapName);
                                pendingDynamicMaps = null;
                            }
                        }

                        // Keys are removed only after the enumeration ends, because removing them
                        // inside the loop would invalidate the enumerator.
                        foreach (String key in dynamicMapsAdded)
                        {
                            pending.Remove(key);
                        }
                    }
                    return newMap;
                }
                catch (Exception ex)
                {
                    // Rollback: the failed map is removed from whichever registry matches its
                    // prefix, deactivated if it got as far as initialization, destroyed, and
                    // dropped from the pending set.
                    LinkedHashMap<String, BaseMap> pending = pendingDynamicMaps;
                    if (pending != null)
                    {
                        List<String> dynamicMapsAdded = new List<String>();
                        IEnumerator<KeyValuePair<String, BaseMap>> iter = pending.GetEnumerator();
                        while (iter.MoveNext())
                        {
                            KeyValuePair<String, BaseMap> entry = iter.Current;
                            String key = entry.Key;
                            if (mapName.Equals(key))
                            {
                                BaseMap tempMap = pending[key];
                                dynamicMapsAdded.Add(key);

                                if (((String)mapName).StartsWith(Constants.SYSTEM_MAP_PREFIX))
                                {
                                    systemMaps.Remove(key);
                                }
                                else
                                {
                                    dynamicMaps.Remove(key);
                                }

                                if (tempMap != null)
                                {
                                    if (logger.IsDebugEnabled)
                                    {
                                        logger.Debug("removing a map {0}", mapName);
                                    }
                                    if (tempMap.isInitialized())
                                    {
                                        tempMap.deactivate(true);
                                    }
                                    tempMap.destroy(DESTROY_DEFAULT);
                                }
                                pendingDynamicMaps = null;
                            }
                        }

                        foreach (String key in dynamicMapsAdded)
                        {
                            pending.Remove(key);
                        }
                    }

                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Problem occurred creating dynamic map {0} {1}", mapName, ex);
                    }
                    // Every failure in the creation body reaches the caller as an
                    // UndefinedMapException carrying the cause.
                    throw new UndefinedMapException("Exception occurred initializing dynamic map " + mapName, ex);
                }
            }
            finally
            {
                // Locks are released in reverse order of acquisition: first the grid's read lock,
                // then the per-name write lock.
                if (locked)
                {
                    addDynamicMapReadLock.stopReading();
                    locked = false;
                }

                if (l != null)
                {
                    l.stopWriting();
                }

                if (logger.IsExitEnabled)
                {
                    logger.Exit("addMap");
                }
            }
        }

        // *************************XDF ************************
        public SerializerFactory getSerializerFactory()
        {
            return xdfSerializerFactory;
        }

        /// <summary>
        /// Replaces the factory the constructor created. activate passes the grid to whichever
        /// factory is set at that time.
        /// </summary>
        public void setSerializerFactory(SerializerFactory xdfSerFactory)
        {
            this.xdfSerializerFactory = xdfSerFactory;
        }

        public Int32 getObjectGridType()
        {
            return ivObjectGridType;
        }

        /// <summary>
        /// Only CLIENT and LOCAL have names here. Any other type gives "UNKNOWN: " followed by the
        /// number.
        /// </summary>
        public String getObjectGridTypeString()
        {
            switch (ivObjectGridType)
            {
                case ObjectGridConstants.CLIENT:
                    return "CLIENT";
                case ObjectGridConstants.LOCAL:
                    return "LOCAL";
                default:
                    return "UNKNOWN: " + ivObjectGridType;
            }
        }

        /// <summary>
        /// Internal maps are created with the internal flag. Only lookups that pass
        /// checkInternalMaps, getInternalMap, and the all-names list return them.
        /// </summary>
        public BackingMap defineInternalMap(String mapName)
        {
            if (isInitialized)
            {
                logger.Error(new MessageKey("ILLEGAL_STATE_EXCEPTION_CWOBJ0001"), "defineInternalMap");
                throw new InvalidOperationException("Past the ObjectGrid initialization state.  Can not define additional Maps.");
            }

            if (mapName == null)
            {
                throw new ArgumentException("The name of a BackingMap cannot be null");
            }

            BaseMap newMap = createNewMap(mapName, false, false, true, null);
            if (logger.IsDebugEnabled)
                logger.Debug("defineInternalMap - {0}, {1}", mapName, newMap);
            internalMaps[mapName] = newMap;

            return newMap;
        }

        /// <summary>
        /// Looks only in the internal registry and returns null for unknown names.
        /// </summary>
        public BaseMap getInternalMap(String mapName)
        {
            BaseMap map = null;
            internalMaps.TryGetValue(mapName, out map);
            return map;
        }

        public IList<String> getListOfAllMapNames()
        {
            return internalGetListOfMapNames(true);
        }

        public IMapSet getMapSetConfig()
        {
            return this.mapSetConfig;
        }

        /// <summary>
        /// Returns null when the grid has no map set configuration.
        /// </summary>
        public String getMapSetName()
        {
            if (this.mapSetConfig != null)
                return this.mapSetConfig.getName();
            return null;
        }

        /// <summary>
        /// Returns a pooled or new session with no security applied.
        /// </summary>
        public SessionImpl popSession()
        {
            return popSession(null, GET_NON_SECURE_SESSION);
        }

        /// <summary>
        /// Return an open or new session
        /// </summary>
        public SessionImpl popSession(ICredentialGenerator credGenerator, Int32 securityType)
        {
            // Takes the most recently pushed open session from the stack, or builds a new one when
            // the stack is empty or the grid is destroyed, then applies the requested security and
            // sets attribute 13.
            SessionImpl retVal = null;

            if (logger.IsEntryEnabled)
            {
                logger.Entry("popSession {0}", sessionIndex);
            }

            if (ivDestroyed)
            {
                retVal = getSessionNoSecurity();
            }
            else
            {
                // The stack is used last in, first out: with an index of 2, slot 1 is taken,
                // cleared to null, and the index drops to 1.
                lock (sessions)
                {
                    if (sessionIndex != 0)
                    {
                        retVal = sessions[--sessionIndex];
                        sessions[sessionIndex] = null;
                    }
                }

                if (retVal == null)
                {
                    retVal = getSessionNoSecurity();
                }
            }

            // The security step is skipped only for GET_NON_SECURE_SESSION.
            if (securityType != GET_NON_SECURE_SESSION)
            {
                setSessionSecurity(retVal, credGenerator, securityType);
            }

            // By default, user methods must see external.
            retVal.setSessionAttribute(13);

            if (logger.IsExitEnabled)
            {
                logger.Exit("popSession {0}", retVal.identity());
            }

            return retVal;
        }

        /// <summary>
        /// Puts a session back on the open stack. Null sessions, sessions with an active
        /// transaction, and any session pushed after the grid is destroyed are dropped.
        /// </summary>
        public void pushSession(SessionImpl session)
        {
            if (session != null)
            {
                if (!ivDestroyed)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("pushSession {0}", session.identity());
                    }

                    // A session still inside a transaction is not pooled, so a later popSession
                    // never hands out a session with an open transaction.
                    if (session.isTransactionActive())
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("A pooled session was returned that was still active, {0}", session);
                        }
                        return;
                    }

                    session.resetSessionAttributes();

                    lock (sessions)
                    {
                        // Once the stack holds 100 sessions, further pushes are dropped silently.
                        if (sessionIndex < sessionCacheSize)
                        {
                            sessions[sessionIndex++] = session;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like pushSession, but only sessions that report isClosed are pooled, and the limit is
        /// 50.
        /// </summary>
        public void pushClosedSession(SessionImpl session)
        {
            if (session != null)
            {
                if (!ivDestroyed)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("pushClosedSession");
                    }

                    if (!session.isClosed())
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("A session was returned that was not closed, {0}", session);
                        }
                        return;
                    }

                    session.resetSessionAttributes();

                    lock (closedSessions)
                    {
                        if (closedSessionIndex < closedSessionCacheSize)
                        {
                            closedSessions[closedSessionIndex++] = session;
                        }
                    }
                }
            }
        }

        public SessionImpl popClosedSession()
        {
            return popClosedSession(null, GET_NON_SECURE_SESSION);
        }

        /// <summary>
        /// Reuses the most recently closed session and calls reOpen on it, or builds a new session.
        /// Unlike popSession it does not set attribute 13. getSession obtains its sessions here.
        /// </summary>
        public SessionImpl popClosedSession(ICredentialGenerator credGenerator, Int32 securityType)
        {
            SessionImpl retVal = null;

            if (logger.IsDebugEnabled)
            {
                logger.Debug("popClosedSession {0}", sessionIndex);
            }

            if (ivDestroyed)
            {
                retVal = getSessionNoSecurity();
            }
            else
            {
                lock (closedSessions)
                {
                    if (closedSessionIndex != 0)
                    {
                        retVal = closedSessions[--closedSessionIndex];
                        closedSessions[closedSessionIndex] = null;
                    }
                }

                if (retVal == null)
                {
                    retVal = getSessionNoSecurity();
                }
                else
                {
                    // Only a pooled session needs reOpen, because a session from
                    // getSessionNoSecurity is new.
                    retVal.reOpen();
                }
            }

            if (securityType != GET_NON_SECURE_SESSION)
            {
                setSessionSecurity(retVal, credGenerator, securityType);
            }

            return retVal;
        }

        /// <summary>
        /// Returns the pool array itself, not a copy, so writes through it change the live stack.
        /// </summary>
        public SessionImpl[] getClosedSessions()
        {
            return closedSessions;
        }

        public Int32 getClosedSessionIndex()
        {
            return closedSessionIndex;
        }

        /// <summary>
        /// Stores the value as is, and the push and pop methods then use it as the depth of the
        /// closed-session stack.
        /// </summary>
        public Int32 setClosedSessionIndex(Int32 closedSessionIndex)
        {
            this.closedSessionIndex = closedSessionIndex;
            return closedSessionIndex;
        }

        public LogSequenceObjectGridInfo getLogSequenceObjectGridInfo()
        {
            return logSeqInfo;
        }

        public String getObjectGridName()
        {
            return this.name;
        }
        // ***************** CLIENT SECURITY ************************************
        public void setClientSecurityConfiguration(ClientSecurityConfiguration csConfig)
        {
            ivCsConfig = csConfig;
        }

        public ClientSecurityConfiguration getClientSecurityConfiguration()
        {
            return ivCsConfig;
        }

        public ActivationType getActivationType()
        {
            return this.ivActivationType;
        }

        public XsTransportType getTransportType()
        {
            return transportType;
        }

        public void setSerializationInfoCache(SerializationInfoCacheImpl cache)
        {
            serializationInfoCache = cache;
        }

        public SerializationInfoCacheImpl getSerializationInfoCache()
        {
            return serializationInfoCache;
        }

        /// <summary>
        /// Turns a destroy type into log text: 0 gives "DEFAULT(0)", 1 gives "MEMORY(1)", and 7
        /// gives "Unsupported(7)".
        /// </summary>
        public static String getDestroyType(int type)
        {
            switch (type)
            {
                case 0: return "DEFAULT(" + type + ")";
                case 1: return "MEMORY(" + type + ")";
            }
            return "Unsupported(" + type + ")";
        }

        public TransactionManager getTransactionManager()
        {
            return this.transactionManager;
        }
        /// <summary>
        /// Owners below 1 get the domain name, falling back to the grid name, together with the
        /// cache's epoch or -1 when there is no cache. With owner 0, no cache, a null domain and
        /// grid "g", the result is ("g", -1). Owners of 1 or more throw.
        /// </summary>
        public SerializationDomainInfo getDomainForOwner(short owner)
        {
            long epoch = -1;
            if (owner < 1)
            {
                if (serializationInfoCache != null)
                {
                    epoch = serializationInfoCache.getGridMDEpoch();
                }
                return new SerializationDomainInfo(domainName != null ? domainName : name, epoch);

            }
            else
            {
                throw new System.InvalidOperationException("Invalid domain owner: " + owner);
            }
        }

        public void setCustomProperties(IDictionary<string, string> customProps)
        {
            // The validated result is stored, and getCustomProperties hands out only a read-only
            // view of it.
            customProperties = CustomPropertyHelper.getValidatedProperties(customProps);
        }

        public IDictionary<string, string> getCustomProperties()
        {
            return CustomPropertyHelper.getReadOnlyProperties(customProperties);
        }

        /// <summary>
        /// Throws ArgumentException until initialize has set isInitialized.
        /// </summary>
        public bool IsXDFEnabled()
        {
            if (isInitialized == false)
            {
                throw new System.ArgumentException("Unable to determine XDF availability until the ObjectGrid has been initialized.");
            }
            return isXDFEnabled;
        }

        // To check whether this objectgrid can use xdf or not?
        public bool isXDFEligible()
        {
            return _isXDFEligible;
        }

        /// <summary>
        /// Clears only the used slots of the open-session stack and resets its index, so later pops
        /// build new sessions.
        /// </summary>
        private void flushAllSessions()
        {
            lock (sessions)
            {
                int i;
                for (i = 0; i < sessionIndex; i++)
                {
                    sessions[i] = null;
                }

                sessionIndex = 0;
            }
        }

        /// <summary>
        /// Logs the method name with the message and throws InvalidOperationException when the grid
        /// is initialized or initializing.
        /// </summary>
        private void assertNotInitializing(String m, String x)
        {
            if ((isInitialized || isInitializing))
            {
                logger.Error(new MessageKey("ILLEGAL_STATE_EXCEPTION_CWOBJ0001"), m + ":" + x);
                throw new System.InvalidOperationException(x);
            }
        }

        /// <summary>
        /// Applies the same test and throws the same exception as assertNotInitializing.
        /// </summary>
        private void assertNotInitialized(String m, String x)
        {
            if ((isInitialized || isInitializing))
            {
                logger.Error(new MessageKey("ILLEGAL_STATE_EXCEPTION_CWOBJ0001"), m + ":" + x);
                throw new System.InvalidOperationException(x);
            }
        }

        /// <summary>
        /// A null array counts as empty.
        /// </summary>
        private bool isEmpty<T>(T[] array)
        {
            return (array == null || array.Length == 0);
        }

        private bool isEmpty<T>(ICollection<T> coll)
        {
            return (coll == null || coll.Count == 0);
        }
        /// <summary>
        /// The resync period is stored in seconds and defaults to 30.
        /// </summary>
        public void setTransactionResyncTimer(int period)
        {
            this.transactionResyncPeriod = period;
        }
        public int getTransactionResyncTimer()
        {
            return this.transactionResyncPeriod;
        }
        /// <summary>
        /// Only user and dynamic maps that use XDF copy-to-bytes are visited, and both key and
        /// value serializer plugins are cast to XDFSerializerPlugin before their cached descriptors
        /// are cleared.
        /// </summary>
        public void clearXDFCacheInMaps()
        {
            foreach (BaseMap baseMap in baseMaps.Values)
            {
                //if map is XDF eligible, then clear the plugins's xdf cache
                if (baseMap != null && baseMap.isCopyToBytesXDF())
                {
                    XDFSerializerPlugin kxsp = (XDFSerializerPlugin)baseMap.getSerializerAccessor().getMapSerializerPlugin().getKeySerializerPlugin();

                    XDFSerializerPlugin vxsp = (XDFSerializerPlugin)baseMap.getSerializerAccessor().getMapSerializerPlugin().getValueSerializerPlugin();

                    kxsp.clearCachedDescriptors();
                    vxsp.clearCachedDescriptors();
                }
            }
            foreach (BaseMap d in dynamicMaps.Values)
            {

                if (d != null && d.isCopyToBytesXDF())
                {
                    XDFSerializerPlugin kxsp = (XDFSerializerPlugin)d.getSerializerAccessor().getMapSerializerPlugin().getKeySerializerPlugin();

                    XDFSerializerPlugin vxsp = (XDFSerializerPlugin)d.getSerializerAccessor().getMapSerializerPlugin().getValueSerializerPlugin();

                    kxsp.clearCachedDescriptors();
                    vxsp.clearCachedDescriptors();
                }
            }
        }

        /// <summary>
        /// The session's retry timeout wins when positive, then the client properties' value when
        /// positive. Otherwise the transaction timeout in milliseconds is used, capped at 30000: 10
        /// seconds gives 10000, and 60 seconds gives 30000.
        /// </summary>
        private long getRequestTimeout(Session si, ClientProperties clientProp)
        {
            if (si.getRequestRetryTimeout() > 0)
            {
                return si.getRequestRetryTimeout();
            }
            if (clientProp != null && clientProp.RequestRetryTimeout > 0)
            {
                return clientProp.RequestRetryTimeout;
            }
            return Math.Min(si.getTransactionTimeout() * 1000L, 30000L);
        }

        /// <summary>
        /// Throws GridException for any grid that is not a CLIENT. For a client grid the call logs
        /// the new epoch and returns.
        /// </summary>
        public void _setGridMDEpoch(long newEpoch)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("_setGridMDEpoch newEpoch == {0}, grid name ={1}, obj grid ={2}", newEpoch, name, this);
            }
            if (ivObjectGridType != ObjectGridConstants.CLIENT)
            {
                throw new GridException("Called for non CLIENT object grid. Internal error");
            }
        }

        public bool isCopyToBytesEnabled()
        {
            return _isCopyToBytesEnabled;
        }

        /// <summary>
        /// setSessionSecurity compares security types by equality, so only the exact values 1 and 4
        /// have special handling.
        /// </summary>
        public const int GET_NON_SECURE_SESSION = 1;
        public const int GET_SESSION_DEFAULT = 2;
        public const int GET_SESSION_WITH_CREDENTIAL_GENERATOR = 4;
        /// <summary>
        /// Fixed sizes of the open-session and closed-session stacks. Sessions pushed beyond them
        /// are not kept.
        /// </summary>
        private const int sessionCacheSize = 100;
        private const int closedSessionCacheSize = 50;
        public const int DESTROY_DEFAULT = 0;
        public const int DESTROY_MEMORY_ONLY = 1;

        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "ObjectGridImpl");

        /// <summary>
        /// One shared no-op callback. It is the initial txCallback and the value
        /// getTransactionCallback returns while remote flush is enabled.
        /// </summary>
        public static readonly TransactionCallback defaultTransactionCallback = new DefaultTransactionCallbackImpl();

        /// <summary>
        /// Every member does nothing, and isExternalTransactionActive always reports false.
        /// </summary>
        internal class DefaultTransactionCallbackImpl : TransactionCallback
        {
            public void begin(TxID id) { }
            public void commit(TxID id) { }
            public void rollback(TxID id) { }
            public void initialize(ObjectGrid og) { }
            public bool isExternalTransactionActive(Session session) { return false; }
        }

        /// <summary>
        /// Plain dictionaries are used for user and internal maps because they change only before
        /// initialization, through the define methods and setMaps.
        /// </summary>
        private readonly IDictionary<String, BaseMap> baseMaps;
        private readonly IDictionary<String, BaseMap> internalMaps;
        /// <summary>
        /// Dynamic and system maps are added at runtime by addMap on any thread, so these use
        /// synchronized tables.
        /// </summary>
        private readonly SynchronizedHashTable<String, BaseMap> dynamicMaps;
        private readonly SynchronizedHashTable<String, BaseMap> systemMaps;
        /// <summary>
        /// Maps each name of a dynamic map under construction to the RWLock that getDynamicMapLock
        /// created for it. Entries are removed once the map is found or published.
        /// </summary>
        private readonly SynchronizedHashTable<String, RWLock> dynamicMapLocks;
        private readonly IDictionary<String, BaseMap> templateMaps;
        private readonly SlotManager slotManager;
        private readonly int ivClientGetRequestSlot;
        private readonly int ivObjectGridType;
        private SerializerFactory xdfSerializerFactory;
        private XDFSerializerPlugin xdfGeneralPurposeSerializer;
        private readonly LogSequenceObjectGridInfo logSeqInfo;
        private readonly int ivPartitionId;
        private readonly String domainName;
        /// <summary>
        /// Used only through the acquire and release methods.
        /// </summary>
        private readonly RWLock objectGridScopedLock;
        private readonly XsTransportType transportType;
        private String name;
        private bool isInitializing;
        private bool isInitialized;
        private bool ivRemoteFlushEnabled;
        private int ivTxTimeout;
        private bool _isCopyToBytesEnabled;
        private bool ivIsDefaultTxTimeout;
        /// <summary>
        /// Volatile because getSession and the session pool methods read it without taking the
        /// instance lock.
        /// </summary>
        private volatile bool ivDestroyed;
        /// <summary>
        /// Volatile because addMap reads it under the dynamic-map read lock rather than the
        /// instance lock.
        /// </summary>
        private volatile ActivationType ivActivationType;
        private String ivClientID;
        private readonly IMapSet mapSetConfig;
        /// <summary>
        /// Number of sessions on the open-session stack. Changed only under the lock on the
        /// sessions array.
        /// </summary>
        private int sessionIndex;
        private int closedSessionIndex;
        private ClientProperties clientConfig;
        private ClientSecurityConfiguration ivCsConfig;
        private SerializationInfoCacheImpl serializationInfoCache;
        private TemplateComparison templateComparison;
        /// <summary>
        /// Write side taken by activate and deactivate, read side by addMap, so map creation and
        /// grid-wide activation changes exclude each other.
        /// </summary>
        private readonly RWLock addDynamicMapReadLock;

        private TransactionCallback txCallback = ObjectGridImpl.defaultTransactionCallback;

        private bool isXDFEnabled = true;      // xdf is automatically enabled at .net client api

        private bool _isXDFEligible = true;

        /// <summary>
        /// Static and shared across all grids, keyed by grid name, so the default-timeout message
        /// is logged at most once for each name.
        /// </summary>
        private static readonly System.Collections.Generic.IDictionary<string, bool> txTimoutInfoMap 
            = new System.Collections.Generic.Dictionary<string, bool>();

        private int ivTxIsolation = 4;

        /// <summary>
        /// Both arrays are used as stacks whose depth is sessionIndex or closedSessionIndex. Slots
        /// at or above the depth are null after a pop.
        /// </summary>
        private readonly SessionImpl[] sessions = new SessionImpl[sessionCacheSize];
        private readonly SessionImpl[] closedSessions = new SessionImpl[closedSessionCacheSize];

        private int transactionResyncPeriod = 30; // backward compatibility. // 30 sec.

        private bool isServerOgSecurityEnabled;
        private readonly bool ivInternal;
        internal TransactionManager transactionManager;
        private IDictionary<string, string> customProperties;
    }
}
