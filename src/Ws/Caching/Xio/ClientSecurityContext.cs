/*
 * Holds a client's security settings and its serialized credential, and carries them across a
 * connection. The constructor fills it from client properties. It decides whether a credential is
 * needed, then builds and serializes one, and reads the authentication types from a configuration
 * built from the same properties. sendContext and receiveContext write and read the same fixed
 * sequence of fields, so the two must change together. The credential object, its serialized
 * descriptor and the configuration never go on the wire; a receiving side gets only the flags, the
 * credential bytes and the SSO token. cloneWithNoCred and clear produce or leave a context without
 * credential material.
 */
using System;
using System.Text;
using IBM.Ws.Caching;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Security;
using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
    class ClientSecurityContext : SecurityContext, ClientContextHandler
    {
        private static readonly ClientLogger logger = 
		ClientLogger.GetClientLogger(
			"Client.Xio", 
			"ClientSecurityContext");

        /// <summary>
        /// NonSerialized keeps these fields out of .NET runtime serialization; on a connection
        /// their values travel only through sendContext and receiveContext.
        /// </summary>
        [NonSerialized]
        private ClientSecurityConfiguration ivCsConfig;
        [NonSerialized]
        private int ivCredentialAuthenType;
        [NonSerialized]
        private int ivCcAuthenType;
        [NonSerialized]
        private bool ivSecurityEnabled;
        [NonSerialized]
        private bool ivSSOEnabled;
        [NonSerialized]
        private byte[] ivCredential;
        [NonSerialized]
        private byte[] ivCredentialMetadata;
        [NonSerialized]
        private byte[] ivSSOToken;
        [NonSerialized]
        VeltaNor.Caching.Security.ICredential ivCredentialObj;

        public ClientSecurityContext()
        {
        }

        public ClientSecurityContext(IBM.Ws.Caching.Properties.ClientProperties clientProperties)
        {
            // The security flag comes straight from the properties, while the two authentication
            // types come from the configuration built below.
            ivSecurityEnabled = clientProperties.IsSecurityEnabled;

            // A credential is built only when setCredentialObj decides one is needed; otherwise
            // the credential bytes, its descriptor and the credential object stay null.
            if (setCredentialObj(clientProperties))
            {
                IBM.Ws.Caching.Security.ClientCredential cc = new IBM.Ws.Caching.Security.ClientCredential();
                Object userValue = cc.ClientUserPassword(clientProperties);
                // The cast throws InvalidCastException if the generated user value is not a
                // credential object.
                ivCredentialObj = (IBM.VeltaNor.Caching.Security.ICredential)userValue;

                StandaloneXDFSerializer ser = SerializerFactory.createStandaloneXDFSerializer();
                // One serialization pass yields both the payload bytes and the descriptor that
                // describes them; they are kept in separate fields and only the bytes are ever
                // sent.
                XDFSerializedValue metadata = ser.serializeAndGetMetadata(ivCredentialObj);

                ivCredential = metadata.getSerializedBytes();
                ivCredentialMetadata = metadata.getSerializedDescriptor();
            }
            ivCsConfig = new ClientSecurityConfigurationImpl(clientProperties);

            ivCredentialAuthenType = ivCsConfig.getCredentialAuthenticationType();
            ivCcAuthenType = ivCsConfig.getClientCertificateAuthentication();
        }

        /// <summary>
        /// Maps the configured credential-authentication setting to whether a credential must be
        /// built. Required gives true and never gives false. Supported gives true only when both a
        /// generator assembly and a generator class are named, and any other value gives false. For
        /// example, supported with a class but a null assembly yields false.
        /// </summary>
        private bool setCredentialObj(IBM.Ws.Caching.Properties.ClientProperties props)
        {
            
            bool setCredObj = false;

            switch (props.CredentialAuthentication)
            {
                case SecurityConstants.CREDENTIAL_AUTHENTICATION_REQUIRED:
                    setCredObj = true; 
                    break;
                case SecurityConstants.CREDENTIAL_AUTHENTICATION_NEVER:
                    setCredObj = false;
                    break;
                case SecurityConstants.CREDENTIAL_AUTHENTICATION_SUPPORTED: 
                    if(props.CredentialGeneratorAssembly == null || props.CredentialGeneratorClass == null ) 
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("No assembly or class found for credentials");
                        }
                        setCredObj = false;
                    }
                    else 
                    {
                        setCredObj = true;
                    }
                    break;
                default:
                    setCredObj = false;
                    break;
            }
            if (logger.IsDebugEnabled)
            {
                logger.Debug("setCredentialObj: type={0}, {1}", props.CredentialAuthentication, setCredObj);
            }
            return setCredObj;
        }

        public byte[] getCredentialSerializedDescriptor()
        {
            return ivCredentialMetadata;
        }

        public void setCredentialSerializedDescriptor(byte[] descriptor)
        {
            ivCredentialMetadata = descriptor;
        }

        public byte[] getCredential()
        {
            return ivCredential;
        }

        public void setCredential(byte[] credential)
        {
            ivCredential = credential;
        }

        internal ClientSecurityConfiguration getCsConfig()
        {
            return ivCsConfig;
        }

        /// <summary>
        /// Besides storing the configuration, this re-derives all four flags from it and overwrites
        /// earlier values; it is the only path other than setIsSSOEnabled and receiveContext that
        /// sets the SSO flag. A null configuration is stored but leaves the flags as they were.
        /// </summary>
        internal void setCsConfig(ClientSecurityConfiguration csConfig)
        {
            ivCsConfig = csConfig;
            if (csConfig != null)
            {
                ivSecurityEnabled = csConfig.isSecurityEnabled();
                ivCredentialAuthenType = csConfig.getCredentialAuthenticationType();
                ivCcAuthenType = csConfig.getClientCertificateAuthentication();
                ivSSOEnabled = csConfig.isSingleSignOnEnabled();
            }
        }

        public byte[] getSSOToken()
        {
            return ivSSOToken;
        }

        public void setSSOToken(byte[] ssoToken)
        {
            ivSSOToken = ssoToken;
        }

        public int getCcAuthenType()
        {
            return ivCcAuthenType;
        }

        public int getCredentialAuthenType()
        {
            return ivCredentialAuthenType;
        }

        public bool isSecurityEnabled()
        {
            return ivSecurityEnabled;
        }

        public bool isSSOEnabled()
        {
            return ivSSOEnabled;
        }

        /// <summary>
        /// Writes, in order: the credential and client certificate authentication types as ints,
        /// the security and SSO flags as booleans, then the credential and the SSO token each as an
        /// int length followed by that many bytes. A null array is written as length 0 with no
        /// bytes, while a three-byte credential appears as 3 followed by its three bytes.
        /// </summary>
        public void sendContext(XsDataOutputStream output)
        {
            output.writeInt(ivCredentialAuthenType);
            output.writeInt(ivCcAuthenType);

            output.writeBoolean(ivSecurityEnabled);
            output.writeBoolean(ivSSOEnabled);
            if (ivCredential == null)
            {
                output.writeInt(0);
            }
            else
            {
                output.writeInt(ivCredential.Length);
                output.writeBytes(ivCredential, 0, ivCredential.Length);
            }

            if (ivSSOToken == null)
            {
                output.writeInt(0);
            }
            else
            {
                output.writeInt(ivSSOToken.Length);
                output.writeBytes(ivSSOToken, 0, ivSSOToken.Length);
            }
        }

        /// <summary>
        /// Reads exactly the sequence sendContext writes. A length of 0 becomes null, so an empty
        /// array sent by the other side arrives as null rather than as an empty array.
        /// </summary>
        public void receiveContext(XsDataInputStream input)
        {
            ivCredentialAuthenType = input.readInt();
            ivCcAuthenType = input.readInt();
            ivSecurityEnabled = input.readBoolean();
            ivSSOEnabled = input.readBoolean();

            int len = input.readInt();
            if (len == 0)
            {
                ivCredential = null;
            }
            else
            {
                ivCredential = readBytes(input, len);
            }

            int ssoLen = input.readInt();
            if (ssoLen == 0)
            {
                ivSSOToken = null;
            }
            else
            {
                ivSSOToken = readBytes(input, ssoLen);
            }
        }

        /// <summary>
        /// Rejects a negative length, then gathers the bytes in pieces of at most 8192. For a
        /// length of 20000 the pieces are 8192, 8192 and 3616; the last piece is reallocated to the
        /// smaller size so exactly the stated number of bytes is requested from the stream.
        /// </summary>
        private static byte[] readBytes(XsDataInputStream input, int len)
        {
            if (len < 0)
            {
                throw new System.IO.InvalidDataException("Invalid length: " + len);
            }
            // read in pieces so that buffer growth follows the data actually received
            using (System.IO.MemoryStream collected = new System.IO.MemoryStream())
            {
                byte[] piece = new byte[Math.Min(len, 8192)];
                int remaining = len;
                while (remaining > 0)
                {
                    if (remaining < piece.Length)
                    {
                        piece = new byte[remaining];
                    }
                    input.readFully(piece);
                    collected.Write(piece, 0, piece.Length);
                    remaining -= piece.Length;
                }
                return collected.ToArray();
            }
        }

        /// <summary>
        /// The copy shares the same configuration object and takes its flags from it through
        /// setCsConfig; the credential, descriptor, SSO token and credential object are left null.
        /// With a null configuration the copy keeps default flags of false and 0.
        /// </summary>
        public ClientSecurityContext cloneWithNoCred()
        {
            ClientSecurityContext cloneContext = new ClientSecurityContext();
            cloneContext.setCsConfig(getCsConfig());

            return cloneContext;
        }

        /// <summary>
        /// Drops the credential bytes, SSO token and credential object, but keeps the descriptor,
        /// the configuration and all flags.
        /// </summary>
        public void clear()
        {
            this.ivCredential = null;
            this.ivSSOToken = null;
            this.ivCredentialObj = null;
        }

        public IBM.VeltaNor.Caching.Security.ICredential getCredentialObj()
        {
            return this.ivCredentialObj;
        }

        public void setCredentialObj(VeltaNor.Caching.Security.ICredential ivCredentialObj)
        {
            this.ivCredentialObj = ivCredentialObj;
        }

        public void setIsSecurityEnabled(bool isSecurityenabled)
        {
            this.ivSecurityEnabled = isSecurityenabled;
        }

        public void setIsSSOEnabled(bool isSSOEnabled)
        {
            this.ivSSOEnabled = isSSOEnabled;
        }

        public void setIvCredentialAuthenType(int type)
        {
            this.ivCredentialAuthenType = type;
        }

        public void setIvCcAuthenType(int type)
        {
            this.ivCcAuthenType = type;
        }


        /// <summary>
        /// Equality covers the configuration, the four flags, the credential, the SSO token and the
        /// inherited transport type; the descriptor and the credential object take no part in it.
        /// </summary>
        public override bool Equals(Object o)
        {
            if (this == o)
            {
                return true;
            }

            if (o == null)
            {
                return false;
            }

            ClientSecurityContext that = o as ClientSecurityContext;
            if (that != null)
            {
                return (
                        (ivCsConfig == null ? that.ivCsConfig == null : ivCsConfig.Equals(that.ivCsConfig))
                        && this.ivCredentialAuthenType == that.ivCredentialAuthenType
                        && this.ivCcAuthenType == that.ivCcAuthenType
                        && this.ivSecurityEnabled == that.ivSecurityEnabled
                        && this.ivSSOEnabled == that.ivSSOEnabled
                        && (ivCredential == null ? that.ivCredential == null : ivCredential.Equals(that.ivCredential))
                        && (ivSSOToken == null ? that.ivSSOToken == null : ivSSOToken.Equals(that.ivSSOToken))
                        && this.transportType.Equals(that.transportType)
                        );
            }

            return false;
        }

        public override String ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(base.ToString());
            builder.Append("[");
            builder.Append(ivCsConfig);
            builder.Append(", " + ivCredentialAuthenType);
            builder.Append(", " + ivCcAuthenType);
            builder.Append(", securityEnabled=" + ivSecurityEnabled);
            if (ivCredential == null)
            {
                builder.Append(", credential=null");
            }
            else
            {
                builder.Append(", credential=" + ivCredential);
            }
            if (ivCredentialMetadata == null)
            {
                builder.Append(", descriptor=null");
            }
            else
            {
                builder.Append(", descriptor=" + ivCredentialMetadata);
            }
            builder.Append(", ssoEnabled=" + ivSSOEnabled);
            if (ivSSOToken == null)
            {
                builder.Append(", ssoToken=null");
            }
            else
            {
                builder.Append(", ssoToken=" + ivSSOToken);
            }
            builder.Append(", " + transportType);
            builder.Append("]");
            return builder.ToString();
        }

        /// <summary>
        /// Sums hashes of exactly the fields Equals compares, counting each flag as 1 or 0 and a
        /// null array or configuration as 0.
        /// </summary>
        public override int GetHashCode()
    {
        int hashCode = (ivCsConfig == null ? 0 : ivCsConfig.GetHashCode())
                         + ivCredentialAuthenType
                         + ivCcAuthenType
                         + (ivSecurityEnabled == true ? 1 : 0)
                         + (ivSSOEnabled == true ? 1 : 0)
                         + (ivCredential == null ? 0 : ivCredential.GetHashCode())
                         + (ivSSOToken == null ? 0 : ivSSOToken.GetHashCode())
                         + transportType;
        return hashCode;
    }

    }
}
