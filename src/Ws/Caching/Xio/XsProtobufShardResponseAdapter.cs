/*
 * Exposes a shard response as a protocol buffer message.
 */
using Google.ProtocolBuffers;

namespace IBM.Ws.Caching.Xio
{
	internal interface XsProtobufShardResponseAdapter
	{
		IMessage getMessage();
	}
}
