/*
 * Carries shard response metadata: message version and type, map name, result, and the quiesce,
 * forwarding and compression flags.
 */
namespace IBM.Ws.Caching.Xio
{
	internal interface XsShardResponseContext
	{
		int getMessageVersion();

		string getMapName();

		string getRgmID();

		bool getQuiesce();

		bool getResult();

		int getMessageType();

		int getClientEventType();

		bool isForwardResponse();

		bool isCompressed();
	}
}
