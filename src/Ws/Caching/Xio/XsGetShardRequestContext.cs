/*
 * Extends the shard request context with get parameters: keys, update intent, remote locking, lock
 * timeout, isolation level and transaction type.
 */
using System.Collections;

namespace IBM.Ws.Caching.Xio
{
	internal interface XsGetShardRequestContext : XsShardRequestContext
	{
		bool getForUpdate();

		bool getNoLockOnRemote();

		IList getKeyList();

		bool isSetTransactionType();

		string getTransactionType();

		string getShadowMapName();

		int getLockTimeout();

		int getLockIsolationLevel();
	}
}
