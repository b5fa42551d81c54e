
/*
 * Declares retrieval of the entry's object, typed by the caller's generic argument.
 */
namespace IBM.Ws.Caching.Xio
{
	internal interface DataObjectEntry
	{
		T getObject<T>();
	}
	
}
