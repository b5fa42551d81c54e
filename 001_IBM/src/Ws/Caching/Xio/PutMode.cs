using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// INSERTUPDATE and UPSERT are the two put behaviours selectable on an ObjectMap.
	/// </summary>
	internal enum PutMode
	{
		INSERTUPDATE, UPSERT
	}
}
