/*
 * Describes a unit of work over named maps with transaction control: begin, commit, rollback and
 * flush. It also answers queries on transaction state, type, timeout, isolation level and request
 * retry timeout, and it can be closed. The System import serves the Exception passed to
 * markRollbackOnly.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
	internal interface Session
	{
		ObjectMap getMap(string cacheName);

		void begin();

		void commit();

		void rollback();

		void flush();

		ObjectGrid getObjectGrid();

		bool isTransactionActive();

		TxID getTxID();

		bool isWriteThroughEnabled();

		void setTransactionType(string tranType);

		string getTransactionType();

		bool isFlushing();

		bool isCommitting();

		/// <summary>
		/// Marks the transaction for rollback and records the exception behind it;
		/// isMarkedRollbackOnly reports this mark.
		/// </summary>
		void markRollbackOnly(Exception e);

		bool isMarkedRollbackOnly();

		void setTransactionTimeout(int timeout);

		void indicateTransactionTimeoutWasSetByExternalApplication();

		int getTransactionTimeout();

		int getTransactionIsolation();

		bool transactionTimedOut();

		void setTransactionIsolation(int level);

		void setRequestRetryTimeout(long requestRetryTimeout);

		long getRequestRetryTimeout();

		void close();
	}
}
