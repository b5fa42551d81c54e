/*
 * Extends bind information with a server host name and a JMX service URL string.
 */
namespace IBM.Ws.Caching.Xio
{
	internal interface ServerBindInfo : BindInfo
	{
		string getJMXServiceURL();

		string getHost();
	}
}
