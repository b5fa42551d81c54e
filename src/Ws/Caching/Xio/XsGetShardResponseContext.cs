/*
 * Extends the shard response context with the list of returned data.
 */
using System.Collections;

namespace IBM.Ws.Caching.Xio
{
	internal interface XsGetShardResponseContext : XsShardResponseContext
	{
		IList getDataList();
	}
}
