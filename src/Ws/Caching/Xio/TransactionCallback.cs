namespace IBM.Ws.Caching.Xio
{
	/**
	 * The interface that represents a callback to do work before and after a transaction boundary.
	 */
	internal interface TransactionCallback
	{
		void initialize(ObjectGrid objectGrid);

		/// <summary>
		/// Boundary calls receive only the TxID, not the Session.
		/// </summary>
		void begin(TxID id);

		void commit(TxID id);

		void rollback(TxID id);

		bool isExternalTransactionActive(Session session);
	}
}
