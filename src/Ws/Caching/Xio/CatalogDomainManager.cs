/*
 * Declares lookup of CatalogDomainInfo records by domain identifier, as a default entry or as a
 * full list.
 */
using System.Collections.Generic;


using IBM.Ws.Caching.Security;

namespace IBM.Ws.Caching.Xio
{
	internal interface CatalogDomainManager
	{
		CatalogDomainInfo getDefaultDomainInfo();
		CatalogDomainInfo getDomainInfo(string domainId);
		IList<CatalogDomainInfo> getDomainInfos();
	}
	
}
