using System;
using IBM.Ws.Caching.Logging;
using ClientInfo = IBM.Ws.Caching.Client.ClientInfo;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// This class wraps some of the LocationService, and Placement Service calls.
    /// This class makes sure that if the Placement Service has failed over, and is 
    /// using a different port, that the stub is updated before the call is requested.
    /// </summary>
    internal class PlacementServiceWrapper : IPlacementServiceWrapper
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Catalog", "PlacementServiceWrapper");

        // keep this around for reference purposes.
        [NonSerialized]
        private readonly ILocationService locationService;

        // track the current stub retrieved from the location service.
        [NonSerialized]
        private IPlacementService placementServiceStub;

        /// <summary>
        /// Return the location service for this wrapper
        /// </summary>
        public ILocationService getLocationService()
        {
            return this.locationService;
        }

        /// <summary>
        /// Construct a placement service wrapper for the given location service.
        /// </summary>
        /// <param name="locationService">location service for the grid</param>
        public PlacementServiceWrapper(ILocationService locationService)
        {
            this.locationService = locationService;
            // The location service must be an ILocationServiceWrapper or the cast throws; a
            // wrapper is never built around a null stub.
            IPlacementService placementServiceStub = ((ILocationServiceWrapper)locationService).getPlacementServiceStub();
            if (placementServiceStub == null)
            {
                throw new System.InvalidOperationException("The placement service stub from Location service is null.");
            }
            this.placementServiceStub = placementServiceStub;
        }

        /// <summary>
        /// Call after a failover so later calls go to the current stub; a null stub from the
        /// location service keeps the previous one rather than clearing it.
        /// </summary>
        public void resetPlacementServiceStub()
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("resetPlacementServiceStub");
            }

            IPlacementService placementServiceStub = ((ILocationServiceWrapper)locationService).getPlacementServiceStub();
            if (placementServiceStub != null)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug("resetPlacementServiceStub: switching placement service stub from: " +this.placementServiceStub + " to " + placementServiceStub);
                this.placementServiceStub = placementServiceStub;
            }
            else if (logger.IsDebugEnabled)
            {
                logger.Debug("resetPlacementServiceStub: unable to get placement service stub, no action");
            } 
            if (logger.IsExitEnabled)
            {
                logger.Exit("resetPlacementServiceStub");
            }
        }

        //
        // Implementation of Remotable
        //

        public bool _non_existent()
        {
            // Every remote call below delegates to whichever stub is current at call time, so a
            // reset takes effect on the next call.
            return placementServiceStub._non_existent();
        }

        public bool isEquivalent(Remotable remotable)
        {
            // Wrappers cannot be compared for equivalence; any caller that tries gets an
            // exception.
            throw new NotSupportedException("Comparing PlacementServiceWrappers is an invalid operation");
        }

        //
        // Implementation of IPlacementService
        //

        public string getDomainName()
        {
            return placementServiceStub.getDomainName();
        }

        public IMapSetRouteInfo getMapSetRouteInfo(string objectGridName, string mapSetName)
        {
            return placementServiceStub.getMapSetRouteInfo(objectGridName, mapSetName);
        }

        public IObjectGridRouteInfo getObjectGridRouteInfo(string objectGridName)
        {
            return placementServiceStub.getObjectGridRouteInfo(objectGridName);
        }

        public IMapSetRouteInfo checkEpochForMapSetRouteInfo(long epoch, string objectGridName, string mapSetName)
        {
            return placementServiceStub.checkEpochForMapSetRouteInfo(epoch, objectGridName, mapSetName);
        }

        public IObjectGridRouteInfo checkEpochForObjectGridRouteInfo(long epoch, string objectGridName)
        {
            return placementServiceStub.checkEpochForObjectGridRouteInfo(epoch, objectGridName);
        }

        public ObjectGridDeployment getOgDeploymentForClient(string ogName, ClientInfo clientInfo)
        {
            return placementServiceStub.getOgDeploymentForClient(ogName, clientInfo);
        }

    }
}
