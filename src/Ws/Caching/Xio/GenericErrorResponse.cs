using System;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// This class is used for the server to send a generic response back
	/// to the client.
	/// </summary>
	internal sealed class GenericErrorResponse : ResponseSystemEvent
	{
		/// <summary>
		/// Minor code for the failure type - transient
		/// </summary>
		public static readonly int TRANSIENT = 0;
		/// <summary>
		/// Minor code of the failure type - permanent
		/// </summary>
		public static readonly int PERMANENT = 1;

		/// <summary>
		/// Reference to the minor code value.
		/// </summary>
		private int ivMinorCode;

		/// <summary>
		///  Default Constructor
		/// </summary>
		public GenericErrorResponse()
		{
			// 911 marks a generic error response; getStringMessageType on the request side has no
			// name for it, so it would print as "911".
			messageType = SystemEventTypeCatalog.RESPONSE_NON_RECOVERABLE_ERROR;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="xid">xid involved in the operation that failed</param>
		/// <param name="t">the exception that caused the failure</param>
		/// <param name="minorCode">the minor code of the exception</param>
		public GenericErrorResponse(Xid xid, Exception t, int minorCode)
		{
			messageType = SystemEventTypeCatalog.RESPONSE_NON_RECOVERABLE_ERROR;
			// The base constructor runs first with defaults, so the Xid and exception are set
			// after construction.
			this.setXid(xid);
			this.setResultException(t);
			// Expected to be TRANSIENT (0) or PERMANENT (1); other values are stored without a
			// check.
			this.ivMinorCode = minorCode;
		}

		/// <summary>
		/// Returns the minor code that was sent with this response.
		/// </summary>
		/// <returns>the minor code sent with this response.</returns>
		public int getMinorCode()
		{
			return ivMinorCode;
		}
	}
}
