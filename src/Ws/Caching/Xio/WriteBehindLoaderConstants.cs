/*
 * Holds one static read-only string, used as a name prefix for write-behind failed-update maps.
 */
namespace IBM.Ws.Caching.Xio
{
    class WriteBehindLoaderConstants
    {
        public WriteBehindLoaderConstants() { }

        public static readonly string WRITE_BEHIND_FAILED_UPDATES_MAP_PREFIX = "IBM_WB_FAILED_UPDATES_";
    }


}
