/*
 * Extends DataObjectContext with a SystemMap and an XsByteBufferManager.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
	internal interface DataObjectContextExtensions : DataObjectContext
	{
		SystemMap getMap();

		XsByteBufferManager getByteBufferManager();
	}
}
