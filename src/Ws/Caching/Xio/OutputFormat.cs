
/*
 * An OutputFormat field that is zero-initialized reads as NATIVE, the first member, not as
 * UNDEFINED.
 */
namespace IBM.Ws.Caching.Xio
{
	internal enum OutputFormat
	{
		NATIVE, RAW, UNDEFINED
	}
}
