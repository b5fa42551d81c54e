/*
 * Extends DataObjectContext with access to a SerializedKey.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	internal interface KeyDataObjectContext : DataObjectContext
	{
		SerializedKey getKey();
	}
}
