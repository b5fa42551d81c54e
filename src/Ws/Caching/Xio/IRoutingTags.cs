/*
 * Declares routing tags for a container. Zone, IP address, tag string, load and version can be
 * set; the heartbeat interval, container and domain names, and the byte placement scope and
 * strategy codes are read only.
 */
using System;


namespace IBM.Ws.Caching.Xio
{
    internal interface IRoutingTags
    {
        string getZoneName();
        void setZoneName(String zoneName);

        string getIPAddress();
        void setIPAddress(String ipAddress);

        string getTags();
        void setTags(String tags);

        int getLoad();
        void setLoad(int load);

        int getVersion();
        void setVersion(int version);

        long getHeartbeatInterval();

        string getContainerName();

        string getDomainName();

        byte getPlacementScope();
        byte getPlacementStrategy();
    }
}
