/*
 * Declares a SerializedKey whose content is exposed as a raw byte array.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	internal interface BytesKey : SerializedKey
	{
		byte[] getBytes();
	}
}
