/*
 * Declares computing a partition hash code from a serialized data object stream and its
 * DataObjectContext.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
	internal interface Partitionable
	{
		int getPartitionHashCode(DataObjectContext ctx, XsDataInputStream dataObject);
	}
	
}
