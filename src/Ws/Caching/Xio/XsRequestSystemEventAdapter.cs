/*
 * Gives access to the system event carried by a request.
 */
namespace IBM.Ws.Caching.Xio
{
	internal interface XsRequestSystemEventAdapter
	{
		RequestSystemEvent getEvent();
	}
}
