/*
 * Combines DataObjectEntry and DataObjectContextAware, and exposes the serialized form as an
 * XsDataInputStream.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
	internal interface SerializedEntry : DataObjectEntry , DataObjectContextAware
	{
		XsDataInputStream getInputStream();
	}
}
