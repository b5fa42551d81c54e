using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Obtains values for asynchronous computations.
	/// </summary>
    internal interface Future : LocalActor
    {
		/// <summary>
		/// Waits up to a timeout for a value.
		/// </summary>
        bool Await(long timeout);

		/// <summary>
		/// Waits a indefinite time for a value.
		/// </summary>
		bool Await();

		/// <summary>
		/// Returns whether or not the processing has been completed.
		/// </summary>
		bool IsComplete();

		/// <summary>
		/// Returns the value resulting from the computation.
		/// </summary>
		MessageInfo Get();

        /// <summary>
        /// Waits up to a timeout for the value resulting from the computation.
        /// </summary>
        MessageInfo Get(long timeout);
    }
}
