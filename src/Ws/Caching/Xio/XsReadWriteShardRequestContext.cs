/*
 * Extends the shard request context for read-write work: isolation level, transaction type, log
 * sequences and an array of byte buffer chunks.
 */
using System.Collections.Generic;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
	internal interface XsReadWriteShardRequestContext : XsShardRequestContext
	{
		int getTransactionIsolationLevel();

		string getTransactionType();

		bool isEntityManagerCalled();

		IList<LogSequence> getLogSequences();

		XsByteBuffer[] getChunks();
	}
}
