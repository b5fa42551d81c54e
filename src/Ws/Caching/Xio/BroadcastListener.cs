/*
 * Declares a named receiver that is handed a broadcast MessageInfo through onBroadcast.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	internal interface BroadcastListener
	{
		string getName();
		void onBroadcast(MessageInfo message);
	}
}
