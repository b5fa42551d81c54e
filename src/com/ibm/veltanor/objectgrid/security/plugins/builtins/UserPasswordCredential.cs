using System;

using IBM.VeltaNor.Caching.Security;

namespace com.ibm.veltanor.objectgrid.security.plugins.builtins
{
    /// <summary>
    /// This is the builtin UserPasswordCredential that carries the username and
    /// password.
    /// </summary>
    /// <see cref="UserPasswordCredentialGenerator" />
    /// 
    /// <seealso cref="IBM.VeltaNor.Caching.Security.ICredential" />
    /// <seealso cref="IBM.VeltaNor.Caching.Security.PasswordCredential" />
    public class UserPasswordCredential : IBM.VeltaNor.Caching.Security.ICredential
    {
        /// <summary>
        /// user name of this credential.
        /// </summary>
        private string ivUserName;
        /// <summary>
        /// password of this credential.
        /// </summary>
        private string ivPassword;

        /// 
        /// <summary>
        /// Constructs an instance using the userName, password.
        /// </summary>
        /// 
        /// <param name="userName">
        /// The user name </param>
        /// 
        /// <param name="password">
        /// The password data </param>
        /// 
        public UserPasswordCredential(string userName, string password)
        {
            // Both parts are required, so Equals and GetHashCode can call methods on the fields
            // without null checks.
            if (userName == null || password == null)
            {
                // An empty string passes this check; only null is refused.
                throw new System.ArgumentException("User name and password cannot be null.");
            }
            this.ivUserName = userName;
            this.ivPassword = password;
        }

        /// <summary>
        /// <seealso cref="ICredential.GetUserName() "/>
        /// </summary>
        public string GetUserName()
        {
            return ivUserName;
        }
        /// <summary>
        /// This sets the userName for this credential.
        /// </summary>
        /// <param name="userName">
        /// The user name to set </param>
        public void SetUserName(string userName)
        {
            if (userName == null)
            {
                throw new System.ArgumentException("User name cannot be null.");
            }
            this.ivUserName = userName;
        }

        /// <summary>
        /// This returns the password for this credential.
        /// </summary>
        /// <returns> the password </returns>
        public string GetPassword()
        {
            return ivPassword;
        }
        /// <summary>
        /// This sets the password for this credential.
        /// </summary>
        /// <param name="password">
        /// The password of this credential to set </param>
        public void SetPassword(string password)
        {
            if (password == null)
            {
                throw new System.ArgumentException("Password cannot be null.");
            }
            this.ivPassword = password;
        }

        /// <summary>
        /// <seealso cref="ICredential.Equals(ICredential) "/>
        /// </summary>
        public bool Equals(ICredential credential)
        {
            // A reference match returns true at once, which also covers a credential compared with
            // itself.
            if (this == credential)
            {
                return true;
            }

            // Only another UserPasswordCredential can match, and both the user name and the
            // password must be equal, compared ordinally and case-sensitively.
            if (credential is UserPasswordCredential)
            {
                UserPasswordCredential cred = (UserPasswordCredential)credential;
                return (cred.ivPassword.Equals(ivPassword) && cred.ivUserName.Equals(ivUserName));
            }
            return false;
        }

        /// <summary>
        /// <seealso cref="object.GetHashCode() "/>
        /// </summary>
        public override int GetHashCode()
        {
            // The sum keeps equal credentials at equal hashes, since Equals compares the same two
            // fields; unchecked addition wraps on overflow rather than throwing.
            int h = ivUserName.GetHashCode() + ivPassword.GetHashCode();
            return h;
        }

        /// <summary>
        /// <seealso cref="object.ToString() "/>
        /// </summary>
        public override string ToString()
        {
            // The password is masked with a fixed "xxxxxx" so the string can be logged without
            // revealing it or its length.
            return typeof(UserPasswordCredential).FullName + "[" + ivUserName + ",xxxxxx]";
        }
    }
}
