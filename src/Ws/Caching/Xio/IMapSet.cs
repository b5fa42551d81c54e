/*
 * Declares a named group of map configurations along with its placement settings: partition count,
 * replica limits, placement strategy and scope, initial container count, and shard mappings. Maps
 * are added as IBackingMapConfigurationBase objects and are fetched or removed by name.
 */
using System.Collections.Generic;


namespace IBM.Ws.Caching.Xio
{
    internal interface IMapSet
    {
        void setName(string mapSetName);

        string getName();

        /// <summary>
        /// Takes the base configuration type, the same type that getMap, removeMap and getMaps
        /// return.
        /// </summary>
        void addMap(IBackingMapConfigurationBase backingMapConfig);

        // Removes the specified Map from this MapSet
        IBackingMapConfigurationBase removeMap(string mapName);

        // Access Map on this MapSet
        IBackingMapConfigurationBase getMap(string mapName);

        // Access Maps on this MapSet
        ICollection<IBackingMapConfigurationBase> getMaps();

        int getMaxAsyncReplicas();

        void setMaxAsyncReplicas(int maxAsyncReplicas);

        int getMaxSyncReplicas();

        void setMaxSyncReplicas(int maxSyncReplicas);

        int getMinSyncReplicas();

        void setMinSyncReplicas(int minSyncReplicas);

        int getNumberOfPartitions();

        void setNumberOfPartitions(int numberOfPartitions);

        /// <summary>
        /// Strategy and scope are raw byte codes, and IRoutingTags reports the same two values as
        /// bytes.
        /// </summary>
        byte getPlacementStrategy();

        byte getPlacementScope();

        void setPlacementStrategy(byte strategy);

        void setPlacementScope(byte scope);

        void setReplicaReadEnabled(bool replicaReadEnabled);

        bool isReplicaReadEnabled();

        void setNumInitialContainers(int numInitialContainers);

        int getNumInitialContainers();

        void setAutoReplaceLostShards(bool autoReplaceLostShards);

        bool isAutoReplaceLostShards();

        void setDevelopmentMode(bool developmentMode);

        bool isDevelopmentMode();

        /// <summary>
        /// Each mapping pairs a ShardType with an IZoneRule, as declared by IShardMapping.
        /// </summary>
        IList<IShardMapping> getShardMappings();

        void addShardMapping(IShardMapping shardMapping);
    }
}
