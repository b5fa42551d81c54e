
/*
 * Extends CacheEntry with a settable GridMDEpoch value of type long.
 */
namespace IBM.Ws.Caching.Xio
{
    internal interface ClientCacheEntry : CacheEntry
    {
        long getGridMDEpoch();
        void setGridMDEpoch(long epoch);
    }
}
