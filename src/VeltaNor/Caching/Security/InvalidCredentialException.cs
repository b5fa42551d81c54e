using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Security
{
    /// <summary>
    /// This exception is thrown when the credential is incorrect or the identification is not accepted.  This
    /// is similar to the login exception but allows us to use the secure authenticator by logging in at the
    /// transport.
    /// </summary>
    public class InvalidCredentialException : GridSecurityException
    {
        /// <summary>
        /// Sits under GridSecurityException, outside the GridException hierarchy, so it must be
        /// caught as itself or as GridSecurityException.
        /// </summary>
        public InvalidCredentialException()
        {
        }

        public InvalidCredentialException(string message) : base(message)
        {
        }

        public InvalidCredentialException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:  
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// Goes through GridSecurityException(Exception), which gives an empty message rather than
        /// the default text.
        /// </summary>
        public InvalidCredentialException(Exception cause) : base(cause)
        {
        }
    }
}
