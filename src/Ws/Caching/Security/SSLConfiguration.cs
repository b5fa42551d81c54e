/*
 * Internal get/set contract for SSL settings: alias, protocol, context provider, key store and
 * trust store with their passwords and types, and a certificate request subject DN.
 */
namespace IBM.Ws.Caching.Security
{
    internal interface SSLConfiguration
    {
        string getAlias();

        void setAlias(string @alias);

        string getProtocol();

        void setProtocol(string protocol);

        string getContextProvider();

        void setContextProvider(string contextProvider);

        string getKeyStore();

        void setKeyStore(string keyStore);

        string getKeyStorePassword();

        void setKeyStorePassword(string keyStorePassword);

        string getKeyStoreType();

        void setKeyStoreType(string keyStoreType);

        string getTrustStore();

        void setTrustStore(string trustStore);

        string getTrustStorePassword();

        void setTrustStorePassword(string trustStorePassword);

        string getTrustStoreType();

        void setTrustStoreType(string trustStoreType);

        string getCertReqSubjectDN();

        void setCertReqSubjectDN(string subjectDN);

        /// <summary>
        /// Typed Equals overload that takes an SSLConfiguration, alongside object.Equals.
        /// </summary>
        bool Equals(SSLConfiguration config);
    }
}
