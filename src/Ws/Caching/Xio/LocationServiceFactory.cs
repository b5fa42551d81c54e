using System;
using System.Collections.Generic;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Xio;
using System.Linq;
using IBM.Ws.Caching.Properties;
using IBM.Ws.Caching.Utils;
using IBM.VeltaNor.Caching;
using IBM.Ws.Caching.Security;

namespace IBM.Ws.Caching.Xio
{
  /// <summary>
  /// This factory class is used to create and to manage location services
  /// instances. 
  /// 
  /// This class is thread safe
  /// </summary>
  internal sealed class LocationServiceFactory
  {
    private static readonly ClientLogger Log =  ClientLogger.GetClientLogger("Client.Xio.Grid", "LocationServiceFactory");
    /// <summary>
    ///  A Map to hold currently active LocationServices for each domain encountered
    ///  during bootstrap.
    /// </summary>
    private static SynchronizedHashTable<string, LocationServiceFactory.LocationServiceHolder> locationServices =  new SynchronizedHashTable<string, LocationServiceFactory.LocationServiceHolder>();

    /// <summary>
    ///  A Map from the host lists used during bootstrap to the holder of their LocationServices.
    /// </summary>
    private static readonly SynchronizedHashTable<string, LocationServiceFactory.LocationServiceHolder> hostPortsToServiceHolder = new SynchronizedHashTable<string, LocationServiceFactory.LocationServiceHolder>();

    /// <summary>
    ///  The following object is to keep the static name for the ObjectGridLocationService
    /// </summary>
    public static string NAMING_IDENTIFIER =  "ObjectGridLocationService";
    /// <summary>
    ///  The following object keeps the LocationService for this client (if it's not a client only ObjectGrid). It's
    ///  a singleton object for the client.
    /// </summary>
    private static ILocationService singleton =  null;
    /// <summary>
    ///  'localDomain' will either be set when singleton is created or if the local client wants to join
    ///  an ObjectGrid using the local PartitionManager.
    /// </summary>
    private static string localDomain =  null;

    /// <summary>
    /// Bootstraps this client by checking for an existing LocationService and
    /// getting to only the only location service if this client is connected to a
    /// catalog server.  The hostPorts list is a list of potential catalog
    /// servers.  When a LocationService is established then this client will be
    /// connected to the follower for the catalog server address for the domain
    /// that the catalog server is a part of.
    /// 
    /// </summary>
    /// <param name="hostList">
    /// A comma delimited list of host:port pairs for LocationServices to try and connect
    /// 			to.  One of these hostPorts must be a LocationService follower, Primary or the catalog server service.
    ///
    ///            If the client is connecting to a partition service or partition
    ///            manager, this parameter is ignored.
    /// </param>
    /// <returns>
    /// an LocationService
    /// </returns>
    public static  ILocationService bootstrap(string hostList,  ClientSecurityContext clientSC, ClientProperties clientProps)
    {
      // The overload used here always checks the cache and uses the XIO transport. A failure that
      // came back in the result is thrown here instead of being returned.
      LocationServiceFactory.BootstrapResult bsr =  LocationServiceFactory.bootstrap(hostList, clientSC, true, XsTransportType.XIO, clientProps);

      if (bsr.getException() != null)
      {
        throw bsr.getException();
      }

      return bsr.getLocationService();
    }
  /** 
   * Bootstraps this client by checking for an existing LocationService and
   * getting to only the only location service if this client is connected to a
   * catalog server.  The hostPorts list is a list of potential catalog
   * servers.  When a LocationService is established then this client will be
   * connected to the follower for the catalog server address for the domain
   * that the catalog server is a part of.
   * <p/>
   * 
   * @param hostPorts A comma delimited list of host:port pairs for LocationServices to try and connect
   * 			to.  One of these hostPorts must be a LocationService follower, Primary or the catalog server service.
   *            <p>
   *            If the client is connecting to a partition service or partition
   *            manager, this parameter is ignored.
   *            </p>
   * @param checkCache True if we should check the cache for a location service for a domain
   *            that we have already bootstrapped to.  This boolean is used as an override
   *            to force rebootstrapping and we don't throw away the existing remove location services.
   * @return an LocationService
   */
    public static  LocationServiceFactory.BootstrapResult bootstrap(string hostList,  ClientSecurityContext clientSC, bool checkCache, XsTransportType transportType,  ClientProperties props)
    {
      if (Log.IsEntryEnabled)
      {
        Log.Entry<string,ClientSecurityContext,bool>("bootstrap {0}, {1}, {2}", hostList, clientSC, checkCache);
      }

      LocationServiceFactory.BootstrapResult bsr =  new LocationServiceFactory.BootstrapResult();      
      // An empty list is rejected before any cache lookup. A null list is also rejected here, so
      // it never reaches the hash table lookup by key.
      if (hostList == null || hostList.Length == 0)
      {
        throw new System.ArgumentException("The hostList argument must be a valid set of host and ports.");
      }
      LocationServiceFactory.LocationServiceHolder serviceHolder = null;
      ILocationService locationService = null;
      IBM.Ws.Caching.Utils.HostPortHolder hph = null;
      try
      {
        if (checkCache)
        {
          // An exact match on the host list string is tried first. Only on a miss are the lists
          // compared entry by entry.
          hostPortsToServiceHolder.TryGetValue(hostList, out serviceHolder);
          if (serviceHolder == null)
          {
            // Both lists are normalised to numeric host:port form before comparing. This lets
            // "hostA:2809,hostB:2809" match a cached key such as "hostB:2809", because one
            // endpoint is shared. The matching holder is then stored under the new string too, so
            // the next lookup is an exact hit.
            string[] hlArr = IBM.Ws.Caching.Utils.XioDotNetUtils.convertHostPortsToNumerics(IBM.Ws.Caching.Utils.XioDotNetUtils.splitAndTrim(hostList));

            foreach (KeyValuePair<string,LocationServiceFactory.LocationServiceHolder> e in hostPortsToServiceHolder)
            {
              string key =  e.Key;
              string[] keyArr = IBM.Ws.Caching.Utils.XioDotNetUtils.convertHostPortsToNumerics(IBM.Ws.Caching.Utils.XioDotNetUtils.splitAndTrim(key));
              if (IBM.Ws.Caching.Utils.XioDotNetUtils.haveCommonElement(hlArr, keyArr))
              {
                serviceHolder = e.Value;
                hostPortsToServiceHolder.Put(hostList, serviceHolder);
                break;
              }

            }
          }
        }

        // A cached wrapper is only reused for the same security context. A different context falls
        // through and gets a new wrapper built on the same host list.
        if (serviceHolder != null)
        {
          ILocationService clsLocationService =  serviceHolder.getLocationServiceWrapper(clientSC);
          if (clsLocationService != null)
          {          
            if (Log.IsDebugEnabled)
            {
              Log.Debug<string>("bootstrap found cached LocationService, {0}", serviceHolder.getDomainName());
            }
            locationService = clsLocationService;
            hph = serviceHolder.getHostPortHolder();
          }
        }
      }
      catch (Exception)
      {
      }

      // Any failure while reading the cache is ignored above. The bootstrap then continues as
      // though nothing was cached.
      try
      {
        // The transport probe runs even on a cache hit, so a mismatch in SSL or transport settings
        // is still reported each time.
        DetermineTransport.ProbeInfo probeInfo =  getTransport(hostList, true, false, props);
        validateTransport(hostList, probeInfo, clientSC);
      }
      catch (MixedTransportException)
      {
        // this indicates a configuration error - rethrow it
        throw;
      }
      catch (GridException gridException)
      {
        // we haven't officially established a transport at this point. Let's report the current 
        // failure on the final connection establishment, instead.
        if (gridException.Message != null)
        {
          // A GridException that has a message goes back in the result, not thrown. Only one with
          // no message is rethrown.
          bsr.setException(gridException);
          return bsr;
        }
        throw;
      }
      catch (Exception ex)
      {
        // No need to check for what transport type was being used. Any error shouldn't be the same between the transport types.
        Log.FirstFail<string,Exception>("LocationServiceFactory.bootstrap unexpected error pinging {0} - {1}", hostList, ex);
        // Unexpected probe errors are only logged as a warning. The XIO connect below is still
        // attempted.
        object[] messageData = {hostList,
        "eXtremeIO", ex.Message };
        Log.Warn(new MessageKey("UNKNOWN_TRANSPORT_CWOBJ0202"), messageData);
      }

      // Go ahead and connect via XIO. Whether we are talking to an old XIO server or a new one, XIO server, this code will
      // automatically determine if the catalog service supports the RMI known indirectLookup method or if
      // we need to simply connect and query the catalog service.
      ILocationService newWrapper = null;
      try
      {
        if (serviceHolder != null)
        {
          // A holder found in the cache keeps its own HostPortHolder, and so its address order.
          // Without a holder, the list is parsed again and may be shuffled.
          hph = serviceHolder.getHostPortHolder();
        }
        else
        {
          hph = new IBM.Ws.Caching.Utils.HostPortHolder(hostList, props.ShuffleBootstrapAddresses);
        }
        // A new wrapper is always built at this point, even when a cached one was found above. So
        // newWrapper is non-null from here on.
        newWrapper =  new LocationServiceWrapperXIO(hph, clientSC, true, props);
        locationService =  newWrapper;
      }
      catch (GridException se)
      {
        // Only a login failure goes back in the result. Other grid errors propagate, and anything
        // else is wrapped in a GridException.
        if (se.Message != null && se.Message.Contains("LoginException"))
        {
          bsr.setException(se);
          return bsr;
        }
        throw;
      }
      catch (Exception e)
      {
        Log.FirstFailException("LocationServiceFactory.bootstrap failed", e);
        //we failed, this might be expected when the other transport is in use "IIOP", or maybe there is no catalog at this
        // address.
        if (Log.IsDebugEnabled)
        {
          Log.Debug<Type, string>("Bootstrap failed, might be expected in cases when we tried the other protocol, {0} '{1}'", e.GetType(), e.Message);
        }
        throw new GridException(e);
      }
      // Endpoints that report different domains are refused before any cache entry is written.
      bool allEqual =  locationService.checkIfAllSameDomain();

      if (!allEqual)
      {
        bsr.setException(new GridException("The catalog server endpoints provided do not all point to the same domain"));

        return bsr;
      }

      // We don't want to check the cache again because we are caching by domain.
      //  Not by hostport
      //
      try
      {
        string domain =  locationService.getDomainIdentifier();

        if (Log.IsDebugEnabled)
        {
          Log.Debug<string>("LocationServiceFactory.bootstrap - Domain {0}", domain);
        }

        // The catalog can report a new domain for the same addresses. In that case the cache
        // entries for the old domain are dropped, and the holder is rebuilt under the domain just
        // returned.
        if (serviceHolder != null && !domain.Equals(serviceHolder.getDomainName()))
        {
          // To fix race condition in 5.0 code. After the bootstrap happens, another server in the domain saw
          // the mapSet as deallocated, or the primary decided to reconnect to the catalog for some other reason, and
          // informed the catalog via a remote location service.  The domain then got changed.
          // in the 4.2 code the operation would return an exception and not return a cached Location service.  In this version of
          // code a null location service will be returned, grid containers will think to stop or enter a retry loop until the operation
          // eventually returns or can be seen from the outside as a hang.
          //
          // To resolve this we will throw away the cached information for the earlier domain that was being
          // by this network adress and will build new cache elements around the domain name returned from
          // the catalog service.
          //
          if (newWrapper == null)
          {
            hph = serviceHolder.getHostPortHolder();
            newWrapper = locationService;
          }
          // With checkCache false, nothing is removed from or added to the cache. The fresh
          // wrapper is returned without being stored.
          if (checkCache)
          {
            locationServices.Remove(serviceHolder.getDomainName());
            hostPortsToServiceHolder.Remove(hostList);
          }
          serviceHolder = null;
        }
        ILocationService replacedLS = null;
        if (newWrapper != null)
        {
          if (checkCache)
          {
            if (serviceHolder == null)
            {
              LocationServiceFactory.LocationServiceHolder missingHolder =  new LocationServiceFactory.LocationServiceHolder(domain,hph);
              // AddIfAbsent decides which holder wins when two bootstraps race on one domain. A
              // non-null return means another holder already owns this domain.
              LocationServiceFactory.LocationServiceHolder previousHolder = locationServices.AddIfAbsent(domain, missingHolder);
              if (previousHolder == null)
              {
                serviceHolder = missingHolder;
              }
              else
              {
                ILocationService prevLs = previousHolder.getLastLocationServiceWrapper();
                string[] prevCatalogEndpoints = new string[0];
                if (prevLs != null)
                {
                  prevCatalogEndpoints = prevLs.getCatalogServerBootstraps();
                }

                // Another holder already owns this domain. It is joined only if its catalog
                // endpoints overlap this host list, or if it has no wrapper with endpoints yet.
                // Otherwise the same domain has been reached through unrelated endpoints, and that
                // is reported as an error.
                bool allowed = isSameDomain(missingHolder, prevCatalogEndpoints);

                if (allowed || prevCatalogEndpoints.Length == 0)
                {
                  serviceHolder = previousHolder;
                  // The wrapper is rebuilt on the existing holder's HostPortHolder, so every
                  // wrapper in one holder uses the same address list.
                  locationService = new LocationServiceWrapperXIO(previousHolder.getHostPortHolder(), clientSC, true, props);
                }
                else
                {
                  bsr.setException(new GridServerRuntimeException("The catalog server endpoints - " + string.Join(",", missingHolder.getHostPortHolder().HostPort) + " - mapped to the domain " + domain + ", is the same domain mapped to by different catalog server endpoints - " + string.Join(",", prevCatalogEndpoints)));
                  return bsr;
                }
              }
              // From here this host list maps straight to the chosen holder for later exact-match
              // lookups.
              hostPortsToServiceHolder.Put(hostList, serviceHolder);
            }
            // A wrapper that is already cached for this security context is replaced in the
            // holder. The replaced wrapper is still the one returned, so the caller gets the
            // earlier instance.
            replacedLS = serviceHolder.addLocationServiceWrapper(clientSC, locationService);
          }
        }

        if (Log.IsExitEnabled)
        {
          Log.Exit<string>("LocationServiceFactory.bootstrap {0}", domain);
        }
        bsr.setLocationService(replacedLS != null ? replacedLS : locationService);
      }
      catch (Exception e)
      {
        // Any failure after the domain check, including cache upkeep, reaches the caller as a
        // GridException.
        throw new GridException(e);
      }
      return bsr;
    }
    
    /// <summary>
    /// Check the new host and catalog endpoints to ensure they are the same domain
    /// </summary>
    private static bool isSameDomain(LocationServiceFactory.LocationServiceHolder newHolder, string[] catalogEndpoints)
    {
      bool allowed = false;
      string[] newHost = newHolder.getHostPortHolder().HostPort;
      bool isLocalWithOut = false;
      foreach (string s in newHost)
      {
        // These are plain substring checks for loopback forms. A name that only contains one of
        // these strings also counts as local.
        if (s.Contains("localhost") || s.Contains("127.0.0.1") || s.Contains("::1") || s.Contains("0:0:0:0:0:0:0:1"))
        {
          isLocalWithOut = true;
          break;
        }
      }

      catalogEndpoints = IBM.Ws.Caching.Utils.XioDotNetUtils.convertHostPortsToNumerics(catalogEndpoints);
      newHost = IBM.Ws.Caching.Utils.XioDotNetUtils.convertHostPortsToNumerics(newHost);

      // The first rule is that any shared normalised endpoint means the same domain.
      if (IBM.Ws.Caching.Utils.XioDotNetUtils.haveCommonElement(catalogEndpoints, newHost))
      {
        allowed = true;
      }
      else if (!allowed)
      {
        // The fallback applies only when the new list uses a loopback address. The previous
        // endpoints are then matched against this machine's own IP addresses, so "localhost:2809"
        // can match this host's real address.
        if (isLocalWithOut)
        {
          HashSet<string> h = HostPortHolder.getIps();
          foreach (string s in catalogEndpoints)
          {
            string prevHost = IBM.Ws.Caching.Utils.XioDotNetUtils.getHostPort(s)[0];
            if (h.Contains(prevHost))
            {
              allowed = true;
              break;
            }
          }
        }
      }

      return allowed;
    }

    /// <summary>
    /// Checks to see if this client is a remote client to the domain that is passed in. This
    /// method will be used internally in RemoteDCs for checking to see if the contacted server
    /// also needs to send messages to a target domain.
    /// <p/>
    /// Note: This method will only work for remote LocationServices, Partition Managers/Service can
    /// call it, but while not throw an exception, it will always return false (meaning the client
    /// is not connected as a remote client to the domain that was passed in).
    /// 
    /// </summary>
    public static ILocationService getRemoteLocationService(string domain)
    {
      // Lookup order is the cached remote holder's most recently added wrapper first, then the
      // local singleton for the local domain. If neither is found, an exception is thrown.
      ILocationService locationServiceWrapper =  null;
      LocationServiceFactory.LocationServiceHolder serviceholder = null;
      locationServices.TryGetValue(domain,out serviceholder);
      if (serviceholder != null)
      {
        locationServiceWrapper = serviceholder.getLastLocationServiceWrapper();
      }
      if (locationServiceWrapper == null)
      {
        if (localDomain != null && domain.Equals(localDomain))
        {
          // If we are calling getRemoteLocationService with our local domain, then
          // grab the local Location Service object.
          //
          locationServiceWrapper = singleton;
        }
      }

      // Not sure if we really need to do this. But it might be good to know that we
      // are asking for something we dont know about in someone elses programming language
      //
      if (locationServiceWrapper == null)
      {
        //we should never get here
        throw new GridException("The Location Service for domain " + domain + " has not yet been resolved.");
      }
      return locationServiceWrapper;
    }

    /// <summary>
    /// Removes the domain entry and every host-list alias pointing at that holder. A snapshot is
    /// taken with ToList, so entries can be removed while iterating.
    /// </summary>
    public static void removeLocationService(string domain)
    {
      LocationServiceFactory.LocationServiceHolder lsh = null;
      locationServices.TryGetValue(domain, out lsh);
      locationServices.Remove(domain);
      if (lsh != null && hostPortsToServiceHolder.ContainsValue(lsh))
      {
        IBM.Ws.Caching.Utils.SynchronizedHashTable<string, LocationServiceFactory.LocationServiceHolder> htMap = hostPortsToServiceHolder;
        foreach (KeyValuePair<string, LocationServiceFactory.LocationServiceHolder> entry in htMap.Where(value => value.Value.Equals(lsh)).ToList())
        {
          hostPortsToServiceHolder.Remove(entry.Key);
        }
      }
    }
    /// <summary>
    /// See the ObjectGrid code for their design for dealing with the com.objectgrid.link.enabled property.
    /// 
    /// Looks like support for non-link is mature for both sides of the client and the catalog nodes, but
    /// there might be some missing functionality from the ObjectGrid code referenced below.
    /// </summary>
    public static bool isXIOEnabled(String domainName)
    {
      return true;
    }

    /// <summary>
    /// Probes the servers in the given host list to determine the transport they use.
    /// </summary>
    public static DetermineTransport.ProbeInfo getTransport(string hostList, bool isClient, bool catalogServer,  ClientProperties prop)
    {
      if (Log.IsDebugEnabled)
      {
        Log.Debug("Pinging transport for " + hostList + " isClient " + isClient + " isCatalog " + catalogServer);
      }
      IBM.Ws.Caching.Utils.HostPortHolder hph = new IBM.Ws.Caching.Utils.HostPortHolder(hostList, prop.ShuffleBootstrapAddresses);
      return  DetermineTransport.retrieveProbeInfo(hph.HostPort, prop);
    }

    private static void validateTransport(string hostList, DetermineTransport.ProbeInfo probeInfo, ClientSecurityContext clientSC)
    {
      if (probeInfo == null)
      {
        // no ping info - can't make any inferences here.
        return;
      }
      // A server that answered without XIO but gave no connection error falls through to the
      // checks below.
      if (!probeInfo.IsXIO && probeInfo.ConnectionException != null)
      {
        object[] messageData = {hostList, "eXtremeIO", probeInfo.ConnectionException.Message};
        Log.Warn(new MessageKey("UNKNOWN_TRANSPORT_CWOBJ0202"), messageData);
        return;
      }

      if (Log.IsDebugEnabled)
      {
        Log.Debug("Determined remote server is XIO");
      }

      ClientSecurityConfiguration csc =  clientSC == null ? null : clientSC.getCsConfig();

      // if we succeeded, but didn't indicate our transport type, use the currently configured value. if we don't have a transport set, that means
      // we expect TCPIP
      if (probeInfo.TransportType == ConstantsInternal.TCPSSLREQUIRED)
      {
        if (Log.IsDebugEnabled)
        {
          Log.Debug("Determined remote server is using SSL-Required");
        }

        if (csc == null)
        {
          // remote server requires SSL, but this client isn't configured for security at all.
          //
          string sm = Messages.getMsg("CLIENT");
          throw new GridException(Messages.getMsg("CLIENT_SEC_CONFIG_ERROR_CWOBJ1325E", Messages.getMsg("CLIENT_NO_CONFIG", probeInfo.Host, probeInfo.Port, sm), sm));
        }
        else if (!csc.isSecurityEnabled())
        {
          // remote server requires SSL, but this client isn't configured for security.
          //
          string sm = Messages.getMsg("CLIENT");
          throw new GridException(Messages.getMsg("CLIENT_SEC_CONFIG_ERROR_CWOBJ1325E", Messages.getMsg("CLIENT_SECURITY_NOT_ENABLED", probeInfo.Host, probeInfo.Port, sm), sm));
        }
        else if (csc.getSSLConfiguration() == null)
        {
          // remote server requires SSL, but this client isn't configured with SSL
          //
          string sm = Messages.getMsg("CLIENT");
          throw new GridException(Messages.getMsg("CLIENT_SEC_CONFIG_ERROR_CWOBJ1325E",
                                                    Messages.getMsg("CLIENT_SSL_NOT_CONFIGURE", probeInfo.Host,
                                                                    probeInfo.Port, sm), sm));
        }
        if (csc.getTransportType() == SecurityConstants.TCP_IP)
        {
          // remote server requires SSL, but our security context is configured for TCP/IP
          //
          string sm = Messages.getMsg("CLIENT");
          throw new GridException(Messages.getMsg("CLIENT_SEC_CONFIG_ERROR_CWOBJ1325E",
                                                    Messages.getMsg("CLIENT_SSL_TCPIP_MISMATCH", probeInfo.Host,
                                                                    probeInfo.Port, sm), sm));
        }
      }
      else if
      (SecurityConstants.TCP_IP == probeInfo.TransportType)
      {
        if (Log.IsDebugEnabled)
        {
          Log.Debug("Determined remote server is using TCP/IP");
        }

        // TCP/IP server: this only fails when the client is fully set up for SSL and requires it.
        // A client without security passes.
        if (csc != null && csc.isSecurityEnabled() && csc.getSSLConfiguration() != null)
        {
          if (csc.getTransportType() == ConstantsInternal.TCPSSLREQUIRED)
          {
            // remote server doesn't want this SSL, but our security context is configured for SSL
            //
            string sm = Messages.getMsg("CLIENT");
            throw new GridException(Messages.getMsg("CLIENT_SEC_CONFIG_ERROR_CWOBJ1325E",
                                                      Messages.getMsg("CLIENT_TCPIP_SSL_MISMATCH", probeInfo.Host,
                                                                      probeInfo.Port, sm), sm));
          }
        }
      }
    }

    /// <summary>
    /// Return an instance of a ReadOnlyCatalogService suitable for the remote domain.
    /// 
    /// If the remote domain does not use the XIO transport then
    /// throw an InvalidOperationException.
    /// </summary>
    /// <param name="loc"> Location service wrapper for the remote domain.</param>
    /// <returns> Wrapper for the remote read-only catalog service.</returns>
    /// <exception cref="InvalidOperationException"></exception>
    public static ReadOnlyCatalogServiceWrapper getReadOnlyCatalogServiceWrapper(ILocationServiceWrapper loc)
    {
      // Only the XIO transport is supported. Any other type throws.
      if (loc.getTransportType() == XsTransportType.XIO)
      {
        return new ReadOnlyCatalogServiceWrapperXIO(loc);
      }
      throw new InvalidOperationException("XIO is not enabled.");
    }

    // This is used to force a null key into the wrapper cache
    internal sealed class LocationServiceHolder
    {
        private readonly string domainName;

        private readonly IBM.Ws.Caching.Utils.HostPortHolder hostPortHolder;

        private readonly LinkedHashMap<ClientSecurityContext, ILocationService> wrappers = new LinkedHashMap<ClientSecurityContext, ILocationService>();

        private volatile ILocationService lastAddedWrapper;

        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Grid", "LocationServiceHolder");

        /// <summary>
        /// A shared placeholder key, so a null security context still has its own cache slot.
        /// </summary>
        private static readonly ClientSecurityContext NULLKEY = new ClientSecurityContext();

        internal LocationServiceHolder(String dName, IBM.Ws.Caching.Utils.HostPortHolder hostPortHolder)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Creating LocationServiceHolder for: " + dName);
            }
            domainName = dName;
            this.hostPortHolder = hostPortHolder;
        }

        internal ILocationService getLocationServiceWrapper(ClientSecurityContext clientSC)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("getLocationServiceWrapper: " + clientSC);
            }
            ClientSecurityContext key = clientSC == null ? LocationServiceHolder.NULLKEY : clientSC;
            ILocationService lsw = null;
            // Returns null when no wrapper is cached for this context. A null context uses the
            // same slot as NULLKEY.
            if (wrappers.Contains(key))
            {
              lsw = wrappers[key];
            }
            return lsw;
        }

        internal ILocationService getLastLocationServiceWrapper()
        {
            return lastAddedWrapper;
        }

        internal ILocationService addLocationServiceWrapper(ClientSecurityContext clientSC, ILocationService lsw)
        {
            if (logger.IsDebugEnabled)
            {                
                logger.Debug("addLocationServiceWrapper: " + clientSC);
            }
            ILocationService lsossw = null;
            ClientSecurityContext key = clientSC == null ? LocationServiceHolder.NULLKEY : clientSC;
            // lastAddedWrapper only changes when a context is added for the first time. Replacing
            // a wrapper for an existing context leaves it pointing at the earlier one.
            if (wrappers.Contains(key))
            {
                lsossw = wrappers[key];
            }
            else
            {
                lock (this)
                {
                    lastAddedWrapper = lsw;
                }
            }
            wrappers[key] = lsw;
            return lsossw;
        }

        internal string getDomainName()
        {
            return domainName;
        }

        internal IBM.Ws.Caching.Utils.HostPortHolder getHostPortHolder()
        {
            return hostPortHolder;
        }
    }

    /// <summary>
    /// Carries either a location service or an exception that the caller is expected to check
    /// before using the service.
    /// </summary>
    internal class BootstrapResult
    {
      /// <summary>
      /// Default constructor
      /// </summary>
      internal BootstrapResult()
      {
      }
      /// <summary> the locService</summary>
      private ILocationService locService;
      /// <summary> the exception</summary>
      private Exception exception;

      internal void setLocationService(ILocationService locService)
      {
        this.locService = locService;
      }

      internal ILocationService getLocationService()
      {
        return locService;
      }

      internal void setException(Exception exception)
      {
        this.exception = exception;
      }

      internal Exception getException()
      {
        return exception;
      }
    }
  }// end class LocationServiceFactory

  internal class TransientException : ObjectGridXIOException
  {
    private bool completed = false;

    private Object minor;

    public TransientException(String message) : base(message)
    {
    }

    public Object getMinorCode()
    {
      return minor;
    }

    public void setMinorCode(Object val)
    {
      minor = val;
    }

    public bool isCompleted()
    {
      return completed;
    }

    public void setCompleted(bool val)
    {
      completed = val;
    }

    public TransientException(System.Exception pe)
      : base(pe)
    {
    }

    /// <summary>
    /// The init flag is not used. This constructor always sets a fixed message.
    /// </summary>
    public TransientException(bool init)
      : base("Exception Message:", false)
    {
    }
  }


}
