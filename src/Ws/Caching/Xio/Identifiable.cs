using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Represents an object that can be uniquely identified over XIO.
	/// </summary>
	internal interface Identifiable
	{
        /// <summary>
        /// Returns the XIORef that identifies this object over XIO.
        /// </summary>
        XIORef GetID();
    }
}
