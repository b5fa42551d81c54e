/*
 * Combines Key, SerializedKey and SerializedEntryExtensions, and adds a cached object getter and a
 * call that clears the key reference.
 */
using System;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
    internal interface SerializedKeyExtensions : Key, SerializedKey, SerializedEntryExtensions
	{
		void clearKeyReference();
		Object getCachedObject();
	}
}
