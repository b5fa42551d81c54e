/*
 * Declares an object that exposes a DataObjectContext and accepts one through applyContext.
 */
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	internal interface DataObjectContextAware
	{
		DataObjectContext getContext();
		void applyContext(DataObjectContext ctx);
	}
}
