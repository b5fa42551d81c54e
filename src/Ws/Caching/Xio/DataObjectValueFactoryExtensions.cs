/*
 * Extends the value factory so a SerializedValue can be created from a plain object or from an
 * XsByteBuffer.
 */
using System;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
	internal interface DataObjectValueFactoryExtensions : DataObjectValueFactory
	{
		SerializedValue createValueFromObject(Object pojo);

		SerializedValue createValue(XsByteBuffer buffer);
	}
}
