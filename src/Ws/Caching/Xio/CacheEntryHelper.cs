
/*
 * Declares accessors that return a KeyType and a KeyFactory.
 */
namespace IBM.Ws.Caching.Xio
{
	internal interface CacheEntryHelper
	{
		KeyType getKeyType();

		KeyFactory getUtilKeyFactory();
	}
}
