/*
 * Declares creation of a SystemCacheEntry from a SystemMap, a key and a value.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    internal interface CacheEntryFactory
    {
		SystemCacheEntry createEntry(SystemMap map, object key, object value);
	}
}
