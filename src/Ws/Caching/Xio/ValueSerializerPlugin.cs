using IBM.Ws.Caching.Xio.Plugins.Io;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>The serializer plug-in of a map's values.</summary>
    internal interface ValueSerializerPlugin : BackingMapPlugin, DataSerializer
    {
    }

    /// <summary>A serializer of values.</summary>
    internal interface ValueDataSerializer : DataSerializer
    {
    }
}
