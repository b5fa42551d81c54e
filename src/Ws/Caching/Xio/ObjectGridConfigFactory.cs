/*
 * Static factory for configuration objects. A grid configuration is built directly from its name,
 * while a backing-map configuration is delegated to InternalConfigFactory with its flag fixed to
 * false.
 */
using IBM.Ws.Caching.Logging;
using System;

namespace IBM.Ws.Caching.Xio
{
    internal sealed class ObjectGridConfigFactory
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Config", "ObjectGridConfigFactory");

        public ObjectGridConfigFactory()
        {
        }

        public static IObjectGridConfiguration createObjectGridConfiguration(String objectGridConfigName)
        {
            return new ObjectGridConfigurationImpl(objectGridConfigName);
        }

        public static IBackingMapConfigurationBase createBackingMapConfiguration(String backingMapConfigName)
        {
            return InternalConfigFactory.createBackingMapConfiguration(backingMapConfigName, false);
        }
    }
}
