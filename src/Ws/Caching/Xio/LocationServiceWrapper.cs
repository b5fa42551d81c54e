using System;
using System.Collections.Generic;
using System.Text;
using IBM.VeltaNor.Caching;
using System.Threading;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;
using IBM.VeltaNor.Caching.Map;
using IBM.Ws.Caching.Properties;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Simple wrapper class for a MBean or Actor proxy handle to the ReadOnlyCatalogService
    /// This implementation primary purpose is to handle low level transport exceptions
    /// and attempt to reestablish connections when target process comes back on-line.
    /// </summary>
    internal abstract  class LocationServiceWrapper : ILocationServiceWrapper
    {
        [NonSerialized]
        protected IBM.Ws.Caching.Utils.HostPortHolder hostPortHolder;
        private static readonly ClientLogger logger =
            ClientLogger.GetClientLogger("Client.Xio", "LocationServiceWrapper");

        [NonSerialized]
        private IPlacementService placementService;
        [NonSerialized]
        private LocationServiceData remote;

        protected ClientSecurityContext clientSecurityContext;

        protected ClientProperties clientProps;

        [NonSerialized]
        private IReadOnlyCatalogService readOnlyCatalogService;


        protected bool isRunningInClient;

        /// <summary>
        /// Static, so one reset flag is shared by every wrapper in the process; pingAndReset clears
        /// it after using it once.
        /// </summary>
        private static bool isCatalogReset = false;


        internal class LocationServiceData
        {
            private readonly ILocationService remote;
            private readonly string hostColonPort;

            internal LocationServiceData(ILocationService remote,
                string hostColonPort)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("LocationServiceData <ctor> {0} {1}", remote, hostColonPort);
                }
                this.remote = remote;
                this.hostColonPort = hostColonPort;
            }
            public ILocationService getLS()
            {
                return remote;
            }
            public string getHostPort()
            {
                return hostColonPort;
            }
            public override string ToString()
            {
                return hostColonPort;
            }
            public override bool Equals(Object data)
            {
                // Equality compares host:port only, but GetHashCode also mixes in the remote
                // handle, so two equal instances with different handles can hash differently.
                if (this == data)
                    return true;
                LocationServiceData rhs = data as LocationServiceData;
                if (data == null || rhs == null)
                    return false;
                return hostColonPort.Equals(rhs.getHostPort());
            }
            public override int GetHashCode()
            {
                int prime = 31;
                int result = 1;
                result = prime * result + ((hostColonPort == null) ? 0 : hostColonPort.GetHashCode());
                result = prime * result + ((remote == null) ? 0 : remote.GetHashCode());
                return result;
            }
        }


        protected abstract void handleException(Exception e);
        public abstract ILocationServiceClient buildILocationServiceClient(string hostPort);
        public abstract XsTransportType getTransportType();
        public abstract object resolveReference(string name);
        public abstract IPlacementService narrow(IPlacementService ps);
        public abstract IReadOnlyCatalogService narrow(IReadOnlyCatalogService cs);
        public abstract ServerExceptionFactory getExceptionTranslator();

        /// <summary>
        /// This method informs that a catalog service has been reset.
        /// This information is used to force refresh routes between clients and dataGrids when catalog service has switched.
        /// </summary>
        /// <param name="flag">reset catalog flag</param>
        public static void setCatalogReset(bool flag)
        {
            isCatalogReset = flag;
        }

        /// <summary>
        /// Order matters: init must run before the service wrappers are built, because they are
        /// created from this wrapper and may read the remote set by init.
        /// </summary>
        public LocationServiceWrapper(HostPortHolder hostColonPort,
            ClientSecurityContext clientSC, bool isClient,
            ClientProperties props)
        {
            isRunningInClient = isClient;

            if (logger.IsTraceEnabled)
            {
                logger.Trace("<init> {0}, {1}, {2}",
                    hostColonPort, clientSC, isClient);
            }
            if (hostColonPort == null)
            {
                throw new ArgumentNullException(
                      "The hostColonPort attribute must not be null.");
            }
            hostPortHolder = hostColonPort;
            clientSecurityContext = clientSC;
            clientProps = props;
            // init is virtual, so a subclass override runs before the subclass constructor body;
            // LocationServiceWrapperXIO relies on doing its setup inside init for this reason.
            init();
            placementService = new PlacementServiceWrapper(this);
            readOnlyCatalogService = LocationServiceFactory.
                getReadOnlyCatalogServiceWrapper(this);
        }

        public virtual void init()
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("init");
            }
            remote = resetRemote(true, null);
        }



        //added for remote client
        public void setServices(IPlacementService p, IReadOnlyCatalogService rocs)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("setServices, {0}, {1}",
                    p, rocs);
            }
            placementService = p;
            readOnlyCatalogService = rocs;
        }

        public LocationServiceData resetRemote(bool skipStored, Exception ae)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("resetRemote {0}, {1}", skipStored, hostPortHolder);
            }

            //if successful it will be hostPort of th remote process
            string[] localHostColonPort = null;
            int numColonPorts = 0;
            ILocationServiceClient retLocationService = null;
            // The host list is copied under the holder's lock, so another thread replacing it
            // cannot change the array while the loop runs.
            Monitor.Enter(hostPortHolder);try{
            // Variables to reduce call traffic when arrays were passed as paramters ...
            string[] hostColonPorts = hostPortHolder.HostPort;
            numColonPorts = hostColonPorts.Length;
            localHostColonPort = new string[numColonPorts];
            System.Array.Copy(hostColonPorts, 0, localHostColonPort, 0, numColonPorts);
}finally{Monitor.Exit(hostPortHolder);}
            
            if (logger.IsDebugEnabled)
            {
                logger.Debug("resetRemote: {0}", Modify.ToString(localHostColonPort));
            }
            // With skipStored, the first pass skips the current remote, and the second pass
            // includes it, so the current server is used only as a last resort. For example, with
            // hosts A,B and current A: pass 0 tries B, pass 1 tries A and B.
            int retryCount = skipStored ? 2 : 1;
          
            XsTransportType transport = getTransportType();

            for (int t = 0; t < retryCount; t++)
            {
                for (int i = 0; i < numColonPorts; i++)
                {
                    String hostObj = (transport == XsTransportType.XIO ? "XIO:" : "corbaloc:iiop:") 
                                    + localHostColonPort[i] + "/" 
                                    + LocationServiceFactory.NAMING_IDENTIFIER;
 
                    // A host is probed unless skipStored is set and it matches the current remote,
                    // compared ignoring case.
                    bool checkServive = true;
                    if (remote == null)
                    {
                        checkServive = true;
                    }
                    else if (skipStored && remote.getHostPort().Equals(localHostColonPort[i], StringComparison.OrdinalIgnoreCase))
                    {
                        checkServive = false;
                    }

                    if (logger.IsDebugEnabled) {
                        logger.Debug("resetRemote: checkingService " + checkServive + " for " + localHostColonPort[i] + ", try " + t);
                    }
                    if (checkServive)
                    {
                        bool nonExistent = true;
                        try
                        {
                            retLocationService = buildILocationServiceClient(localHostColonPort[i]);

                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("resetRemote: calling _non_existent for " + localHostColonPort[i]);
                            }
                            nonExistent = retLocationService._non_existent();
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("_non_existent call to "
                                    + localHostColonPort[i] + ", "
                                    + hostObj + " returns " + nonExistent);
                            }
                        }
                        catch (Exception e)
                        {
                            GridException ge = new GridException(e);
                            // Only the first failure is kept for rethrowing; if no host answers
                            // and none threw, the method returns null.
                            if (ae == null)
                            {
                                ae = ge;
                            }
                            outputException(hostObj, localHostColonPort, ge);
                        }
                        // A host that threw keeps nonExistent true and is skipped.
                        if (!nonExistent)
                        {

                            if (readOnlyCatalogService != null) {
                                resetReadOnlyCatalogService(retLocationService);
                            }

                            if (logger.IsExitEnabled)
                            {
                                logger.Exit("resetRemote {0}", localHostColonPort[i]);
                            }

                            return new LocationServiceData(retLocationService, localHostColonPort[i]);
                        }
                    }
                }
                // After the first pass, stored hosts are no longer skipped.
                skipStored = false;
            }
            if (ae != null)
            {
                throw ae;
            }
            if (logger.IsExitEnabled) {
                logger.Exit("resetRemote null");
            }
            return null;
        }

        /// <summary>
        /// Returns true when every reachable server reports the same domain, and also when none are
        /// reachable, since the count is then 0.
        /// </summary>
        public bool checkIfAllSameDomain()
        {
            string[] localHostColonPort = null;
            int numColonPorts = 0;
            ILocationServiceClient locationService = null;

            HashSet<string> domains = new HashSet<string>();
            Monitor.Enter(hostPortHolder);try{
            string[] hostColonPorts = hostPortHolder.HostPort;
            numColonPorts = hostColonPorts.Length;
            localHostColonPort = new string[numColonPorts];
            System.Array.Copy(hostColonPorts, 0, localHostColonPort, 0, numColonPorts);
}            finally{Monitor.Exit(hostPortHolder);}
            
            XsTransportType transport = getTransportType();
            for (int i = 0; i < numColonPorts; i++)
            {
                String hostObj = (transport == XsTransportType.XIO ? "XIO:" : "corbaloc:iiop:")
                                + localHostColonPort[i] + "/"
                                + LocationServiceFactory.NAMING_IDENTIFIER;

                bool nonExistent = true;
                try
                {
                    locationService = buildILocationServiceClient(localHostColonPort[i]);
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("resetRemote: calling _non_existent for " + localHostColonPort[i]);
                    }
                    nonExistent = locationService._non_existent();
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("_non_existent call to "
                            + localHostColonPort[i] + ", "
                            + hostObj + " returns " + nonExistent);
                    }
                    
                    if (!nonExistent)
                    {
                        // Failures are only logged, so an unreachable host does not count against
                        // sameness.
                        domains.Add(locationService.getDomainIdentifier());
                    }
                }
                catch (Exception e)
                {
                    outputException(hostObj, localHostColonPort, e);
                }
            }
            return domains.Count <= 1;
        }

        private void outputException(string hostObj,
            string[] localHostColonPort, Exception e)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Could not bind to {0}, {1} '{2}'",
                    hostObj, e.GetType(), e.Message);
            }
        }

        /// <summary>
        /// Test if the old catalog service proc is up or not. 
        /// If up, return the old service handle, if not, 
        /// attempt to do lookup and narrow to the new catalog service
        /// The default contact retry is 3 times with default interval of 500ms
        /// </summary>
        /// <param name="oldService">oldService</param>
        /// <returns></returns>
        private LocationServiceData pingAndReset(LocationServiceData oldService)
        {
            string[] localHostColonPort = null;
            int numColonPorts = 0;
            Monitor.Enter(hostPortHolder);try{
            string[] hostColonPorts = hostPortHolder.HostPort;
            numColonPorts = hostColonPorts.Length;
            localHostColonPort = new string[numColonPorts];
            // Variables to reduce call traffic when arrays were passed as paramters ...
            System.Array.Copy(hostColonPorts, 0, localHostColonPort, 0, numColonPorts);
}            finally{Monitor.Exit(hostPortHolder);}
           
            String firstConnected = null;

            int tryCount = 3;
            for (int retry = 0; retry < tryCount; retry++)
            {
                //We will try to ping every catalog service in the hostport list given
                //we will choose the first one that responds to a ping as the most
                //likely service to be up and running. If it is the old service we 
                //return the old service.
                for (int i = 0; i < numColonPorts; i++)
                {
                    bool connected = false;
                    string[] hostPorts = Utils.XioDotNetUtils.getHostPort(localHostColonPort[i]);
                    
                    int port = Constants.defaultCSPort;
                    //This code shouldn't ever be externally executed as the catalog server bootstraps will
                    //have a port defined if we are to do a re-lookup of the service handle
                    if (hostPorts.Length < 2 || hostPorts[1] == null)
                    {
                        if (logger.IsTraceEnabled)
                        {
                            logger.Trace("No port was provided, the default catalog service port will be used instead " + Constants.defaultCSPort);
                        }
                    }
                    else
                    {
                        // int.Parse throws on a non-numeric port; this is not caught inside the
                        // loop.
                        port = int.Parse(hostPorts[1]);
                    }
                    //take the first one receiving ack once countered!                                      
                    connected = Utils.XioDotNetUtils.PingHost(hostPorts[0], port);

                    if (connected)
                    {
                        if (oldService != null && oldService.getHostPort().Equals(localHostColonPort[i]))
                        {
                            //the old service is back on-line!
                            return oldService;
                        }
                        else
                        {
                            if (firstConnected == null)
                            {//pick the fisrt one always
                                if (logger.IsDebugEnabled)
                                {
                                    logger.Debug("pingAndReset: Socket connect to  " + localHostColonPort[i] + " was successful");
                                }
                                firstConnected = localHostColonPort[i];
                            }
                        }
                    }
                    else
                    {
                        //if this is the old service then do not use it.
                        if (oldService != null && oldService.getHostPort().Equals(localHostColonPort[i]))
                        {
                            //Only continue looking if we have no knowledge of other servers
                            //if we do we assume that the old server is down and we need to find an alternative
                            if (firstConnected == null)
                            {
                                continue;
                            }
                            else 
                            {
                                if (logger.IsDebugEnabled) {
                                    logger.Debug("Old service is down " + oldService.getHostPort() 
                                        + " will attempt to use " + firstConnected);
                                }
                                break;//break this for loop, but not the retry loop so that the first server gets a shot at answering as well.
                            }
                        }
                        else
                        {
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("Alternative catalog service appears to be down: " + localHostColonPort[i]);
                            }
                        }
                    }
                }//done trying all host ports

                if (firstConnected == null)
                {
                    if (logger.IsTraceEnabled)
                    {
                        logger.Trace("Did not find a good host:port to look up for an alternate catalog server on try " + retry);
                    }
                }
                else
                {
                    try
                    {
                        ILocationServiceClient newCatalogService = buildILocationServiceClient(firstConnected);
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Lookup and narrow to  " + firstConnected + " was successful");
                        }
                        bool nonExistent = true;
                        //if the server reachable is the new catalog service, retry is unnecessary,
                        //if it is the old catalog, maybe its process died, then retry.
                        if (!isCatalogReset){
                            nonExistent = newCatalogService._non_existent();
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("_non_existent call to "
                                    + firstConnected + ", "
                                    + newCatalogService + " returns " + nonExistent);
                            }
                        }
                        if (!nonExistent || isCatalogReset)
                        {
                            isCatalogReset = false;
                            return new LocationServiceData(newCatalogService, firstConnected);
                        }
                    }
                    catch (Exception e)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Could not narrow to {0}, {1} '{2}'",
                                firstConnected, e.GetType(), e.Message);
                        }
                    }
                }//done with attempting all catalog ports
                //sleep default interval 500 ms to give another chance to the remote catalog
                if (retry < tryCount)
                {
                    Thread.Sleep(500);
                }
            }//if no server returning a ping(?), then we did not find a catalog, return null

            if (logger.IsDebugEnabled)
            {
                logger.Debug("unexpected Did not find a new location server to reset the LocationServiceWrapper");
            }

            return null;
        }


        
        /// <summary>
        /// Reset placementService and readOnlyCatalogService from ILocationService.
        /// </summary>
        /// <param name="locationService">locationService.</param>
        private void resetServiceStubs(ILocationService locationService)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("resetServiceStubs");
            }
            // The placement stub is reset before the read-only catalog stub. Failures are logged
            // and swallowed, so the stubs may stay stale.
            try
            {
                ((IPlacementServiceWrapper)placementService).
                    resetPlacementServiceStub();
                resetReadOnlyCatalogService(locationService);
            }
            catch (Exception exception)
            {
                logger.FirstFailException("LocationServiceWrapper#resetRemoteData", exception);
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("unexpected attempting to reset PlacementServiceStub stub, {0} '{1}'",
                        exception.GetType(), exception.Message);
                }
            }
        }

        /// <summary>
        /// This and the sibling getters share one pattern: handleException rethrows non-transport
        /// errors, transport errors trigger a failover, and the call is retried once. A null result
        /// from resetRemote makes the retry throw NullReferenceException.
        /// </summary>
        public string getDomainIdentifier()
        {
            try
            {
                return remote.getLS().getDomainIdentifier();
            }
            catch (Exception e)
            {
                handleException(e);
                remote = resetRemote(true, e);
                return remote.getLS().getDomainIdentifier();
            }
        }

        public IPlacementService getPlacementService()
        {
            return placementService;
        }

        public IPlacementService getPlacementServiceStub()
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("getPlacementServiceStub");
            }
            IPlacementService placementService = null;
            try
            {
                placementService =
                    remote.getLS().getPlacementService();
            }
            catch (Exception e)
            {
                //handle exception may retry RMI connections
                handleException(e);
                remote = resetRemote(true, e);
                //try to get the global placement service again 
                placementService =
                    remote.getLS().getPlacementService();
            }
            if (logger.IsExitEnabled) {
                logger.Exit("getPlacementServiceStub {0}", placementService);
            }
            // The result is narrowed to the transport's type; for XIO this returns it unchanged.
            return narrow(placementService);
        }

        public string[] getCatalogServerBootstraps()
        {
            try
            {
                return remote.getLS().getCatalogServerBootstraps();
            }
            catch (Exception e) {
                //handle exception may retry RMI connections
                handleException(e);
                remote = resetRemote(true, e);
                //try to get the catalog server bootstraps again 
                return remote.getLS().getCatalogServerBootstraps();
            }

        }
        public void getCatalogBootstrapAddresses()
        {
                getCatalogBootstrapAddresses(false);
        }
        /// <summary>
        /// Test current Catalog Connection and try to find another catalog service if there is any
        /// </summary>
        /// <returns>true if the current catalog connection is alive, false otherwise</returns>
        public bool testCatalogConnectionForRouteRetrieval()
        {
            bool changed = false;
            LocationServiceData pre = this.remote;
            if (logger.IsDebugEnabled)
            {
                logger.Debug("testCatalogConnectionForRouteRetrieval Current: " + pre + " has locals " + hostPortHolder.HasLocals);
            }
            //when all the catalog severs are down, continuing the retrieval of routes is pointless,
            //set the stating to true so that subsequent actions which use the route table may be allowed
            //It is better to nothing than to do something wrong
            if (hostPortHolder.HasLocals)
            {
                return true;
            }
            //proactive pingAndReset
            LocationServiceData newLS = pingAndReset(pre);
            if (newLS == null)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("An alternate catalog server couldn't be contacted on testCatalogConnectionForRouteRetrieval.");
                }
            }
            else if (newLS.Equals(pre) && newLS.Equals(this.remote))
            {//it is possible that catalog service is inaccessible temporarily, treat it as false positive

                if (logger.IsDebugEnabled)
                {
                    logger.Debug("False positive, the same catalog service is still up for testCatalogConnectionForRouteRetrieval.");
                }
                changed = true;//return anyway, eventually retrieveReadOnlyCatalogService will exit
                return changed;
            }
            else
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("testCatalogConnectionForRouteRetrieval Catalog server switch from "
                        + pre + " to " + newLS);
                }
                changed = true;
                this.remote = newLS;
                resetServiceStubs(this.remote.getLS());
            }
            return changed;
        }

        /// <summary>
        /// Test if current catalog service is still alive or attempt to reset the 
        /// client's catalog bootstrap list and reset target catalog service if 
        /// current catalog has gone down. If the result contains >= 1 host then 
        /// replace the remote client's catalog bootstrap addresses.
        /// </summary>
        public bool  getCatalogBootstrapAddresses(bool resetRemote)
        {
            bool changed = false;
            string[] lastPorts = hostPortHolder.HostPort;

            // Periodically ping or test the current remote to see if it
            // really is down or goes down.  This test is done because a
            // direct exception will no longer be thrown on a CORBA invocation
            // if the catalog cluster does not know about the client's
            // current catalog server.
            if (resetRemote)
            {
                LocationServiceData pre = remote;
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("proactive pingAndReset on getCatalogBootstrapAddresses. Current: " + pre);
                }
                LocationServiceData newLS = pingAndReset(pre);
                if (newLS == null)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("An alternate catalog server couldn't be contacted on pingAndReset.");
                    }
                }
                else if (newLS.Equals(pre) && newLS.Equals(remote))
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("False positive, the same catalog service is still up. getCatalogBootstrapAddresses will return.");
                    }
                    return changed;
                }
                else
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Catalog server switch from "
                            + pre + " to " + newLS);
                    }

                    remote = newLS;
                    resetServiceStubs(remote.getLS());
                }
            }

            //Deadline until which the client is willing wait for meaningful reply from catalog, 30 seconds.
            bool retry = true;
            long maxTimeToWait = 30000;
            long sleepTimeBetweenEachLoop = 250;
            long deadline = XioDotNetUtils.currentTimeMillis() + maxTimeToWait;
            while (retry && XioDotNetUtils.currentTimeMillis() < deadline)
            {
                retry = false;
                string[] catalogBootstrapAddresses = null;
                
                try
                {
                    catalogBootstrapAddresses = getCatalogServerBootstraps();
                }
                catch (Exception e)
                {
                    // BAD_OPERATION means the catalog lacks this call, so the change is reported
                    // as not done instead of failing. Any other error is rethrown as INTERNAL.
                    if (getExceptionTranslator().
                        isCausedByException(ServerExceptionFactory.ExceptionType.BAD_OPERATION, e))
                    {
                        logger.Warn(new MessageKey("UPGRADE_CATALOG_CWOBJ1250"),
                          "7.1");
                        //we can assume here that the catalog server doesn't support this feature
                        //so we just return false
                        return changed; 
                    }
                    throw getExceptionTranslator().createException(ServerExceptionFactory.ExceptionType.INTERNAL, e.Message);
                }
                if (catalogBootstrapAddresses != null && catalogBootstrapAddresses.Length > 0)
                {
                        if (updateHostColonPort(catalogBootstrapAddresses))
                        {
                            changed = true;
                        }
                        // else if it failed because while we were making the connection attempt
                        //another thread already detected that the value changed now the values
                        //have been set beforehand and we must act as if changed so we retry
                        else if (lastPorts != null && !
                            XioDotNetUtils.arrayEqualsIgnoreOrder(lastPorts, hostPortHolder.HostPort))
                        {
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("Stopping bootstrap loop, another thread likely got a bootstrap " +
                                    "address update. Last update: " + lastPorts.Length + " now: " + hostPortHolder.HostPort.Length);
                            }                      
                            changed = true;
                        }
                        //retry if remote is reset
                        else if (resetRemote)
                        {
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("no change in catalog bootstrap addresses, will sleep and try again. current: "
                                + remote + " bootstrap return: " + catalogBootstrapAddresses.Length);
                            }
                            // Polling continues only when a reset was requested and the list is
                            // unchanged, on the chance the catalog has not yet learned of the
                            // failover.
                            retry = true;
                        }
                        // Later comparisons against other threads use the newest reply.
                        lastPorts = catalogBootstrapAddresses;
                    }
                     else if (logger.IsDebugEnabled)
                    {
                        logger.Debug("getCatalogBootstrapAddresses - the catalog server bootstrap " +
                            "addresses is null");
                    }
                    if (retry)
                    {
                        Thread.Sleep((int)sleepTimeBetweenEachLoop);
                    }
                } //end if server did not know list in event of a full outage

                if (logger.IsDebugEnabled)
                {
                    if (resetRemote && changed == false)
                    {
                        logger.Debug("The catalog bootstrap adddress list did not change " +
                            "even though a reset remote was requested. Current: " + remote);
                    }
                }
                return changed;
            }//end getCatalogBootstrapAddresses

            /// <summary>
            /// Called to check the current IP address/port information
            /// against the passed in the list.
            /// </summary>
            /// <param name="catalogBootstrapAddresses">catalogBootstrapAddresses list</param>
            /// <param name="len">number of addresses to check</param>
            /// <returns>true if one of the addresses answers a ping.</returns>
            private bool checkBootstrapAddresses(string[] catalogBootstrapAddresses, int len)
            {
                bool result = false;
                if (logger.IsEntryEnabled)
                {
                    logger.Entry("checkBootstrapAddress: " + Modify.ToString(catalogBootstrapAddresses));
                }
                for (int i = 0; i < len; i++)
                {
                    string[] hostPorts = XioDotNetUtils.getHostPort(catalogBootstrapAddresses[i]);
                    result = XioDotNetUtils.PingHost(hostPorts[0], int.Parse(hostPorts[1]));
                    if(result){
                        break;
                    }
                }
                if (logger.IsExitEnabled)
                {
                    logger.Exit("checkBootstrapAddress: " + result);
                }
                return result;
            }
            public string[] getLastCatalogBootstrapAddresses(){
                if(hostPortHolder != null){
                    return hostPortHolder.HostPort;
                }
                return null;
            }
            /// <summary>
            /// Lists are compared as numeric addresses ignoring order, so a name-versus-IP or
            /// reorder difference alone does not count as a change. A new list is applied only if
            /// one of its hosts answers a ping.
            /// </summary>
            public bool updateHostColonPort(string[] newData)
            {
                bool changed = false;
                string[] oldData = hostPortHolder.HostPort;
                string[] newNumericData = XioDotNetUtils.convertHostPortsToNumerics(newData);
                string[] oldNumericData = XioDotNetUtils.convertHostPortsToNumerics(oldData);

                // oldData[0] and newData[0] below assume both lists are non-empty.
                if (!XioDotNetUtils.arrayEqualsIgnoreOrder(oldNumericData, newNumericData))
                {
                    bool checkOk = checkBootstrapAddresses(newData, newData.Length);
                    if (!checkOk)
                    {
                        //reaches here when target offline, connection refused or not reachable.
                        return changed;
                    }
                    StringBuilder sb = new StringBuilder(oldData[0]);
                    int len = oldData.Length;
                    for (int i = 1; i < len; i++)
                    {
                        sb.Append(',').Append(oldData[i]);
                    }
                    StringBuilder newHps = new StringBuilder(newData[0].ToLower());
                    len = newData.Length;
                    for (int i = 1; i < len; i++)
                    {
                        newHps.Append(",").Append(newData[i]);
                    }
                    logger.Info(new MessageKey("CATALOG_CLUSTER_BOOTSTRAP_CHANGED_CWOBJ2521I"),
                        sb.ToString(), newHps.ToString());

                    // The holder is updated before resetRemoteData so the failover search uses the
                    // new list.
                    hostPortHolder.HostPort = newData;
                    resetRemoteData();
                    changed = true;
                }
                return changed;
            }

            private void resetRemoteData()
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("resetRemoteData");
                }
                // skipStored is false, so the current server is acceptable if it is still listed
                // and alive.
                LocationServiceData newLS = resetRemote(false, null);
                if (newLS != null && !newLS.Equals(remote))
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("resetRemoteData: setting remote to " + newLS);
                    }
                    remote = newLS;
                    resetServiceStubs(newLS.getLS());
                }
                else if (logger.IsDebugEnabled)
                {
                    logger.Debug("resetRemoteData: no change.  No action. returned data = " + newLS);
                }
            }

            public String getVersion()
            {
                try
                {
                    return remote.getLS().getVersion();
                }
                catch (Exception e)
                {
                    //handle exception may retry RMI connections
                    handleException(e);
                    remote = resetRemote(true, e);
                    //try to get the version again 
                    return remote.getLS().getVersion();
                }
            }

            public IReadOnlyCatalogService getReadOnlyCatalogService()
            {
                return readOnlyCatalogService;
            }

            /// <summary>
            /// Wrapper method to get the remote or MBean object for the ReadOnlyCatalogService
            /// </summary>
            /// <returns>The Remote or MBean Object</returns>
            public IReadOnlyCatalogService getRemoteReadOnlyCatalogService()
            {
                IReadOnlyCatalogService readOnlyServer = null;
                try
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("getRemoteReadOnlyCatalogService");
                    }
                    if (remote != null && remote.getLS() != null)
                    {
                        readOnlyServer = remote.getLS().getReadOnlyCatalogService();
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("getRemoteReadOnlyCatalogService returning {0}", readOnlyServer);
                        }
                        return narrow(readOnlyServer);
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception e)
                {
                    // BAD_OPERATION is rethrown without failover, since changing servers would not
                    // add the operation.
                    if (getExceptionTranslator().
                        isCausedByException(ServerExceptionFactory.ExceptionType.BAD_OPERATION, e))
                    {
                        logger.Warn(new MessageKey("UPGRADE_CATALOG_CWOBJ1250"
                            ), "7.1.0.3");
                        throw e;
                    }
                    //handle exception may retry RMI connections
                    handleException(e);
                    logger.FirstFailException("getRemoteReadOnlyCatalogService", e);
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("getRemoteReadOnlyCatalogService -reseting location service");
                    }
                    remote = resetRemote(true, e);
                    //try to get the readOnlyCatalogService again
                    readOnlyServer = remote.getLS().getReadOnlyCatalogService();
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("getRemoteReadOnlyCatalogService returning {0}", readOnlyServer);
                    }
                    return narrow(readOnlyServer);
                }
            }

            /// <summary>
            /// Given the locationServer an attempt will be made to 
            /// lookup and update the readonlyCatalogService stub.
            /// </summary>
            /// <param name="locationService">the location service to look up 
            /// the read-only catalog service form.
            /// </param>
            private void resetReadOnlyCatalogService(ILocationService locationService)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("resetReadOnlyCatalogService");
                }
                bool callPlacementService = false;
                IReadOnlyCatalogService remoteROCS = null;
                try
                {
                    remoteROCS = locationService.getReadOnlyCatalogService();
                }
                catch (Exception e)
                {
                    if (getExceptionTranslator().
                        isCausedByException(ServerExceptionFactory.ExceptionType.BAD_OPERATION, e))
                    { //some versions do not support and return null for remote ROCS
                        logger.Warn(new MessageKey("UPGRADE_CATALOG_CWOBJ1250"
                            ), "7.1.0.3");
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("resetReadOnlyCatalogService: Bad operation was hit " +
                                "so we will use placement service");
                        }
                        callPlacementService = true;
                    }
                    else
                    {
                        //handle exception may retry RMI connections
                        handleException(e);
                        logger.FirstFailException("resetReadOnlyCatalogService", e);
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("resetReadOnlyCatalogService - error trying" +
                                " to get the readOnlyCatalogService, {0} '{1}'",
                                e.GetType(), e.Message);
                        }
                    }
                }
                try
                {
                    // Only the wrapper type can be re-pointed; stubs set through setServices are
                    // left as they are.
                    if (readOnlyCatalogService is ReadOnlyCatalogServiceWrapper)
                    {
                        ((ReadOnlyCatalogServiceWrapper)
                            readOnlyCatalogService).
                            resetRemoteReadOnlyCatalogService(remoteROCS, callPlacementService);
                    }
                }
                catch (Exception exception)
                {
                    logger.FirstFailException("LocationServiceWrapper#resetReadOnlyCatalogService", exception);
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("unexpected attempting to reset, {0} '{1}'",
                            exception.GetType(), exception.Message);
                    }
                }
            }
        }//end class 

    }
