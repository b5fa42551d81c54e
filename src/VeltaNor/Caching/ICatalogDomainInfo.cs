/*
 * Read-only contract exposing catalog server addresses as a single string.
 */
namespace IBM.VeltaNor.Caching
{
    public interface ICatalogDomainInfo
    {
        string CatalogServerAddresses { get; }
    }
}
