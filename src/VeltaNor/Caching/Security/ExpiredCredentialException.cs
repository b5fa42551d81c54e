using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Security
{
	/// <summary>
	/// This exception is thrown every time the credential is outside the valid time interval for either
	/// the OG or a backend org authenticator
	/// </summary>
	public class ExpiredCredentialException : GridSecurityException
	{
		private const long serialVersionUID = -7602149885988047878L;

		public ExpiredCredentialException()
		{
		}

		public ExpiredCredentialException(string message) : base(message)
		{
		}

		public ExpiredCredentialException(string message, Exception cause) : base(message, cause)
		{
			//The following are the supported foundation Exception constructors:  
			//1)	Exception()
			//2)	Exception(String)
			//3)	Exception(String, Exception)
		}

		/// <summary>
		/// Through GridSecurityException(Exception) the message is empty. Like the other security
		/// types, it is not received by a GridException catch.
		/// </summary>
		public ExpiredCredentialException(Exception cause) : base(cause)
		{
		}
	}
}
