/*
 * Extends IPlacementService with access to its ILocationService and a reset of the placement
 * service stub.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	internal interface IPlacementServiceWrapper : IPlacementService
	{
		ILocationService getLocationService();
		
		void resetPlacementServiceStub();
	}
}
