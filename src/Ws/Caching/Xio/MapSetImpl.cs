using System;
using System.Collections.Generic;
using System.Text;
using IBM.Ws.Caching;
using IBM.Ws.Caching.Logging;


namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// A map set is a collection of backing maps and config information supporting a
    /// map grid.  This information is configured in XML, and every backing map element
    /// in the XML configuration has a corresponding BackingMapConfiguration element in the
    /// run-time code.
    /// </summary>
    internal class MapSetImpl : IMapSet, ICompatibleConfig
    {
        private static readonly long serialVersionUID = -2613395444305003662L;

        private static ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Deploy", "MapSetImpl");

        #region Members

        /// <summary>
        /// The name of this map set.
        /// </summary>
        private string _name = null;

        /// <summary>
        /// The number of partitions within this map set.
        /// </summary>
        private int _NumberOfPartitions = 1;

        /// <summary>
        /// The maximum number of asynchronous replicas in this map set.
        /// </summary>
        private int _MaxAsyncReplicas;

        /// <summary>
        /// The minimum number of synchronous replicas in this map set.
        /// </summary>
        private int _MinSyncReplicas;

        /// <summary>
        /// The maximum number of synchronous replicas in this map set.
        /// </summary>
        private int _MaxSyncReplicas;

        /// <summary>
        /// The specified partition placement strategy.
        /// </summary>
        private byte _placementStrategy = PartitionPlacementStrategy.FIXED_PARTITIONS;

        /// <summary>
        /// The specified partition placement scope.
        /// </summary>
        private byte _placementScope = PartitionPlacementScope.DOMAIN_SCOPE;

        /// <summary>
        /// The specified partition placement topology.
        /// </summary>
        private byte _placementScopeTopology = PartitionPlacementScopeTopology.RING;

        /// <summary>
        /// Whether the replica state generation takes advantage of replica reads.  If replica
        /// reads are configured then replica data must reside in local memory for fast access
        /// from any client.
        /// </summary>
        /// 
        private bool _replicaReadEnabled = false;

        /// <summary>
        /// The collection of backing map configurations within this map set.
        /// </summary>
        private Dictionary<String, IBackingMapConfigurationBase> _maps = null;

        /// <summary>
        /// Whether this map set should automatically replace lost shards.
        /// </summary>
        private bool _autoReplaceLostShards = true;

        /// <summary>
        /// The setter accepts any value, including zero and negative numbers.
        /// </summary>
        private int _numInitialContainers = 1;

        private bool _developmentMode = true;

        /// <summary>
        /// Collection of shard mappings
        /// </summary>
        private IList<IShardMapping> _shardMappings = null;

        /// <summary>
        /// Configuration metadata for this mapset
        /// </summary>
        private ConfigMetadata _configMetadata = ConfigMetadata.DEFAULT;

        #endregion Members

        #region Constructors
        /// <summary>
        /// Constructs the map set.
        /// </summary>
        /// 
        public MapSetImpl()
        {
            _maps = new Dictionary<string, IBackingMapConfigurationBase>();
            _shardMappings = new List<IShardMapping>();
        }

        /// <summary>
        /// Constructs the map set with a given name.
        /// </summary>
        /// <param name="mapSetName">The name of this map set.</param>
        /// 
        public MapSetImpl(string mapSetName) : this()
        {
            _name = mapSetName;
        }

        #endregion Constructors

        #region Methods
        /// <summary>
        /// Adds a backing map configuration to this map set.
        /// </summary>
        /// <param name="backingMapConfig">The backing map to set to this backing map.</param>
        public void addMap(IBackingMapConfigurationBase backingMapConfig)
        {
            // A null entry would break getNonTemplateMaps and ToString, so it is rejected here.
            if (backingMapConfig == null)
            {
                throw new System.ArgumentException("Cannot add a null BackingMapConfiguration.");
            }

            string name = backingMapConfig.getName();
            // Maps are keyed by name, so adding a second map with the same name replaces the first
            // without warning.
            _maps[name] = backingMapConfig;
        }


        /// <summary>
        /// This method returns the BackingMapConfigurations contained in this
        /// MapSetConfiguration.  The return value of this method is stored within the MapSetConfiguration
        /// and when modified, the resulting changes will take place during initialization.
        /// </summary>
        /// 
        /// <returns>a Collection of BackingMapConfigurations</returns>
        /// 
        public ICollection<IBackingMapConfigurationBase> getMaps()
        {
            // Returns a live view of the dictionary, not a copy. Maps added or removed later show
            // up in it, and changing the dictionary while enumerating the view throws.
            return _maps.Values;
        }

        /// <summary>
        /// This method returns the collection of non-template maps of Map to BackingMapConfigurations 
        /// contained in this MapSetConfiguration.
        /// </summary>
        /// 
        /// <returns>a Collection of BackingMapConfigurations</returns>
        /// 
        public ICollection<IBackingMapConfigurationBase> getNonTemplateMaps()
        {
            List<IBackingMapConfigurationBase> nonTemplateMaps = new List<IBackingMapConfigurationBase>();

            // The foreach casts every value to IBackingMapConfiguration. A map that is only an
            // IBackingMapConfigurationBase throws InvalidCastException here.
            foreach (IBackingMapConfiguration map in _maps.Values)
            {
                if (!map.isTemplate())
                {
                    nonTemplateMaps.Add(map);
                }
            }

            return nonTemplateMaps;
        }

        /// <summary>
        /// This method returns the maximum number of asynchronous replicas defined in this map set.
        /// </summary>
        /// 
        /// <returns>the maximum number of asynchronous replicas defined in this map set.</returns>
        /// 
        public int getMaxAsyncReplicas()
        {
            return _MaxAsyncReplicas;
        }

        /// <summary>
        /// This method sets the maximum number of asynchronous replicas for a partition in this map set.
        /// </summary>
        /// 
        /// <param name="maxAsyncReplicas"></param>
        /// 
        public void setMaxAsyncReplicas(int maxAsyncReplicas)
        {
            // Zero is allowed and means no replicas of this kind. The replica setters do not check
            // minimum against maximum, so minSync can be set above maxSync.
            if (maxAsyncReplicas < 0)
            {
                throw new System.ArgumentException("The maximum number of asynchronous replicas for " +
                                           "MapSet " + _name + " cannot be less than 0.");
            }
            _MaxAsyncReplicas = maxAsyncReplicas;
        }

        /// <summary>
        /// This method returns the maximum number of synchronous replicas for a partition in this map set.
        /// </summary>
        /// 
        /// <returns>the maximum number of synchronous replicas for a partition in this map set.</returns>
        /// 
        public int getMaxSyncReplicas()
        {
            return _MaxSyncReplicas;
        }

        /// <summary>
        /// This method sets the maximum number of synchronous replicas for a partition in this map set.
        /// 
        /// </summary>
        /// 
        /// <param name="maxSyncReplicas"></param>
        /// 
        public void setMaxSyncReplicas(int maxSyncReplicas)
        {
            if (maxSyncReplicas < 0)
            {
                throw new System.ArgumentException("The maximum number of synchronous replicas for MapSet " +
                                                    _name + " cannot be less than 0.");
            }
            _MaxSyncReplicas = maxSyncReplicas;
        }

        /// <summary>
        /// This method returns the minimum synchronous replicas for a partition of a map set.
        /// </summary>
        /// 
        ///  <returns>the minimum number of synchronous replicas for this map set</returns>
        /// 
        public int getMinSyncReplicas()
        {
            return _MinSyncReplicas;
        }

        /// <summary>
        /// This method sets the minimum number of synchronous replicas for a map set.
        /// </summary>
        /// 
        /// <param name="minSyncReplicas">the minimum number of synchronous replicas.</param>
        /// 
        public void setMinSyncReplicas(int minSyncReplicas)
        {
            if (minSyncReplicas < 0)
            {
                throw new System.ArgumentException("The minimum number of synchronous replicas for MapSet " +
                                                    _name + " cannot be less than 0.");
            }
            _MinSyncReplicas = minSyncReplicas;
        }

        /// <summary>
        /// This method returns the number of Partitions defined for this map set.
        /// </summary>
        /// 
        /// <returns>the number of Partitions defined for this map set</returns>
        /// 
        public int getNumberOfPartitions()
        {
            return _NumberOfPartitions;
        }

        /// <summary>
        /// This method sets the number of Partitions defined in this map set.  The
        /// number of Partitions must be greater than zero.
        /// </summary>
        /// 
        /// <param name="numberOfPartitions">the number of PArtitions in this map set</param>
        /// 
        public void setNumberOfPartitions(int numberOfPartitions)
        {
            // There must be at least one partition; zero or a negative number is rejected.
            if (numberOfPartitions < 1)
            {
                throw new System.ArgumentException("MapSet " + _name + " must have at least 1 partition");
            }
            _NumberOfPartitions = numberOfPartitions;
        }

                /// <summary>
        /// This method returns the byte value indicating the placement strategy of the partitions in
        /// this map set.  Default value is 0.
        /// </summary>
        /// 
        /// <returns>the byte value for the partition placement strategy</returns>
        /// 
        public byte getPlacementStrategy()
        {
            return _placementStrategy;
        }

        /// <summary>
        /// This method returns the byte value indicating the placement scope of the partitions in
        /// this map set.  Default value is DOMAIN_SCOPE.
        /// </summary>
        /// 
        /// <returns>the byte value for the partition placement scope</returns>
        /// 
        public byte getPlacementScope()
        {
            return _placementScope;
        }

        public byte getPlacementScopeTopology()
        {
            return _placementScopeTopology;
        }

        public void setPlacementScopeTopology(byte topology)
        {
            // Only RING and HUB are accepted, so the getter's string lookup finds a match for any
            // value set through this method.
            if (PartitionPlacementScopeTopology.RING == topology ||
                PartitionPlacementScopeTopology.HUB == topology)
            {
                _placementScopeTopology = topology;
            }
            else
            {
                throw new System.ArgumentException("The placement strategy represented by " + topology +
                                                    " is undefined.");
            }
        }

        public string getPlacementScopeTopologyString()
        {
            switch (_placementScopeTopology)
            {
                case PartitionPlacementScopeTopology.RING:
                    return PartitionPlacementScopeTopology.RING_STRING;
                case PartitionPlacementScopeTopology.HUB:
                    return PartitionPlacementScopeTopology.HUB_STRING;
                default:
                    // This null can be reached only if the field holds a value outside RING and
                    // HUB, which the setter does not allow.
                    return null;
            }

        }

        /// <summary>
        /// This method sets the byte value indicating the placement strategy of the partitions in
        /// this map set.  Valid values for placement strategy are FIXED_PARTITIONS or PER_CONTAINER;
        /// all other values cause an exception to be thrown.
        /// </summary>
        /// 
        /// <param name="strategy">the byte value for the placement strategy</param>
        /// 
        /// <exception cref="System.ArgumentException">the placement strategy is not defined</exception>
        /// 
        public void setPlacementStrategy(byte strategy)
        {
            if (PartitionPlacementStrategy.FIXED_PARTITIONS == strategy ||
                PartitionPlacementStrategy.PER_CONTAINER == strategy)
            {
                _placementStrategy = strategy;
            }
            else
            {
                throw new System.ArgumentException("The placement strategy represented by " + strategy +
                                                    " is undefined.");
            }
        }

        /// <summary>
        /// This method sets the byte value indicating the placement scope of the partitions in
        /// this map set.  Valid values for placement scope are DOMAIN_SCOPE or PER_CONTAINER;
        /// all other values cause an exception to be thrown.
        /// </summary>
        /// 
        /// <param name="scope">the byte value for the placement scope</param>
        /// 
        /// <exception cref="System.ArgumentException">the placement scope is not defined</exception>
        /// 
        public void setPlacementScope(byte scope)
        {
            if (PartitionPlacementScope.DOMAIN_SCOPE == scope ||
                PartitionPlacementScope.PER_CONTAINER == scope)
            {
                _placementScope = scope;
            }
            else
            {
                throw new System.ArgumentException("The placement scope represented by " + scope +
                                                    " is undefined.");
            }
        }

        /// <summary>
        /// This method returns the string value indicating the placement strategy of the partitions in
        /// this map set.
        /// </summary>
        /// 
        /// <returns>FIXED_PARTITIONS or PER_CONTAINER</returns>
        /// 
        public string getPlacementStrategyString()
        {
            switch (_placementStrategy)
            {
                case PartitionPlacementStrategy.FIXED_PARTITIONS:
                    return PartitionPlacementStrategy.FIXED_PARTITIONS_STRING;
                case PartitionPlacementStrategy.PER_CONTAINER:
                    return PartitionPlacementStrategy.PER_CONTAINER_STRING;
                default:
                    return null;
            }
        }

        /// <summary>
        /// This method returns the string value indicating the placement scope of the partitions in
        /// this map set.
        /// </summary>
        /// 
        /// <returns>DOMAIN_SCOPE or PER_CONTAINER</returns>
        /// 
        public string getPlacementScopeString()
        {
            switch (_placementScope)
            {
               case PartitionPlacementScope.DOMAIN_SCOPE:
                   return PartitionPlacementScope.DOMAIN_SCOPE_STRING;
               case PartitionPlacementScope.PER_CONTAINER:
                   return PartitionPlacementScope.PER_CONTAINER_STRING;
               default:
                   return null;
            }

        }

        /// <summary>
        /// This method removes a backing map configuration from this map set.
        /// </summary>
        /// 
        /// <param name="mapName">The name of the backing map to remove from the map set.</param>
        /// 
        /// <returns>the backing map configuration object that was removed from the map set</returns>
        /// 
        public IBackingMapConfigurationBase removeMap(string mapName)
        {
            IBackingMapConfigurationBase removedMap = null;

            // ContainsKey is checked first so that a missing name returns null instead of throwing
            // KeyNotFoundException. A null name still throws ArgumentNullException.
            if (_maps.ContainsKey(mapName))
            {
                removedMap = _maps[mapName];

                if (!_maps.Remove(mapName))
                {
                    logger.Debug((() =>
                    {
                        return "removeMap: maps.Remove('" + mapName + "') failure";
                    }));
                }
                
            }

            return removedMap;
        }


        /// <summary>
        /// This method returns the name of the map set.
        /// </summary>
        /// 
        /// <returns>The name of this map set.</returns>
        /// 
        public string getName()
        {
            return _name;
        }

        /// <summary>
        /// This method sets the name of this map set to the given parameter.
        /// </summary>
        /// 
        /// <param name="mapSetName">The name to set to this map set.</param>
        /// 
        public void setName(string mapSetName)
        {
            _name = mapSetName;
        }


        /// <summary>
        /// This method sets the replica read mode to the given boolean.
        /// 
        /// </summary>
        /// 
        /// <param name="replicaReadEnabled"></param>
        /// 
        public void setReplicaReadEnabled(bool replicaReadEnabled)
        {
            _replicaReadEnabled = replicaReadEnabled;
        }

        /// <summary>
        /// This method returns the mode for replica read in a deployment policy.
        /// 
        /// </summary>
        /// 
        public bool isReplicaReadEnabled()
        {
            return _replicaReadEnabled;
        }

        /// <summary>
        /// The method returns a specific map configuration object based on the given map name.
        /// </summary>
        /// 
        /// <param name="mapName"></param>
        /// 
        public IBackingMapConfigurationBase getMap(string mapName)
        {
            IBackingMapConfigurationBase map = null;
            // TryGetValue leaves map null when the name is absent, so an unknown name returns null
            // instead of throwing.
            _maps.TryGetValue(mapName, out map);
            return map;
        }

        public int getNumInitialContainers()
        {
            return _numInitialContainers;
        }

        public void setNumInitialContainers(int numInitialContainers)
        {
            _numInitialContainers = numInitialContainers;
        }

        /// <summary>
        /// Dump MapSetConfiguration information
        /// </summary>
        /// 
        public override string ToString()
        {
            string placementStrategyString = null;
            // These labels are written inline here rather than taken from the *_STRING constants,
            // and a value outside the known cases prints as "unknown". PER_CONTAINER scope is
            // shown as CONTAINER_SCOPE.
            switch (_placementStrategy)
            {
                case PartitionPlacementStrategy.FIXED_PARTITIONS:
                    placementStrategyString = "FIXED_PARTITIONS";
                    break;
                case PartitionPlacementStrategy.PER_CONTAINER:
                    placementStrategyString = "PER_CONTAINER";
                    break;
                default:
                    placementStrategyString = "unknown";
                    break;
            }

            string placementScopeString = null;
            switch (_placementScope)
            {
                case PartitionPlacementScope.DOMAIN_SCOPE:
                    placementScopeString = "DOMAIN_SCOPE";
                    break;
                case PartitionPlacementScope.PER_CONTAINER:
                    placementScopeString = "CONTAINER_SCOPE";
                    break;
                default:
                    placementScopeString = "unknown";
                    break;
            }

            string topologyString = null;
            switch (_placementScopeTopology)
            {
                case PartitionPlacementScopeTopology.RING:
                    topologyString = "RING";
                    break;
                case PartitionPlacementScopeTopology.HUB:
                    topologyString = "HUB";
                    break;
                default:
                    topologyString = "unknown";
                    break;
            }
            StringBuilder buffer = new System.Text.StringBuilder();
            buffer.Append("MapSet:\tname = '" + _name + "'").Append("\n");
            buffer.Append("\tMinSyncReplicas = " + _MinSyncReplicas).Append("\n");
            buffer.Append("\tMaxSyncReplicas = " + _MaxSyncReplicas).Append("\n");
            buffer.Append("\tMaxAsyncReplicas = " + _MaxAsyncReplicas).Append("\n");
            buffer.Append("\tNumberOfPartitions = " + _NumberOfPartitions).Append("\n");
            buffer.Append("\tReplicaReadEnabled = " + _replicaReadEnabled).Append("\n");
            buffer.Append("\tNumInitialContainers = " + _numInitialContainers).Append("\n");
            buffer.Append("\tAutoReplaceLostShards = " + _autoReplaceLostShards).Append("\n");
            buffer.Append("\tDevelopmentMode = " + _developmentMode).Append("\n");
            buffer.Append("\tPlacementStrategy = " + placementStrategyString).Append("\n");
            buffer.Append("\tPlacementScope = " + placementScopeString).Append("\n");
            buffer.Append("\tPlacementScopeTopology = " + topologyString).Append("\n");
            buffer.Append("\tBackingMaps:").Append("\n");

            foreach (string bmName in _maps.Keys)
            {
                buffer.Append("\t\tName = '"
                              +
                              bmName
                              +
                              "'").Append("\n");
            }

            buffer.Append("\tShard Mappings:").Append("\n");
            foreach (IShardMapping shardMapping in _shardMappings)
            {
                buffer.Append("\t\t" + shardMapping.ToString()).Append("\n");
            }

            return buffer.ToString();
        }

        /// <summary>
        /// Returns a boolean value indicating whether lost shards should be automatically replaced.
        /// If true the placement service will automatically schedule a replacement replica by
        /// orchestrating the primary and asynchronous replicas to memory transfer.  If false, the
        /// placement service will not try to replace the lost replica.
        /// </summary>
        /// 
        public bool isAutoReplaceLostShards()
        {
            return _autoReplaceLostShards;
        }

        /// <summary>
        /// Sets the flag indicating whether lost shards should be automatically replaced.  true
        /// indicates the placement service will automatically schedule a replacement replica by
        /// orchestrating the primary and asynchronous replicas to memory transfer.  false indicates
        /// the placement service will not try to replace the lost replica.  The default is true.
        /// </summary>
        /// 
        public void setAutoReplaceLostShards(bool autoReplaceLostShards)
        {
            _autoReplaceLostShards = autoReplaceLostShards;
        }
        /// <summary>
        /// Returns a boolean value indicating whether the MapSet should be placed in development
        /// mode. If true, Mapset uses only one container per IP address when allocating shards
        /// for placement. If false, MapSet uses all containers when allocating shards for placement.
        /// </summary>
        /// 
        public bool isDevelopmentMode()
        {
            return _developmentMode;
        }
        /// <summary>
        /// Sets the flag indicating whether the MapSet should be placed in development
        /// mode. If true, Mapset uses only one container per IP address when allocating shards
        /// for placement. If false, MapSet uses all containers when allocating shards for placement.
        /// The default is true.
        /// </summary>
        /// 
        ///<param name="developmentMode"></param> 
        public void setDevelopmentMode(bool developmentMode)
        {
            _developmentMode = developmentMode;
        }

        /// <summary>
        /// Adds the specified ShardMapping to this MapSet. MapSet instance must have a 
        /// primary ShardMapping added
        /// </summary>
        /// <param name="shardMapping"></param>
        /// <exception cref="ArgumentException">If the MapSet already has a primary ShardMapping
        /// and the specified ShardMapping is a primary</exception>
        public void addShardMapping(IShardMapping shardMapping)
        {
            // Only one primary is allowed. Each added primary is checked against the existing
            // list, so the check costs one pass over that list. Replicas are added without limit.
            if (ShardType.PRIMARY == shardMapping.getShardType())
            {
                for (int i = 0; i < _shardMappings.Count; i++)
                {
                    IShardMapping shard = _shardMappings[i];
                    if (ShardType.PRIMARY == shard.getShardType())
                    {
                        throw new System.ArgumentException(
                                "There can be only 1 primary ShardMapping within a MapSet.");
                    }
                }
            }
            _shardMappings.Add(shardMapping);
        }

        /// <summary>
        /// Get the ShardMappings for MapSet instance
        /// </summary>
        /// <returns>list of IShardMapping</returns>
        public IList<IShardMapping> getShardMappings()
        {
            // Returns the internal list itself. Entries added to it directly skip the one-primary
            // check in addShardMapping.
            return _shardMappings;
        }

        /// <summary>
        /// Gets the primary ShardMapping for MapSet instance
        /// </summary>
        /// <returns>IShardMapping for primary or null if it does not exist</returns>
        public IShardMapping getPrimaryShardMapping()
        {
            for (int i = 0; i < _shardMappings.Count; i++)
            {
                IShardMapping shard = _shardMappings[i];
                if (ShardType.PRIMARY == shard.getShardType())
                {
                    return shard;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the synchronous replica ShardMappings for MapSet instance
        /// </summary>
        /// <returns>list of IShardMapping for synchronous replicas or null if it does not exist</returns>
        public IList<IShardMapping> getSyncShardMappings()
        {
            IList<IShardMapping> shards = new List<IShardMapping>();
            for (int i = 0; i < _shardMappings.Count; i++)
            {
                IShardMapping shard = _shardMappings[i];
                if (ShardType.SYNCHRONOUS_REPLICA == shard.getShardType())
                {
                    shards.Add(shard);
                }
            }
            // Returns null rather than an empty list when there are no matches, so callers must
            // check for null before using the result.
            if (shards.Count != 0)
            {
                return shards;
            }

            return null;
        }
        /// <summary>
        /// Gets the asynchronous replica ShardMappings for MapSet instance
        /// </summary>
        /// <returns>list of IShardMapping for asynchronous replicas or null if it does not exist</returns>
        public IList<IShardMapping> getAsyncShardMappings()
        {
            IList<IShardMapping> shards = new List<IShardMapping>();
            for (int i = 0; i < _shardMappings.Count; i++)
            {
                IShardMapping shard = _shardMappings[i];
                if (ShardType.ASYNCHRONOUS_REPLICA == shard.getShardType())
                {
                    shards.Add(shard);
                }
            }
            if (shards.Count != 0)
            {
                return shards;
            }

            return null;
        }

        /// <summary>
        /// This method returns the configuration metadata for this map set.
        /// </summary>
        /// 
        /// <returns>the configuration metadata</returns>
        /// 
        public ConfigMetadata getConfigMetadata() {
            return _configMetadata;
        }

        /// <summary>
        /// This method sets the Configuration metadata for this MapSet, and optionally
        /// for each of its backing map configurations.
        /// </summary>
        public void setConfigMetadata(ConfigMetadata configMetadata, bool applyToChildren)
        {
            // A null is rejected before any state changes, so a failed call leaves both this map
            // set and its maps unchanged.
            if (configMetadata == null)
            {
                logger.Debug(()=>"setConfigMetadata : null configMetadata parm");
                throw new System.NullReferenceException("ConfigMetadata must not be null");
            }
            this._configMetadata = configMetadata;

            if (applyToChildren && _maps != null)
            {
                // Each map is cast to IBackingMapConfiguration. If one map fails partway through
                // the loop, the maps before it keep the new metadata and the ones after it keep
                // the old.
                foreach (IBackingMapConfiguration backingMapConfig in _maps.Values)
                {
                    backingMapConfig.setConfigMetadata(configMetadata, applyToChildren);
                }
            }
        }
        #endregion
    }
}
