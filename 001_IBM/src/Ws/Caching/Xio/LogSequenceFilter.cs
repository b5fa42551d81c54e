using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Decides which log elements are kept; returns true to accept one.
	/// </summary>
	internal interface LogSequenceFilter
	{
		bool accept(LogElement logElement);
	}
}
