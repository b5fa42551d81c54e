using System;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using IBM.VeltaNor.Caching.Security;
using com.ibm.veltanor.objectgrid.security.plugins.builtins;

namespace IBM.VeltaNor.Caching.Security
{
    /// <summary>
    /// This is the credential generator for generating UserPasswordCredential.
    /// </summary>
    /// <seealso cref="IBM.VeltaNor.Caching.Security.UserPasswordCredentialGenerator"/>
    /// <seealso cref="IBM.VeltaNor.Caching.Security.PasswordCredentialGenerator "/>
    /// <seealso cref="ICredentialGenerator "/>
    /// <seealso cref="ICredential "/>
    /// <seealso cref="UserPasswordCredential " />
    public class UserPasswordCredentialGenerator : ICredentialGenerator
    {
        /// <summary>
        /// user name.
        /// </summary>
        private string ivUser;

        /// <summary>
        /// password.
        /// </summary>
        private string ivPwd;

        /// <summary>
        /// Create a credential generator/
        /// </summary>
        public UserPasswordCredentialGenerator()
        {
            ivUser = null;
            ivPwd = null;
        }

        /// <summary>
        /// Create a credential generator
        /// </summary>
        public UserPasswordCredentialGenerator(string user = null, string pwd = null)
        {
            ivUser = user;
            ivPwd = pwd;
        }

        /// <summary>
        /// The credential to be generated.
        /// </summary>
        /// <returns>
        /// the credential.
        /// </returns>
        /// <exception cref="AuthenticationException "> </exception>
        private ICredential _getCredential()
        {
            try
            {
                // A generator with no user name or password set fails here, because the credential
                // constructor refuses null values.
                return new UserPasswordCredential(ivUser, ivPwd);
            }
            catch (Exception ce)
            {
                // Any construction failure reaches the caller as an AuthenticationException
                // carrying the original exception text, so callers need to catch only one type.
                throw new AuthenticationException(ce.ToString());
            }
        }

        /// <summary>
        /// This gets the password.  This method should only be called by the Credential Generator
        /// Security Plugin.
        /// </summary>
        /// <returns> the password.
        ///  </returns>
        public string getPassword()
        {
            return ivPwd;
        }

        /// <summary>
        /// This gets the user name.  This method should only be called by the Credential Generator
        /// Security Plugin.
        /// </summary>
        /// <returns> the user name.
        /// </returns>
        public string getUserName()
        {
            return ivUser;
        }

        /// <summary>
        /// <seealso cref="ICredentialGenerator.Properties "/>
        /// </summary>
        public string Properties
        {
            // The property can only be written; the parsed values are read back through
            // getUserName and getPassword.
            set
            {
                _setProperties(value);
            }
        }

        /// <summary>
        /// This sets the properties used to generate hte UserPasswordCredential.
        /// <p>
        /// The properties should consist of the user name and password separated by a 
        /// space.
        /// </p>
        /// 
        /// <pre>
        /// &lt;userName&gt;&lt;space&gt;&lt;password&gt;
        /// 
        /// Example:
        /// root mypass
        /// </pre>
        /// 
        /// 
        /// </summary>
        /// <param name="properties">
        /// The properties. </param>
        /// <exception cref="ArgumentException">
        /// If the properties are invalid. </exception>
        private void _setProperties(string properties)
        {
            char[] separator = { ' ' };
            // Splitting on a single space keeps empty entries, so "root  mypass" with two spaces
            // gives three parts and is rejected, and a leading or trailing space gives an empty
            // part. A null setting string throws from Split before the count check.
            string[] props = properties.Split(separator);
            // Exactly one space is allowed, so a password that contains a space cannot be set
            // through this string.
            if (props.Length != 2)
            {
                throw new System.ArgumentException("The properties should have a user name and password" + " and separated by a space.");
            }

            // An empty user name or password, such as from "root " or " mypass", passes the check
            // and is stored.
            ivUser = props[0];
            ivPwd = props[1];
        }

        /// <summary>
        /// Determine if this instance is the same as the argument.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }

            if (obj != null && obj is UserPasswordCredentialGenerator)
            {
                UserPasswordCredentialGenerator gen = (UserPasswordCredentialGenerator)obj;
                bool userEq = false;
                bool pwdEq = false;
                // Null values are handled first so that the final comparison below only calls
                // Equals on fields known to be non-null.
                if (ivUser == null)
                {
                    if (gen.ivUser == null)
                    {
                        userEq = true;
                    }
                    else
                    {
                        // A null on this side equal to a non-null on the other side is a mismatch,
                        // so no further comparison is needed.
                        return false;
                    }
                }

                if (ivPwd == null)
                {
                    if (gen.ivPwd == null)
                    {
                        pwdEq = true;
                    }
                    else
                    {
                        return false;
                    }
                }

                // When a flag is false this side's field is non-null, and Equals on it returns
                // false if the other side holds null.
                return ((userEq || ivUser.Equals(gen.ivUser)) && (pwdEq || ivPwd.Equals(gen.ivPwd)));
            }
            return false;
        }
        
        /// <summary>
        /// <seealso cref="object.GetHashCode() "/>
        /// </summary>
        public override int GetHashCode()
        {
            // Null fields count as 0, so generators that Equals treats as the same, including two
            // with neither value set, always hash alike.
            return (ivUser == null ? 0 : ivUser.GetHashCode()) + (ivPwd == null ? 0 : ivPwd.GetHashCode());
        }
        /// <summary>
        /// <seealso cref="ICredentialGenerator.Credential "/>
        /// </summary>
        public ICredential Credential
        {
            get
            {
                // Every read builds a new credential from the current values, so a later
                // Properties assignment affects only credentials obtained afterwards.
                return _getCredential();
            }
        }
    }
}
