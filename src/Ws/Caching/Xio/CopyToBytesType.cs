
/*
 * Selects which part of an entry a byte conversion covers; it is passed to bytesToObject and
 * objectToBytes.
 */
namespace IBM.Ws.Caching.Xio
{
	internal enum CopyToBytesType 
	{ 
		VALUE,
		KEY,
		VERSION_VALUE,
		TTL_DATA,
		EVICTOR_DATA,
		DISK_KEY,
		DISK_VALUE,
	}
}
