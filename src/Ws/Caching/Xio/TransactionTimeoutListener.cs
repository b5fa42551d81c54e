/*
 * Receives notice, by transaction ID, that a transaction has timed out.
 */
namespace IBM.Ws.Caching.Xio
{
	internal interface TransactionTimeoutListener
	{
		void txTimedOut(TxID txid);
	}
}
