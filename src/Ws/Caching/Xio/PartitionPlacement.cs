namespace IBM.Ws.Caching.Xio
{
    /// <summary>Placement strategy codes of a map set (values of MapSetConstants).</summary>
    internal static class PartitionPlacementStrategy
    {
        public const byte FIXED_PARTITIONS = MapSetConstants.PLACEMENT_STRATEGY_FIXED_PARTITIONS;
        public const byte PER_CONTAINER = MapSetConstants.PLACEMENT_STRATEGY_PER_CONTAINER;
        public const string FIXED_PARTITIONS_STRING = MapSetConstants.PLACEMENT_STRATEGY_FIXED_PARTITIONS_STRING;
        public const string PER_CONTAINER_STRING = MapSetConstants.PLACEMENT_STRATEGY_PER_CONTAINER_STRING;
    }

    /// <summary>Placement scope codes of a map set (values of MapSetConstants).</summary>
    internal static class PartitionPlacementScope
    {
        public const byte DOMAIN_SCOPE = MapSetConstants.PLACEMENT_SCOPE_PER_DOMAIN;
        public const byte PER_CONTAINER = MapSetConstants.PLACEMENT_SCOPE_PER_CONTAINER;
        public const string DOMAIN_SCOPE_STRING = MapSetConstants.PLACEMENT_SCOPE_PER_DOMAIN_STRING;
        public const string PER_CONTAINER_STRING = MapSetConstants.PLACEMENT_SCOPE_PER_CONTAINER_STRING;
    }

    /// <summary>Placement scope topology codes of a map set (values of MapSetConstants).</summary>
    internal static class PartitionPlacementScopeTopology
    {
        public const byte RING = MapSetConstants.PLACEMENT_SCOPE_TOPOLOGY_RING;
        public const byte HUB = MapSetConstants.PLACEMENT_SCOPE_TOPOLOGY_HUB;
        public const string RING_STRING = MapSetConstants.PLACEMENT_SCOPE_TOPOLOGY_RING_STRING;
        public const string HUB_STRING = MapSetConstants.PLACEMENT_SCOPE_TOPOLOGY_HUB_STRING;
    }
}
