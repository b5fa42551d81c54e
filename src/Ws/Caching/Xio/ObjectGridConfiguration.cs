/*
 * Declares grid configuration: a name, backing map configurations, plugins, and transaction
 * timeout and isolation as ints.
 */
using System.Collections;
using System.Collections.Generic;


namespace IBM.Ws.Caching.Xio
{
    internal interface ObjectGridConfiguration
    {
        string getName();

        void addBackingMapConfiguration(IBackingMapConfigurationBase backingMapConfiguration);

        /// <summary>
        /// The list is non-generic while addBackingMapConfiguration takes
        /// IBackingMapConfigurationBase, so element types here are not checked at compile time.
        /// </summary>
        void setBackingMapConfigurations(IList backingMapConfigList);

        IList getBackingMapConfigurations();

        void addPlugin(Plugin plugin);

        void setPlugins(IList<Plugin> pluginList);

        IList<Plugin> getPlugins();

        void setTxTimeout(int seconds);

        int getTxTimeout();

        void setTxIsolation(int level);

        int getTxIsolation();
    }
}
