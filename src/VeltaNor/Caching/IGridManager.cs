/*
 * Declares how a client reaches a catalog domain: Connect returns a connection context, optionally
 * read from a named configuration file, and GetGrid and Disconnect take that context back.
 */
namespace IBM.VeltaNor.Caching
{
    public interface IGridManager
    {
        #region Properties

        ICatalogDomainManager CatalogDomainManager { get; }

        #endregion Properties

        #region Methods

        IClientConnectionContext Connect(ICatalogDomainInfo catalogDomainInfo);
        
        IClientConnectionContext Connect(ICatalogDomainInfo catalogDomainInfo, string configFileName);
        
        bool Disconnect(IClientConnectionContext context);
        
        IGrid GetGrid(IClientConnectionContext context, string gridName);
        
        #endregion Methods
    }
}
