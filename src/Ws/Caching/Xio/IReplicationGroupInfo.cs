/*
 * Declares one partition's replication group, as listed by IMapSetRouteInfo: epoch, domain, zone,
 * map set, grid and group names, a primary shard route, a list of replica routes, and native,
 * discarded and work id state. Copies are made with cloneInfo.
 */
using System.Collections.Generic;

namespace IBM.Ws.Caching.Xio
{
    internal interface IReplicationGroupInfo
    {
        long getEpoch();
        void setEpoch(long epoch);

        string getDomainName();
        void setDomainName(string domainName);

        string getZoneName();
        void setZoneName(string zoneName);

        string getMapSetName();
        void setMapSetName(string mapSetName);

        string getObjectGridName();
        void setObjectGridName(string objectGridName);

        IShardRouteInfo getPrimary();
        void setPrimary(IShardRouteInfo primary);

        IList<IShardRouteInfo> getReplicas();
        void addReplica(IShardRouteInfo replica);

        /// <summary>
        /// Removal takes an IShard rather than the IShardRouteInfo that addReplica takes, and
        /// reports its outcome as a bool.
        /// </summary>
        bool removeReplica(IShard replica);

        string getName();
        void setName(string name);

        bool isNative();
        void setNative(bool isNative);

        bool isDiscarded();
        void setDiscarded(bool discarded);

        long getWorkId();
        void setWorkId(long workId);

        void setVersion(short version);

        IReplicationGroupInfo cloneInfo();
    }
}
