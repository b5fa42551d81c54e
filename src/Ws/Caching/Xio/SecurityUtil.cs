/*
 * Carries client security state between a ClientSecurityContext and request and response events,
 * and regenerates credentials through a configured credential generator. Outbound, a request gets
 * the context with or without its credential, and a missing credential is regenerated in place.
 * Inbound, the response's transport type and, if asked, its SSO token are copied back to the
 * runtime context. The class keeps no state of its own besides the logger. It also maps numeric
 * configuration codes to readable labels, strips quotes from strings and checks that SSL settings
 * needed by a client or a server are present.
 */
using System;
using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Security;
using IBM.Ws.Caching.Security;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{

    /// <summary>
    /// Summary description for SecurityUtil.
    /// </summary>
    class SecurityUtil
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio","SecurityUtil");

        /// <summary>
        /// The setCredential flag chooses between giving the request the full context and giving it
        /// a copy made without the credential.
        /// </summary>
        internal static void propSecurityAttrsFromRuntimeToRequest(ClientSecurityContext csc, RequestSystemEvent request, bool setCredential)
        {
            // A null request makes the call a no-op.
            if (request == null)
            {
                return;
            }

            if (setCredential)
            {
                // 1. Set it in RFW. For production mode
                request.setCsContext(csc);

                // 2. reset credential if it is null.  For unit functional test 
                byte[] cred = csc.getCredential();
                // Only a null credential triggers regeneration; a credential that is already set
                // is left as it is.
                if (cred == null)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("Credential is null. Get it from the CredentialGenerator.");
                    }
                    // reGetCredential(request) works on the context the request now holds, so
                    // setCsContext must run before it.
                    reGetCredential(request);
                }
            }
            else
            {
                // cloneWithNoCred gives the request a context without the credential; the
                // runtime's own csc is not changed here.
                request.setCsContext(csc.cloneWithNoCred());
            }
        }

        internal static void propSecurityAttrsFromResponseToRuntime(ResponseSystemEvent response, ClientSecurityContext csc, bool isCredInRFW)
        {
            // A null response makes the call a no-op.
            if (response == null)
            {
                return;
            }

            ClientSecurityContext responseCsc = response.getCsContext();
            // When the response carries no security context, the runtime context is left
            // unchanged.
            if (responseCsc != null)
            {
                // 1. Set the transport type in clientSecurityContext for session to decide if to reuse the connection.
                csc.setTransportType(responseCsc.getTransportType());

                // 2. Set SSO Token if needed
                if (isCredInRFW)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("setting client security context's SSOToken");
                    }
                    // The SSO token is copied only when the caller says the credential travels in
                    // the request, and the response's value is stored as is, even if it is null.
                    csc.setSSOToken(responseCsc.getSSOToken());
                }
            }
        }

        /// <summary> 
        /// This API is to set Credential in ClientSecurityContext to null and then get it from ClientSecuriyContext's CredentialGenerator if set.
        /// </summary>
        /// <param name="req"></param>
        public static void reGetCredential(RequestSystemEvent req)
        {
            // A request with no security context fails in the overload below, which reads the
            // configuration from the context.
            ClientSecurityContext csContext = req.getCsContext();
            reGetCredential(csContext);
        }

        /// <summary>
        /// Note the csContext must not be null.
        /// 
        /// This is to regenerate the Credential. It used to set the credential to null and then get a new credential from the 
        /// CredentialGenerator.
        /// Now when we pass the ClientSecurityContext object around, since the credential is immutable, the parameter would not have changed.
        /// So we don't reset it to null any longer. That would not impact the semantics as long as the underlying implementation of CredetialGenerator
        /// is up to getting a same credential or a new one.
        /// </summary>
        /// <param name="csContext"></param>
        public static void reGetCredential(ClientSecurityContext csContext)
        {
            // The context must not be null. The new credential is stored in the context, as the
            // constructor stores the first one; a null generator leaves it as it is.
            ICredentialGenerator credGen =
                csContext.getCsConfig().getCredentialGenerator();

            // Stays null only in the branch with no generator, and that branch stores nothing, so
            // the context keeps its current credential.
            ICredential cred = null;

            if (credGen == null)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("reGetCredential: CredentialGenerator is null, the credential will be null.");
                }
            }
            else
            {
                try
                {
                    // Whether this returns the same credential or a new one depends on the
                    // generator.
                    cred = credGen.Credential;
                }
                catch (CannotGenerateCredentialException cge)
                {
                    logger.FirstFailException("reGetCredential: CannotGenerateCredentialException exception caught", cge);
                    // A generator that cannot produce a credential is reported once and wrapped in
                    // a GridException, so callers see one exception type.
                    throw new GridException(cge);
                }
                catch (Exception e)
                {
                    // Any other exception is logged as a first failure and as a warning, then
                    // wrapped in a GridException as well.
                    logger.FirstFailException("reGetCredential: unexpected exception caught", e);
                    logger.Warn("GENERAL_EXCEPTION_WARNING_CWOBJ0006", e);
                    throw new GridException(e);
                }
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("reGetCredential: credential = " + cred.ToString());
                }
                // The credential object, its serialized bytes and its serialized descriptor are
                // all set from the same value, so the three stay consistent with each other.
                csContext.setCredentialObj(cred);
                // The bytes come from a standalone XDF serializer rather than from a session's
                // serializer.
                XDFSerializedValue metadata = SerializerFactory.createStandaloneXDFSerializer().serializeAndGetMetadata(cred);
                csContext.setCredential(metadata.getSerializedBytes());
                csContext.setCredentialSerializedDescriptor(metadata.getSerializedDescriptor());
            }
        }

        internal static void reGetCredentialFromSession(SessionImpl session, RequestSystemEvent req)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("reGetCredentialFromSession: session = '" + session.ToString() + "', req = '" + req.ToString() + "'");
            }

            // A session that has its own credential generator takes precedence over the generator
            // in the request's context configuration.
            ICredentialGenerator cg = session.getCredGenerator();
            if (cg == null)
            {
                reGetCredential(req);
            }
            else
            {
                // The request is then given the session's security context, which now holds the
                // regenerated credential.
                session.regenCredential(); // this will set the session security context with the new credential
                req.setSessionContext(session.getSessionSecurityContext());                
            }

            if (logger.IsExitEnabled)
            {
                logger.Exit("reGetCredentialFromSession");
            }
        }

        /// <summary>
        /// Each ...AsString method pairs a code array with a label array of the same length and
        /// defers to getIntAsString with its own fallback text.
        /// </summary>
        public static string getTransportTypeAsString(int type)
        {
            int[] types = { 20, 21, 22 };
            string[] strings = {"TCP/IP", "SSL-Supported", "SSL-Required"};
            return getIntAsString(type, types, strings, "UNKNOWN TRANSPORT TYPE");
        }

        public static string getCredentialAuthenticationTypeAsString(int type)
        {
            int[] types = { 40, 41, 42 };
            string[] strings = { "Never", "Supported", "Required" };
            return getIntAsString(type, types, strings, "UNKNOWN CREDENTIAL AUTHENTICATION TYPE");
        }

        public static string getTransportProtocolAsString(int type)
        {
            int[] types = {Constants.TCP_IP_PROTOCOL, Constants.SSL_PROTOCOL};
            string[] strings = { Constants.TCP_IP_PROTOCOL_STRING, Constants.SSL_PROTOCOL_STRING};
            return getIntAsString(type, types, strings, "UNKNOWN TRANSPORT PROTOCOL");
        }

        public static string getAuthorizationMechanismAsString(int type)
        {
            int[] types = { 0, 1 };
            string[] strings = { Constants.AUTHORIZATION_MECHANISM_JAAS_STRING, Constants.AUTHORIZATION_MECHANISM_CUSTOM_STRING };
            return getIntAsString(type, types, strings, "UNKNOWN AUTHORIZATION MECHANISM");
        }

        /// <summary>
        /// Looks codes up in parallel arrays: the first matching code returns its label with the
        /// value in parentheses. For example, getCredentialAuthenticationTypeAsString(41) gives
        /// "Supported(41)", while 99 gives "UNKNOWN CREDENTIAL AUTHENTICATION TYPE(99)".
        /// </summary>
        public static string getIntAsString(int intValue, int[] ints, string[] strings, string defaultStr)
        {
            // Null arrays or arrays of different lengths throw. Two empty arrays are accepted and
            // always yield the fallback text.
            if ((ints == null) || (strings == null) || (ints.Length != strings.Length))
            {
                throw new ArgumentException("The passed in parameters are illegal.");
            } else
            {
                for (int i = 0; i < ints.Length; i++)
                {
                    if (ints[i] == intValue)
                    {
                        return strings[i] + "(" + intValue + ")";                        
                    }
                }
            }

            return defaultStr + "(" + intValue + ")";
        }

        public const string DEFAULT_UNKNOWN_STRING = "UNKNOWN VALUE";
        /// <summary>
        /// Same lookup, with DEFAULT_UNKNOWN_STRING as the fallback label.
        /// </summary>
        public static string getIntAsString(int intValue, int[] ints, string[] strings)
        {
            return getIntAsString(intValue, ints, strings, DEFAULT_UNKNOWN_STRING);
        }

        public static string getClientCertificateAuthenticationTypeAsString(int type)
        {
            int[] types = { 50, 51, 52 };
            string[] strings = {"Never", "Supported", "Required"};
            return getIntAsString(type, types, strings, "UNKNOWN CLIENT CERTIFICATE AUTHENTICATION TYPE");
        }

        /// <summary>
        /// Returns null for null. Otherwise it trims, removes one matching pair of surrounding
        /// double or single quotes, and trims again, so "  ' abc '  " becomes "abc".
        /// </summary>
        public static string clean(string inString)
        {
            string outString = null;
            if (inString != null)
            {
                outString = inString.Trim();
                // Both ends must carry the same quote character; a string like 'abc" is only
                // trimmed.
                if ((outString.StartsWith("\"") &&
                    outString.EndsWith("\"")) ||
                    (outString.StartsWith("'") &&
                    outString.EndsWith("'")))
                {
                    outString = outString.Substring(1, outString.Length - 2).Trim();
                }
            }
            return outString;
        }

        /// <summary>
        /// Throws ArgumentException at the first setting that is null or only whitespace. The
        /// context provider and protocol are checked for both roles.
        /// </summary>
        public static void checkSSLConfig(SSLConfiguration sslConfig, Boolean isClient)
        {
            if (sslConfig.getContextProvider() == null || "".Equals(sslConfig.getContextProvider().Trim()))
            {
                throw new ArgumentException("The context provider is null or an empty string");
            }

            if (sslConfig.getProtocol() == null || "".Equals(sslConfig.getProtocol().Trim()))
            {
                throw new ArgumentException("The protocol is null or an empty string");
            }

            // A server needs the key store name, type and password, while a client needs the trust
            // store name, type and password. The other role's store is not checked.
            if (!isClient)
            {
                if (sslConfig.getKeyStore() == null || "".Equals(sslConfig.getKeyStore().Trim()))
                {
                    throw new ArgumentException("The key store file name is null or an empty string");
                }

                if (sslConfig.getKeyStoreType() == null || "".Equals(sslConfig.getKeyStoreType().Trim()))
                {
                    throw new ArgumentException("The key store type is null or an empty string");
                }
                if (sslConfig.getKeyStorePassword() == null || "".Equals(sslConfig.getKeyStorePassword().Trim()))
                {
                    throw new ArgumentException("The key store password is null or an empty string");
                }
            }
            else
            {
                if (sslConfig.getTrustStore() == null || "".Equals(sslConfig.getTrustStore().Trim()))
                {
                    throw new ArgumentException("The trust store file name is null or an empty string");
                }
                if (sslConfig.getTrustStoreType() == null || "".Equals(sslConfig.getTrustStoreType().Trim()))
                {
                    throw new ArgumentException("The trust store type is null or an empty string");
                }
                if (sslConfig.getTrustStorePassword() == null || "".Equals(sslConfig.getTrustStorePassword().Trim()))
                {
                    throw new ArgumentException("The trust store password is null or an empty string");
                }
            }
        }
    }
}
