/*
 * Groups what data object handling needs: a SerializerAccessor, an XsDataStreamManager, and the
 * key and value factories.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
	internal interface DataObjectContext
	{
        SerializerAccessor getSerializerAccessor();

		XsDataStreamManager getDataStreamManager();

		DataObjectKeyFactory getKeyFactory();

		DataObjectValueFactory getValueFactory();
	}

}
