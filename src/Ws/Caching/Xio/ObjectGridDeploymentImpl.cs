using IBM.Ws.Caching.Logging;
using System;
using System.Collections.Generic;
using System.Text;
using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
    internal class ObjectGridDeploymentImpl : ObjectGridDeployment, ICompatibleConfig
    {  
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Deploy", "ObjectGridDeploymentImpl");

        private ObjectGridConfiguration ogConfig;
        private Dictionary<String, IMapSet> mapSets = new Dictionary<String, IMapSet>();
        [NonSerialized]
        private Dictionary<String, IMapSet> mapToMapSetMapping = new Dictionary<String, IMapSet>();

        public ObjectGridDeploymentImpl()
        {
        }

        public String getObjectGridName()
        {
            return ogConfig.getName();
        }

        public void addMapSet(IMapSet mapSet)
        {
            if (mapSet == null)
            {
                throw new ArgumentException("Cannot add a null MapSet");
            }
            // Adding a map set with a name that is already present replaces the old one. Any map
            // names of the old set that the new set lacks stay in the map-to-map-set lookup.
            mapSets[mapSet.getName()] = mapSet;
            // Names are added to the lookup in order, and a later set wins, so a map named in two
            // sets resolves to whichever was added last.
            updateMapToMapSetMapping(mapSet); // update the backingMap->MapSet mapping
        }

        /// <summary>
        /// Update the map->mapset mapping so a mapset can be retrieved for a given backingmap/map name.
        /// </summary>
        /// <param name="mapSet"></param>
        private void updateMapToMapSetMapping(IMapSet mapSet)
        {
            ICollection<IBackingMapConfigurationBase> mapSetBackingMaps = mapSet.getMaps();
            // Each element is cast to IBackingMapConfiguration, so an element that is only the
            // base configuration type throws here.
            foreach (IBackingMapConfiguration backingMapConfig in mapSetBackingMaps)
            {
                // key the map based on the map name, be that explicitly stated or as a backingmap name
                mapToMapSetMapping[backingMapConfig.getName()] = mapSet;
            }
        }

        public IMapSet getMapSet(String mapSetName)
        {
            IMapSet theMapSet = null;
            // A name that is not found gives null, and a null name makes the dictionary throw.
            mapSets.TryGetValue(mapSetName, out theMapSet);
            return theMapSet;
        }

        public ICollection<IMapSet> getMapSets()
        {
            // Returns the live values view of the dictionary, which changes as sets are added and
            // removed.
            return mapSets.Values;
        }

        public IMapSet removeMapSet(String mapSetName)
        {
            IMapSet removedMapSet = null;
            if (mapSets.ContainsKey(mapSetName))
            {
                if (mapSets.TryGetValue(mapSetName, out removedMapSet))
                {
                    // Did we remove something?
                    if (mapSets.Remove(mapSetName))
                    {
                        // remove any mappings we have for the mapset's maps
                        ICollection<IBackingMapConfigurationBase> removedMaps = removedMapSet.getMaps();
                        foreach (IBackingMapConfigurationBase removedMap in removedMaps)
                        {
                            // Removes mappings by map name even when another set has since taken
                            // that name over, so the later set's mapping can be lost.
                            mapToMapSetMapping.Remove(removedMap.getName());
                        }
                    }
                    else
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("removeMapSet: error removing '{0}' from mapSets", mapSetName);
                        }
                    }
                }
                else
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("removeMapSet: unable to get the mapset for '{0}' from mapSets", mapSetName);
                    }
                }
            }

            // Gives null when no map set has that name.
            return removedMapSet;
        }  

        public ObjectGridConfiguration getObjectGridConfiguration()
        {
            return this.ogConfig;
        }

        public void setObjectGridConfiguration(ObjectGridConfiguration ogConfig)
        {
            this.ogConfig = ogConfig;
        }



        /// <summary>
        /// Get the map set that holds the given map.
        /// </summary>
        public IMapSet getMapSetForMap(String mapName)
        {
            IMapSet theMapSet = null;
            mapToMapSetMapping.TryGetValue(mapName, out theMapSet);
            return theMapSet;
        }

        /// <summary>
        /// Given the collection of CacheTemplates, and collection of BackingMaps, determine which dynamic map is matched.
        /// Map Sets cannot share match templates across maps in an OgDeployment.
        /// </summary>
        /// <param name="dynamicMapName">The name of the dynamic map we are trying to match.</param>
        /// <returns>the IMapSet that supports this Map.</returns>
        public IMapSet getMapSetForDynamicMap(String dynamicMapName)
        {
            // A new template comparison is built from the current configuration on every call, so
            // a configuration set later is used. ogConfig must be set first.
            TemplateComparison templateComparison = new TemplateComparison(ogConfig);

            IBackingMapConfiguration templateMatch = templateComparison.matchingTemplate(dynamicMapName);
            IMapSet mapSet = null;

            if (templateMatch != null)
            {
                //get the mapset of the map in which the template belongs
                String mapSetName = templateMatch.getName();
                // The key is the matching template's own map name, and the lookup resolves it
                // through the map-to-map-set mapping. The variable name does not match what it
                // holds.
                mapToMapSetMapping.TryGetValue(mapSetName, out mapSet);
            }

            return mapSet;
        }
      
        public override string ToString()
        {
            
            StringBuilder sb = new StringBuilder();
            // Throws when no ObjectGridConfiguration has been set.
            sb.Append(this.ogConfig.ToString());

            foreach (IMapSet ms in this.mapSets.Values)
                sb.Append(ms.ToString()).Append("\n");

            return sb.ToString();
        }

        public ConfigMetadata getConfigMetadata()
        {
            return ((IObjectGridConfiguration)ogConfig).getConfigMetadata();
        }
    }
}
