using IBM.Ws.Caching.Xio.Plugins.Io;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>The serializer plug-in of a map's keys.</summary>
    internal interface KeySerializerPlugin : BackingMapPlugin, IdentifiableSerializer
    {
    }

    /// <summary>A key serializer that can compare and hash serialized keys.</summary>
    internal interface KeyDataSerializer : IdentifiableSerializer
    {
    }
}
