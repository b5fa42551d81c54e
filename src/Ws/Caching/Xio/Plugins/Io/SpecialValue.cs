/*
 * Holds one marker value, NOT_FOUND, whose numeric value is fixed at zero.
 */
namespace IBM.Ws.Caching.Xio.Plugins.Io
{
	internal enum SpecialValue
	{
		NOT_FOUND = 0
	}
}
