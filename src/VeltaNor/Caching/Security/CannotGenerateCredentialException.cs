using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Security
{
    /// <summary>
    /// This exception is thrown when the CredentialGenerator fails to generate a valid Credential.
    /// This is similar to the login exception, but allows us to use the secure authenticator interface
    /// and login at the transport.
    /// </summary>
    public class CannotGenerateCredentialException : GridSecurityException
    {
        private const long serialVersionUID = -7602149885988047878L;

        /// <summary>
        /// This is a GridSecurityException, so it also falls outside GridException catches.
        /// ExpiredCredentialException and InvalidCredentialException are its siblings, not its
        /// subtypes.
        /// </summary>
        public CannotGenerateCredentialException()
        {
        }

        public CannotGenerateCredentialException(string message) : base(message)
        {
        }

        public CannotGenerateCredentialException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:  
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// Calls the two-argument base with an empty message, which matches
        /// GridSecurityException(Exception).
        /// </summary>
        public CannotGenerateCredentialException(Exception cause) : base(string.Empty, cause)
        {
        }
    }
}
