/*
 * Internal get/set contract for client security settings: authentication retry count, transport
 * type, client certificate and credential authentication types, security and single sign-on
 * switches, an SSL configuration and a credential generator. Generator class name, generator
 * properties and client properties have getters but no setters.
 */
namespace IBM.Ws.Caching.Security
{
    using IBM.VeltaNor.Caching.Security;
    using IBM.Ws.Caching.Properties;

    internal interface ClientSecurityConfiguration
    {
        int getAuthenticationRetryCount();

        void setAuthenticationRetryCount(int authenticationRetryCount);

        /// <summary>
        /// Transport type and both authentication settings are plain ints, and no enum constrains
        /// their values.
        /// </summary>
        int getTransportType();

        int getClientCertificateAuthentication();

        bool isSecurityEnabled();

        bool isSingleSignOnEnabled();

        void setClientCertificateAuthentication(int clientCertAuthen);

        void setTransportType(int type);

        void setSecurityEnabled(bool isSecurityEnabled);

        void setSingleSignOnEnabled(bool enabled);

        SSLConfiguration getSSLConfiguration();

        void setSSLConfiguration(SSLConfiguration sslConfig);

        int getCredentialAuthenticationType();

        void setCredentialAuthenticationType(int credAuthen);

        void setCredentialGenerator(ICredentialGenerator generator);

        ICredentialGenerator getCredentialGenerator();

        string getCredentialGeneratorClass();

        string getCredentialGeneratorProps();

        ClientProperties getClientProperties();
    }
}
