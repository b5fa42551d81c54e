/*
 * Exposes a shard request as a protocol buffer message.
 */
using Google.ProtocolBuffers;

namespace IBM.Ws.Caching.Xio
{
	internal interface XsProtobufShardRequestAdapter
	{
		IMessage getMessage();
	}
}
