/*
 * Gives access to the system event carried by a response.
 */
namespace IBM.Ws.Caching.Xio
{
	internal interface XsResponseSystemEventAdapter
	{
		ResponseSystemEvent getEvent();
	}
}
