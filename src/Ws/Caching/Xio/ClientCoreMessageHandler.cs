using System.Collections;
using System.Collections.Generic;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Sends client requests to partitions and processes the responses that come back.
    /// </summary>
    internal interface ClientCoreMessageHandler
    {
        /// <summary>
        /// partitionOffset selects the partition; forceToPrimary directs the read to the primary
        /// shard instead of possibly a replica.
        /// </summary>
        ResponseSystemEvent sendGetRequest(ClientTransactionContext tranContext,
		                                   string mapName, string mapSetName,
                                           RequestSystemEvent getRequest, int partitionOffset,
                                           bool forceToPrimary);

        /// <summary>
        /// Client sends a request and waits for the response.
		/// The connection used to the partition is decided by the tranID.
        /// </summary>
        /// <param name="partitionKey">-1 means don't know the partition, let LocationService figure it out.</param>
        ResponseSystemEvent sendMessage(ClientTransactionContext tranContext,
                                        string mapName, string mapSetName,
                                        RequestSystemEvent request, int partitionKey);
        /// <summary>
        /// This overload names the partition as a string and carries a trace string instead of
        /// taking a map name.
        /// </summary>
        ResponseSystemEvent sendMessage(ClientTransactionContext tranContext,
                                        RequestSystemEvent outGoingMessage, string mapSetName,
                                        string partition, string trace);

        /// <summary>
        /// Client waits for the reponse of the connection used to send the request.
		/// The linkID can be encoded into tx.
        /// </summary>
        ResponseSystemEvent receiveMessage(TxID txid);
        /// <summary>
        /// sendMode is a plain int; the partitions and logs the transaction is enlisted in travel
        /// with the request.
        /// </summary>
        ResponseSystemEvent sendReadWriteRequest(ClientReadWriteRequestSystemEvent outGoingMessage,
                                                 int sendMode,
                                                 ClientTransactionContext tranContext,
                                                 System.Collections.IList enlistedPartitions,
                                                 IList<LogSequence> enlistedLogs);
        /// <summary>
        /// Applies a response that has already been received to the given transaction context.
        /// </summary>
        void processInComingMessage(ClientTransactionContext tranContext, ResponseSystemEvent cgrse);
    }
}
