/*
 * Supplies the XIO transport for the location service wrapper. It builds location service clients
 * by finding a remote actor through the XIO registry, lets the base class recover from XIO
 * failures by reconnecting, and returns stubs unchanged. One message handler, created during base
 * construction, is shared by every client built here and by the catalog bootstrap at the end of
 * the constructor.
 */
using System;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Properties;
using IBM.VeltaNor.Caching;


namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// XIO specific implementation of a LocationServiceWrapper capability
    /// </summary>
    class LocationServiceWrapperXIO: LocationServiceWrapper
    {

        private static readonly ClientLogger logger = 
            ClientLogger.GetClientLogger("Client.Xio", "LocationServiceWrapperXIO");
        /// <summary>
        /// Set in init, which the base constructor calls, so it exists before the first client is
        /// built.
        /// </summary>
        private XIOServiceMessageHandler xioMessageHandler;

        public LocationServiceWrapperXIO(HostPortHolder hostColonPort,
            ClientSecurityContext clientSC,
            bool isClient,
            ClientProperties props)
        : base(hostColonPort, clientSC, isClient, props)
        {
            if (logger.IsEntryEnabled){
                logger.Entry("LocationServiceWrapperXIO <ctor> {0}", hostColonPort);
            }

            BootstrapInfoHolder info;
            try {
                // Runs after the base constructor has connected. The bootstrap result is stored as
                // the default through a static call, and XIO failures surface as GridException.
                info = XIOCatalogBootstrap.bootstrap(hostColonPort, props, true, xioMessageHandler);
            }
            catch (ObjectGridXIOException e) {
                throw new GridException(e);
            }

            XIOCatalogBootstrap.setDefaultBootstrapInfo(info);
        }

        public override void init()
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Initializing wrapper");
            }
            // Must come before base.init, because base.init calls resetRemote, which builds
            // clients that need this handler.
            xioMessageHandler = new XIOServiceMessageHandler(clientSecurityContext, clientProps);
            base.init();
        }

        /// <summary>
        /// Returns quietly for an XIO exception, whether bare or the direct inner exception of a
        /// GridException, so the base caller goes on to reset the remote and retry. Any other
        /// exception is rethrown.
        /// </summary>
        protected override void handleException(Exception e)
        {
            // handle comm exceptions in the client specially
            if (e is ObjectGridXIOException)
            {
                return;
            }
            if (e is GridException)
            {
                Exception ge = e.InnerException;
                if (ge != null && ge is ObjectGridXIOException)
                {
                    return;
                }
            }

            throw e;
        }

        public override ILocationServiceClient buildILocationServiceClient(string hostPort)
        {
            if (logger.IsEntryEnabled) {
                logger.Entry("buildILocationServiceClient, {0}, {1}", hostPort, clientSecurityContext);
            }
            string[] locationServerParts = XioDotNetUtils.getHostPort(hostPort);
            string localHost = locationServerParts[0];
            // Used when the address has no port part. For "host1:2809" the parts are host1 and
            // 2809.
            int localPort = Constants.defaultCSPort;
            if (locationServerParts[1] != null)
                localPort = int.Parse(locationServerParts[1]);

            // Finds the registry actor at that address, then the location service actor through
            // it, using the client security context.
            ActorRef registryRef = XIORegistry.GetXIORegistryActor(localHost, localPort);
            ActorRef locationServiceRef =
                XIORegistry.FindRemote("/LocationServiceActor", registryRef, clientSecurityContext);
            XIOLocationServiceClient client =
                new XIOLocationServiceClient(locationServiceRef, xioMessageHandler, isRunningInClient);
            if (logger.IsExitEnabled) {
                logger.Exit("buildILocationServiceClient, {0}", client);
            }
            return client;
        }

        public override XsTransportType getTransportType() {
            return XsTransportType.XIO;
        }

        public override object resolveReference(string name)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// XIO references need no narrowing, so both overloads return their argument.
        /// </summary>
        public override IPlacementService narrow(IPlacementService ps)
        {
            return ps;
        }

        public override IReadOnlyCatalogService narrow(IReadOnlyCatalogService cs)
        {
            return cs;
        }

        public override ServerExceptionFactory getExceptionTranslator()
        {
            return ServerExceptionFactory.xio();
        }
    }
}
