using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Defines the operations of SerializedEntry that are intended for use by internal resources only.
	/// </summary>
	internal interface SerializedEntryExtensions : SerializedEntry
	{
		/// <summary>
		/// Returns a pooled stream, distinct from getInputStream.
		/// </summary>
		XsDataInputStream getPooledInputStream();

		/// <summary>
		/// Exposes the backing array directly, so writing to it changes the entry.
		/// </summary>
		byte[] getDirectUnsafeArray();

		/// <summary>
		/// Reports whether the buffer lives on the heap.
		/// </summary>
		bool isHeap();

		XsByteBuffer getXsBuffer();
	}
}
