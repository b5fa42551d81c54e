/*
 * Binds an IShard to its IRoutingTags and a string representation, each settable, as
 * IReplicationGroupInfo stores it.
 */
using System;


namespace IBM.Ws.Caching.Xio
{
    internal interface IShardRouteInfo
    {
        IShard getShard();
        void setShard(IShard shard);

        IRoutingTags getRoutingTags();
        void setRoutingTags(IRoutingTags routingTags);

        string getRepresentation();
        void setRepresentation(String representation);
    }
}
