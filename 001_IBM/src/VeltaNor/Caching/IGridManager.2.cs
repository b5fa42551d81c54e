namespace IBM.VeltaNor.Caching
{
    public interface IGridManager
    {
        ICatalogDomainManager CatalogDomainManager { get; }

        /// <summary>
        /// The overload with configFilename also names a client configuration file.
        /// </summary>
        IClientConnectionContext Connect(ICatalogDomainInfo catalogDomainInfo);

        IClientConnectionContext Connect(ICatalogDomainInfo catalogDomainInfo, string configFilename);

        /// <summary>
        /// Takes the context returned by Connect.
        /// </summary>
        bool Disconnect(IClientConnectionContext context);

        IGrid GetGrid(IClientConnectionContext context, string gridName);
    }
}
