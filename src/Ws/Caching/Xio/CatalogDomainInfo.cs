
/*
 * Declares data for one domain: an identifier, a catalog server endpoints string and the client
 * security configuration.
 */
using IBM.Ws.Caching.Security;

namespace IBM.Ws.Caching.Xio
{
	internal interface CatalogDomainInfo
	{
		string getDomainId();
		string getClientCatalogServerEndpoints();
		ClientSecurityConfiguration getClientSecurityConfiguration();
	}
}
