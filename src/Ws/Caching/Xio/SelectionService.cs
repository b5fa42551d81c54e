
/*
 * Declares choosing an IShardRouteInfo for a named partition from preferred zones, a read-only
 * flag and an expiration, and reporting a failed route to an IShard, optionally overriding
 * bootstrap.
 */
namespace IBM.Ws.Caching.Xio
{
    internal interface SelectionService
    {
        IShardRouteInfo selectTarget(string[] preferZones, string domainName, string ogName, string mapSetName, string partitionName, bool readOnly, long expiration);
        void routeFailed(string domainName, string ogName, string mapSetName, string partitionName, IShard shard);
        void routeFailed(string domainName, string ogName, string mapSetName, string partitionName, IShard shard, bool overrideBootstrap);
    }
}
