/*
 * Declares a Remotable placement service for a domain that returns route info for a whole
 * ObjectGrid or for one map set, and the deployment for a given client. The checkEpoch variants
 * take a known epoch along with the names; IReadOnlyCatalogService declares matching grid-level
 * lookups.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Serializer;
using ClientInfo = IBM.Ws.Caching.Client.ClientInfo;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Handles configuration of the ObjectGrids.
	/// </summary>
    internal interface IPlacementService : Remotable
    {
        string getDomainName();

        IMapSetRouteInfo getMapSetRouteInfo(string objectGridName, string mapSetName);

        IObjectGridRouteInfo getObjectGridRouteInfo(string objectGridName);

        IMapSetRouteInfo checkEpochForMapSetRouteInfo(long epoch, string objectGridName,
            string mapSetName);

        IObjectGridRouteInfo checkEpochForObjectGridRouteInfo(long epoch,
            string objectGridName);

        ObjectGridDeployment getOgDeploymentForClient(string ogName,
            ClientInfo clientInfo);
    }
}
