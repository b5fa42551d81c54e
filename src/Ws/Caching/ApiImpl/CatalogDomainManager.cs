/*
 * Turns a catalog server address string into a new CatalogDomainInfo on each call.
 */
namespace IBM.Ws.Caching.ApiImpl
{
	internal class CatalogDomainManager : IBM.VeltaNor.Caching.ICatalogDomainManager
	{
		public IBM.VeltaNor.Caching.ICatalogDomainInfo CreateCatalogDomainInfo(string catalogServerAddresses)
		{
			return new CatalogDomainInfo(catalogServerAddresses);
		}
	}
}
