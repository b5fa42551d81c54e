using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Security
{
	/// <summary>
	/// This exception can occur while trying to acquire a map, while performing a transaction, or any time the XSM is used.
	/// </summary>
	public class GridSecurityException : Exception
	{
		private const long serialVersionUID = -4192339802072275386L;

		/// <summary>
		/// Derives from Exception, not GridException, so a GridException catch does not receive
		/// security failures.
		/// </summary>
		public GridSecurityException()
		{
		}

		public GridSecurityException(string message) : base(message)
		{
		}

		public GridSecurityException(string message, Exception cause) : base(message, cause)
		{
			//The following are the supported foundation Exception constructors:  
			//1)	Exception()
			//2)	Exception(String)
			//3)	Exception(String, Exception)
		}

		/// <summary>
		/// Passes an empty message rather than null, unlike GridException(Exception).
		/// </summary>
		public GridSecurityException(Exception cause) : base(string.Empty, cause)
		{
		}
	}
}
