/*
 * Declares routing data for one map set of one ObjectGrid: a long epoch, the names, and a list of
 * partitions held as IReplicationGroupInfo entries. Partitions can be added, fetched or removed by
 * name, reset, validated and cloned.
 */
using System;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;
using System.Collections.Generic;
using System.Collections;

namespace IBM.Ws.Caching.Xio
{
    internal interface IMapSetRouteInfo
    {
        long getEpoch();
        void setEpoch(long epoch);

        String getMapSetName();
        void setMapSetName(String mapSetName);

        String getObjectGridName();
        void setObjectGridName(String objectGridName);

        IList<IReplicationGroupInfo> getPartitions();

        IReplicationGroupInfo getPartition(String name);

        void addPartition(IReplicationGroupInfo partition);

        void removePartition(String name);

        bool validate();

        void resetPartitions();

        XIOMapSetRouteInfoImpl clone();
    }
}
