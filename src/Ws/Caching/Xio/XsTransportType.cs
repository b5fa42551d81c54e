/*
 * Names two transport kinds, ORB and XIO, valued zero and one by declaration order.
 */
namespace IBM.Ws.Caching.Xio
{
	internal enum XsTransportType
	{
		ORB,
		XIO
	}
}
