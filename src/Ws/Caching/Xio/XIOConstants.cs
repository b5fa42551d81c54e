/*
 * Fixed values for the XIO protocol layer: actor table sizing and ID seeds, a default timeout,
 * actor and broadcast names, member and client kinds, and the TCP transport code.
 */
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// The XIOConstants contains all the constants defined in XIO protocol.
    /// </summary>
    internal class XIOConstants
    {
        public const int actorTableInitialSize = 20;
        /// <summary>
        /// Equals actorTableInitialSize minus one.
        /// </summary>
        public const int STARTING_ACTOR_INDEX = 19;
        public const int STARTING_ACTOR_ID = 1;
        public const int STARTING_FUTURE_ID = 2;
        /// <summary>
        /// If both ID counters step by this amount, actor IDs stay odd (1, 3, 5) and future IDs
        /// even (2, 4, 6).
        /// </summary>
        public const int ID_DELTA = 2;

        public const long DEFAULT_TIMEOUT = 30000; // default timeout is 30 seconds 
        public const string XIO_CATALOG_ACTOR = "/XIOCatalogActor";
        public const string XIO_CONTAINER_ACTOR = "/XIOContainerActor";
        public const string XIO_LOCATION_SERVICE_ACTOR = "/LocationServiceActor";
        public const string REGISTRY_BROADCAST_NAME = "XIORegistryBroadcast";
        public const long ID_NOT_SET = -1;
        public const string GLOBAL_SHARD_ACTOR = "GlobalShardActor";
        public const int
        CLUSTERMEMBER_SA = 0,
        CLIENT_SA = 1,
        CLUSTERMEMBER_XD = 2,
        CLIENT_XD = 3;
        public const int TRANSPORT_TCP = 1;
    }
}
