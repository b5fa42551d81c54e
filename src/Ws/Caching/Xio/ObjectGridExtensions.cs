using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Adds internal session access and serialization domain lookup to a grid.
	/// </summary>
	internal interface ObjectGridExtensions : ObjectGrid
	{
		/// <summary>
		/// Creates a session without doing authenticiation
		/// 
		/// This method does not go to the responsibility of checking security credentials.
		/// 
		/// This method is useful for internal maps/grids that do not need to support security
		/// credential generation. Users SERVER protocol outbound
        /// </summary>
        Session getInternalSession();

        // Retrieves the domain information for the grid
        SerializationDomainInfo getDomainForOwner(short owner);
    }
}
