/*
 * Declares a plugin descriptor holding a PluginType, a class name and an OSGi service name, each
 * of which can be set.
 */
using System;


namespace IBM.Ws.Caching.Xio
{
    internal interface Plugin
    {
        PluginType getPluginType();

        void setPluginType(PluginType pluginType);

        String getClassName();

        void setClassName(String className);

        String getOSGiService();

        void setOSGiService(String osgiService);
    }
}
