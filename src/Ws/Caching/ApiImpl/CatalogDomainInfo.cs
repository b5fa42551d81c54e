namespace IBM.Ws.Caching.ApiImpl
{
    /// <summary>
    /// Information about catalog domain (i.e catalog service EndPoints).
    /// </summary>
    class CatalogDomainInfo : IBM.VeltaNor.Caching.ICatalogDomainInfo
    {

        /// <summary>
        /// Comma separated host:port list. The parameterless constructor leaves it null.
        /// </summary>
        private string _serverEndpoints;


        /// <summary>
        /// Gets all catalog service endpoints for this domain separated
        /// by a comma in host:port form.
        /// </summary>
        public string CatalogServerAddresses
        {
            get { return _serverEndpoints; }
            internal set { _serverEndpoints = value; }
        }


        /// <summary>
        ///  Construction
        /// </summary>
        public CatalogDomainInfo()
        {
        }


        /// <summary>
        ///  Construction
        /// </summary>
        public CatalogDomainInfo(string catalogServerEndpoints)
        {
            _serverEndpoints =  catalogServerEndpoints;
        }





    }
}
