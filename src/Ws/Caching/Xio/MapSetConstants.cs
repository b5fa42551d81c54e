namespace IBM.Ws.Caching.Xio
{

	/// <summary>
    /// The MapSetConstants contains the definitions and serializers for the MapSetConfiguration.
    /// </summary>
	internal class MapSetConstants
	{

        // Placement Strategy
        public const byte PLACEMENT_STRATEGY_FIXED_PARTITIONS  = 0;
        /// <summary>
        /// Strategy codes are 0 and 1. The scope codes below are 2 and 4, so a strategy value is
        /// never mistaken for a scope value.
        /// </summary>
        public const byte PLACEMENT_STRATEGY_PER_CONTAINER     = 1;

        /// <summary>
        /// Scope values are powers of two, which keeps them distinct. There is no byte constant for
        /// zone scope; only its string form exists.
        /// </summary>
        public const byte PLACEMENT_SCOPE_PER_DOMAIN = 2;
        public const byte PLACEMENT_SCOPE_PER_CONTAINER = 4;

        // The topology
        public const byte PLACEMENT_SCOPE_TOPOLOGY_RING = 0;
        /// <summary>
        /// The topology codes 0 and 1 repeat the strategy codes, so they must be read in the
        /// context of a topology field.
        /// </summary>
        public const byte PLACEMENT_SCOPE_TOPOLOGY_HUB = 1;

        // for FIXED_PARTITIONS (need to sync the strings with the constants file)
        public const string PLACEMENT_STRATEGY_FIXED_PARTITIONS_STRING = "FIXED_PARTITIONS";

        // for PER_CONTAINER (need to sync the strings with the constants file)
        public const string PLACEMENT_STRATEGY_PER_CONTAINER_STRING = "PER_CONTAINER";

        // for ReplicationZone Scope constraints (need to sync the strings with the constants file)
        public const string PLACEMENT_SCOPE_PER_DOMAIN_STRING = "DOMAIN_SCOPE"; // per domain
        /// <summary>
        /// These strings must match the configuration text exactly, because the comparison is by
        /// literal value.
        /// </summary>
        public const string PLACEMENT_SCOPE_PER_ZONE_STRING = "ZONE_SCOPE";     // per zone within To a domains
        public const string PLACEMENT_SCOPE_PER_CONTAINER_STRING = "CONTAINER_SCOPE";// per container

        // for Topologies (technically not part of placement scope, but have to be specified in the same
        // attribute in the XML
        public const string PLACEMENT_SCOPE_TOPOLOGY_RING_STRING = "RING";
        /// <summary>
        /// Topology names share the scope attribute with the scope names, so no topology string may
        /// equal a scope string.
        /// </summary>
        public const string PLACEMENT_SCOPE_TOPOLOGY_HUB_STRING = "HUB";

        // System Maps
        public const string SYSTEM_ENTITYMETADATA_ID_CACHE_MAP = "IBM_SYSTEM_ENTITYMETADATA_ID_CACHE";
        /// <summary>
        /// System map names start with "IBM_SYSTEM_" so that they stay apart from user map names.
        /// </summary>
        public const string SYSTEM_ENTITYMETADATA_CACHE_MAP = "IBM_SYSTEM_ENTITYMETADATA_CACHE";
        public const string SYSTEM_ENTITYMETADATA_LOOKUP_MAP = "IBM_SYSTEM_ENTITYMETADATA_LOOKUP";

        public const string SYSTEM_ENTITYMANAGER_MAPSET_NAME = "IBM_SYSTEM_ENTITYMANAGER_MAPSET";

        /// <summary>
        /// The class descriptor cache is a system map, so its name must not change or existing data
        /// will not be found.
        /// </summary>
        public const string CLASS_DESCRIPTOR_MAP_NAME = "IBM_SYSTEM_CLASS_DESCRIPTORS_CACHE";
	}
}
