
/*
 * Pairs a ShardType with an IZoneRule, as IMapSet lists them.
 */
namespace IBM.Ws.Caching.Xio
{
    internal interface IShardMapping
    {
        ShardType getShardType();

        IZoneRule getZoneRule();
    }
}
