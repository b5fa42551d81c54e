/*
 * Extends the key factory so keys can be read from an XsDataInputStream and written to an
 * XsDataOutputStream, and so a SerializedKey can be built from an XsByteBuffer, from a buffer with
 * a hash code, or from bytes together with an object.
 */
using System;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
	internal interface DataObjectKeyFactoryExtensions : DataObjectKeyFactory
	{
		SerializedKey inflateKey(XsDataInputStream stream);

		void serializeKey(Key key, XsDataOutputStream stream);

        SerializedKey createKey(XsByteBuffer buffer);

		SerializedKey createKey(XsByteBuffer buffer, int hashCode);

		SerializedKey createKey(byte[] data, Object dataObj);
	}
}
