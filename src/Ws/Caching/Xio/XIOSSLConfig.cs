/*
 * Holds the SSL settings for a client connection as a ClientProperties object and reads each
 * setting from it. Equality and hashing combine six properties: protocol, key store, store
 * location, public key file, friendly name and subject. Two instances built separately therefore
 * compare equal when those settings match.
 */
using System;
using System.Text;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

using IBM.Ws.Caching.Properties;
using IBM.Ws.Caching.Security;

namespace IBM.Ws.Caching.Xio
{
    internal class XIOSSLConfig
    {
        private ClientProperties props;

        /// <summary>
        /// Only the protocol is copied from config; every other property keeps the value a new
        /// ClientProperties gives it.
        /// </summary>
        internal XIOSSLConfig(SSLConfiguration config)
        {
            props = new ClientProperties();
            props.SetSslProtocol(config.getProtocol());
        }

        /// <summary>
        /// The properties object is held, not copied, so later changes to it show through the
        /// getters and through GetHashCode.
        /// </summary>
        internal XIOSSLConfig(ClientProperties properties)
        {
            props = properties;
        }

        internal ClientProperties getProperties()
        {
            return props;
        }

        internal SslProtocols getProtocol()
        {
            return props.Protocol;
        }

        internal string getPublicKeyFile()
        {
            return props.PublicKeyFile;
        }

        internal string getCertificateStore()
        {
            return props.ClientCertificateKeyStore;
        }

        internal StoreLocation getCertificateStoreLocation()
        {
            return props.ClientCertificateKeyStoreLocation;
        }

        internal string getCertificateFriendlyName()
        {
            return props.ClientCertificateFriendlyName;
        }

        internal string getCertificateSubject()
        {
            return props.ClientCertificateSubject;
        }

        public override bool Equals(object o)
        {

            if (this == o) return true;

            if (o == null || !(o is XIOSSLConfig)) return false;

            XIOSSLConfig that = (XIOSSLConfig)o;

            // Two configs are equal when their hash codes match, so equality covers the same six
            // properties that GetHashCode reads.
            return this.GetHashCode() == that.GetHashCode();
        }

        public override int GetHashCode()
        {
            // A null public key file, friendly name or subject adds 11 in place of a string hash;
            // for example, with all three null, each of the last three steps computes hash * 17 +
            // 11. Overflow wraps in the default unchecked context.
            int hash = 37;

            hash = hash * 17 + getProtocol().GetHashCode();
            hash = hash * 17 + getCertificateStore().GetHashCode();
            hash = hash * 17 + getCertificateStoreLocation().GetHashCode();

            String str = getPublicKeyFile();
            hash = hash * 17 + (str == null ? 11 : str.GetHashCode());

            str = getCertificateFriendlyName();
            hash = hash * 17 + (str == null ? 11 : str.GetHashCode());

            str = getCertificateSubject();
            hash = hash * 17 + (str == null ? 11 : str.GetHashCode());

            return hash;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(256);
            sb.Append(this.GetType().Name).Append('@').Append(this.GetHashCode());
            sb.Append('[');
            // A comma comes before every item, including the first, giving text such as
            // "XIOSSLConfig@42[,Tls12,...]".
            sb.Append(',').Append(this.getProtocol());
            sb.Append(',').Append(this.getPublicKeyFile());
            sb.Append(',').Append(this.getCertificateStore());
            sb.Append(',').Append(this.getCertificateStoreLocation());
            sb.Append(',').Append(this.getCertificateFriendlyName());
            sb.Append(',').Append(this.getCertificateSubject());
            sb.Append(']');
            return sb.ToString();
        }
    }
}
