/*
 * Identifies a transaction, keeps objects in numbered slots and links to its session.
 */
namespace IBM.Ws.Caching.Xio
{
	internal interface TxID
	{
		bool Equals(TxID o);
		int GetHashCode();

		object getSlot(int slotNumber);

		void putSlot(int slotNumber, object o);

		Session getSession();
	}
}
