/*
 * Exposes a registry entry: a protocol buffer endpoint ID, a registry ID and an index.
 */
using Google.ProtocolBuffers;

namespace IBM.Ws.Caching.Xio
{
	internal interface XIORegistered
	{
		ByteString GetEndPointId();

		int GetRegistryID();

		int GetRegistryIndex();
	}
}
