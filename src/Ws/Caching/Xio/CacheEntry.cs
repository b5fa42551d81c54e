
/*
 * Declares read access to an entry's key, committed value, TTL, last access time and backing map
 * membership.
 */
namespace IBM.Ws.Caching.Xio
{
	internal interface CacheEntry
	{
		bool isInBackingMap();

		object getKey();

		object getCommittedValue();

		long getTTL();

		long getLastAccessTime();
	}
}
