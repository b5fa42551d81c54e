/*
 * Adds connection state, the transport type and disconnect operations, covering either everything
 * or one ObjectGrid, each disconnect returning a bool.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	internal interface ClientClusterContextInternal : ClientClusterContext
	{
		bool isConnected();
		bool disconnect();
		XsTransportType getTransportType();
        bool disconnect(ObjectGrid grid);
	}
}
