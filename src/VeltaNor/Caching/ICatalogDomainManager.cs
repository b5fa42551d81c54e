/*
 * Factory contract that turns an address string into catalog domain info.
 */
namespace IBM.VeltaNor.Caching
{
    public interface ICatalogDomainManager
    {
        ICatalogDomainInfo CreateCatalogDomainInfo(string catalogServerAddresses);
    }
}
