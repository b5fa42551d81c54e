/*
 * Declares the SerializerAccessor, KeyType and DataObjectKeyFactory used to configure key
 * handling.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	internal interface KeyConfig
	{
		SerializerAccessor getSerializerAccessor();

		KeyType getKeyType();

		DataObjectKeyFactory getKeyFactory();
	}
}
