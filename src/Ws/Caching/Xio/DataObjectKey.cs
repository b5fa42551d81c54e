
/*
 * Adds GetHashCode and Equals to DataObjectEntry; hash-based collections use these to compare
 * keys.
 */
namespace IBM.Ws.Caching.Xio
{
	internal interface DataObjectKey : DataObjectEntry
	{
		int GetHashCode();
		bool Equals(object o);
	}
}
