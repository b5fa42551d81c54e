/*
 * Picks the shard route that a request for one partition of a map set should use. selectTarget
 * reads replication group info from the shared ClusterStore. Writes always go to the primary
 * through getPrimary, which polls the store every 250 ms until the deadline. Reads try shards on
 * local host addresses first, then shards in preferred zones, then a random replica or the
 * primary, and finally fall back to getPrimary. routeFailed hands a failed target to the store's
 * removeTarget, and one static instance and one static Random serve every caller.
 */
using System;
using System.Collections.Generic;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// SelectionService implementation. It uses topology information in the cluster
    /// metadata to pick replication shard based on routing information. When there
    /// is a miss in the cluster metadata store, it makes a call to XIO name service
    /// to get the shard routing information.
    /// </summary>
    class SelectionServiceImpl : SelectionService
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "SelectionServiceImpl");

        /// <summary>
        /// Holds the resolved local host name, or "localhost" if resolution failed. It is only used
        /// in a selectTarget exit log message.
        /// </summary>
        String ipAddress = "localhost";
        /// <summary>
        /// Shared by getRandomShard and the read path of selectTarget to choose a random start
        /// position.
        /// </summary>
        private static System.Random random = new System.Random();
        private ClusterStore clusters = ClusterStore.instance();

        /// <summary>
        /// Created once, when the type is initialized; getInstance hands out this instance.
        /// </summary>
        private static readonly SelectionServiceImpl _singleton = new SelectionServiceImpl();

        private SelectionServiceImpl()
        {
            try
            {
                // Any exception from name resolution is logged at debug level and leaves
                // "localhost" in place, so construction does not fail.
                ipAddress = XioDotNetUtils.GetFqdnHostName("localhost");
            }
            catch (Exception e)
            {

                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Error getting local fqdn name, {0} {1}", e.GetType(), e.Message);
                }

                ipAddress = "localhost";
            }
            if (logger.IsDebugEnabled)
            {
                logger.Debug("<init> {0}", ipAddress);
            }
        }//ctor

        public static SelectionServiceImpl getInstance()
        {
            return _singleton;
        }

        /// <summary>
        /// On a cache miss, bootstrap runs under a lock on this instance, so concurrent misses
        /// bootstrap one at a time. If bootstrap also returns null, the lookup fails with
        /// ObjectGridXIOException.
        /// </summary>
        private IMapSetRouteInfo getMapSetRouteInfo(string domainName, string ogName, string mapSetName, int timeout)
        {

            IMapSetRouteInfo mapSetRouteInfo = clusters.getMapSetRouteInfo(domainName, ogName, mapSetName);
            if (mapSetRouteInfo == null)
            {
                lock (this)
                {
                    mapSetRouteInfo = clusters.bootstrap(domainName, ogName, mapSetName, timeout);
                }
                if (mapSetRouteInfo == null)
                {
                    throw new ObjectGridXIOException("cannot get map set info for objectgrid=" + ogName
                        + ", map set name=" + mapSetName);
                }
            }
            return mapSetRouteInfo;
        }

        public void routeFailed(string domainName, string ogName, string mapSetName, string partitionName, IShard target)
        {
            // The short overload passes false for overrideBootstrap.
            this.routeFailed(domainName, ogName, mapSetName, partitionName, target, false);
        }

        public void routeFailed(string domainName, string ogName, string mapSetName, string partitionName, IShard target, bool overrideBootstrap)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("routeFailed {0}",
                    new object[] { ogName, mapSetName, partitionName, target });
            }
            clusters.removeTarget(domainName, ogName, mapSetName, partitionName, target, overrideBootstrap);
            if (logger.IsExitEnabled)
            {
                logger.Exit("routeFailed");
            }

        }

        /// <summary>
        /// The timeout is compared against currentTimeMillis, so it is an absolute deadline in
        /// milliseconds, not a duration. A primary already in rgi is returned without polling. If
        /// the deadline has already passed, the loop is skipped and the method goes straight to the
        /// final lifecycle check and throws.
        /// </summary>
        private IShardRouteInfo getPrimary(IReplicationGroupInfo rgi, long timeout)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry<IReplicationGroupInfo>("getPrimary {0}", rgi);
            }

            IShardRouteInfo primary = rgi.getPrimary();
            if (primary != null)
            {
                if (logger.IsExitEnabled)
                {
                    logger.Exit<IShardRouteInfo>("getPrimary {0}", primary);
                }
                return primary;
            }

            string domainName = rgi.getDomainName();
            string ogName = rgi.getObjectGridName();
            string mapSetName = rgi.getMapSetName();
            string partitionName = rgi.getName();

            // The key is only used in debug messages.
            string objectGridKey = domainName + ":" + ogName + ":" + mapSetName + ":" + partitionName;

            //
            // get new routing information
            while (timeout > XioDotNetUtils.currentTimeMillis())
            {
             
                if (logger.IsDebugEnabled)
                {
                    logger.Debug(objectGridKey + " No primary available, bootstrap");
                }

                // Fresh info is fetched on every pass. A null result ends the wait at once with
                // TargetNotAvailableException.
                IReplicationGroupInfo newInfo = clusters.getReplicationGroupInfo(domainName, ogName,
                    mapSetName, partitionName, timeout);
                if (newInfo == null)
                {
                    throw new IBM.VeltaNor.Caching.Map.TargetNotAvailableException(
                       Messages.getMsg("CANNOT_FIND_PRIMARY_TARGET_FOR_OBJECTGRID", new object[] { domainName, ogName, mapSetName, partitionName }));
                }
                primary = newInfo.getPrimary();
                if (primary != null)
                {
                    if (logger.IsExitEnabled)
                    {
                        logger.Exit<IShardRouteInfo>("getPrimary {0}", primary);
                    }
                    return primary;
                }

                // This can throw LifecycleFailedException, so a primary marked as destroyed fails
                // immediately instead of waiting out the deadline. It checks the rgi passed in,
                // not newInfo.
                checkRepGroupOptionalInfo(rgi, ogName, mapSetName, partitionName);

                // With a deadline one second away this gives roughly four polls before the final
                // exception.
                System.Threading.Thread.Sleep(250);

              
            }

            checkRepGroupOptionalInfo(rgi, ogName, mapSetName, partitionName);

            throw new IBM.VeltaNor.Caching.Map.TargetNotAvailableException(
                Messages.getMsg("CANNOT_FIND_PRIMARY_TARGET_FOR_OBJECTGRID", new object[] { domainName, ogName, mapSetName, partitionName }));
        }//getPrimary

        /// <summary>
        /// Splits the zone name on ':' and compares the first token with PRIMARY_DESTROYED. On a
        /// match it throws, using the second token as the host and the third as the server. For
        /// example, a zone name of PRIMARY_DESTROYED followed by ":hostA:srv1" reports host hostA
        /// and server srv1.
        /// </summary>
        private void checkRepGroupOptionalInfo(IReplicationGroupInfo rgi, string objectGridName, string mapSetName, string partitionName)
        {
            // check for lifecycle issues in the info
            string zoneName = rgi.getZoneName();

            if (logger.IsDebugEnabled)
            {
                logger.Debug("getPrimary, lifeCycle issue check in routeInfo {0}", zoneName);
            }

            // we set this in the cluster manager publish routing information and only on
            // the primary side
            string[] preferZones = zoneName.Split(new char[] { ':' });

            ////
            //// Checks whether activation did get successful on this primary partition.
            ////
            //// In this case, no point in waiting for timeout. Fail it right away. 
            ////
            if (preferZones[0] != null && preferZones[0].Equals(XIOReplicationGroupInfoImpl.PRIMARY_DESTROYED))
            {
                throw new IBM.VeltaNor.Caching.LifecycleFailedException("Primary target for ObjectGrid=" + objectGridName + ":"
                    + mapSetName + " and partition=" + partitionName + "on host=" + preferZones[1]
                    + "server=" + preferZones[2]
                    + ",  was unable to be activated, check the server for the following message CWOBJ1209");
            }
        }


        /// <summary>
        /// Walks the array from a random start and wraps around, returning the first non-null
        /// entry. For size 3 and start 2, it checks indexes 2, 0, then 1. It returns null for an
        /// empty array or when every entry is null.
        /// </summary>
        private IShardRouteInfo getRandomShard(IShardRouteInfo[] replicas)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry<IShardRouteInfo[]>("getRandomShard {0}", replicas);
            }

            int size = replicas.Length;
            if (size > 0)
            {
                int position = random.Next(size);
                //
                // check the shard in candidates list starting from
                // the randomly picked position
                //
                for (int i = 0; i < size; i++)
                {
                    IShardRouteInfo roundRobin = replicas[(position++) % size];
                    if (roundRobin != null)
                    {
                        if (logger.IsExitEnabled)
                        {
                            logger.Exit<IShardRouteInfo>("getRandomShard: {0}", roundRobin);
                        }
                        return roundRobin;
                    }
                }
            }

            if (logger.IsExitEnabled)
            {
                logger.Exit("getRandomShard: null");
            }
            return null;
        }

        /// <summary>
        /// Works through the preferred zones in order. For each zone it appends the matching
        /// replicas and then the primary if the primary is in that zone. A zone listed twice adds
        /// its shards twice, which raises their chance in getRandomShard. Unlike filterHosts, this
        /// does not check getShard().
        /// </summary>
        private IShardRouteInfo[] filterZones(string[] preferredZones, IList<IShardRouteInfo> replicas, IShardRouteInfo primary)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry<string, string, IShardRouteInfo>("filterZones prefer={0} replicas={1}, primary sri={2}",
                    Modify.ToString(preferredZones), Modify.ToString(replicas), primary);
            }

            IShardRouteInfo[] localShards = new IShardRouteInfo[] { };

            for (int i = 0; i < preferredZones.Length; ++i)
            {
                for (int j = 0; j < replicas.Count; ++j)
                {
                    IShardRouteInfo replica = replicas[j];
                    if (replica != null && preferredZones[i].Equals(replica.getRoutingTags().getZoneName()))
                    {

                        // The array grows by one element per match, copying what it already holds.
                        IShardRouteInfo[] newshards = new IShardRouteInfo[localShards.Length + 1];
                        Array.Copy(localShards, 0, newshards, 0, localShards.Length);

                        newshards[localShards.Length] = replica;

                        localShards = newshards;
                    }
                }

                if (primary != null && preferredZones[i].Equals(primary.getRoutingTags().getZoneName()))
                {

                    IShardRouteInfo[] newshards = new IShardRouteInfo[localShards.Length + 1];
                    Array.Copy(localShards, 0, newshards, 0, localShards.Length);

                    newshards[localShards.Length] = primary;

                    localShards = newshards;
                }
            }

            if (logger.IsExitEnabled)
            {
                logger.Exit<IShardRouteInfo[]>("filterZones {0}", localShards);
            }

            return localShards;
        }

        /// <summary>
        /// Keeps the replicas with a non-null shard whose routing IP address is in hosts, in list
        /// order. The primary is appended last if it meets the same test.
        /// </summary>
        private IShardRouteInfo[] filterHosts(HashSet<string> hosts, IList<IShardRouteInfo> replicas, IShardRouteInfo primary)
        {


            if (logger.IsEntryEnabled)
            {
                logger.Entry<string, string>("filterHosts hosts={0} replicas={1}",
                    Modify.ToString(hosts), Modify.ToString(replicas));
            }

            IShardRouteInfo[] localShards = new IShardRouteInfo[] { };

            for (int i = 0; i < replicas.Count; ++i)
            {
                IShardRouteInfo replica = replicas[i];

                if (replica != null && replica.getShard() != null && hosts.Contains(replica.getRoutingTags().getIPAddress()))
                {

                    IShardRouteInfo[] newshards = new IShardRouteInfo[localShards.Length + 1];
                    Array.Copy(localShards, 0, newshards, 0, localShards.Length);

                    newshards[localShards.Length] = replica;

                    localShards = newshards;
                }
            }

            if (primary != null && primary.getShard() != null && hosts.Contains(primary.getRoutingTags().getIPAddress()))
            {
                IShardRouteInfo[] newshards = new IShardRouteInfo[localShards.Length + 1];
                Array.Copy(localShards, 0, newshards, 0, localShards.Length);

                newshards[localShards.Length] = primary;

                localShards = newshards;
            }

            if (logger.IsExitEnabled)
            {
                logger.Exit<IShardRouteInfo[]>("filterHosts {0}", localShards);
            }

            return localShards;
        }

        /// <summary>
        /// The timeout is passed to getPrimary, which compares it with the current time, so callers
        /// pass an absolute deadline. A null rgi fails at once without retrying.
        /// </summary>
        public IShardRouteInfo selectTarget(string[] preferZones, string domainName, string ogName, string mapSetName, string partitionName, bool readOnly, long timeout)
        {
            string objectGridKey = domainName + ":" + ogName + ":" + mapSetName + ":" + partitionName;

            if (logger.IsEntryEnabled)
            {
                logger.Entry("selectTarget: shardid=" + objectGridKey + ", ogName=" + ogName + ", partitionName=" + partitionName +
                    ", readOnly=" + readOnly + ", preferZones=" + Modify.ToString(preferZones) +
                    ", timeout (ms) = " + timeout);
            }

            IReplicationGroupInfo rgi = clusters.getReplicationGroupInfo(domainName, ogName,
                mapSetName, partitionName, timeout, readOnly);

            if (rgi == null)
            {
                throw new IBM.VeltaNor.Caching.Map.TargetNotAvailableException(
                    "cannot find an available target for ObjectGrid=" + ogName + " and partition="
                    + partitionName + ", check your server status. " + objectGridKey);
            }

            if (logger.IsTraceEnabled)
            {
                logger.Trace("selectTarget: " + objectGridKey + " rgi=" + rgi);
            }

            if (!readOnly)
            {
                //we always pick a primary if this is not a read-only call
                IShardRouteInfo primary = getPrimary(rgi, timeout);

                if (logger.IsExitEnabled)
                {
                    logger.Exit<IShardRouteInfo>("selectTarget: " + objectGridKey + " returning primary since not read only, {0}", primary);
                }
                return primary;
            }

            IShardRouteInfo primaryRoute = null;
            // primaryRoute may be null here. The filters and the loop below only use it when it is
            // non-null.
            primaryRoute = rgi.getPrimary();

            IList<IShardRouteInfo> replicas = rgi.getReplicas();
            if (null != replicas && replicas.Count > 0)
            {
                // Shards on one of this process's host addresses take precedence over zone
                // preference.
                IShardRouteInfo[] localShards = filterHosts(HostPortHolder.getIps(), replicas, primaryRoute);
                if (localShards.Length != 0)
                {
                    IShardRouteInfo roundRobin = getRandomShard(localShards);
                    if (roundRobin != null)
                    {
                        if (logger.IsExitEnabled)
                        {
                            logger.Exit("selectTarget: " + objectGridKey + " returning based off of host {0}, {1}", ipAddress, roundRobin);
                        }
                        return roundRobin;
                    }
                }

                // Preferred zones are only consulted when no local shard was found.
                if (preferZones != null)
                {
                    IShardRouteInfo[] prefZonedShards = filterZones(preferZones, replicas, primaryRoute);
                    if (prefZonedShards.Length != 0)
                    {
                        IShardRouteInfo roundRobin = getRandomShard(prefZonedShards);
                        if (roundRobin != null)
                        {
                            if (logger.IsExitEnabled)
                            {
                                logger.Exit("selectTarget: " + objectGridKey + " returning based off of preferZones {0}", roundRobin);
                            }
                            return roundRobin;
                        }
                    }
                }

                // The extra slot stands for the primary. For two replicas, size is 3: a start of 2
                // returns the primary if it exists, and a start of 0 returns replica 0, or replica
                // 1 if replica 0 is null.
                int size = replicas.Count + 1; //replicas + primary shard
                int position = random.Next(size);
                //
                // round robin to check the replicas picked.
                // stop to round robin when all replicas has been checked
                // when there are multiple replicas. Round robin through
                // all available replicas in the list, or until we can return a
                // replica or primary in the case where no other replicas are available.
                //
                for (int i = 0; i < size; i++)
                {
                    // If the primary is null, the slot falls through to replicas[position % (size
                    // - 1)] and position moves past size - 1. After that, this test cannot match
                    // again in this loop.
                    if (position == (size - 1) && primaryRoute != null)
                    {
                        //
                        // bypassing round-robin
                        //
                        if (logger.IsExitEnabled)
                        {
                            logger.Exit("selectTarget: " + objectGridKey + " returning primary (randomly selected) {0}", primaryRoute);
                        }
                        return primaryRoute;
                    }

                    // Taking the index modulo the replica count keeps it in range while wrapping.
                    // For example, with start 0, two null replicas and a primary: indexes 0 and 1
                    // are tried, then position 2 returns the primary.
                    IShardRouteInfo roundRobin = replicas[(position++) % (size - 1)];

                    if (roundRobin != null)
                    {
                        if (logger.IsExitEnabled)
                        {
                            logger.Exit("selectTarget: " + objectGridKey + " returning random replica {0}", roundRobin);
                        }
                        return roundRobin;
                    }

                } //for

            } //replicas != null && count 

            //all else failed. Replicas is null/has no members or none were chosen
            primaryRoute = getPrimary(rgi, timeout);

            if (logger.IsExitEnabled)
            {
                logger.Exit("selectTarget: " + objectGridKey + " returning primary {0}", primaryRoute);
            }

            return primaryRoute;
        }//selectTarget
    }
}
