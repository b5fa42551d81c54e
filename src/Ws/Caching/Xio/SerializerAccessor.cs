/*
 * Exposes registration, removal and lookup of a map serializer plugin, plus access to the backing
 * map and the default serializer context.
 */
using IBM.Ws.Caching.Xio.Plugins.Io;

namespace IBM.Ws.Caching.Xio
{
	internal interface SerializerAccessor
	{
		void registerMapSerializerPlugin(MapSerializerPlugin mapSerializerPlugin);

		MapSerializerPlugin unregisterMapSerializerPlugin();

		MapSerializerPlugin getMapSerializerPlugin();

		BackingMap getBackingMap();

		DataObjectContextExtensions getDefaultContext();
	}
}
