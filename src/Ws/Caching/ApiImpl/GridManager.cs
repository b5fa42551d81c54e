/*
 * Connects clients to a catalog domain through one shared GridManager instance. Connect finds and
 * loads a client properties file, then sets a shared security context from it. It may start
 * watching that file for changes and starts at most one background log pruner. It then bootstraps
 * a location service from the catalog server addresses, rejects catalogs older than the client's
 * version, and returns a client domain context. Disconnect and GetGrid take that context back.
 * Disconnect also uses the properties held by the manager, so it depends on an earlier Connect
 * having loaded them.
 */
namespace IBM.Ws.Caching.ApiImpl
{
    using System;
    using IBM.Ws.Caching.Xio;
    using IBM.VeltaNor.Caching;
    using IBM.Ws.Caching.Logging;
    using IBM.Ws.Caching.Properties;
    using IBM.Ws.Caching.Utils;

    internal class GridManager : ObjectGridManagerImpl, IGridManager
    {
        #region Variables

        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.ApiImpl", "GridManager");
        /// <summary>
        /// This is the only instance: the constructor is private, so callers reach it through
        /// instance().
        /// </summary>
        private static readonly GridManager _instance = new GridManager();
        
        //Holds the Security Context for the GridManager in the ApiImpl layer.
        private static ClientSecurityContext SecurityContext = null;
        /// <summary>
        /// Each Connect replaces this, and Disconnect reads it. Disconnect therefore stops the
        /// watcher of the properties loaded by the most recent Connect, and it needs some Connect
        /// to have run first.
        /// </summary>
        private ClientProperties clientProps;
        /// <summary>
        /// This is static and is only created while it is null, so repeated Connect calls in one
        /// app domain share a single pruner.
        /// </summary>
        private static LogFilePruner.LogPrunerThread _logPrunerThread = null;

        #endregion Variables
        
        #region Properties
        internal static GridManager instance()
        {
            return _instance;
        }

        private CatalogDomainManager _catalogDomainManager = new CatalogDomainManager();
        public ICatalogDomainManager CatalogDomainManager
        {
            get { return _catalogDomainManager; }
        }
     
        #endregion Properties

        #region Constructors

        private GridManager()
        {}
        
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Both public overloads pass only the address string on to the private Connect. This one
        /// gives a null file name, which selects the default properties file lookup.
        /// </summary>
        public IClientConnectionContext Connect(ICatalogDomainInfo catalogDomainInfo)
        {
            return Connect(catalogDomainInfo.CatalogServerAddresses);
        }

        public IClientConnectionContext Connect(ICatalogDomainInfo catalogDomainInfo, string configFilename)
        {
            return Connect(catalogDomainInfo.CatalogServerAddresses, configFilename);
        }

        #endregion Methods

        // private helpers
        private IClientConnectionContext Connect(string catalogServerAddresses)
        {
            return Connect(catalogServerAddresses, null);
        }

        /// <summary>
        /// Runs in three stages: load the properties and security, optionally start log pruning,
        /// then bootstrap and check the catalog. Properties errors propagate unchanged. Pruner
        /// errors are only logged. Bootstrap errors always leave as ConnectException.
        /// </summary>
        private IClientConnectionContext Connect(string catalogServerAddresses, string configFilename)
        {
            ClientDomainContextImpl clientContext = null;
            if (logger.IsEntryEnabled) {
                logger.Entry("Connect: {0} {1}", catalogServerAddresses, configFilename);
            }
            
            // The directory is read once and used twice: to build the default file path, and to
            // make a relative monitored file name absolute.
            String currentPath = System.IO.Directory.GetCurrentDirectory();
            try
            {
                String propertyFilePath;
                // A null or empty name means the Client.Net.Properties file in the current
                // directory. For example, if the current directory is C:\app, the path is
                // C:\app\Client.Net.Properties.
                if (configFilename == null || configFilename.Length == 0) 
                {
                    propertyFilePath = currentPath + "\\Client.Net.Properties";
                    // The BreadCrumb configuration directory is tried only when the file is
                    // missing from the current directory. If that directory is null, the missing
                    // current-directory path is kept and passed on to ClientProperties.
                    if(!System.IO.File.Exists(propertyFilePath) && BreadCrumb.ConfigDir != null) 
                    {
                        propertyFilePath = BreadCrumb.ConfigDir + "\\Client.Net.Properties";

                    }   
                }
                else
                {
                    propertyFilePath = configFilename;
                }


                clientProps = new ClientProperties(propertyFilePath);

                if(logger.IsDebugEnabled)
                    logger.Debug("Property file path: " + propertyFilePath);


                if (logger.IsDebugEnabled)
                    logger.Debug("Connect: Client Property Values currently being used are " + clientProps.ToString());

                // SecurityContext is static. It is reset on every Connect, including back to null
                // when security is off, so it always reflects the latest properties.
                if (clientProps.IsSecurityEnabled)
                {
                    SecurityContext = new ClientSecurityContext(clientProps);
                }
                else
                {
                    SecurityContext = null;
                }

                if (clientProps.EnableDynamicConfiguration)
                {
                    // A name with no backslash is treated as relative. For example, client.props
                    // with current directory C:\app is monitored as C:\app\client.props. A path
                    // such as C:\cfg\client.props is monitored as given.
                    if(!(propertyFilePath.Contains("\\")) )
                    {
                        if (logger.IsDebugEnabled)
                            logger.Debug("Property File to be monitored: " + currentPath + "\\" + propertyFilePath);
                        clientProps.MonitorClientProperties(currentPath + "\\" + propertyFilePath, clientProps);
                    }
                    else
                    {
                        clientProps.MonitorClientProperties(propertyFilePath, clientProps);
                    }
                     
                }
                if (logger.IsDebugEnabled)
                    logger.Debug("Connect: client configfile {0}, properties={1}, securityContext={2}",
                        propertyFilePath, clientProps, SecurityContext);

             }
             catch(Exception e)
	        {
                if (logger.IsDebugEnabled)
                    logger.Debug("Connect: Error parsing properties, {0} '{1}'", e.GetType(), e.Message);

                // The original exception is rethrown, so a bad properties file surfaces with its
                // own type rather than as ConnectException.
                throw;

            }

             // This block is outside both try blocks, so a pruner failure never stops Connect.
             if (clientProps.LogPruningEnabled)
             {
                  if (_logPrunerThread == null)
                  {
                       if (logger.IsDebugEnabled)
                            logger.Debug("Connect: Log pruning thread is not running, so need to create one for this app domain");
                       try
                       {
                            _logPrunerThread = new LogFilePruner.LogPrunerThread(clientProps);

                            System.Threading.Thread pruningThread =
                                new System.Threading.Thread(_logPrunerThread.LogPrunerThreadStart);

                            if (pruningThread.Name == null)
                            {
                                 pruningThread.Name = "BRALATO Client Log Pruner";
                            }

                            // The thread is a background thread, so the pruner does not keep the
                            // process alive after the foreground threads end.
                            pruningThread.IsBackground = true;

                            pruningThread.Start();
                       }
                       catch (Exception e)
                       {
                            // we are just logging and we won't stop the execution
                            logger.Error(new MessageKey("DOTNET_CLIENT_PRUNING_THREAD_CREATION_FAILURE_CWOBJ6210"),
                                  e.GetType().Name, e.Message);

                            if (logger.IsDebugEnabled)
                                 logger.Debug("Connect: Unable to create log pruning thread. {0}", e);
                       }

                  }
                  else if (logger.IsDebugEnabled)
                       logger.Debug("Connect: Log pruning thread already started for this app domain, no need to create another one");
             }

            try

            {
                // The connection controller factory is set up from the properties before
                // bootstrapping, ahead of any catalog contact.
                XIOConnectionControllerFactory.Initialize(clientProps);
                ILocationService locService
                        = LocationServiceFactory.bootstrap(catalogServerAddresses, SecurityContext, clientProps);

                IReadOnlyCatalogService catalogService = locService.getReadOnlyCatalogService();
                ConstantsAPI.XsVersion catalogVersion = new ConstantsAPI.XsVersion(catalogService.getVersion());
               
                // A catalog that reports a version lower than CURRENT_VERSION is refused. The
                // ConnectException thrown here is passed through unchanged by the first catch.
                if (catalogVersion.CompareTo(ConstantsAPI.CURRENT_VERSION) < 0)
                {

                    // The Exception should be thrown here
                    if (logger.IsDebugEnabled)
                        logger.Debug("Connect: Server is not at a minimal version {0}", catalogService.getVersion());

                    throw new ConnectException("The Server version "+catalogService.getVersion()+"not compatible with the Client Version");
                }
              
                clientContext = new ClientDomainContextImpl(
                    locService.getDomainIdentifier(),
                    SecurityContext,
                    null,
                    false,
                    locService.getTransportType());
                 
                // The loaded client properties become the defaults of the returned context.
                clientContext.setDefaultProperties(clientProps);
                
            }
            catch (ConnectException ce)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("Connect: ConnectException caught {0}", ce.ToString());
                if (logger.IsExitEnabled)
                    logger.Exit("Connect: throwing exception");
                // A ConnectException is rethrown as is, so it is not wrapped a second time by the
                // general catch below.
                throw;
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("Connect: Exception caught {0}", e.ToString());
                if (logger.IsExitEnabled)
                    logger.Exit("Connect: throwing exception");
                // Any other failure, such as a bootstrap or lookup error, is wrapped. Callers
                // therefore only see ConnectException from this stage.
                throw new ConnectException(e);
            }

            if (logger.IsExitEnabled)
                logger.Exit("Connect: {0}", clientContext);
            return clientContext;
        }

        /// <summary>
        /// Returns false when the context is already disconnected. Otherwise it returns the result
        /// of the context's own disconnect. A null context raises ArgumentException.
        /// </summary>
        public bool Disconnect(IClientConnectionContext context)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("disconnect {0}", context);
            if (context == null)
            {
                throw new ArgumentException("context cannot be null");
            }

            // A context that is not a ClientDomainContextImpl fails here with
            // InvalidCastException.
            ClientDomainContextImpl client = (ClientDomainContextImpl)context;
            // stop the dynamic configuration watcher
            clientProps.stopDynamicConfigWatcher();

            // The watcher has already been stopped at this point, so it is stopped even when the
            // context turns out to be disconnected already.
            bool needsDisconnect = client.isConnected();
            
            if (!needsDisconnect)
            {
                return false;
            }

            bool nodesDestroyed = client.disconnect();
            if (logger.IsExitEnabled)
                logger.Exit("disconnect {0} with status {1}", client, nodesDestroyed);
            return nodesDestroyed;
        }

        public IGrid GetGrid(IClientConnectionContext context, string gridName)
        {   
            // The cast succeeds only when the base lookup returns a Grid, such as the ones built
            // by createClusteredObjectGrid below.
            Grid g = (Grid)getObjectGrid(context, gridName);
            // The caller's context is stored on the grid, so the grid is tied to this connection.
            g.CDcontext = (ClientDomainContextImpl)context;
            return g;
            
        }

        public override ObjectGridImpl createClusteredObjectGrid(String domainName, 
                                                                 String objectGridname, 
                                                                 int partitionId, 
                                                                 IMapSet mapSetConfig, 
                                                                 bool isInternal)
        {
            // Clustered grids are built as Grid objects and get this manager as their owner.
            ObjectGridImpl _grid =
                new Grid(this,
                         domainName,
                         objectGridname,
                         partitionId,
                         mapSetConfig,
                         isInternal);
            
            return _grid;
        }

    }
}
