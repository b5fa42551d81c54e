using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching
{
	/// <summary>
	/// This exception is thrown when a client application attempts to invoke ObjectGrid.session(boolean reentrant,
	/// Subject subject) before a previous Session instance was closed.
	/// </summary>
	public class NotReentrantException : GridException
	{
		private const long serialVersionUID = -2056808551241984518L;

		public NotReentrantException()
		{
		}

		public NotReentrantException(string message) : base(message)
		{
		}

		public NotReentrantException(string message, Exception cause) : base(message, cause)
		{
		}

		/// <summary>
		/// Null message via GridException(Exception), so Message falls back to the default text.
		/// InnerException holds the cause.
		/// </summary>
		public NotReentrantException(Exception cause) : base(cause)
		{
		}
	}
}
