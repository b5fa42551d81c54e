using System;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Provides an implementation that allows external keys to be created from inbound client data.
	/// </summary>
	internal interface KeyConversion
	{
		/// <summary>
		/// Generates a key out of the inbound data conversion context, and the key object that arrived.
		/// </summary>
		Object getInternalKey(DataObjectContext ctx, Object keyIn);

		/// <summary>
		/// Drops whatever state the conversion holds.
		/// </summary>
		void clear();
	}
}
