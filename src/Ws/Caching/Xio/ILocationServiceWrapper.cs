/*
 * Extends ILocationService with refreshing catalog bootstrap addresses, access to the placement
 * stub and the remote catalog service, updating host and port data, testing the catalog
 * connection, and reading the last bootstrap addresses.
 */
using System;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	internal interface ILocationServiceWrapper : ILocationService
	{
		void getCatalogBootstrapAddresses();
		bool getCatalogBootstrapAddresses(bool resetRemote);

		IPlacementService getPlacementServiceStub();

		IReadOnlyCatalogService getRemoteReadOnlyCatalogService();

		bool updateHostColonPort(String[] newData);

		bool testCatalogConnectionForRouteRetrieval();
		String[] getLastCatalogBootstrapAddresses();
	}
}
