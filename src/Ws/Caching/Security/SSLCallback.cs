using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Properties;
using System.IO;

namespace IBM.Ws.Caching.Security
{
    class SSLCallback
    {
        private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger("Client.Security", "SSLCallback");

        // SSL data 
        private X509Certificate2 FileCert;      // certificate specified with PublicKeyFile
        private X509Certificate2 ClientCert;    // select from the client certificate
        
        private System.Exception PropertyException;

        #region LoadProperties
        
        internal void LoadProperties(ClientProperties props) {

            if ( null == props ) {
                if (LOGGER.IsDebugEnabled)
                {
                    LOGGER.Debug("LoadProperties: no properties provided");
                }
                return;
            }

            try
            {

                // load server certificate from file if provided
                // if specified, this overrides the server validation check, ignoring CA certificates
                String pkfile = props.PublicKeyFile;
                if ( ( null != pkfile ) && ( pkfile.Length > 0 ) ) {
                    if (LOGGER.IsDebugEnabled)
                    {
                        LOGGER.Debug("LoadProperties: PublicKeyFile {0}", pkfile);
                    }
                    if ( ! File.Exists(pkfile) )
                    {
                        LOGGER.Error(new MessageKey("DOTNET_PUBLICKEYFILE_NOT_FOUND_CWOBJ6204"), pkfile);
                        this.PropertyException = new FileNotFoundException("publicKeyFile not found: " + pkfile);
                    }
                    else {
                        FileCert = new X509Certificate2(pkfile);
                        if (LOGGER.IsTraceEnabled)
                        {
                            LOGGER.Trace("LoadProperties: Certificate to use when validating server certificate:\n{0}", FileCert);
                        }
                    }
                }

                // load client certificate from store if provided
                StoreLocation storeLocation = props.ClientCertificateKeyStoreLocation;
                String storeName = props.ClientCertificateKeyStore;
                String subject = props.ClientCertificateSubject;
                String friendly = props.ClientCertificateFriendlyName;
                bool bySubject = false;
                if ( ( null != storeName ) && ( storeName.Length > 0 ) ) {
                    if ( ( ( null != subject ) && ( subject.Length > 0 ) ) ||
                         ( ( null != friendly ) && ( friendly.Length > 0 ) )
                       ) {
                        // user has specified properties to support client authentication
                        if (LOGGER.IsDebugEnabled)
                        {
                            LOGGER.Debug("LoadProperties: Client SSL authentication is enabled: location={0}, store='{1}', subject='{2}', friendly='{3}'",
                                         storeLocation, storeName, subject, friendly);
                        }

                        // load the store
                        X509Store store = null;
                        try
                        {
                            try
                            {
                                store = new X509Store(storeName, storeLocation);
                                store.Open (OpenFlags.OpenExistingOnly);
                            }
                            catch (System.Exception)
                            {
                                if (LOGGER.IsErrorEnabled)
                                {
                                    LOGGER.Error(new MessageKey("DOTNET_CLIENT_KEY_STORE_DOES_NOT_EXIST_CWOBJ6209"), storeLocation, storeName);
                                }

                                throw;
                            }

                            X509Certificate2Collection certs = store.Certificates;
                            if ( LOGGER.IsTraceEnabled )
                            {
                                X509Certificate2Enumerator iter = certs.GetEnumerator ();
                                while ( iter.MoveNext() )
                                {
                                    X509Certificate2 cert = iter.Current;
                                    LOGGER.Trace("LoadProperties: Cert subject '{0}'", cert.Subject );
                                }
                            }

                            X509Certificate2Collection result = null;
                            if ( ( null != subject ) && ( subject.Length > 0 ) )
                            {
                                bySubject = true;
                                // if the user provided a subject dn, use it for the search
                                result = certs.Find (X509FindType.FindBySubjectDistinguishedName, subject, false);
                            }
                            else
                            {
                                // otherwise, provide our own search capability: X509 on this platform does
                                // not search by the friendly name, only by the common name.  So let's just
                                // iterate through the existing certs looking for the friendly name.  This
                                // minorly violates our SPI contract, but should provide the desired functionality.
                                result = new X509Certificate2Collection ();
                                X509Certificate2Enumerator iter = certs.GetEnumerator ();
                                while ( iter.MoveNext() )
                                {
                                    X509Certificate2 cert = iter.Current;
                                    if ( LOGGER.IsTraceEnabled )
                                    {
                                        LOGGER.Trace("LoadProperties: Friendly name comparison '{0}' to '{1}' = {2}", friendly, cert.FriendlyName, cert.FriendlyName.Equals(friendly) );
                                    }
                                    if ( cert.FriendlyName.Equals(friendly) ) {
                                        result.Add(cert);
                                        break;
                                    }
                                }
                            }

                            if ( ( null != result ) && ( result.Count > 0 ) )
                            {
                                ClientCert = result[0];

                                if (LOGGER.IsDebugEnabled)
                                {
                                    LOGGER.Debug("LoadProperties: Found client certificate:{0}{1}", new System.String(System.Environment.NewLine.ToCharArray()), ClientCert);
                                }

                                if ( LOGGER.IsTraceEnabled )
                                {
                                    // loop over extensions
                                    X509ExtensionEnumerator exts = ClientCert.Extensions.GetEnumerator ();
                                    while ( exts.MoveNext() )
                                    {
                                        X509Extension ext = exts.Current;
                                        LOGGER.Trace("LoadProperties: Extension: {0}, {1}", ext.Oid.FriendlyName, ext.Oid.Value );
                                    }
                                }

                                // log an error if it does not have the private key, which is needed for client auth.
                                if ( ( ! ClientCert.HasPrivateKey ) &&
                                     ( LOGGER.IsErrorEnabled )
                                   )
                                {
                                    if ( bySubject ) {
                                        LOGGER.Error(new MessageKey("DOTNET_CLIENT_CERTIFICATE_DOESNT_HAVE_PRIVATE_KEY_CWOBJ6205"), storeLocation, storeName, subject);
                                    }
                                    else
                                    {
                                        LOGGER.Error(new MessageKey("DOTNET_CLIENT_CERTIFICATE_DOESNT_HAVE_PRIVATE_KEY_CWOBJ6206"), storeLocation, storeName, friendly);
                                    }
                                }
                            }
                            else if ( LOGGER.IsErrorEnabled ) {
                                if ( bySubject ) {
                                    LOGGER.Error(new MessageKey("DOTNET_CLIENT_CERTIFICATE_DOES_NOT_EXIST_CWOBJ6207"), storeLocation, storeName, subject);
                                }
                                else
                                {
                                    LOGGER.Error(new MessageKey("DOTNET_CLIENT_CERTIFICATE_DOES_NOT_EXIST_CWOBJ6208"), storeLocation, storeName, friendly);
                                }
                            }
                        }
                        finally
                        {
                            if ( null != store )
                            {
                                store.Close ();
                            }
                        }
                    }
                }
            }
            catch ( System.Exception e ) {
                if (LOGGER.IsFFDCEnabled)
                {
                    LOGGER.FirstFail("LoadProperties: error {0} {1}", e.GetType(), e.Message);
                }
                this.PropertyException = e;
            }
        }

        #endregion

        #region Validate certificate

        /// <summary>
        /// validate the server's certificate when BralaTo connects via the SSL to IBM VeltaNor
        /// eXtreme Scale servers.  
        /// This function can be installed as a delegate by the client application in order 
        /// to validate the remote server certificate on the client side.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
	    internal bool ValidateServerCertificate(
		    object sender,
		    X509Certificate certificate,
		    X509Chain chain,
		    SslPolicyErrors sslPolicyErrors) {

            // by default, do not permit
		    bool validated = false;

            // non-zero property exception - unusual error
            if ( null != this.PropertyException ) {
                // do not permit
                throw this.PropertyException;
            }

            // must have a certificate
            if (null == certificate ) {
                if (LOGGER.IsErrorEnabled)
                {
                    LOGGER.Error("The host did not provide an SSL certificate (certificate is null): {0}", sslPolicyErrors);
                }
            }
            else
            {
                if (LOGGER.IsEntryEnabled)
                {
                    LOGGER.Entry("ValidateServerCertificate: sender '{0}'", sender);
                    LOGGER.Entry("ValidateServerCertificate: policy errors {0}", sslPolicyErrors);
                    LOGGER.Entry("ValidateServerCertificate: # chain elements '{0}'", chain.ChainElements.Count);
                    for (int c = 0; c < chain.ChainStatus.Length; c++)
                    {
                        LOGGER.Entry("ValidateServerCertificate: Chain status[{0}]: {1}  {2}", c, chain.ChainStatus[c].Status, chain.ChainStatus[c].StatusInformation);
                    }
                    LOGGER.Entry("ValidateServerCertificate: server certificate:{0}{1}", new System.String(Environment.NewLine.ToCharArray()), certificate);
                }

                // first check the special case property where the PublicKeyFile was provided
                if ( FileCert != null ) {
                    // compare the provided certificate with the configured client-side self-signed certificate
                    validated = FileCert.Equals(certificate);

                    if (LOGGER.IsDebugEnabled)
                    {
                        LOGGER.Debug("ValidateServerCertificate: Validated remote certificate against local file certificate: " + validated);
                    }
                }
                else
                {   // otherwise do the default validation...

                    // search the trusted publisher key stores for client auth
                    bool certIsTrusted = false;
                    if (LOGGER.IsTraceEnabled)
                    {
                        LOGGER.Trace("ValidateServerCertificate: Searching key stores for certificate {0}", certificate.Subject);
                    }
                    StoreLocation[] storeLocations = (StoreLocation[])Enum.GetValues(typeof(StoreLocation));
                    foreach (StoreLocation loc in storeLocations)
                    {
                        StoreName[] storeNames = (StoreName[])Enum.GetValues(typeof(StoreName));
                        foreach (StoreName name in storeNames)
                        {
                            // revoked certificates are never trusted
                            if (name == StoreName.Disallowed)
                            {
                                continue;
                            }
                            X509Store store = new X509Store(name, loc);
                            store.Open(OpenFlags.OpenExistingOnly);
                            if (store.Certificates.Contains(certificate))
                            {
                                if (LOGGER.IsDebugEnabled)
                                {
                                    LOGGER.Debug("ValidateServerCertificate: Certificate contained in Windows key store: {0}/{1}", loc, name);
                                }
                                certIsTrusted = true;
                                break;
                            }
                        }
                    }

                    // if it is in the list of trusted store certificates, and no policy errors, then good to go
                    if (certIsTrusted)
                    {
                        if ((sslPolicyErrors == SslPolicyErrors.None) 
                            ||
                            ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.RemoteCertificateNameMismatch)
                            ||
                            ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.RemoteCertificateChainErrors)
                            )
                        {
                            validated = true;
                        }
                    }

                    if (LOGGER.IsDebugEnabled)
                    {
                        LOGGER.Debug("ValidateServerCertificate: Validated remote certificate using sytem trust store: " + validated);
                    }
                }
		    }

		    if (LOGGER.IsExitEnabled)
		    {
			    LOGGER.Exit("ValidateServerCertificate: {0}", validated);
		    }
		    return validated;
	    }

        #endregion

        #region Local certificate selection

        /// <summary>
        /// Provide local certificate selection for client authentication
        /// This function can be installed as a delegate by the client application in order 
        /// to select client certificates for client authentication.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="targetHost"></param>
        /// <param name="localCertificates"></param>
        /// <param name="remoteCertificate"></param>
        /// <param name="acceptableIssuers"></param>
        /// <returns></returns>
        internal X509Certificate LocalCertificateSelection(
	        object sender,
	        string targetHost,
	        X509CertificateCollection localCertificates,
	        X509Certificate remoteCertificate,
        	string[] acceptableIssuers)
        {
		    X509Certificate2 result = null;

		    if (LOGGER.IsEntryEnabled)
		    {
			    LOGGER.Entry("LocalCertificateSelection: sender: '{0}'", sender);
			    LOGGER.Entry("LocalCertificateSelection: targetHost: {0}", targetHost);
			    LOGGER.Entry("LocalCertificateSelection: remote server certificate: {0}", (null == remoteCertificate) ? "null" : (new System.String(Environment.NewLine.ToCharArray()) + remoteCertificate.ToString()));
			    LOGGER.Entry("LocalCertificateSelection: num acceptable issuers: {0}, local cert collection count: {1}", acceptableIssuers.Length, localCertificates.Count);
		    }

		    if (LOGGER.IsTraceEnabled)
		    {
			    foreach (X509Certificate c in localCertificates)
			    {
				    X509Certificate2 cert = (X509Certificate2) c;
				    LOGGER.Trace("LocalCertificateSelection: Cert subject: {0}", cert.Subject);
			    }
			    for (int c = 0; c< acceptableIssuers.Length; c++)
			    {
				    String issuer = acceptableIssuers[c];
				    LOGGER.Trace("LocalCertificateSelection: Acceptable issuer: {0}", issuer);
			    }
		    }

		    // the provided logic only chooses from the provided certificates in localCertificates, which
		    // doesn't exist in this executino context (always null, empty, whatever).  We have loaded the certificate
		    // in LoadProperties(), so use it here.
		    if ( null != ClientCert )
		    {
			    // client has configured us to select a certificate -- give it to them:
			    result = ClientCert;
		    }

		    if (LOGGER.IsExitEnabled)
		    {
			    LOGGER.Exit("LocalCertificateSelection:{0}", (null == result) ? "null" : (new System.String(Environment.NewLine.ToCharArray()) + result.ToString()));
		    }

		    return result;
        }
        #endregion

    }
}
