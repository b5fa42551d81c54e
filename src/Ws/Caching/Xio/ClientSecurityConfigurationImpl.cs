using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Properties;
using IBM.Ws.Caching.Security;
using IBM.VeltaNor.Caching.Security;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Holds the client security settings copied from ClientProperties when it is built; later
    /// setters change only this object, not _Props.
    /// </summary>
    internal class ClientSecurityConfigurationImpl : ClientSecurityConfiguration
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.XIO", "ClientSecurityConfigurationImpl");

        private ClientProperties _Props;

        // The number of times the XIO client will retry authentication with the XIO server
        private int _AuthenticationRetryCount;

        // Specifies whether or not security is enabled.
        private bool _IsSecurityEnabled;

        // Can be one of
        // 1) ClientSecurityConfiguration.TRANSPORT_TCP_SECURE_BASIC   - this specifies Secure TCP package
        //              with BASIC authentication protocol is used for client authentication  
        // 2) ClientSecurityConfiguration.TRANSPORT_TCP_SECURE_CUSTOM   - Secure TCP package
        //      is used with Custom authentication protocol.
        // Default: ClientSecurityConfiguration.TRANSPORT_TCP_SECURE_BASIC
        private int _TransportType;

        // Can be one of 
        // 1) ClientSecurityConfiguration.CREDENTIAL_AUTH_BASIC - indicates that the basic authentication credential is being used.
        // 2) ClientSecurityConfiguration.CREDENTIAL_AUTH_CUSTOM - indicates that a custom authentication credential is being used.
        private int _CredentialAuthenticationType;

        // Keep track of the client credential generator class
        private string _CredentialGeneratorClass;

        // Keep track of the client credential generator properties
        private string _CredentialGeneratorProps;
        /// <summary>
        /// Always starts as false; only setSingleSignOnEnabled changes it.
        /// </summary>
        private bool _isSingleSignOnEnabled;
        private SSLConfiguration sslConfiguration;

        // Credential Generator instance specified by the caller when trying to authenticate
        private ICredentialGenerator _CredentialGenerator;

        /*
         * clientCertAuthentication - specifies if the client will be configured for SSL client certificate authentication;
         * This flag can be one of the below three uses. 
         * XIOFTConstants.SSL_SERVER_AUTH - specifies that client will not be using SSL client authentication. 
         *      And it will recive and verify only server certificate. 
         * XIOFTConstants.SSL_MUTUAL_CLIENT_AUTH - specifies that the client wants to use SSL client certificate authentication 
         *      and client certificate is mandatory for connection with the server. Client will both authenticate the server and authenticate itself to the server. 
         * XIOFTConstants.SSL_MUTUAL_CLIENT_AUTH_SUPPORTED - specifies that the client wants to use SSL client certificate authentication 
         *      but client certificate is not mandatory. Client will authenticate the server and also send certificate to the server if required 
         *      for client authentication. 
         */
        private int _clientCertAuthen;

        /// <summary>
        /// Built from the same properties as sslConfiguration, but setSSLConfiguration replaces
        /// only sslConfiguration, so after that call the two can disagree.
        /// </summary>
        private XIOSSLConfig xioSSLConfig;

        public ClientSecurityConfigurationImpl(ClientProperties Props)
        {
            _Props = Props;

            _AuthenticationRetryCount = _Props.AuthenticationRetryCount;
            _IsSecurityEnabled = _Props.IsSecurityEnabled;
            _TransportType = _Props.TransportType;
            _CredentialAuthenticationType = _Props.CredentialAuthentication;
            _CredentialGeneratorClass = _Props.CredentialGeneratorClass;
            _CredentialGeneratorProps = _Props.CredentialGeneratorProps;

            _isSingleSignOnEnabled = false;
            // SSLConfigurationImpl and XIOSSLConfig are built from Props in the constructor, so
            // they reflect the properties as they were at construction time.
            sslConfiguration = new SSLConfigurationImpl(_Props);
            xioSSLConfig = new XIOSSLConfig(Props);
        }

        public ClientProperties getClientProperties()
        {
            return _Props;
        }

        internal XIOSSLConfig getXIOSSLConfig()
        {
            return xioSSLConfig;
        }

        public int getAuthenticationRetryCount()
        {
            return _AuthenticationRetryCount;
        }

        public void setAuthenticationRetryCount(int authenticationRetryCount)
        {
            _AuthenticationRetryCount = authenticationRetryCount;
        }

        public bool isSecurityEnabled()
        {
            return _IsSecurityEnabled;
        }

        /// <summary>
        /// The value is stored without checking it against the SSL constants described on
        /// _clientCertAuthen. It stays 0 until this setter is called.
        /// </summary>
        public void setClientCertificateAuthentication(int clientCertAuthen)
        {
            this._clientCertAuthen = clientCertAuthen;

        }

        public void setSecurityEnabled(bool isSecurityEnabled)
        {
            _IsSecurityEnabled = isSecurityEnabled;
        }

        public void setSingleSignOnEnabled(bool enabled)
        {
            _isSingleSignOnEnabled = enabled;
        }

        public int getTransportType()
        {
            return _TransportType;
        }

        public void setSSLConfiguration(SSLConfiguration sslConfig)
        {
            sslConfiguration = sslConfig;
        }

        public int getCredentialAuthenticationType()
        {
            return _CredentialAuthenticationType;
        }

        public void setCredentialGenerator(IBM.VeltaNor.Caching.Security.ICredentialGenerator generator)
        {
            _CredentialGenerator = generator;
        }

        public ICredentialGenerator getCredentialGenerator()
        {
            return _CredentialGenerator;
        }

        public string getCredentialGeneratorClass()
        {
            return _CredentialGeneratorClass;
        }

        public string getCredentialGeneratorProps()
        {
            return _CredentialGeneratorProps;
        }

        public bool isSingleSignOnEnabled()
        {
            return _isSingleSignOnEnabled;
        }

        public void setCredentialAuthenticationType(int Value)
        {
            _CredentialAuthenticationType = Value;
        }

        public SSLConfiguration getSSLConfiguration()
        {
            return sslConfiguration;
        }

        public void setTransportType(int Value)
        {
            _TransportType = Value;
        }

        public int getClientCertificateAuthentication()
        {
            return _clientCertAuthen;

        }
    }
}
