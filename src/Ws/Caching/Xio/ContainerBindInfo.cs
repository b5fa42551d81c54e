
/*
 * Extends BindInfo with a zone name, a containing server name and a ContainerPolicy.
 */
namespace IBM.Ws.Caching.Xio
{
	internal interface ContainerBindInfo : BindInfo
	{
		string getZoneName();
		string getContainingServerName();
		ContainerPolicy getPolicy();
	}

}
