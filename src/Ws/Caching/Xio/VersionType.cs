/*
 * Three version kinds with the fixed numeric values zero, one and two.
 */
namespace IBM.Ws.Caching.Xio
{
	internal enum VersionType
	{
		DEFAULT_VERSION = 0,
		NO_VERSION = 1,
		USER_VERSION = 2
	}
}
