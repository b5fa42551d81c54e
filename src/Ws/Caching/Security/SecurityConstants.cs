namespace IBM.Ws.Caching.Security
{
    /// <summary>
    /// Each group of codes sits in its own range (0-1, 20-22, 40-42, 50-52, 60-62), so a value from
    /// one group never equals a value from another. These are const fields, so their values are
    /// compiled into every caller and changing one needs those callers rebuilt.
    /// </summary>
    internal class SecurityConstants
    {
        // Authorization mechanisms
        public const int AUTHORIZATION_MECHANISM_JAAS = 0;
        /// <summary>
        /// The mechanism codes start at 0, so a zeroed int reads as the first mechanism.
        /// </summary>
        public const int AUTHORIZATION_MECHANISM_CUSTOM = 1;

        /// <summary>
        /// Used to indentify TCP/IP trasport type.
        /// </summary>
        public const int TCP_IP = 20;

        /// <summary>
        /// SSL_SUPPORTED indicates that the server can support and would want
        /// SSL based secure communication if its requested by the client.
        /// </summary>
        public const int SSL_SUPPORTED = 21;

        /// <summary>
        /// SSL_REQUIRED indicates that the server is configured to use SSL based
        /// transport secuirty and all secure communications are sent out through SSL tunnel
        /// </summary>
        public const int SSL_REQUIRED = 22;

        // user/password authentication
        /// <summary>
        /// Never require credential-based authentication from this client. It would treat all
        /// CLIENT_CREDENTIAL_AUTHENTICATION_REQUIRED/SUPPORTED from the clients as NEVER
        /// </summary>
        public const int CREDENTIAL_AUTHENTICATION_NEVER = 40;
        /// <summary>
        /// If the server supports and/or needs CLIENT_CREDENTIAL_AUTHENTICATION_SUPPORTED/REQUIRED then the client is able to send the credential
        /// supplied by the user to the server as necessary.
        /// </summary>
        public const int CREDENTIAL_AUTHENTICATION_SUPPORTED = 41;

        /// <summary>
        /// This client is providing your method of authenication and will require it from any host to which
        /// it connects.
        /// </summary>
        public const int CREDENTIAL_AUTHENTICATION_REQUIRED = 42;

        // Client authentication
        /// <summary>
        /// Never require client-certificate-based authentication from this client. The client will not provide its certificate
        /// chain nor the signature on the piece of random data the target host sends to prove posession of the corresponding
        /// private key. It would treat all SSL_SERVER_AUTH_CLIENT_CERT_REQUIRED as _NEVER.		
        /// </summary>
        public const int CLIENT_CERTIFICATE_AUTHENTICATION_NEVER = 50;

        /// <summary>
        /// Require client-certificate-based authenticaion if some server requires it.
        /// </summary>
        public const int CLIENT_CERTIFICATE_AUTHENTICATION_SUPPORTED = 51;

        /// <summary>
        /// This client is providing your method of authenication and will require it from
        /// any host to which it connects.
        /// </summary>
        public const int CLIENT_CERTIFICATE_AUTHENTICATION_REQUIRED = 52;


        // Labels for transport types
        public const string NEVER_STRING = "Never";
        /// <summary>
        /// These three labels serve both the credential levels (40-42) and the certificate levels
        /// (50-52). Any change shows up in both.
        /// </summary>
        public const string SUPPORTED_STRING = "Supported";
        public const string REQUIRED_STRING = "Required";

        /// <summary>
        /// These labels match the transport codes 20, 21 and 22 one for one. Keep the two sets in
        /// step when either changes.
        /// </summary>
        public const string TCPIP_STRING = "TCP/IP";
        public const string SSL_SUPPORTED_STRING = "SSL-Supported";
        public const string SSL_REQUIRED_STRING = "SSL-Required";

        // Labels for values used in client configuration
        public const string SECURE_TOKEN_MANAGER_NONE_STRING = "none";
        /// <summary>
        /// The token manager labels are lowercase, unlike the transport labels, and have no numeric
        /// code beside them.
        /// </summary>
        public const string SECURE_TOKEN_MANAGER_DEFAULT_STRING = "default";
        public const string SECURE_TOKEN_MANAGER_CUSTOM_STRING = "custom";
        public const string NEW_SECURE_TOKEN_MANAGER_STRING = "autoSecret";

        //AccessByCreatorOnly values
        public const int ACCESS_BY_CREATOR_ONLY_DISABLED = 60;
        /// <summary>
        /// The creator-only codes start at 60 so they stay clear of the certificate range that ends
        /// at 52.
        /// </summary>
        public const int ACCESS_BY_CREATOR_ONLY_COMPLEMENT = 61;
        public const int ACCESS_BY_CREATOR_ONLY_SUPERSEDE = 62;
    }
}
