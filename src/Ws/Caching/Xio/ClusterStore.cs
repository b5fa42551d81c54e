/*
 * Keeps the client's route tables, by domain and then by grid name, and keeps them current from
 * the catalog service. Readers such as getReplicationGroupInfo and getMapSetRouteInfo read the
 * shared objectgrid2partitionset map. When a grid is unknown or a partition has no primary, they
 * queue it on the RouteTableRetriever through alert and wait on a monitor until an update is
 * pulsed or a deadline passes. The retriever's background thread either bootstraps the queued
 * grids or, between waits that grow in Fibonacci steps, asks the catalog whether each stored epoch
 * is current, holding back primaries that removeTarget recorded as failed. Routes pushed to the
 * broadcast listener and checks run by the LocationServiceMonitor thread feed the same map. Each
 * update pulses both the map monitor and the per-partition lock objects that waiters sleep on.
 */
using IBM.Ws.Caching.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading;
using IBM.Ws.Caching.Logging;
using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Map;
using IBM.Ws.Caching.Xio;


namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Single shared instance, reached through instance() or through the static cs field that the
    /// nested classes use directly; the constructor is private and is only called by the static
    /// initializer of cs.
    /// </summary>
    internal class ClusterStore
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "ClusterStore");

        /// <summary>
        /// Lower bound of the heartbeat wait in RouteTableRetriever.run, 60000 ms or one minute;
        /// the Fibonacci backoff restarts from this value after every reset.
        /// </summary>
        private static int HEARTBEAT_MIN = initHeartbeatMin();

        /// <summary>
        /// Cap on the heartbeat wait, 600000 ms or ten minutes; once the Fibonacci sum reaches it,
        /// every later wait uses this value until a reset.
        /// </summary>
        private static int HEARTBEAT_MAX = initHeartbeatMax();

        /// <summary>
        /// Built during type initialization; its constructor registers the broadcast listener, so
        /// that registration happens once, when the type is first used.
        /// </summary>
        private static ClusterStore cs = new ClusterStore();

        public static ClusterStore instance()
        {
            return ClusterStore.cs;
        }

        private static int initHeartbeatMin()
        {
            return 60000;
        }

        private static int initHeartbeatMax()
        {
            return 600000;
        }

        /// <summary>
        /// Receives route tables pushed by the catalog; it is registered in the constructor and
        /// deregistered by RouteTableRetriever.stopRouteTableRetriever.
        /// </summary>
        private readonly RoutingClientBroadcastListener routeBcastListener;

        /// <summary>
        /// Per-domain IClusterStore, used only to build placeholder route infos in
        /// getObjectGridRouteInfo; entries are created on first need and dropped by
        /// stopHeartbeatForDomain, both under the objectgrid2partitionset lock.
        /// </summary>
        private readonly IDictionary<String, IClusterStore> protocolClusterStore;

        private volatile bool runningDPUpdate = false;

        /// <summary>
        /// Background worker behind refreshAlarm that turns alert requests into catalog calls. Its
        /// own monitor guards the request state below: alert writes that state and pulses, and run
        /// takes a snapshot under the same monitor and then does the catalog work with the monitor
        /// released, taking the map lock only for short reads and writes. run never holds this
        /// monitor while it takes the objectgrid2partitionset lock.
        /// </summary>
        internal class RouteTableRetriever : Runnable
        {
            /// <summary>
            /// True once alert() has started the thread. alert() uses it to decide between pulsing
            /// the existing thread and starting a new one. The outer catch in run() sets it back to
            /// false so the next alert starts a fresh thread.
            /// </summary>
            private bool running = false;

            /// <summary>
            /// Pending request for a full bootstrap of the grids in objectGridsToBootstrap; run
            /// reads and clears it at the start of each pass, and the catch blocks in run set it
            /// again so a failed bootstrap is retried.
            /// </summary>
            private bool bootstrap = false;

            /// <summary>
            /// Set by a non-bootstrap alert; when run sees it while choosing a branch, that pass
            /// skips the heartbeat wait and restarts the Fibonacci sequence. run clears it after
            /// each branch choice.
            /// </summary>
            private bool runImmediately = false;

            /// <summary>
            /// Stop request, checked at the top of each loop pass and before each domain is
            /// processed; run clears it when it starts, so a stop set earlier does not prevent a
            /// later thread from running.
            /// </summary>
            private bool shouldStopRouteTableRetriever = false;

            /// <summary>
            /// Domain to grid names queued for bootstrap. alert adds to it, run copies it and
            /// clears it at the start of a bootstrap pass, and the catch blocks merge unfinished
            /// entries back into it.
            /// </summary>
            private IDictionary<String, HashSet<String>> objectGridsToBootstrap = new Dictionary<String, HashSet<String>>();

            /// <summary>
            /// Latest ListenerData per domain, kept in step with allListenerDataSet;
            /// addListenerData and processListenerEvents lock this dictionary while they change
            /// either collection.
            /// </summary>
            private IDictionary<String, HashSet<ListenerData>> listenerDataMap =
                new Dictionary<String, HashSet<ListenerData>>();

            /// <summary>
            /// Every pending ListenerData across all domains, at most one per domain and grid,
            /// because ListenerData equality ignores the route info.
            /// </summary>
            private HashSet<ListenerData> allListenerDataSet = new HashSet<ListenerData>();

            internal RouteTableRetriever()
            {

            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            private bool isRunning()
            {
                return running;
            }

            /// <summary>
            /// Bootstrap form of alert, used by readers that have found no route or no primary.
            /// </summary>
            internal void alert(String domainName, String objectGridName)
            {
                alert(domainName, objectGridName, true);
            }

            /// <summary>
            /// Records a request and wakes or starts the worker thread. The flags merge like this:
            /// with no bootstrap pending, a bootstrap alert sets bootstrap and clears
            /// runImmediately, while a plain alert does the reverse; with a bootstrap already
            /// pending, a plain alert only adds runImmediately, so a queued bootstrap is never
            /// downgraded. The grid is queued even for a plain alert and is fetched on the next
            /// bootstrap pass.
            /// </summary>
            [MethodImpl(MethodImplOptions.Synchronized)]
            internal void alert(String domainName, String objectGridName, bool doBootstrap)
            {
                if (!this.bootstrap)
                {
                    this.bootstrap = doBootstrap;
                    this.runImmediately = !doBootstrap;
                }
                else if (!doBootstrap)
                {
                    this.runImmediately = true;
                }

                // Queue the grid under its domain; because the names are kept in a HashSet,
                // repeated alerts for the same grid leave a single entry.
                if (domainName != null)
                {
                    HashSet<String> objectGridNames;
                    if (objectGridsToBootstrap.TryGetValue(domainName, out objectGridNames))
                    {
                        if (!objectGridNames.Contains(objectGridName))
                        {
                            objectGridNames.Add(objectGridName);
                        }
                    }
                    else
                    {
                        objectGridNames = new HashSet<String>();
                        objectGridNames.Add(objectGridName);
                        objectGridsToBootstrap[domainName] = objectGridNames;
                    }
                }
                else if (this.running)
                {
                    // Without a domain there is nothing to queue; a running thread is still pulsed
                    // below and works over the domains already in the map.
                    if (logger.IsDebugEnabled)
                    {
                        String keys = null;
                        lock (cs.objectgrid2partitionset)
                        {
                            keys = Modify.ToString((ICollection<String>)cs.objectgrid2partitionset.Keys);
                        }

                        logger.Debug("No domain name was passed into the RouteTableRetriever.alert, " +
                                     "thread will run with current list of domains, {0}", keys);
                    }
                }
                else
                {
                    // With no domain and no thread there would be nothing for a new thread to do,
                    // so none is started.
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("No domain name was passed into the RouteTableRetriever.alert and " +
                                     "the RouteTableUpdater was not started yet, no route update will be run.");
                    }

                    return;
                }

                // A running thread is normally blocked in one of its timed Monitor.Wait calls on
                // this object, and PulseAll ends that wait early. If it is busy instead, the pulse
                // goes unheard, but the flags and queue set above are read at the start of its
                // next pass.
                if (this.running)
                {
                    Monitor.PulseAll(this);
                }
                else
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("alert, starting new thread for {0}:{1}, {2}",
                            domainName, objectGridName, doBootstrap);
                    }

                    // A background thread, so it never keeps the process alive. It is started
                    // while this monitor is held, but run() blocks on lock(this) until alert()
                    // returns; running is set here, so an alert in between only pulses.
                    Thread routeThread = new Thread(new ThreadStart(this.run))
                    {
                        Name = "RouteTableUpdater",
                        IsBackground = true
                    };
                    this.running = true;
                    routeThread.Start();
                }
            }

            /// <summary>
            /// Drops the queued bootstrap work and the pending listener data for one domain;
            /// ClusterStore.stopHeartbeatForDomain calls it after removing that domain's routes
            /// from the map.
            /// </summary>
            [MethodImpl(MethodImplOptions.Synchronized)]
            internal void stopHeartbeatForDomain(String domainName)
            {
                this.objectGridsToBootstrap.Remove(domainName);
                HashSet<ListenerData> listenerDataSet;
                if (listenerDataMap.TryGetValue(domainName, out listenerDataSet))
                {
                    listenerDataMap.Remove(domainName);
                    foreach (ListenerData ld in listenerDataSet)
                    {
                        this.allListenerDataSet.Remove(ld);
                    }
                }
            }

            /// <summary>
            /// Thread body started by alert. Each pass chooses, under this monitor, between
            /// bootstrapping the queued grids and a heartbeat epoch check over every domain in the
            /// map, then makes the catalog calls with the monitor released. Failures within a pass
            /// are handled by the two inner catch blocks; anything that escapes them reaches the
            /// outer catch and ends the thread.
            /// </summary>
            public void run()
            {
                if (logger.IsEntryEnabled)
                {
                    logger.Entry("run: {0}", this);
                }

                try
                {
                    // Fibonacci backoff state, where fib and beforeFib are the last two waits.
                    // Traced from fib 0 and beforeFib 60000, successive heartbeat waits are 60000,
                    // 120000, 180000, 300000 and 480000 ms; the next sum, 780000, exceeds
                    // HEARTBEAT_MAX, so every later wait is 600000 ms until a reset.
                    int fib = 0;
                    int beforeFib = ClusterStore.HEARTBEAT_MIN;
                    int sleepTime = 0;
                    this.shouldStopRouteTableRetriever = false;
                    // Counts generic bootstrap failures since the last connection test; at 60 the
                    // retry switches from 500 ms pauses to testing the catalog connection.
                    int bootstrapSleepCount = 0;
                    while (true)
                    {
                        if (this.shouldStopRouteTableRetriever)
                        {
                            if (logger.IsExitEnabled)
                            {
                                logger.Exit("run: {0}", this);
                            }

                            return;
                        }

                        // Per-pass state that the catch blocks read: whether this was a bootstrap
                        // pass, the grids still unfinished in bootstrapIds, and the domain being
                        // processed when the failure happened.
                        bool dobootstrap = false;
                        IDictionary<String, HashSet<String>> bootstrapIds = null;
                        String currentDomain = null;
                        try
                        {

                            lock (this)
                            {
                                // The flag is taken and cleared in one step under the monitor, so
                                // an alert that arrives after this point sets it again for the
                                // next pass instead of being lost.
                                dobootstrap = this.bootstrap;
                                this.bootstrap = false;
                                // On the first pass the thread does not wait: alert() starts it
                                // only with a bootstrap or an immediate run pending.
                                if (!this.running)
                                {
                                    this.running = true;
                                }
                                else if (this.runImmediately)
                                {
                                    if (logger.IsDebugEnabled)
                                    {
                                        logger.Debug("run: running for immediate thread " + dobootstrap);
                                    }

                                    fib = 0;
                                    beforeFib = ClusterStore.HEARTBEAT_MIN;
                                    sleepTime = 0;
                                }
                                else if (!dobootstrap)
                                {

                                    // The next wait is the sum of the last two. fib and beforeFib
                                    // advance only while that sum stays under the cap, so once the
                                    // cap is reached the same sum is computed again and the wait
                                    // stays at HEARTBEAT_MAX.
                                    int newtimer = fib + beforeFib;
                                    if (newtimer < ClusterStore.HEARTBEAT_MAX)
                                    {
                                        sleepTime = newtimer;
                                        fib = beforeFib;
                                        beforeFib = sleepTime;
                                    }
                                    else
                                    {
                                        sleepTime = ClusterStore.HEARTBEAT_MAX;
                                    }

                                    if (logger.IsDebugEnabled)
                                    {
                                        logger.Debug("run: fibonacci wait->[{0}]", sleepTime);
                                    }

                                    // The wait releases this monitor so that alert can run, and a
                                    // pulse ends it early. bootstrap is read again afterwards, so
                                    // a bootstrap alert that arrives during the wait is served in
                                    // this same pass.
                                    Monitor.Wait(this, sleepTime);
                                    dobootstrap = this.bootstrap;
                                }

                                this.runImmediately = false;
                                if (dobootstrap)
                                {
                                    // Only a bootstrap pass takes the queue. The copy lets the
                                    // catalog calls run without the monitor while new alerts fill
                                    // the cleared queue; the grid-name sets now belong to
                                    // bootstrapIds alone.
                                    bootstrapIds = new Dictionary<String, HashSet<String>>(this.objectGridsToBootstrap);
                                    this.objectGridsToBootstrap.Clear();
                                }
                            }

                            if (logger.IsDebugEnabled)
                            {
                                String keys = null;
                                lock (ClusterStore.cs.objectgrid2partitionset)
                                {
                                    keys = Modify.ToString((ICollection<String>)ClusterStore.cs.objectgrid2partitionset.Keys);
                                }

                                logger.Debug("run: checking for new route with bootstrap={0} with domains {1}",
                                    dobootstrap, bootstrapIds == null ? keys : Modify.ToString((ICollection<String>)bootstrapIds.Keys));
                            }

                            // Any bootstrap pass restarts the heartbeat backoff at HEARTBEAT_MIN.
                            if (dobootstrap)
                            {
                                if (logger.IsDebugEnabled)
                                {
                                    logger.Debug("run: reset fibonacci wait because of bootstrap");
                                }

                                fib = 0;
                                beforeFib = ClusterStore.HEARTBEAT_MIN;
                                sleepTime = 0;

                                // The loop runs over a copy of the domain keys because each
                                // finished domain is removed from bootstrapIds inside the loop.
                                // That removal leaves only unfinished work in bootstrapIds for the
                                // catch blocks to requeue.
                                HashSet<String> domainSet = new HashSet<String>(bootstrapIds.Keys);
                                IList<IObjectGridRouteInfo> objectGridRouteInfoList = new List<IObjectGridRouteInfo>();
                                foreach (String domain in domainSet)
                                {
                                    if (this.shouldStopRouteTableRetriever)
                                    {
                                        if (logger.IsExitEnabled)
                                        {
                                            logger.Exit("run: {0}", this);
                                        }

                                        return;
                                    }

                                    currentDomain = domain;
                                    IReadOnlyCatalogService readOnlyCatalogService =
                                        ClusterStore.cs.getReadOnlyCatalogService(currentDomain);

                                    IDictionary<String, IObjectGridRouteInfo> objectGridRouteInfoMap;
                                    // Creates the domain's grid map if none exists yet; the
                                    // reference is kept and later written under the same lock.
                                    lock (ClusterStore.cs.objectgrid2partitionset)
                                    {
                                        // Get the objectgrids map for the domain, will be updated later
                                        if (!ClusterStore.cs.objectgrid2partitionset.TryGetValue(currentDomain, out objectGridRouteInfoMap))
                                        {
                                            objectGridRouteInfoMap = new Dictionary<String, IObjectGridRouteInfo>();
                                            ClusterStore.cs.objectgrid2partitionset[currentDomain] = objectGridRouteInfoMap;
                                        }
                                    }

                                    HashSet<String> objectGridNameKeys;
                                    bootstrapIds.TryGetValue(currentDomain, out objectGridNameKeys);
                                    // The grid names are copied because each key is removed from
                                    // objectGridNameKeys, the set still held in bootstrapIds, as
                                    // soon as it has been processed.
                                    HashSet<String> whatToBootstrap = new HashSet<String>(objectGridNameKeys);

                                    foreach (String key in whatToBootstrap)
                                    {
                                        if (logger.IsDebugEnabled)
                                        {
                                            logger.Debug("run: Calling a readOnlyCatalogService to get objectGridRouteInfo for grid: {0}", key);
                                        }

                                        // A null answer leaves the stored route, possibly a
                                        // placeholder, untouched; the grid is still removed from
                                        // the queue below and is fetched again only after another
                                        // alert.
                                        IObjectGridRouteInfo newOgri = readOnlyCatalogService.getObjectGridRouteInfo(key);
                                        if (newOgri != null)
                                        {
                                            objectGridRouteInfoList.Add(newOgri);
                                            IObjectGridRouteInfo objectRouteInfo;
                                            lock (ClusterStore.cs.objectgrid2partitionset)
                                            {
                                                objectGridRouteInfoMap.TryGetValue(key, out objectRouteInfo);
                                            }
                                            // The failed-route filter runs only when no route was
                                            // stored or the epoch changed; a route with the same
                                            // epoch skips the filter and is stored again as
                                            // fetched.
                                            if (objectRouteInfo == null || objectRouteInfo.getEpoch() != newOgri.getEpoch())
                                            {
                                                logger.Info(new MessageKey("RECEIVED_ROUTE_UPDATE_FROM_CATALOG_CWOBJ1132"), currentDomain + ":" + key + ":" + newOgri.getEpoch());

                                                IMapSetRouteInfo[] mapSetRouteInfos = newOgri.getMapSets();
                                                foreach (IMapSetRouteInfo mapSetRouteInfo in mapSetRouteInfos)
                                                {
                                                    System.Collections.Generic.IList<IReplicationGroupInfo> partitions = mapSetRouteInfo.getPartitions();
                                                    String mapSetName = mapSetRouteInfo.getMapSetName();
                                                    foreach (IReplicationGroupInfo repGroup in partitions)
                                                    {
                                                        // Built in the same domain:grid:mapset:partition
                                                        // form that removeTarget stores, so a failure
                                                        // recorded there is found here.
                                                        String failedRouteKey = currentDomain + ":" + key + ":" + mapSetName + ":" + repGroup.getName();
                                                        long epoch = repGroup.getEpoch();
                                                        IRoutingTags newTags = null;
                                                        // A partition without a primary, or whose primary
                                                        // has no routing tags, skips the filter because
                                                        // there is no container to compare.
                                                        if (repGroup.getPrimary() != null)
                                                        {
                                                            newTags = repGroup.getPrimary().getRoutingTags();
                                                        }

                                                        String newContainer = null;
                                                        if (newTags != null)
                                                        {
                                                            newContainer = newTags.getContainerName();

                                                            if (logger.IsDebugEnabled)
                                                            {
                                                                logger.Debug("run: looking up failed route table with {0}", failedRouteKey);
                                                            }

                                                            FailedRouteInfo failedInfo;
                                                            if (ClusterStore.cs.failedRouteInfos.TryGetValue(failedRouteKey, out failedInfo))
                                                            {
                                                                long currTime = XioDotNetUtils.currentTimeMillis();

                                                                // If the route existed before and there were recent failures to the
                                                                // route being updated we will not allow the update until the failure to
                                                                // either the primary container, or maybe a brown out, has allowed for
                                                                // a new route to be generated by the catalog server and to be delivered to us.
                                                                long failedEpoch = failedInfo.epoch;
                                                                if (logger.IsDebugEnabled)
                                                                {
                                                                    logger.Debug("run: dobootstrap for failed route " + failedRouteKey + " comparing failed epoch " + failedEpoch + " with new epoch " + epoch + " and old container " + failedInfo.container + " with new " + newContainer + " and curr time " + currTime + " vs. allow back time " + failedInfo.allowBackTime
                                                                                 );
                                                                }

                                                                // A new route is accepted at once only if both the
                                                                // epoch and the container changed. For a failure
                                                                // recorded with epoch 5 in container c1, a route
                                                                // with epoch 6 on c2 is used and the record is
                                                                // dropped, while epoch 6 on c1 or epoch 5 on c2 is
                                                                // held back until allowBackTime has passed.
                                                                // container is never null here, because removeTarget
                                                                // stores only non-empty names.
                                                                if (failedEpoch != epoch && !failedInfo.container.Equals(newContainer))
                                                                {
                                                                    if (logger.IsDebugEnabled)
                                                                    {
                                                                        logger.Debug("run: " + failedRouteKey + " epochs different, using new route which points to " + newContainer);
                                                                    }

                                                                    ClusterStore.cs.failedRouteInfos.Remove(failedRouteKey);
                                                                }
                                                                else if (currTime > failedInfo.allowBackTime)
                                                                {
                                                                    if (logger.IsDebugEnabled)
                                                                    {
                                                                        logger.Debug("run: " + failedRouteKey + " if not a brown out, a new route would have arrived by now, using route to " + newContainer);
                                                                    }

                                                                    ClusterStore.cs.failedRouteInfos.Remove(failedRouteKey);
                                                                }
                                                                else
                                                                {
                                                                    if (logger.IsDebugEnabled)
                                                                    {
                                                                        logger.Debug("run: " + failedRouteKey + " epochs or container names the same, still too soon to allow, nulling out new route's primary");
                                                                    }

                                                                    // Nulling the primary keeps the partition and its
                                                                    // replicas while the held-back container is
                                                                    // excluded; getReplicationGroupInfo then sees no
                                                                    // primary and goes on to wait or poll for a newer
                                                                    // route.
                                                                    repGroup.setPrimary(null);
                                                                }
                                                            }
                                                            else if (logger.IsDebugEnabled)
                                                            {
                                                                logger.Debug("run: " + failedRouteKey + " no failed route registered for " + failedRouteKey);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            lock (ClusterStore.cs.objectgrid2partitionset)
                                            {
                                                // The fetched route replaces the grid's entry,
                                                // whether that entry was a placeholder, an older
                                                // epoch or the same epoch.
                                                objectGridRouteInfoMap[key] = newOgri;
                                            }
                                            if (logger.IsDebugEnabled)
                                            {
                                                logger.Debug("run: updated route info based on bootstrap request for {0}:{1}, {2}",
                                                    currentDomain, key, newOgri);
                                            }

                                            // Wakes resetReplicationGroupInfo callers waiting on
                                            // this grid's partitions right away; the whole list is
                                            // notified once more after every domain is done.
                                            ClusterStore.cs.notifyReplicationGroupInfoLockHolders(newOgri);
                                            ListenerData ld = new ListenerData(currentDomain, key, newOgri);
                                            addListenerData(currentDomain, ld);
                                        }
                                        else if (logger.IsDebugEnabled)
                                        {
                                            logger.Debug("run: received null route info based on bootstrap request for " +
                                                         currentDomain + ":" + key);
                                        }

                                        // Marks the grid as done, so that if a later grid throws,
                                        // only the grids still in bootstrapIds are requeued.
                                        objectGridNameKeys.Remove(key);
                                    } // end of current domain's grid names loop
                                    getCatalogBootstrapAddresses(currentDomain);
                                    // The domain is finished and no longer appears in bootstrapIds
                                    // for the catch blocks.
                                    bootstrapIds.Remove(currentDomain);
                                } // end of domains loop

                                if (logger.IsDebugEnabled)
                                {
                                    logger.Debug("run: Notifying the objectgrid2partitionset");
                                }

                                // A second notification for every route fetched in this pass,
                                // followed by one PulseAll on the map that wakes callers of
                                // getObjectGridRouteInfo and bootstrap.
                                foreach (IObjectGridRouteInfo objectGridRouteInfo in objectGridRouteInfoList)
                                {
                                    ClusterStore.cs.notifyReplicationGroupInfoLockHolders(objectGridRouteInfo);
                                }

                                lock (ClusterStore.cs.objectgrid2partitionset)
                                {
                                    Monitor.PulseAll(ClusterStore.cs.objectgrid2partitionset);
                                }

                                if (logger.IsDebugEnabled)
                                {
                                    logger.Debug("run: Notified the objectgrid2partitionset");
                                }
                            } // end of if (dobootstrap)
                            else
                            {
                                HashSet<String> domains = null;
                                lock (ClusterStore.cs.objectgrid2partitionset)
                                {
                                    // Heartbeat pass: the domain names are copied under the lock,
                                    // so the enumeration below is not affected when other threads
                                    // add or remove domains.
                                    domains = new HashSet<String>(ClusterStore.cs.objectgrid2partitionset.Keys);
                                }

                                foreach (String domain in domains)
                                {
                                    // if we are generating a lot of failures, the reset on the heartbeat can cause the 
                                    // heartbeat to run repeatedly via fibonnacci program. if we detect we should stop, bail out
                                    if (this.shouldStopRouteTableRetriever)
                                    {
                                        if (logger.IsExitEnabled)
                                        {
                                            logger.Exit("run: {0}", this);
                                        }

                                        return;
                                    }

                                    IDictionary<String, IObjectGridRouteInfo> tempObjectGridRouteInfoMap = null;
                                    lock (ClusterStore.cs.objectgrid2partitionset)
                                    {
                                        tempObjectGridRouteInfoMap = ClusterStore.cs.objectgrid2partitionset[domain];
                                    }

                                    currentDomain = domain;

                                    IReadOnlyCatalogService readOnlyCatalogService =
                                        ClusterStore.cs.getReadOnlyCatalogService(currentDomain);

                                    HashSet<String> objectGridNames;
                                    lock (ClusterStore.cs.objectgrid2partitionset)
                                    {
                                        // The grid names are copied under the lock because run,
                                        // onBroadcast and getObjectGridRouteInfo all write this
                                        // same per-domain map.
                                        objectGridNames = new HashSet<String>(tempObjectGridRouteInfoMap.Keys);
                                    }
                                    IList<IObjectGridRouteInfo> ogRouteInfos = new List<IObjectGridRouteInfo>();
                                    foreach (String ogName in objectGridNames)
                                    {
                                        long epoch;
                                        lock (ClusterStore.cs.objectgrid2partitionset)
                                        {
                                            // The stored epoch, which may be a placeholder's
                                            // epoch, is the value the catalog is asked to compare
                                            // against.
                                            epoch = (long)tempObjectGridRouteInfoMap[ogName].getEpoch();
                                        }
                                        if (logger.IsDebugEnabled)
                                        {
                                            logger.Debug("run: calling check epoch for grid " + ogName + " with epoch " + epoch);
                                        }

                                        // A non-null result is taken as a newer route; null leaves
                                        // the stored route in place and changes nothing for that
                                        // grid.
                                        IObjectGridRouteInfo currOgri = readOnlyCatalogService.checkEpochForObjectGridRouteInfo(epoch, ogName);
                                        if (currOgri != null)
                                        {
                                            // A route change restarts the backoff, so the first
                                            // heartbeat wait after an update is 60000 ms again.
                                            fib = 0;
                                            beforeFib = ClusterStore.HEARTBEAT_MIN;
                                            sleepTime = 0;
                                            if (logger.IsDebugEnabled)
                                            {
                                                logger.Debug("run: !dobootstrap reset fibonacci wait because of updated route info");
                                            }

                                            IMapSetRouteInfo[] mapSetRouteInfos = currOgri.getMapSets();
                                            foreach (IMapSetRouteInfo mapSetRouteInfo in mapSetRouteInfos)
                                            {
                                                System.Collections.Generic.IList<IReplicationGroupInfo> partitions = mapSetRouteInfo.getPartitions();
                                                String mapSetName = mapSetRouteInfo.getMapSetName();
                                                foreach (IReplicationGroupInfo repGroup in partitions)
                                                {
                                                    String failedRouteKey = currentDomain + ":" + ogName + ":" + mapSetName + ":" + repGroup.getName();
                                                    long epoch1 = repGroup.getEpoch();
                                                    IRoutingTags newTags = null;
                                                    if (repGroup.getPrimary() != null)
                                                    {
                                                        newTags = repGroup.getPrimary().getRoutingTags();
                                                    }

                                                    String newContainer = null;
                                                    if (newTags != null)
                                                    {
                                                        newContainer = newTags.getContainerName();

                                                        if (logger.IsDebugEnabled)
                                                        {
                                                            logger.Debug("run: !dobootstrap looking up failed route table with " + failedRouteKey);
                                                        }

                                                        FailedRouteInfo failedInfo;
                                                        if (ClusterStore.cs.failedRouteInfos.TryGetValue(failedRouteKey, out failedInfo))
                                                        {
                                                            long currTime = XioDotNetUtils.currentTimeMillis();

                                                            // If the route existed before and there were recent failures to the
                                                            // route being updated we will not allow the update until the failure to
                                                            // either the primary container, or maybe a brown out, has allowed for
                                                            // a new route to be generated by the catalog server and to be delivered to us.
                                                            long failedEpoch = failedInfo.epoch;
                                                            if (logger.IsDebugEnabled)
                                                            {
                                                                logger.Debug("run: !doboostrap for failed route " + failedRouteKey + " comparing failed epoch " + failedEpoch + " with new epoch " + epoch1 + " and old container " + failedInfo.container + " with new " + newContainer + " and curr time " + currTime + " vs. allow back time " + failedInfo.allowBackTime
                                                                             );
                                                            }

                                                            // Same acceptance rule as in the bootstrap pass;
                                                            // here it is applied to every route the epoch check
                                                            // returned, without a further epoch comparison
                                                            // against the stored route.
                                                            if (failedEpoch != epoch1 && !failedInfo.container.Equals(newContainer))
                                                            {
                                                                if (logger.IsDebugEnabled)
                                                                {
                                                                    logger.Debug("run: dobootstrap " + failedRouteKey + " epochs different, using new route which points to " + newContainer);
                                                                }

                                                                ClusterStore.cs.failedRouteInfos.Remove(failedRouteKey);
                                                            }
                                                            else if (currTime > failedInfo.allowBackTime)
                                                            {
                                                                if (logger.IsDebugEnabled)
                                                                {
                                                                    logger.Debug("run: dobootstrap " + failedRouteKey + " if not a brown out, a new route would have arrived by now, using route to " + newContainer);
                                                                }

                                                                ClusterStore.cs.failedRouteInfos.Remove(failedRouteKey);
                                                            }
                                                            else
                                                            {
                                                                if (logger.IsDebugEnabled)
                                                                {
                                                                    logger.Debug("run: !dobootstrap " + failedRouteKey + " epochs or container names the same, still too soon to allow, nulling out new route's primary");
                                                                }

                                                                repGroup.setPrimary(null);
                                                            }
                                                        }
                                                        else if (logger.IsDebugEnabled)
                                                        {
                                                            logger.Debug("run: dobootstrap no failed route registered for " + failedRouteKey);
                                                        }
                                                    }
                                                }
                                            }

                                            lock (ClusterStore.cs.objectgrid2partitionset)
                                            {
                                                // The returned route is stored as it stands after
                                                // the filter, replacing the grid's entry in the map
                                                // captured at the start of this domain.
                                                tempObjectGridRouteInfoMap[ogName] = currOgri;
                                            }
                                            if (logger.IsDebugEnabled)
                                            {
                                                logger.Debug("run: !dobootstrap updated route info based on epoch change for {0}:{1}, {2}",
                                                    currentDomain, ogName, currOgri);
                                            }

                                            ListenerData ld = new ListenerData(currentDomain, ogName, currOgri);
                                            addListenerData(currentDomain, ld);

                                            ogRouteInfos.Add(currOgri);
                                            logger.Info(new MessageKey("RECEIVED_ROUTE_UPDATE_FROM_CATALOG_CWOBJ1132"), currentDomain + ":" + ogName + ":" + currOgri.getEpoch());
                                        } //end of if (ogri != null)
                                    } //end of foreach ogname

                                    // Lock holders and map waiters are notified once per domain,
                                    // after all of that domain's grids have been checked.
                                    foreach (IObjectGridRouteInfo objectGridRouteInfo in ogRouteInfos)
                                    {
                                        ClusterStore.cs.notifyReplicationGroupInfoLockHolders(objectGridRouteInfo);
                                    }

                                    lock (ClusterStore.cs.objectgrid2partitionset)
                                    {
                                        Monitor.PulseAll(ClusterStore.cs.objectgrid2partitionset);
                                    }

                                    // Called once per domain after its grids, the same as at the
                                    // end of each domain in the bootstrap pass.
                                    getCatalogBootstrapAddresses(currentDomain);
                                } // end of foreach (String domain in domains)
                            } // end of else do bootstrap or calls
                        }
                        catch (ObjectGridXIOException e)
                        {
                            // We will get here if the catalog server can not be contacted, 
                            // try to bootstrap again later
                            if (logger.IsDebugEnabled)
                            {
                                // A failed heartbeat pass, whether it fails here or in the next
                                // catch, is only logged, and the next pass makes the usual branch
                                // choice. A failed bootstrap pass requeues its unfinished work.
                                logger.Debug<bool, ObjectGridXIOException>("run: unexpected GridException, doBootstrap: {0}, {1}", dobootstrap, e);
                            }

                            if (dobootstrap)
                            {
                                lock (this)
                                {
                                    this.bootstrap = true;
                                    // Every unfinished domain except the one that failed is
                                    // requeued; that domain's remaining grids are only logged and
                                    // dropped, and when no domain was reached yet, with
                                    // currentDomain still null, every key is dropped. bootstrap is
                                    // set again, so the next pass, after the 500 ms pause or an
                                    // earlier alert, bootstraps what was requeued.
                                    foreach (String key in bootstrapIds.Keys)
                                    {
                                        if (currentDomain != null && !currentDomain.Equals(key))
                                        {
                                            HashSet<String> keys;
                                            if (this.objectGridsToBootstrap.TryGetValue(key, out keys))
                                            {
                                                HashSet<String> objectGrids;
                                                bootstrapIds.TryGetValue(key, out objectGrids);
                                                // Merges into a set that an alert created in the
                                                // meantime instead of replacing it, so newer
                                                // requests survive.
                                                foreach (String ogKey in objectGrids)
                                                {
                                                    keys.Add(ogKey);
                                                }
                                            }
                                            else
                                            {
                                                this.objectGridsToBootstrap[key] = bootstrapIds[key];
                                            }
                                        }
                                        else if (logger.IsDebugEnabled)
                                        {
                                            logger.Debug("run: removing " + key + " for next bootstrap");
                                        }
                                    }

                                    try
                                    {
                                        // Short pause before the retry pass; a pulse from alert
                                        // ends it early.
                                        Monitor.Wait(this, 500);
                                    }
                                    catch (Exception)
                                    {

                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // We will get here if the catalog server can not be contacted, 
                            // try to bootstrap again later
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("run: unexpected, doBootstrap: {0}, {1} {2}",
                                    dobootstrap, e.GetType(), e.Message);
                            }

                            if (dobootstrap)
                            {
                                // The location service wrapper is fetched for the domain being
                                // processed when the failure happened; the connection test below
                                // uses it once the retry count reaches 60.
                                ILocationServiceWrapper lsw = (ILocationServiceWrapper)
                                    LocationServiceFactory.getRemoteLocationService(currentDomain);

                                lock (this)
                                {
                                    this.bootstrap = true;

                                    // increment our count that we've tried to retrieve our route table.
                                    ++bootstrapSleepCount;

                                    //combine ids back to bootstrap
                                    foreach (KeyValuePair<String, HashSet<String>> entry in bootstrapIds)
                                    {
                                        HashSet<String> objectGrids;
                                        if (this.objectGridsToBootstrap.TryGetValue(entry.Key, out objectGrids))
                                        {
                                            foreach (String entryValue in entry.Value)
                                            {
                                                objectGrids.Add(entryValue);
                                            }
                                        }
                                        else
                                        {
                                            this.objectGridsToBootstrap.Add(entry);
                                        }
                                    }
                                }

                                // if we've retried, in total, for approx. a minute then we should start testing the connection
                                // to the server before retrying.
                                if (bootstrapSleepCount < 60)
                                {

                                    // Below 60 failures each retry pauses 500 ms; 60 retries give
                                    // 30000 ms of pausing, plus the time each attempt itself
                                    // takes.
                                    lock (this)
                                    {
                                        try
                                        {
                                            Monitor.Wait(this, 500);
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // Pattern of continually looping waiting for successful connection is how 
                                        // this is done in retryConnection for normal messages.
                                        long stopTime = XioDotNetUtils.currentTimeMillis() + 60000;
                                        while (!lsw.testCatalogConnectionForRouteRetrieval()
                                            && XioDotNetUtils.currentTimeMillis() < stopTime)
                                        {
                                            // Connection test failed, wait 2 seconds before testing again for up to 1 minute
                                            lock (this)
                                            {
                                                // Monitor.Wait needs this monitor; a pulse from
                                                // alert cuts the 2000 ms short and the connection is
                                                // tested again.
                                                Monitor.Wait(this, 2000);
                                            }
                                        }
                                        // reset the count to 0.  after we've sucessfully connected to the server we ought to be able
                                        // to get our entire route table.  
                                        bootstrapSleepCount = 0;
                                    }
                                    catch (Exception ex)
                                    {
                                        if (logger.IsDebugEnabled)
                                        {
                                            logger.Debug("run: Error trying to test connection, {0} '{1}'",
                                                ex.GetType(), ex.Message);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("run: unexpected error, {0} {1}", e.GetType(), e.Message);
                    }

                    this.running = false;
                }
            }

            /// <summary>
            /// Asks the domain's location service wrapper for the catalog bootstrap addresses after
            /// the domain has been processed; the return value is not used here.
            /// </summary>
            private void getCatalogBootstrapAddresses(String domainName)
            {
                ILocationServiceWrapper lsw = (ILocationServiceWrapper)
                    LocationServiceFactory.getRemoteLocationService(domainName);

                lsw.getCatalogBootstrapAddresses();
            }

            /// <summary>
            /// Records the latest route for a grid in both the per-domain set and the all-domains
            /// set. ListenerData equality uses only the domain and grid names, so HashSet.Add
            /// returns false when that grid is already present and keeps the old element; removing
            /// it and adding again swaps in the new route info. A domain's set is created on first
            /// use and stored after it has been filled.
            /// </summary>
            public void addListenerData(String domainName, ListenerData rg)
            {
                lock (listenerDataMap)
                {
                    bool needsPut = false;
                    HashSet<ListenerData> listenerDatas = null;
                    if (!listenerDataMap.TryGetValue(domainName, out listenerDatas))
                    {
                        listenerDatas = new HashSet<ListenerData>();
                        needsPut = true;
                    }
                    if (!listenerDatas.Add(rg))
                    {
                        listenerDatas.Remove(rg);
                        listenerDatas.Add(rg);
                    }

                    if (needsPut)
                    {
                        listenerDataMap[domainName] = listenerDatas;
                    }

                    if (!this.allListenerDataSet.Add(rg))
                    {
                        this.allListenerDataSet.Remove(rg);
                        this.allListenerDataSet.Add(rg);
                    }
                }
            }

            /// <summary>
            /// Asks the thread to stop at its next check and stops broadcast delivery. Nothing is
            /// pulsed here, so a thread inside a timed wait stops only after that wait ends.
            /// </summary>
            internal void stopRouteTableRetriever()
            {
                this.shouldStopRouteTableRetriever = true;
                BroadcastRegistry.deregister(ClusterStore.cs.routeBcastListener);
            }

            /// <summary>
            /// Loop that empties the pending ListenerData and queues a routeTableChanged notice for
            /// each registered listener, then sleeps up to 300000 ms unless send or stopUpdater
            /// asks for another round.
            /// </summary>
            private class SessionHandlerListerUpdater : Runnable
            {
                private volatile bool shouldSend = false;


                private RouteTableRetriever parent;

                private volatile bool running = true;

                internal SessionHandlerListerUpdater(RouteTableRetriever creator)
                {
                    this.parent = creator;
                }

                public void run()
                {
                    while (running)
                    {
                        // shouldSend is cleared before the work and checked under this monitor
                        // afterwards, and send sets it under the same monitor, so a send during
                        // the work makes the loop skip the wait instead of being lost.
                        shouldSend = false;
                        this.processListenerEvents();
                        this.notifyRouteChangeListeners();

                        lock (this)
                        {
                            if (!this.shouldSend)
                            {
                                try
                                {
                                    Monitor.Wait(this, 300000); // 5 minutes
                                }
                                catch (Exception e)
                                {
                                    if (logger.IsDebugEnabled)
                                    {
                                        logger.Debug("Error in SessionHandlerListerUpdater.wait, {0} '{1}'", e.GetType(), e.Message);
                                    }
                                }
                            }
                        }
                    } // end of while (running)

                    // One last round after stopUpdater, so listeners are notified once more after
                    // the stop.
                    this.processListenerEvents();
                    this.notifyRouteChangeListeners();
                }

                /// <summary>
                /// Ends the loop: running becomes false, shouldSend stops the loop from starting
                /// another wait, and the pulse wakes a wait already in progress.
                /// </summary>
                [MethodImpl(MethodImplOptions.Synchronized)]
                private void stopUpdater()
                {
                    this.running = false;
                    this.shouldSend = true;
                    Monitor.PulseAll(this);
                }

                /// <summary>
                /// Empties both listener collections under the listenerDataMap lock, the same lock
                /// addListenerData takes; allListenerDataSet is copied into an array before it is
                /// cleared.
                /// </summary>
                private void processListenerEvents()
                {
                    //manipulate the sets inside a synchronized block, just to be safe
                    ListenerData[] newData = null;
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("processListenerEvents {0}", parent.listenerDataMap.Count);
                    }
                    lock (parent.listenerDataMap)
                    {
                        if (0 < parent.listenerDataMap.Count)
                        {
                            parent.listenerDataMap.Clear();
                        }

                        if (0 < parent.allListenerDataSet.Count)
                        {
                            newData = new ListenerData[parent.allListenerDataSet.Count];
                            parent.allListenerDataSet.CopyTo(newData);
                            parent.allListenerDataSet.Clear();
                        }
                    }
                }
                /// <summary>
                /// Queues one RouteTableChangeNotifier per registered listener on the thread pool,
                /// where a pool thread later calls RunTask.Work with it. The listeners lock is held
                /// only while queueing, not while the notifiers run.
                /// </summary>
                private void notifyRouteChangeListeners()
                {
                    lock (ClusterStore.cs.routeTableChangeListeners)
                    {
                        foreach (RouteTableChangeListener listener in ClusterStore.cs.routeTableChangeListeners)
                        {
                            ThreadPool.QueueUserWorkItem(
                                 new WaitCallback(RunTask.Work),
                                new RouteTableChangeNotifier(listener));
                        }

                    }
                }
                /// <summary>
                /// Asks for another round; run explains why setting the flag under this monitor
                /// matters.
                /// </summary>
                [MethodImpl(MethodImplOptions.Synchronized)]
                public void send()
                {
                    this.shouldSend = true;
                    Monitor.PulseAll(this);
                }
            }
        }

        /// <summary>
        /// Lock objects, one per partition key domain:grid:mapset:partition, created on demand.
        /// resetReplicationGroupInfo waits on them, while notifyReplicationGroupInfoLockHolders and
        /// importRGCluster pulse them.
        /// </summary>
        private class ReplicationGroupInfoLocks
        {
            private IDictionary<String, Object> replicationGroupInfoLocks =
                new SynchronizedHashTable<String, Object>();

            /// <summary>
            /// Synchronized so that two callers asking for the same new key get one shared object
            /// rather than two different ones.
            /// </summary>
            [MethodImpl(MethodImplOptions.Synchronized)]
            internal Object getLockObject(String partitionName)
            {
                Object lockObject = null;
                if (!replicationGroupInfoLocks.TryGetValue(partitionName, out lockObject))
                {
                    lockObject = new Object();
                    replicationGroupInfoLocks[partitionName] = lockObject;
                }
                return lockObject;
            }

            /// <summary>
            /// Once a key is removed, the next getLockObject for it creates a fresh object; threads
            /// that still hold the old object are no longer pulsed, which the 250 ms waits in
            /// resetReplicationGroupInfo allow for.
            /// </summary>
            [MethodImpl(MethodImplOptions.Synchronized)]
            internal void resetReplicationGroupInfoLocks(IList<String> listToDel)
            {
                foreach (String s in listToDel)
                {
                    this.replicationGroupInfoLocks.Remove(s);
                }
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            private bool waitingToBootstrap()
            {
                return this.replicationGroupInfoLocks.Count > 0;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            private ICollection<String> getKeys()
            {
                return this.replicationGroupInfoLocks.Keys;
            }
        }


        /// <summary>
        /// Maps domain to grid name to route info. The map object also serves as a monitor: the
        /// shown code takes its lock for each access to either level, and getObjectGridRouteInfo
        /// and bootstrap wait on it, woken by the PulseAll after each update pass in run and after
        /// each broadcast.
        /// </summary>
        private IDictionary<String, IDictionary<String, IObjectGridRouteInfo>> objectgrid2partitionset =
            new Dictionary<String, IDictionary<String, IObjectGridRouteInfo>>();

        /// <summary>
        /// Primaries held back after a failure, by domain:grid:mapset:partition. removeTarget
        /// writes it, and the heartbeat reads and removes entries; each call locks the table.
        /// </summary>
        internal IDictionary<String, FailedRouteInfo> failedRouteInfos = new SynchronizedHashTable<String, FailedRouteInfo>();

        /// <summary>
        /// One failed primary: the partition epoch when it failed, the container it ran in, and the
        /// millisecond time after which a route with the same epoch or the same container is
        /// accepted again.
        /// </summary>
        internal class FailedRouteInfo
        {
            public long epoch;

            public String container;

            public long allowBackTime;
        }

        /// <summary>
        /// Table that getPlacementService reads, by domain name.
        /// </summary>
        private readonly IDictionary<String, IPlacementService> placementServices = new SynchronizedHashTable<String, IPlacementService>();

        /// <summary>
        /// The single RouteTableRetriever; every alert, stop and listener update goes through it.
        /// </summary>
        private RouteTableRetriever refreshAlarm = new RouteTableRetriever();

        /// <summary>
        /// Listeners for route changes. The set itself is the lock for register, unregister and
        /// notifyRouteChangeListeners, and a second registration of the same listener is ignored by
        /// the HashSet.
        /// </summary>
        private HashSet<RouteTableChangeListener> routeTableChangeListeners =
            new HashSet<RouteTableChangeListener>();

        /// <summary>
        /// Keyed by SessionHandleScope, whose Equals and GetHashCode compare all three names
        /// exactly.
        /// </summary>
        private IDictionary<SessionHandleScope, Byte> placementScopes =
            new Dictionary<SessionHandleScope, Byte>(1);
        private IDictionary<SessionHandleScope, Byte> placementStrategies =
            new Dictionary<SessionHandleScope, Byte>(1);
        /// <summary>
        /// The per-partition lock objects that route waiters sleep on.
        /// </summary>
        private ReplicationGroupInfoLocks replicationGroupInfoLocks = new ReplicationGroupInfoLocks();

        /// <summary>
        /// Single LocationServiceMonitor shared by pollCatalog and resetRoutesAndLSOnCS; it carries
        /// one request at a time in its fields.
        /// </summary>
        private readonly LocationServiceMonitor monitor = new LocationServiceMonitor();

        /// <summary>
        /// Wraps a listener as a Runnable, so that each notification can be queued as its own
        /// thread-pool work item.
        /// </summary>
        private class RouteTableChangeNotifier : Runnable
        {
            private RouteTableChangeListener listener;

            public RouteTableChangeNotifier(RouteTableChangeListener listener)
            {
                this.listener = listener;
            }

            public void run()
            {
                listener.routeTableChanged();
            }
        }

        /// <summary>
        /// Registers the broadcast listener as the instance is built, so pushed routes can reach
        /// the map before any reader has asked for a route.
        /// </summary>
        private ClusterStore()
        {
            this.protocolClusterStore = new Dictionary<String, IClusterStore>();
            this.routeBcastListener = new RoutingClientBroadcastListener();
            BroadcastRegistry.register(this.routeBcastListener);
        }

        /// <summary>
        /// Delegates to the retriever, which stops the heartbeat thread and deregisters the
        /// broadcast listener.
        /// </summary>
        public void stopRouteTableRetriever()
        {
            this.refreshAlarm.stopRouteTableRetriever();
        }

        /// <summary>
        /// Returns the stored route for a grid, or arranges one. On a miss, which includes a stored
        /// null, it stores a placeholder from the domain's IClusterStore, alerts the retriever for
        /// a bootstrap and waits up to 1000 ms on the map monitor; the wait releases the lock so
        /// that run or onBroadcast can store the real route. It then returns whatever is stored,
        /// either the real route or the placeholder, and because the placeholder stays in the map,
        /// later calls return it at once until a real route replaces it.
        /// </summary>
        public IObjectGridRouteInfo getObjectGridRouteInfo(String domainName, String objectGridName)
        {
            lock (this.objectgrid2partitionset)
            {
                IObjectGridRouteInfo ogRouteInfo = null;
                IDictionary<String, IObjectGridRouteInfo> ogMap;
                // A domain seen for the first time gets an empty grid map, so the grid lookup is
                // skipped and the miss path below runs.
                if (!objectgrid2partitionset.TryGetValue(domainName, out ogMap))
                {
                    ogMap = new Dictionary<String, IObjectGridRouteInfo>();
                    objectgrid2partitionset[domainName] = ogMap;
                }
                else
                {
                    ogMap.TryGetValue(objectGridName, out ogRouteInfo);
                }

                if (ogRouteInfo == null)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("getObjectGridRouteInfo create dummy route, " + domainName + ":" + objectGridName);
                    }

                    // The domain's IClusterStore is created on first need and reused for later
                    // placeholders of the same domain.
                    IClusterStore clusterStore = null;
                    if (!this.protocolClusterStore.TryGetValue(domainName, out clusterStore))
                    {
                        clusterStore = new XIOClusterStore();
                        this.protocolClusterStore[domainName] = clusterStore;
                    }

                    // The placeholder is stored before the alert, so concurrent readers of the
                    // same grid return it instead of each one alerting and waiting.
                    ogMap[objectGridName] = clusterStore.createDummyIObjectGridInfo(domainName, objectGridName);
                    this.refreshAlarm.alert(domainName, objectGridName);

                    try
                    {
                        // The wait ends at the first PulseAll on the map from any update, not
                        // necessarily one for this grid, or after 1000 ms.
                        Monitor.Wait(this.objectgrid2partitionset, 1000);
                    }
                    catch (Exception e)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Error waiting after refreshAlarm.alert, {0} '{1}'",
                                e.GetType(), e.Message);
                        }
                    }

                    ogMap.TryGetValue(objectGridName, out ogRouteInfo);
                }

                return ogRouteInfo;
            }
        }

        /// <summary>
        /// Stores a route under its domain and grid, creating the domain map if it is missing.
        /// </summary>
        private void setObjectGridRouteInfo(String domainName, String ogName, IObjectGridRouteInfo ogRouteInfo)
        {
            lock (this.objectgrid2partitionset)
            {
                IDictionary<String, IObjectGridRouteInfo> ogMap;
                if (!objectgrid2partitionset.TryGetValue(domainName, out ogMap))
                {
                    ogMap = new Dictionary<String, IObjectGridRouteInfo>();
                    objectgrid2partitionset[domainName] = ogMap;
                }

                ogMap[ogName] = ogRouteInfo;
            }
        }

        /// <summary>
        /// Wakes every thread waiting on a partition of this route, then drops the lock keys for
        /// those partitions. Each key is built from the partition's own names, in the same form
        /// resetReplicationGroupInfo uses, so only waiters for the matching partition are woken; a
        /// key nobody waits on has its lock object created and then discarded. With 2 map sets of 3
        /// partitions each, 6 keys are pulsed and then reset in one call.
        /// </summary>
        public void notifyReplicationGroupInfoLockHolders(IObjectGridRouteInfo routeInfo)
        {
            IMapSetRouteInfo[] mapSetRouteInfos = routeInfo.getMapSets();
            if (logger.IsDebugEnabled)
            {
                logger.Debug("notifyReplicationGroupInfoLockHolders - mapSetRouteInfos, " + mapSetRouteInfos.Length);
            }

            System.Collections.Generic.IList<String> notifiedIds = new List<String>();

            foreach (IMapSetRouteInfo mapSetRouteInfo in mapSetRouteInfos)
            {
                System.Collections.Generic.IList<IReplicationGroupInfo> replicationGroupInfos = mapSetRouteInfo.getPartitions();
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("notifyReplicationGroupInfoLockHolders - partitions " + replicationGroupInfos.Count);
                }
                foreach (IReplicationGroupInfo replicationGroupInfo in replicationGroupInfos)
                {
                    String keyAsString = replicationGroupInfo.getDomainName() + ":" +
                            replicationGroupInfo.getObjectGridName() + ":" +
                            replicationGroupInfo.getMapSetName() + ":" +
                            replicationGroupInfo.getName();
                    notifiedIds.Add(keyAsString);

                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("notifyReplicationGroupInfoLockHolders - lock ID = " + keyAsString);
                    }

                    Object lockObject = this.replicationGroupInfoLocks.getLockObject(keyAsString);

                    // PulseAll needs the monitor. Taking it also blocks while a waiter sits
                    // between its alert and its Wait, since the waiter holds this object across
                    // both, so the pulse cannot arrive before the waiter is waiting.
                    lock (lockObject)
                    {
                        Monitor.PulseAll(lockObject);
                    }

                }
            }

            this.replicationGroupInfoLocks.resetReplicationGroupInfoLocks(notifiedIds);
        }

        public bool pollCatalog(String domainName, String ogName, String mapSetName)
        {
            return pollCatalog(domainName, ogName, mapSetName, false);
        }
        /// <summary>
        /// Hands a check to the shared LocationServiceMonitor and returns false, doing nothing,
        /// while it is still processing an earlier request. monitorId only labels debug output:
        /// domain D and grid G at time 1234 give rt_D:G1234, with no separator before the time.
        /// </summary>
        public bool pollCatalog(String domainName, String ogName, String mapSetName, bool overrideBootstrap)
        {
            String monitorId = "rt_" + domainName + ":" + ogName + XioDotNetUtils.currentTimeMillis();
            return monitor.startMonitor(monitorId, domainName, ogName, mapSetName, overrideBootstrap);
        }

        /// <summary>
        /// Called after a request to target failed. It polls the catalog, then removes target from
        /// the cached partition: a failed primary is nulled and recorded in failedRouteInfos so
        /// that run holds back routes to its container, and a failed replica is removed. The
        /// partition epoch is set to 0 whenever something was removed.
        /// </summary>
        public void removeTarget(String domainName, String ogName, String mapSetName, String partitionName, IShard target, bool overrideBootstrap)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("removeTarget: " + ogName + ", " + mapSetName + ", " + partitionName + ", " + target + ", " + overrideBootstrap);
            }

            String keyAsString = domainName + ":" + ogName + ":" + mapSetName + ":" + partitionName;

            bool polled = pollCatalog(domainName, ogName, mapSetName, overrideBootstrap);
            IObjectGridRouteInfo ogri = getObjectGridRouteInfo(domainName, ogName);
            IMapSetRouteInfo mapSetRouteInfo = ogri.getMapSetRouteInfo(mapSetName);
            IReplicationGroupInfo repGroup = mapSetRouteInfo.getPartition(partitionName);

            IShardRouteInfo primarySri = repGroup.getPrimary();
            // If primary exists and it is the same as the target, clobber the primary
            if (primarySri != null && primarySri.getShard()._is_equivalent(target))
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("removeTarget: failed for primary shard, removing primary from " +
                        keyAsString + " current rgi=" + repGroup + ", target rgi=" + target);
                }

                // The partition epoch from before it is zeroed below; run compares this recorded
                // value with the partition epoch of the next route it receives.
                long epoch = repGroup.getEpoch();

                // Keep track of the failed container so that once we get new route info,
                // we can remember "not" to use the failed primary if we are still in the allow back
                // time window.
                IRoutingTags routingTags = primarySri.getRoutingTags();
                String container = null;
                if (routingTags != null)
                {
                    container = routingTags.getContainerName();
                }

                // Only a non-empty container is recorded, because the filter in run compares
                // containers; without one, the primary is only nulled.
                if (container != null && container.Length > 0)
                {
                    FailedRouteInfo failedInfo = new FailedRouteInfo();
                    failedInfo.epoch = epoch;
                    failedInfo.container = container;
                    // Set the allow back time to wait at least on sweep of the heartbeat in case
                    // we did not receive a "fresh" up to date route table.  We really only need to
                    // wait for the maximum heartbeat interval, but this wiggle room, although slower, 
                    // should allow the catalog server a chance to detect the failure and regenerate
                    // a new route to us for faster failover time.
                    failedInfo.allowBackTime = XioDotNetUtils.currentTimeMillis() + routingTags.getHeartbeatInterval();
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("removeTarget: storing " + keyAsString +
                            "  into failed route infos with epoch " + epoch + " and container " + container +
                            " and hb " + routingTags.getHeartbeatInterval()
                        );
                    }

                    // Overwrites any earlier record for the partition; for example, a failure at
                    // time 1000 with a heartbeat interval of 30000 gives allowBackTime 31000.
                    failedRouteInfos[keyAsString] = failedInfo;
                }

                // setting the primary to null will keep the RIGs around so that the replicas
                // can be found for a potential replica failover           
                repGroup.setPrimary(null);
                repGroup.setEpoch(0);
            }
            else
            {
                // Otherwise find and clobber the specific replica, if it exists
                bool removed = repGroup.removeReplica(target);
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("removeTarget: failed for replica shard or current primary shard does not match the target, dom:grid:mapset:part =" +
                        keyAsString + ", replica removed: " + removed + ", primary shard=" +
                        primarySri + ", target rgi=" + target + ", current rgi=" + repGroup
                    );
                }

                // Also clobber the epoch value, because we lost a member of the group and
                // now the epoch should be different.  This will get returned to the client when the 
                // connection is successful and we will then know to pull the new epoch.
                if (removed)
                {
                    repGroup.setEpoch(0);
                }
            }

            if (logger.IsExitEnabled)
            {
                logger.Exit("removeTarget: {0}", polled);
            }
        }

        /// <summary>
        /// Forces a refresh of every grid known for a domain. For each grid with at least one map
        /// set, it points the shared monitor at that grid and runs the monitor's check on this
        /// thread, which may block in bootstrap for up to 30000 ms. Every grid then gets a
        /// bootstrap alert, and an unknown domain returns at once.
        /// </summary>
        public void resetRoutesAndLSOnCS(String domainName)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("resetRoutesAndLSOnCS for {0}", domainName);
            }

            IDictionary<String, IObjectGridRouteInfo> currMap;
            lock (this.objectgrid2partitionset)
            {
                if (!objectgrid2partitionset.TryGetValue(domainName, out currMap))
                {
                    if (logger.IsExitEnabled)
                    {
                        logger.Exit("resetRoutesAndLSOnCS: unknown domain");
                    }

                    return;
                }
                currMap = new Dictionary<String, IObjectGridRouteInfo>(currMap);
            }

            // Enumerated outside the map lock, over a copy, so concurrent writes to this domain's
            // grid map do not break the enumeration.
            foreach (KeyValuePair<String, IObjectGridRouteInfo> entry in currMap)
            {
                String ogName = entry.Key;
                IObjectGridRouteInfo ogri = entry.Value;

                IMapSetRouteInfo[] mapSetRouteInfos = ogri.getMapSets();
                String mapSetName = null;
                if ((mapSetRouteInfos != null) && (mapSetRouteInfos.Length > 0))
                {
                    // Only the first map set is named in the monitor request; the bootstrap alert
                    // below covers the whole grid.
                    mapSetName = mapSetRouteInfos[0].getMapSetName();
                    String monitorId = "rt_" + domainName + ":" + ogName + XioDotNetUtils.currentTimeMillis();

                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug(monitorId + " starting monitor for " + domainName + ", current thread delay: " + LocationServiceMonitor.THREAD_DELAY);
                    }

                    // Sets the shared monitor's fields directly, bypassing startMonitor and its
                    // processing check, so a check running at the same time may see a mix of
                    // values. running is left to startMonitor, which starts the monitor thread.
                    this.monitor.id = monitorId;
                    this.monitor.domainName = domainName;
                    this.monitor.objectGridName = ogName;
                    this.monitor.mapSetName = mapSetName;

                    try
                    {
                        this.monitor.cleanUpAnyClientConnectionState();
                    }
                    catch (Exception e)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Error in monitor state cleanup, {0} '{1}'", e.GetType(), e.Message);
                        }
                    }
                }

                // Every grid gets a bootstrap alert, including grids whose check above threw and
                // grids with no map sets.
                this.refreshAlarm.alert(domainName, ogName, true);
            } // end of foreach (ogName)

            if (logger.IsExitEnabled)
            {
                logger.Exit("resetRoutesAndLSOnCS");
            }
        }

        /// <summary>
        /// Same as the full overload with canReadFromReplica false.
        /// </summary>
        public IReplicationGroupInfo getReplicationGroupInfo(String domainName, String ogName, String mapSetName, String pName, long timeout)
        {
            return getReplicationGroupInfo(domainName, ogName, mapSetName, pName, timeout, false);
        }

        /// <summary>
        /// Returns the cached partition when it has a primary. Otherwise it returns what
        /// resetReplicationGroupInfo gives, which waits until timeout, an absolute millisecond
        /// time, for a route with a primary, or polls the catalog if that time has already passed.
        /// The result may still be null or may lack a primary.
        /// </summary>
        public IReplicationGroupInfo getReplicationGroupInfo(String domainName, String ogName, String mapSetName, String pName, long timeout, bool canReadFromReplica)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("getReplicationGroupInfo: " + domainName + ", " + ogName + ", " + mapSetName + ", " + pName + ", " + timeout + ", " + canReadFromReplica);
            }

            IObjectGridRouteInfo ogri = getObjectGridRouteInfo(domainName, ogName);
            IMapSetRouteInfo mapSetRouteInfo = ogri.getMapSetRouteInfo(mapSetName);
            IReplicationGroupInfo repGroup = mapSetRouteInfo.getPartition(pName);
            if (repGroup == null)
            {
                repGroup = resetReplicationGroupInfo(domainName, ogName, mapSetName, pName, timeout);
                if (logger.IsExitEnabled)
                {
                    logger.Exit("getReplicationGroupInfo, after bootstrap since partition route information is null, {0}", repGroup);
                }

                return repGroup;
            }

            if (repGroup.getPrimary() != null)
            {
                if (logger.IsExitEnabled)
                {
                    logger.Exit("getReplicationGroupInfo, after determining primary is not null, {0}", repGroup);
                }

                return repGroup;
            }
            else
            {
                repGroup = resetReplicationGroupInfo(domainName, ogName, mapSetName, pName, timeout);
                if (logger.IsExitEnabled)
                {
                    logger.Exit("getReplicationGroupInfo, after bootstrap after all other avenues have been exhausted, {0}", repGroup);
                }

                return repGroup;
            }
        }

        /// <summary>
        /// May block up to 1000 ms in getObjectGridRouteInfo when the grid has not been seen
        /// before.
        /// </summary>
        public IMapSetRouteInfo getMapSetRouteInfo(String domainName, String ogName, String mapSetName)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("getMapSetRouteInfo {0}, {1}", ogName, mapSetName);
            }

            IObjectGridRouteInfo ogri = getObjectGridRouteInfo(domainName, ogName);
            IMapSetRouteInfo msri = ogri.getMapSetRouteInfo(mapSetName);

            if (logger.IsExitEnabled)
            {
                logger.Exit("getMapSetRouteInfo {0}", msri);
            }

            return msri;
        }      

        /// <summary>
        /// Installs a partition route supplied by the caller into the cached grid and wakes waiters
        /// for that partition. A null argument throws, and a null or empty domain is ignored. The
        /// grid route is fetched through getObjectGridRouteInfo, so an unknown grid first gets a
        /// placeholder, a bootstrap alert and a wait of up to 1000 ms.
        /// </summary>
        public void importRGCluster(IReplicationGroupInfo imported)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("importRGCluster {0}", imported);
            }

            if (imported == null)
            {
                throw new ArgumentException(" ReplicationGroup to be imported is null");
            }

            if (imported.getDomainName() == null || imported.getDomainName().Length == 0)
            {
                if (logger.IsExitEnabled)
                {
                    logger.Exit("importRGCluster, domainName was null or empty, {0}", imported.getDomainName());
                }

                return;
            }

            IObjectGridRouteInfo ogri = getObjectGridRouteInfo(imported.getDomainName(), imported.getObjectGridName());

            IReplicationGroupInfo rgi = imported;

            // The identifier includes the epoch, so two epochs of the same partition give two
            // different identifiers.
            String id = imported.getDomainName() + ":" + imported.getObjectGridName() + ":" + imported.getMapSetName() + ":" + imported.getName() + ":" + imported.getEpoch();
            IReplicationGroupInfo originalRgi = ogri.getMapSetRouteInfo(imported.getMapSetName()).getPartition(imported.getName());
            if (originalRgi.getEpoch() != imported.getEpoch())
            {
                RouteUpdateLogger.addPartitionIdentifier(id);
            }

            ogri.getMapSetRouteInfo(imported.getMapSetName()).addPartition(rgi);

            String keyAsString = rgi.getDomainName() + ":" +
                    rgi.getObjectGridName() + ":" +
                    rgi.getMapSetName() + ":" +
                    rgi.getName();
            // Pulses waiters for the partition without resetting its lock key, unlike
            // notifyReplicationGroupInfoLockHolders.
            Object lockObject = this.replicationGroupInfoLocks.getLockObject(keyAsString);
            lock (lockObject)
            {
                Monitor.PulseAll(lockObject);
            }

            if (logger.IsExitEnabled)
            {
                logger.Exit("importRGCluster");
            }
        }

        /// <summary>
        /// Returns the service cached for the domain when placementServices holds one, otherwise
        /// the one from the domain's remote location service.
        /// </summary>
        private IPlacementService getPlacementService(String domainName)
        {
            IPlacementService placementService;
            if (!placementServices.TryGetValue(domainName, out placementService))
            {
                placementService = LocationServiceFactory.getRemoteLocationService(domainName).getPlacementService();
            }
            return placementService;
        }

        /// <summary>
        /// Looked up through the location service factory on each call; nothing is cached here.
        /// </summary>
        private IReadOnlyCatalogService getReadOnlyCatalogService(String domainName)
        {
            return LocationServiceFactory.getRemoteLocationService(domainName).getReadOnlyCatalogService();
        }

        /// <summary>
        /// Requests a bootstrap, waits for an update and returns the map set route. expiration is
        /// an absolute millisecond time already cut to int, and subtracting the current time cut
        /// the same way gives the wait, about 30000 ms when called straight from
        /// cleanUpAnyClientConnectionState. A null mapSetName returns null. Any exception,
        /// including one from the lookup, is logged and replaced by TargetNotAvailableException.
        /// </summary>
        public IMapSetRouteInfo bootstrap(String domainName, String objectGridName, String mapSetName, int expiration)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("bootstrap: , " + domainName + ", " + objectGridName + ", " + mapSetName + ", " + expiration);
            }

            try
            {
                int userExpiration = expiration - (int)XioDotNetUtils.currentTimeMillis();

                lock (this.objectgrid2partitionset)
                {
                    // The alert is made under the map lock and Wait is called on that lock; the
                    // lock is held from the alert until Wait releases it, so a PulseAll from run
                    // cannot fall between the two. The first PulseAll from any update ends the
                    // wait.
                    this.refreshAlarm.alert(domainName, objectGridName);
                    if (userExpiration > 0)
                    {
                        Monitor.Wait(this.objectgrid2partitionset, userExpiration);
                    }
                }

                IMapSetRouteInfo ret = null;
                if (mapSetName != null)
                {
                    ret = this.getMapSetRouteInfo(domainName, objectGridName, mapSetName);
                }

                if (logger.IsExitEnabled)
                {
                    logger.Exit("bootstrap {0}", ret);
                }

                return ret;

            }
            catch (Exception e)
            {
                logger.FirstFailException("Exception caught in method, bootstrap", e);

                if (logger.IsDebugEnabled)
                {
                    logger.Debug("unexpected error, {0} '{1}'", e.GetType(), e.Message);
                }
            }

            throw new TargetNotAvailableException("ObjectGrid [" + objectGridName + "] is not currently online.");
        }

        /// <summary>
        /// Waits until expiration, an absolute millisecond time, for the partition to have a
        /// primary, sending a bootstrap alert each round. Each round holds the partition's lock
        /// object across the alert and a 250 ms Wait, so a pulse from
        /// notifyReplicationGroupInfoLockHolders or importRGCluster wakes it early; a deadline 1000
        /// ms ahead allows about four rounds. If the deadline has already passed, it reads once and
        /// polls the catalog with overrideBootstrap when the partition or its primary is missing.
        /// </summary>
        private IReplicationGroupInfo resetReplicationGroupInfo(String domainName, String objectGridName, String mapSetName, String partitionName, long expiration)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("resetReplicationGroupInfo: , " + domainName + ", " + objectGridName + ", " + mapSetName + ", " + partitionName + ", " + expiration);
            }

            try
            {

                long sleepTime = expiration - XioDotNetUtils.currentTimeMillis();

                IMapSetRouteInfo msri = null;
                IReplicationGroupInfo repGroup = null;

                if (sleepTime > 0)
                {
                    String keyAsString = domainName + ":" + objectGridName + ":" + mapSetName + ":" + partitionName;
                    Object lockObject = this.replicationGroupInfoLocks.getLockObject(keyAsString);

                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("resetReplicationGroupInfo, getting ready to sleep on bootstrap, {0}", sleepTime);
                    }

                    while (expiration > XioDotNetUtils.currentTimeMillis())
                    {
                        lock (lockObject)
                        {
                            this.refreshAlarm.alert(domainName, objectGridName);

                            if (logger.IsTraceEnabled)
                            {
                                logger.Trace("resetReplicationGroupInfo: before wait current time (ms) = " + XioDotNetUtils.currentTimeMillis());
                            }

                            // try to wait for notify from bootstrap completion with rgi id, could have been replaced
                            Monitor.Wait(lockObject, 250);
                        }

                        if (logger.IsTraceEnabled)
                        {
                            logger.Trace("resetReplicationGroupInfo: after wait current time (ms) = " + XioDotNetUtils.currentTimeMillis());
                        }

                        // Re-reads through getObjectGridRouteInfo after each round, since a
                        // bootstrap or broadcast replaces the whole grid route rather than the
                        // partition object held earlier.
                        msri = this.getMapSetRouteInfo(domainName, objectGridName, mapSetName);
                        repGroup = msri.getPartition(partitionName);
                        if ((repGroup != null) && (repGroup.getPrimary() != null))
                        {
                            break;
                        }
                    }

                    // reset the lock
                    System.Collections.Generic.IList<String> objectsToBeRemoved = new System.Collections.Generic.List<String>();
                    objectsToBeRemoved.Add(keyAsString);
                    // Drops the partition's lock key once waiting ends, whether a primary arrived
                    // or the time ran out.
                    this.replicationGroupInfoLocks.resetReplicationGroupInfoLocks(objectsToBeRemoved);
                }
                else
                {
                    msri = getMapSetRouteInfo(domainName, objectGridName, mapSetName);
                    repGroup = msri.getPartition(partitionName);

                    bool pollIt = false;

                    if (repGroup == null)
                    {
                        pollIt = true;
                    }
                    else if (repGroup.getPrimary() == null)
                    {
                        pollIt = true;
                    }

                    if (pollIt)
                    {
                        // overrideBootstrap makes the monitor bootstrap even when
                        // getCatalogBootstrapAddresses(true) returns false.
                        pollCatalog(domainName, objectGridName, mapSetName, true);
                    }
                }

                if (logger.IsExitEnabled)
                {
                    logger.Exit("resetReplicationGroupInfo {0}", msri);
                }

                // Returns the partition as last read, which may be null or lack a primary; any
                // exception above is instead turned into TargetNotAvailableException.
                return repGroup;

            }
            catch (Exception e)
            {
                logger.FirstFailException("Exception caught in method 'resetReplicationGroupInfo'", e);

                if (logger.IsDebugEnabled)
                {
                    logger.Debug("unexpected error, {0} '{1}'", e.GetType(), e.Message);
                }
            }

            throw new TargetNotAvailableException("ObjectGrid [" + objectGridName + "] is not currently online.");
        }

        /// <summary>
        /// Requests a heartbeat check rather than a bootstrap: the non-bootstrap alert sets
        /// runImmediately and pulses, so a waiting thread checks epochs across all domains at once.
        /// The grid is still queued and is included in the next bootstrap pass. Errors are only
        /// logged.
        /// </summary>
        public void pullEpoch(String domainName, String objectGridName, String mapSetName)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("pullEpoch: " + domainName + ", " + objectGridName + ", " + mapSetName);
            }

            try
            {
                lock (this.objectgrid2partitionset)
                {
                    this.refreshAlarm.alert(domainName, objectGridName, false);
                }

            }
            catch (Exception e)
            {
                logger.FirstFailException("Exception caught in method 'pullEpoch'", e);

                if (logger.IsDebugEnabled)
                {
                    logger.Debug("unexpected error, {0} '{1}'", e.GetType(), e.Message);
                }
            }

            if (logger.IsExitEnabled)
            {
                logger.Exit("pullEpoch");
            }
        }

        /// <summary>
        /// Adds a listener to be notified by notifyRouteChangeListeners; registering the same
        /// listener twice leaves one entry.
        /// </summary>
        public void registerRouteTableChangeListener(RouteTableChangeListener listener)
        {
            lock (this.routeTableChangeListeners)
            {
                this.routeTableChangeListeners.Add(listener);
            }
        }

        /// <summary>
        /// Removes a listener; one that was already queued on the thread pool may still be notified
        /// once.
        /// </summary>
        public void unregisterRouteTableChangeListener(RouteTableChangeListener listener)
        {
            lock (this.routeTableChangeListeners)
            {
                this.routeTableChangeListeners.Remove(listener);
            }
        }

        /// <summary>
        /// Forgets a domain: its routes and IClusterStore are removed under the map lock, then its
        /// queued bootstrap and listener data. The heartbeat copies its domain list from this map
        /// at the start of each pass, so later passes no longer check the domain, and a later
        /// getObjectGridRouteInfo for the domain creates it again.
        /// </summary>
        public void stopHeartbeatForDomain(String domainName)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("stopping ClusterStore for " + domainName);
            }

            lock (this.objectgrid2partitionset)
            {
                this.objectgrid2partitionset.Remove(domainName);
                this.protocolClusterStore.Remove(domainName);
            }
            this.refreshAlarm.stopHeartbeatForDomain(domainName);
        }

        /// <summary>
        /// Stops every domain present when the key copy is taken; a domain added after the copy is
        /// not stopped.
        /// </summary>
        public void stopAllDomains()
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("stopping ClusterStore for all domains");
            }

            HashSet<String> domainSet = null;

            lock (this.objectgrid2partitionset)
            {
                domainSet = new HashSet<String>(objectgrid2partitionset.Keys);
            }

            foreach (String domain in domainSet)
            {
                this.stopHeartbeatForDomain(domain);
            }
        }

        /// <summary>
        /// Broadcast hook that turns pushed catalog route tables into entries in the shared map.
        /// </summary>
        public class RoutingClientBroadcastListener : BroadcastListener
        {

            public RoutingClientBroadcastListener()
            {
            }

            public String getName()
            {
                return Constants.CATALOG_ROUTE_XIO_BCAST_NAME;
            }

            /// <summary>
            /// Stores a route pushed by the catalog. Only an ObjectGridRouteInfo protobuf message
            /// is handled; any other type, or a message that could not be read and was logged and
            /// left null, is ignored. Unlike run, the route replaces the stored one exactly as
            /// received, with no epoch comparison and no failedRouteInfos check. Waiters are woken
            /// in the same order run uses, partition locks first and then the map monitor, and any
            /// other exception is logged together with a dump of the whole map.
            /// </summary>
            public void onBroadcast(MessageInfo messageInfo)
            {
                try
                {
                    if (logger.IsEntryEnabled)
                    {
                        logger.Entry("onBroadcast: got messageInfo " + messageInfo);
                    }

                    Google.ProtocolBuffers.IMessage message = null;
                    try
                    {
                        message = messageInfo.GetMessage();
                    }
                    catch (ObjectGridXIOException e)
                    {
                        logger.FirstFail("onBroadcast: Error getting message, {0} '{1}'", e.GetType(), e.Message);
                    }
                    // The as cast yields null for other message types and for a null message,
                    // which the check below then skips.
                    com.ibm.ws.xs.xio.protobuf.ObjectGridRouteInfo ogri = message as com.ibm.ws.xs.xio.protobuf.ObjectGridRouteInfo;
                    if ((message != null) && (ogri != null))
                    {
                        String receivedDg = ogri.DomainName;
                        String receivedOg = ogri.ObjectGridName;
                        ulong receivedEpoch = ogri.Epoch;

                        IObjectGridRouteInfo receivedOgri = new XIOObjectGridRouteInfoImpl(ogri);

                        IDictionary<String, IObjectGridRouteInfo> currMap = null;
                        lock (ClusterStore.cs.objectgrid2partitionset)
                        {

                            if (!ClusterStore.cs.objectgrid2partitionset.TryGetValue(receivedDg, out currMap))
                            {
                                currMap = new Dictionary<String, IObjectGridRouteInfo>();
                                ClusterStore.cs.objectgrid2partitionset[receivedDg] = currMap;
                            }
                        }

                        lock (ClusterStore.cs.objectgrid2partitionset)
                        {
                            currMap[receivedOg] = receivedOgri;
                        }

                        logger.Info(new MessageKey("RECEIVED_ROUTE_UPDATE_FROM_CATALOG_CWOBJ1132"), receivedDg + ":" +
                                receivedOg + ":" + receivedEpoch);
                        ClusterStore.cs.notifyReplicationGroupInfoLockHolders(receivedOgri);

                        lock (ClusterStore.cs.objectgrid2partitionset)
                        {
                            Monitor.PulseAll(ClusterStore.cs.objectgrid2partitionset);
                        }

                        ListenerData ld = new ListenerData(receivedDg, receivedOg, receivedOgri);
                        // Queued for SessionHandlerListerUpdater in the same way as routes fetched
                        // by run.
                        ClusterStore.cs.refreshAlarm.addListenerData(receivedDg, ld);
                    }
                }
                catch (Exception e)
                {
                    String key = null;
                    lock (ClusterStore.cs.objectgrid2partitionset)
                    {
                        key = Modify.ToString(ClusterStore.cs.objectgrid2partitionset);
                    }

                    logger.FirstFail("onBroadcast:2236 {0} '{1}', {2}, {3}", e.GetType(), e.Message, messageInfo, key);
                }
            }

        }

        /// <summary>
        /// Three-part scope in which a null part of this object matches any value in matches and
        /// matchDomainOGName. Equals and GetHashCode instead compare all three parts exactly, with
        /// null equal only to null, which lets scopes serve as dictionary keys.
        /// </summary>
        public class SessionHandleScope
        {
            internal SessionHandleScope(String d, String og, String msName)
            {
                domainName = d;
                ogName = og;
                mapSetName = msName;

            }

            /// <summary>
            /// Wildcard match on all three parts: scope (D, null, null) matches (D, G, M), while
            /// (D, G, null) does not match (D, H, M).
            /// </summary>
            public bool matches(SessionHandleScope fullDomainOgMapSetName)
            {
                if (domainName != null && !domainName.Equals(fullDomainOgMapSetName.domainName))
                {
                    return false;
                }
                if (ogName != null && !ogName.Equals(fullDomainOgMapSetName.ogName))
                {
                    return false;
                }
                if (mapSetName != null && !mapSetName.Equals(fullDomainOgMapSetName.mapSetName))
                {
                    return false;
                }
                return true;
            }

            public override String ToString()
            {
                return this.domainName + ":" + this.ogName + ":" + this.mapSetName;
            }

            public String domainName;

            public String ogName;

            public String mapSetName;

            /// <summary>
            /// Uses the same multiplier-31 scheme as ListenerData, over the same three fields that
            /// Equals compares, so equal scopes hash equally.
            /// </summary>
            public override int GetHashCode()
            {
                int prime = 31;
                int result = 1;
                result = prime * result + ((this.domainName == null) ? 0 : this.domainName.GetHashCode());
                result = prime * result + ((this.mapSetName == null) ? 0 : this.mapSetName.GetHashCode());
                result = prime * result + ((this.ogName == null) ? 0 : this.ogName.GetHashCode());
                return result;
            }

            public override bool Equals(Object obj)
            {
                if (this == obj)
                {
                    return true;
                }
                if (obj == null)
                {
                    return false;
                }
                SessionHandleScope other = (obj as SessionHandleScope);
                if (other == null)
                {
                    return false;
                }

                if (this.domainName == null)
                {
                    if (other.domainName != null)
                    {
                        return false;
                    }
                }
                else if (!this.domainName.Equals(other.domainName))
                {
                    return false;
                }
                if (this.mapSetName == null)
                {
                    if (other.mapSetName != null)
                    {
                        return false;
                    }
                }
                else if (!this.mapSetName.Equals(other.mapSetName))
                {
                    return false;
                }
                if (this.ogName == null)
                {
                    if (other.ogName != null)
                    {
                        return false;
                    }
                }
                else if (!this.ogName.Equals(other.ogName))
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Same wildcard rule as matches, over the domain and grid only; the map set name is
            /// not compared.
            /// </summary>
            public bool matchDomainOGName(String domain, String objectGrid)
            {
                if (domainName != null && !domainName.Equals(domain))
                {
                    return false;
                }
                if (ogName != null && !ogName.Equals(objectGrid))
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Route change for one grid. Equality and hash use only the domain and grid names, never
        /// routeInfo, which is what lets addListenerData replace an older entry for the same grid.
        /// </summary>
        internal class ListenerData
        {
            private String domainName;
            private String ogName;
            private IObjectGridRouteInfo routeInfo;


            public ListenerData(String domainName, String ogName, IObjectGridRouteInfo routeInfo)
            {
                this.domainName = domainName;
                this.ogName = ogName;
                this.routeInfo = routeInfo;
            }

            public override String ToString()
            {
                return "ListenerData:" + domainName + ":" + ogName + ":" + routeInfo;
            }

            public String getDomainName()
            {
                return domainName;
            }

            public String getOgName()
            {
                return ogName;
            }

            public IObjectGridRouteInfo getRouteInfo()
            {
                return routeInfo;
            }

            public override int GetHashCode()
            {
                int prime = 31;
                int result = 1;
                result = prime * result + ((domainName == null) ? 0 : domainName.GetHashCode());
                result = prime * result + ((this.ogName == null) ? 0 : this.ogName.GetHashCode());
                return result;
            }

            public override bool Equals(Object obj)
            {
                if (this == obj)
                {
                    return true;
                }
                if (obj == null)
                {
                    return false;
                }
                if (!(obj is ListenerData))
                {
                    return false;
                }
                ListenerData other = (ListenerData)obj;

                if (this.domainName == null)
                {
                    if (other.domainName != null)
                    {
                        return false;
                    }
                }
                else if (!this.domainName.Equals(other.domainName))
                {
                    return false;
                }
                if (this.ogName == null)
                {
                    if (other.ogName != null)
                    {
                        return false;
                    }
                }
                else if (!this.ogName.Equals(other.ogName))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Runs, on one background thread started on first use, cleanUpAnyClientConnectionState for
        /// the request last written into its fields. processing covers each check plus the 500 ms
        /// sleep after it, and startMonitor turns requests away during that time.
        /// </summary>
        private class LocationServiceMonitor : Runnable
        {
            /// <summary>
            /// Milliseconds added to the current time to form the bootstrap deadline in
            /// cleanUpAnyClientConnectionState.
            /// </summary>
            private const int TIME_OUT = 30000;
            internal const int THREAD_DELAY = 500;
            internal volatile bool running = false;
            internal volatile bool processing = false;
            internal volatile String id;
            internal volatile String domainName;
            internal volatile String objectGridName;
            internal volatile String mapSetName;
            internal volatile bool overrideBootstrap;

            public LocationServiceMonitor()
            {
            }

            /// <summary>
            /// Bootstraps when getCatalogBootstrapAddresses(true) returns true or a caller forced
            /// it with overrideBootstrap, blocking in bootstrap for up to TIME_OUT. Otherwise it
            /// asks for an epoch check through pullEpoch, which does not wait. overrideBootstrap is
            /// cleared before bootstrap is called, so a forced bootstrap applies to one request
            /// only.
            /// </summary>
            public void cleanUpAnyClientConnectionState()
            {
                ILocationServiceWrapper lsw = (ILocationServiceWrapper)
                    LocationServiceFactory.getRemoteLocationService(this.domainName);

                if (lsw.getCatalogBootstrapAddresses(true) || overrideBootstrap)
                {
                    long expiration = XioDotNetUtils.currentTimeMillis() + TIME_OUT;
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug(id + " do bootstrap");
                    }

                    this.overrideBootstrap = false;
                    ClusterStore.cs.bootstrap(this.domainName, this.objectGridName, this.mapSetName, (int)expiration);
                }
                else
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug(id + " do epoch check");
                    }

                    ClusterStore.cs.pullEpoch(this.domainName, this.objectGridName, this.mapSetName);
                }
            }

            /// <summary>
            /// The first pass serves, without waiting, the request that startMonitor started the
            /// thread for; later passes wait, with no timeout, for a PulseAll from startMonitor.
            /// GridException and other errors are only logged, so the thread keeps serving later
            /// requests.
            /// </summary>
            public void run()
            {
                bool sameDG = true;
                while (true)
                {
                    try
                    {
                        lock (this)
                        {
                            if (sameDG)
                                sameDG = false;
                            else
                                Monitor.Wait(this);

                            // Set under the same monitor that startMonitor synchronizes on, so a
                            // request cannot replace the fields once a check has begun.
                            this.processing = true;
                        }

                        this.cleanUpAnyClientConnectionState();
                    }
                    catch (GridException e)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug(id + " possibly not unexpected, {0} '{1}'",
                                e.GetType(), e.Message);
                        }
                    }
                    catch (Exception e)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug(id + " unexpected {0} '{1}'",
                                e.GetType(), e.Message);
                        }
                    }

                    try
                    {
                        Thread.Sleep(THREAD_DELAY);
                    }
                    catch (Exception e)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Error during sleep, {0} '{1}'", e.GetType(), e.Message);
                        }
                    }

                    lock (this)
                    {
                        processing = false;
                    }
                }
            }

            /// <summary>
            /// Writes the request fields, then wakes the worker or starts it, and returns true.
            /// While a check is processing it returns false and leaves the fields unchanged.
            /// running is set only after the thread starts, and that thread's first pass runs
            /// without waiting, so the request that started it is the first one it serves.
            /// </summary>
            [MethodImpl(MethodImplOptions.Synchronized)]
            internal bool startMonitor(String id, String domainName, String objectGridName, String mapSetName, bool overrideBootstrap)
            {
                if (this.processing)
                {
                    return false;
                }

                this.id = id;
                this.domainName = domainName;
                this.objectGridName = objectGridName;
                this.mapSetName = mapSetName;
                this.overrideBootstrap = overrideBootstrap;

                if (running)
                {
                    Monitor.PulseAll(this);
                }
                else
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug(id + " starting monitor, current thread delay: " + THREAD_DELAY);
                    }

                    new Thread(new ThreadStart(this.run))
                        {
                            Name = "LocationServiceMonitor",
                            IsBackground = true
                        }.Start();
                }

                this.running = true;

                return true;
            }
        }

        /// <summary>
        /// Receives route-change notices; listeners are registered through
        /// registerRouteTableChangeListener and queued to the thread pool by
        /// SessionHandlerListerUpdater.notifyRouteChangeListeners.
        /// </summary>
        public interface RouteTableChangeListener
        {
            void routeTableChanged();
        }
    }
}
