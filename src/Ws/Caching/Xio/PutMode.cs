
/*
 * A PutMode that is zero-initialized reads as INSERTUPDATE; ObjectMap sets and reads this mode.
 */
namespace IBM.Ws.Caching.Xio
{
	internal enum PutMode
	{
		INSERTUPDATE, UPSERT
	}
}
