/*
 * Declares creation of a SerializedValue from a raw byte array.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    internal interface DataObjectValueFactory
    {
        SerializedValue createValue(byte[] data);
	}
}
