/*
 * Declares a domain lookup point: its identifier, version and transport type, the placement and
 * read-only catalog services, the catalog server bootstrap strings, and a same-domain check.
 */
using System;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	internal interface ILocationService
	{
		String getDomainIdentifier();
		IPlacementService getPlacementService();
		
		IReadOnlyCatalogService getReadOnlyCatalogService();

		String[] getCatalogServerBootstraps();

        string getVersion();

		XsTransportType getTransportType();

        bool checkIfAllSameDomain();
    }
}
