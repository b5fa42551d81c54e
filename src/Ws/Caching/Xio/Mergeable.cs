/*
 * Declares merging of an existing and an updated serialized data object into an output stream,
 * given a DataObjectContext; the result is either MERGE or USE_NEWVALUE.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Xio.Plugins.Io;

namespace IBM.Ws.Caching.Xio
{
	internal interface Mergeable : ValueDataSerializer , IBM.Ws.Caching.Xio.Plugins.Io.DataSerializer
	{
		MergeType mergeDataObjects(DataObjectContext ctx, XsDataInputStream existingDataObjectInputStream,
				XsDataInputStream updatedDataObjectInputStream,
				XsDataOutputStream mergedDataObjectOutputStream);
	}
	
	internal enum MergeType
	{
		MERGE, USE_NEWVALUE
	}
}
