/*
 * Declares routing data for an ObjectGrid within a domain and zone, with IMapSetRouteInfo entries
 * keyed by map set name. Its epoch is an unsigned long, while IMapSetRouteInfo and
 * IReplicationGroupInfo use signed long epochs.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    internal interface IObjectGridRouteInfo
    {
        void addMapSetRouteInfo(string mapSetName, IMapSetRouteInfo mapSetRouteInfo);

        IMapSetRouteInfo removeMapSetRouteInfo(string mapSetName);

        IMapSetRouteInfo getMapSetRouteInfo(string mapSetName);

        IMapSetRouteInfo[] getMapSets();

        ulong getEpoch();
        void setEpoch(ulong epoch);

        string getDomainName();

        string getZoneName();

        string getObjectGridName();

        XIOObjectGridRouteInfoImpl clone();
    }
}
