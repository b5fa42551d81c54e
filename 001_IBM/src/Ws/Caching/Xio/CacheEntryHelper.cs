using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Supplies the key type and key factory that cache entries use.
	/// </summary>
	internal interface CacheEntryHelper
	{
		KeyType getKeyType();

		KeyFactory getUtilKeyFactory();
	}
}
