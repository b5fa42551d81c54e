/*
 * Extends BackingMapPlugin so that one map plugin exposes both its key serializer plugin and its
 * value serializer plugin.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
	internal interface MapSerializerPlugin : BackingMapPlugin
	{
		KeySerializerPlugin getKeySerializerPlugin();
		ValueSerializerPlugin getValueSerializerPlugin();
	}
}
