/*
 * Declares read-only catalog lookups: a client's ObjectGridDeployment, grid route info either
 * directly or checked against an epoch, and the version string.
 */
using System;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;
using ClientInfo = IBM.Ws.Caching.Client.ClientInfo;

namespace IBM.Ws.Caching.Xio
{
	internal interface IReadOnlyCatalogService
	{
		ObjectGridDeployment getOgDeploymentForClient(String ogName,
				ClientInfo clientInfo);

		IObjectGridRouteInfo getObjectGridRouteInfo(String objectGridName);

        IObjectGridRouteInfo checkEpochForObjectGridRouteInfo(long epoch, String objectGridName);

        String getVersion();
    }
}
