using System;
using System.Collections.Generic;



namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Full backing map configuration, including plugins, locking, copy mode, TTL and the parent
    /// grid configuration.
    /// </summary>
    internal interface IBackingMapConfiguration : IBackingMapConfigurationBase, ICompatibleConfig
    {
        void setName(string name);

        // For backwards compatibility with Plugin interfaces
        void addPlugin(Plugin plugin);

        // For backwards compatibility with Plugin interfaces
        void setPlugins(IList<Plugin> pluginList);

        // For backwards compatibility with Plugin interfaces
        IList<Plugin> getPlugins();

        /// <summary>
        /// The lock strategy is an int here, while BackingMap uses the LockStrategy type.
        /// </summary>
        void setLockStrategy(int lockStrategy);

        int getLockStrategy();

        /// <summary>
        /// The copy mode is paired with the name of the value interface class, given as a string.
        /// </summary>
        void setCopyMode(int copyMode, string valueInterfaceClass);

        int getCopyMode();

        void setLockTimeout(int seconds);

        int getLockTimeout();

        void setReadOnly(bool readOnly);

        bool getReadOnly();

        bool getNullValuesSupported();

        /// <summary>
        /// The TTL is given in seconds.
        /// </summary>
        void setTimeToLive(int seconds);

        //used at back port, indicate the type of ttl
        void setTtlEvictorType(TTLType ttlEvictorType);

        /// <summary>
        /// Links this map configuration back to the grid configuration that contains it.
        /// </summary>
        void setParentObjectGridConfig(IObjectGridConfiguration parentObjectGridConfig);

        IObjectGridConfiguration getParentObjectGridConfig();

        //Use BackingMap as system map
        bool isInternalMap();

        //Use BackingMap as write behind
        void setWriteBehind(String wbParam);

        String getWriteBehind();

        // Indicates whether this BackingMap is defined as a template
        void setTemplate(bool template);

        // Retrieves this BackingMaps template status
        bool isTemplate();

        // Add custom properties for each backingMap
        void setCustomProperties(IDictionary<string, string> customProps);

        // Retrieves the custom properties for each backing map
        IDictionary<string, string> getCustomProperties();

        //keep track of how this config was created
        void setConfigMetadata(ConfigMetadata configMetadata, bool applyToChildren);
    }
}
