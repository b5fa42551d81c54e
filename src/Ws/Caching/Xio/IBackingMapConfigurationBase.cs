
/*
 * Declares the base map configuration that IMapSet and ObjectGridConfiguration store, including a
 * nullable near-cache flag that can be left unset.
 */
namespace IBM.Ws.Caching.Xio
{
    internal interface IBackingMapConfigurationBase
    {
        string getName();

        int getTimeToLive();

        //ttl evictor type
        TTLType getTtlEvictorType();

        bool? isNearCacheEnabled();
        void setNearCacheEnabled(bool? nearCacheEnabled);
    };
}
