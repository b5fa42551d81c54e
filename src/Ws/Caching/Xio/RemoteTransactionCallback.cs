/*
 * Extends TransactionCallback with flush and parallel begin and commit for a TxID, lookup of a
 * ClientTransactionContext by TxID, and sends that take that context, map and map set names and a
 * partition number. Map creation sends no Request; mapGet adds a read-only primary flag.
 */
using System;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    internal interface RemoteTransactionCallback : TransactionCallback
    {
		void flush(TxID txid);
		void beginParallel(TxID id);
		void commitParallel(TxID id);
		ClientTransactionContext getClientTransactionContext(TxID txid);
		Response sendMessage(ClientTransactionContext tranContext,
				String mapName, String mapSetName,
				Request requestMessage, int partitionKey);

		Response sendMapCreation(ClientTransactionContext tranContext, 
				String mapName, String mapSetName,
				int partitionKey);

		Response mapGet(ClientTransactionContext tranContext, 
				string mapName, string mapSetName,
				Request outGoingMessage,
				int partition, bool readOnlyForcedToPrimary);

		void mapFlush(ClientTransactionContext tranContext);
	}
	
}
