/*
 * Wraps a remote read-only catalog service stub so that each query is forwarded to the current
 * stub and, if that call throws, retried once on a replacement. The stub is first obtained from
 * the location service in the constructor and kept in a shared field that any query may overwrite.
 * Subclasses decide through handleException which failures allow a retry, and through
 * getAvailableService which stub replaces the failed one. Route-info lookups first rewrite the
 * grid name using the server version, which is fetched through the same retrying path.
 */
namespace IBM.Ws.Caching.Xio 
{
    using System;
    using IBM.VeltaNor.Caching;
    using IBM.Ws.Caching.Logging;
    using ClientInfo = IBM.Ws.Caching.Client.ClientInfo;

    /// <summary>ReadOnlyCatalogServiceWrapper</summary>
    internal abstract class ReadOnlyCatalogServiceWrapper : IReadOnlyCatalogService
    {
		private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Catalog", "ReadOnlyCatalogServiceWrapper");

        /// <summary>
        /// Source of stubs. getRemoteReadOnlyCatalogService reads it, so the constructor must
        /// assign it before calling that method.
        /// </summary>
        [NonSerialized]
        private readonly ILocationServiceWrapper locationService;

        /// <summary>
        /// Current stub shared by all queries. It is replaced after a failed call or when null, and
        /// by resetRemoteReadOnlyCatalogService; subclasses read it to fall back to the old stub.
        /// </summary>
        [NonSerialized]
        protected IReadOnlyCatalogService remoteReadOnlyCatalogService;

        public ReadOnlyCatalogServiceWrapper(ILocationServiceWrapper locationService)
        {
			this.locationService = locationService;
            // Exceptions from the location service go through handleException, so depending on the
            // subclass they either propagate out of the constructor or leave the stub null.
            remoteReadOnlyCatalogService = getRemoteReadOnlyCatalogService();
			if (remoteReadOnlyCatalogService == null)
			{
				// A null stub is rejected here, so a newly built wrapper always starts with a
				// stub.
				throw new InvalidOperationException("stub is not available from " + locationService);
			}
        }

        /// <summary>
        /// Use the new stub
        /// </summary>
        /// <param name="readOnlyCSStub"></param>
        /// <param name="reset"></param>
        public void resetRemoteReadOnlyCatalogService(IReadOnlyCatalogService readOnlyCSStub, 
			bool reset)
		{
			if (logger.IsEntryEnabled)
				logger.Entry ("resetRemoteReadOnlyCatalogService {0}, {1}", readOnlyCSStub, reset);
	
			// Replaces the current stub; the flag is only logged. Passing null makes the next
			// query fetch a stub through getAvailableService before its first attempt.
			this.remoteReadOnlyCatalogService = readOnlyCSStub;

			if (logger.IsExitEnabled)
				logger.Exit ("resetRemoteReadOnlyCatalogService");
		}

		/// <summary>
        /// Method getLookupString
		/// gets the proper lookup name. 
        /// </summary>
        private string getLookupString(string objectGridName)
        {
            // Falls back to the plain grid name when the version is unknown or too old.
            var retvalue = objectGridName;
            string catalogServerVersion = null;
            try
            {
                // getVersion may itself replace the current stub after a failure. Any exception
                // that still escapes is logged, and the plain name is used.
                catalogServerVersion = getVersion();
            }
            catch (Exception e)
            {
				logger.FirstFailException("Client.Xio.Catalog.ReadOnlyCatalogServiceWrapper.getLookupString 143", e);
            }

            if (catalogServerVersion != null)
            {
                ConstantsAPI.XsVersion minRouteTokenVersion = new ConstantsAPI.XsVersion(7, 0, 0);
                ConstantsAPI.XsVersion serverVersion = new ConstantsAPI.XsVersion(catalogServerVersion);
                
                // For example, a server reporting 7.0.0 or later gets the prefixed name, while an
                // older server or a null version keeps objectGridName unchanged.
                if (serverVersion.CompareTo(minRouteTokenVersion) >= 0)
                {
                    // The prefix is the decimal text of a fixed byte value followed by the
                    // route-request token constant, with the grid name appended.
                    retvalue = ((byte)55).ToString() + Constants.CLIENT_VERSION_ROUTE_REQUEST_TOKEN + objectGridName;
                    if (logger.IsDebugEnabled)
                        logger.Debug("getLookupString: catalogServerVersion = {0}, lookupString = {1}", catalogServerVersion, retvalue);
                }
            }
            return retvalue;
        }

        /// <summary>
        /// Returns stubs to the Catalog service.
        /// </summary>
        /// <returns>The stub</returns>
        protected IReadOnlyCatalogService getRemoteReadOnlyCatalogService()
        {
			if (logger.IsEntryEnabled)
			{
				logger.Entry ("getRemoteReadOnlyCatalogService");
			}

            IReadOnlyCatalogService icss = null;
            try
            {
                icss = locationService.getRemoteReadOnlyCatalogService();
            }
            catch (Exception e)
            {
                // handleException runs first. If it rethrows, the exception leaves this method
                // without being logged here; otherwise the failure is logged and null is returned.
                handleException(e);
				
				logger.FirstFailException("FFDC Exception caught in method " + "getRemoteReadOnlyCatalogService", e);
				
				if (logger.IsDebugEnabled)
				{
					logger.Debug("getRemoteReadOnlyCatalogService - error trying to get " +
                        "the readOnlyCatalogService, {0} '{1}'", e.GetType(), e.Message);
				}
            }

			if (logger.IsExitEnabled)
			{
				logger.Exit ("getRemoteReadOnlyCatalogService");
			}

            return icss;
        }
        
        /// <summary>
        /// Called with each exception from a remote or location-service call. Returning normally
        /// means the failure may be retried; throwing aborts the operation.
        /// </summary>
        protected abstract void handleException(Exception e);

		/// <summary>
		/// Get the next available service
		/// </summary>
		/// <returns>next available remote read only catalog service</returns>
		protected abstract IReadOnlyCatalogService getAvailableService();

		/// <summary>
        /// Gets the objectGridRouteInfo for an ObjectGrid. This object contains a map of all
        /// partitions to the corresponsding host contained within the demand replication group
        /// for that object grid. 
        /// </summary>
        public IObjectGridRouteInfo getObjectGridRouteInfo(string objectGridName)
        {
            // The lookup name is computed before the stub check, and that computation may already
            // have swapped the stub through getVersion.
            string objectGridLookupString = getLookupString(objectGridName);
            if (remoteReadOnlyCatalogService != null)
            {
                try
                {
                    // Only one retry is made: a second failure on the replacement stub propagates
                    // to the caller.
                    return remoteReadOnlyCatalogService.getObjectGridRouteInfo(objectGridLookupString);
                }
                catch (Exception e)
                {
                    handleException(e);
					remoteReadOnlyCatalogService = getAvailableService();
                    return remoteReadOnlyCatalogService.getObjectGridRouteInfo(objectGridLookupString);
                }
            }
            else
            {
                // With no current stub, one is fetched before the first attempt, and no retry
                // follows a failure.
                remoteReadOnlyCatalogService = getAvailableService();
                return remoteReadOnlyCatalogService.getObjectGridRouteInfo(objectGridLookupString);
            }
        }

        /// <summary>
        /// Gets the version of the catalog server.
        /// </summary>
        public string getVersion()
        {
            if (remoteReadOnlyCatalogService != null)
            {
                try
                {
                    return remoteReadOnlyCatalogService.getVersion();
                }
                catch (Exception e)
                {
                    handleException(e);
					remoteReadOnlyCatalogService = getAvailableService();
                    return remoteReadOnlyCatalogService.getVersion();
                }
            }
            else
            {
                remoteReadOnlyCatalogService = getAvailableService();
                return remoteReadOnlyCatalogService.getVersion();
            }
        }

        /// <summary>
        /// Gets the objectGridRouteInfo for an ObjectGrid. This object contains a map of all
        /// partitions to the corresponsding host contained within the demand replication group
        /// for that object grid. 
        /// </summary>
        public IObjectGridRouteInfo checkEpochForObjectGridRouteInfo(long epoch,
            string objectGridName)
        {
            // Same lookup rewriting and single retry as getObjectGridRouteInfo; the epoch is
            // passed through unchanged.
            string objectGridLookupString = getLookupString(objectGridName);
            if (remoteReadOnlyCatalogService != null)
            {
                try
                {
                    return remoteReadOnlyCatalogService.checkEpochForObjectGridRouteInfo(epoch,
						objectGridLookupString);
                }
                catch (Exception e)
                {
                    handleException(e);
                    remoteReadOnlyCatalogService = getAvailableService();
                    return remoteReadOnlyCatalogService.checkEpochForObjectGridRouteInfo(epoch,
						objectGridLookupString);
                }
            }
            else
            {
                remoteReadOnlyCatalogService = getAvailableService();
                return remoteReadOnlyCatalogService.checkEpochForObjectGridRouteInfo(epoch,
					objectGridLookupString);
            }
        }

        /// <summary>
        /// Gets ObjectGridDeployment that matches the clientInfo specified
        /// </summary>
        public ObjectGridDeployment getOgDeploymentForClient(string ogName, 
            ClientInfo clientInfo)
        {
            if (remoteReadOnlyCatalogService != null)
            {
                try
                {
                    // Unlike the route-info calls, the grid name is sent as given, without the
                    // version-based prefix.
                    return remoteReadOnlyCatalogService.getOgDeploymentForClient(ogName, clientInfo);
                }
                catch (Exception e)
                {
                    handleException(e);
                    remoteReadOnlyCatalogService = getAvailableService();
                    return remoteReadOnlyCatalogService.getOgDeploymentForClient(ogName, clientInfo);
                }
            }
            else
            {
                remoteReadOnlyCatalogService = getAvailableService();
                return remoteReadOnlyCatalogService.getOgDeploymentForClient(ogName, clientInfo);
            }
        }
    }
}
