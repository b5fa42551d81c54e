using System;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Provides the ability to customize exceptions that flow across XIO.
	/// </summary>
	internal interface ExceptionMessageAugmentation
	{
		/// <summary>
		/// Operates on the given exception message before it is sent over XIO.
		/// </summary>
		void augment(ExceptionMessage.Builder eBldr, Exception e);
	}
}
