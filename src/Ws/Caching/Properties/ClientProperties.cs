/*
 * Holds the client's connection, security, transport-timeout, log-pruning and thread-pool-monitor
 * settings. Defaults come from field initializers, and validating setters log an error and throw
 * ArgumentException on bad values. ReadFile drives loading: ResetToDefault restores most fields,
 * ParseProperties turns key=value lines into propertyMap, and _LoadProperties reads each key
 * through the _GetValue helpers, then assigns it through the setters or the _Set* parsers. Those
 * parsers consult isSecurityEnabled, so it must be loaded before them; with security off, unknown
 * values are only logged. MonitorClientProperties adds a FileSystemWatcher whose FileModified
 * handler reparses the file on change, applies only requestRetryTimeout and raises the static
 * rrthandler event.
 */
using System;

using System.Collections.Generic;
using System.Security.Authentication;

using System.Reflection;

using IBM.Ws.Caching.Security;

using System.Reflection.Emit;


using System.Text;
using System.Threading;
		//for reading client properties file
using System.IO;
using IBM.Ws.Caching.Logging;
using System.Security.Cryptography.X509Certificates;

namespace IBM.Ws.Caching.Properties
{
    /// <summary>
    /// Deriving from EventArgs lets an instance be the payload of rrthandler. Because that event is
    /// static, one subscription hears changes from every instance's watcher, and the subscriber
    /// tells instances apart by the ClientProperties argument it receives.
    /// </summary>
    [Serializable]
    internal class ClientProperties : EventArgs
    {
        // delegate
        public delegate void RequestRetryTimeoutHandler(ClientProperties prop);

        // event published
        public static event RequestRetryTimeoutHandler rrthandler;
        /// <summary>
        /// Shared by all instances and by the static helpers, including the filter-set builders
        /// that run from instance field initializers; as a static field it is ready before any
        /// instance is built.
        /// </summary>
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger(
           "Client.Properties", "ClientProperties");

        // Retry Timeout property name
        private const string PREFER_ZONES = "preferZones";
        /// <summary>
        /// Internal because it is the key FileModified looks up in both the old and the newly
        /// parsed maps, and also the property name shown in the setter's error message.
        /// </summary>
        internal const string REQUEST_RETRY_TIMEOUT = "requestRetryTimeout";
        private const string SHUFFLE_BOOTSTRAP_ADDRESSES = "shuffleBootstrapAddresses";

        // MaximumXIONetworkThreadPoolSize property name
        // MaximumXIONetworkThreadPoolSize
        public const string PROP_MAXIMUM_XIO_NETWORK_THREAD_POOL_SIZE =
            "maxXIONetworkThreads";

        // MaximumXIOWorkerThreadPoolSize property name
        // MaximumXIOWorkerThreadPoolSize
        public const string PROP_MAXIMUM_XIO_WORKER_THREAD_POOL_SIZE =
            "maxXIOWorkerThreads";

        // MinimumXIOWorkerThreadPoolSize property name
        // MinimumXIOWorkerThreadPoolSize
        public const string PROP_MINIMUM_XIO_WORKER_THREAD_POOL_SIZE = "minXIOWorkerThreads";

        // MinimumXIONetworkThreadPoolSize property name
        public const string PROP_MINIMUM_XIO_NETWORK_THREAD_POOL_SIZE =
            "minXIONetworkThreads";

        // XioRequestTimeout property name
        public const string PROP_XIO_REQUEST_TIMEOUT = "xioRequestTimeout";
        // XioTimeout property name
        private const string XIO_TIMEOUT = "xioTimeout";

        /// <summary>
        /// Each of these names is a key in the properties file; _LoadProperties looks it up in
        /// propertyMap with an exact, case-sensitive dictionary match.
        /// </summary>
        private const string ENABLE_EXTREMEMEMORY = "enableXM";

        private const string SECURITY_ENABLED = "securityEnabled";
        internal const string ENABLE_DYNAMIC_CONFIGURATION = "enableDynamicConfiguration";
        private const string TRANSPORT_TYPE = "transportType";

        private const string AUTHENTICATION_RETRY_COUNT = "authenticationRetryCount";
        private const string CREDENTIAL_AUTHENTICATION = "credentialAuthentication";
        private const string CREDENTIAL_GENERATOR_ASSEMBLY = "credentialGeneratorAssembly";
        private const string CREDENTIAL_GENERATOR_CLASS = "credentialGeneratorClass";
        private const string CREDENTIAL_GENERATOR_PROPS = "credentialGeneratorProps";
        private const string PROTOCOL = "protocol";
        /// <summary>
        /// The protocol names are matched case-insensitively by SetSslProtocol; the Tls11 and Tls12
        /// names are also compared against the SslProtocols enum member names in DetectTlsSupport.
        /// </summary>
        private const string SSL2 = "Ssl2";
        private const string SSL3 = "Ssl3";
        private const string TLS = "Tls";
        private const string DEFAULT = "Default";
        private const string TLS11 = "Tls11";
        private const string TLS12 = "Tls12";
        private const string PUBLIC_KEY_FILE = "publicKeyFile";

        // Log Pruning
        private const string LOG_PRUNING_ENABLED = "logPruningEnabled";
        /// <summary>
        /// Pruning is on unless the file says otherwise, and that matters for the validating
        /// setters below, which reject out-of-range values only while pruning is enabled.
        /// </summary>
        private const bool LOG_PRUNING_ENABLED_DEFAULT = true;
        private const String LOG_PRUNING_MAX_TOTAL_LOG_SIZE = "logPruningMaxTotalLogSize";
        private const int LOG_PRUNING_MAX_TOTAL_LOG_SIZE_DEFAULT = 0;
        private const String LOG_PRUNING_MAX_LOG_FILE_AGE = "logPruningMaxLogfileAge";
        /// <summary>
        /// A count of days; _LoadProperties and the field initializer turn it into a TimeSpan with
        /// FromDays, so 60 becomes a 60-day age limit.
        /// </summary>
        private const int LOG_PRUNING_MAX_LOG_FILE_AGE_DEFAULT = 60;
        private const String LOG_PRUNING_INVERVAL = "logPruningInterval";
        /// <summary>
        /// A count of hours, turned into a TimeSpan with FromHours, so the default interval is one
        /// hour.
        /// </summary>
        private const int LOG_PRUNING_INVERVAL_DEFAULT = 1;
        private const String LOG_PRUNING_TRIGGER_CHECK_INVERVAL = "logPruningTriggerCheckInterval";
        /// <summary>
        /// A count of minutes, turned into a TimeSpan with FromMinutes, so the default check runs
        /// every 15 minutes.
        /// </summary>
        private const int LOG_PRUNING_TRIGGER_CHECK_INVERVAL_DEFAULT = 15;
        private const String LOG_PRUNING_DIRECTORY_FILTERS = "logPruningDirectoryFilters";
        /// <summary>
        /// Comma-separated; _MakeDirectoryFilterSet splits on commas and trims, so this default
        /// yields a two-entry set whose second pattern has its leading space removed.
        /// </summary>
        private const String LOG_PRUNING_DIRECTORY_FILTERS_DEFAULT = "*_*_*_*, *_*_*";
        private const String LOG_PRUNING_FILE_FILTERS = "logPruningFileFilters";
        /// <summary>
        /// Eight comma-separated file patterns with no spaces; the '?' and '*' characters are kept
        /// because the validators exclude them from the invalid-character list.
        /// </summary>
        private const String LOG_PRUNING_FILE_FILTERS_DEFAULT = "SystemOut.log,SystemOut_?????.log,SystemErr.log,SystemErr_?????.log,SystemFirstFailure.log,SystemFirstFailure_?????.log,SystemTrc.log,SystemTrc_?????.log";

        // Threadpool monitor properties
        private const String THREADPOOL_MONITOR_MINLEVEL_THRESHOLD_PERCENT =
            "threadpoolMonitorMinLevelThresholdPercent";
        /// <summary>
        /// Public so other code can read the default; the setter accepts 0 through 100 inclusive.
        /// </summary>
        public const int THREADPOOL_MONITOR_MINLEVEL_THRESHOLD_PERCENT_DEFAULT = 80;

        private const String THREADPOOL_MONITOR_REPEAT_COUNT_UNTIL_LOG =
            "threadpoolMonitorRepeatCountUntilLog";
        /// <summary>
        /// Public default; the setter accepts any value of zero or more.
        /// </summary>
        public const int THREADPOOL_MONITOR_REPEAT_COUNT_UNTIL_LOG_DEFAULT = 5;

        /// <summary>
        /// Filled from a comma-separated preferZones value; stays null when the key is absent or
        /// empty.
        /// </summary>
        private String[] preferZones; // Default value is null.
        /// <summary>
        /// The setter accepts -1 and above, so this default sits at the lowest allowed value.
        /// </summary>
        private int requestRetryTimeout = -1; // Default value is -1.
        private Boolean shuffleBootstrapAddresses = true;

        private int maxXIONetworkThreads = 50; // Default value is 50

        private int maxXIOWorkerThreads = 128; // Default value is 128
        private int minXIOWorkerThreads = 128; // Default value is 128

        private int minXIONetworkThreads = 50; // Default value is 50

        private int xioRequestTimeout = DEFAULT_XIO_REQ_TIMEOUT; // Default value is 30s
        private int xioTimeout = XIO_DEFAULT_TIMEOUT; // Default value is 30
        private bool enableXM = false; // Default value is false.
        private bool isSecurityEnabled = false;//default is false
        private bool enableDynamicConfiguration = false;//default is false.
        /// <summary>
        /// Holds one of the three SecurityConstants transport codes; _SetTransportType maps the
        /// file text onto them and TransportTypeToString maps them back.
        /// </summary>
        private int transportType = SecurityConstants.SSL_SUPPORTED;
        private int authenticationRetryCount = 0; // Default value is 0.
        /// <summary>
        /// Holds one of the three SecurityConstants credential-authentication codes, mapped from
        /// and to text by _SetCredentialAuthentication and CredentialAuthenticationToString.
        /// </summary>
        private int credentialAuthentication = SecurityConstants.CREDENTIAL_AUTHENTICATION_SUPPORTED;
        private string credentialGeneratorAssembly = null;
        private string credentialGeneratorClass = null;
        private string credentialGeneratorProps = null;
        /// <summary>
        /// Set only by DetectTlsSupport from the constructor; they decide whether SetSslProtocol
        /// accepts "Tls11" and "Tls12" and whether those names appear in its error text.
        /// </summary>
        private bool isTls11Supported = false;
        private bool isTls12Supported = false;
        /// <summary>
        /// Hold the enum values found by name in DetectTlsSupport; they keep their default value
        /// when the matching flag is false, and SetSslProtocol reads them only when the flag is
        /// true.
        /// </summary>
        private SslProtocols tls11Protocol;
        private SslProtocols tls12Protocol;
        /// <summary>
        /// Left unchanged when the file has no protocol key, because SetSslProtocol returns early
        /// on null; ResetToDefault puts Default back first.
        /// </summary>
        private System.Security.Authentication.SslProtocols protocol = System.Security.Authentication.SslProtocols.Default;
        private string publicKeyFile = null; // Default value is NULL.

        // Log file pruning
        private bool logPruningEnabled = LOG_PRUNING_ENABLED_DEFAULT;
        // 0 means unlimited.  We're just keeping a single size from here out rather than
        // cache them in a double.
        private int logPruningMaxTotalLogSize = LOG_PRUNING_MAX_TOTAL_LOG_SIZE_DEFAULT;
        /// <summary>
        /// Instance field initializers run on every construction, before the constructor body, so
        /// each instance starts with these pruning defaults even though ResetToDefault does not
        /// touch them.
        /// </summary>
        private TimeSpan logPruningMaxLogfileAge =
            TimeSpan.FromDays(LOG_PRUNING_MAX_LOG_FILE_AGE_DEFAULT);
        private TimeSpan logPruningInterval = TimeSpan.FromHours(LOG_PRUNING_INVERVAL_DEFAULT);
        private TimeSpan logPruningTriggerCheckInterval =
            TimeSpan.FromMinutes(LOG_PRUNING_TRIGGER_CHECK_INVERVAL_DEFAULT);
        /// <summary>
        /// Built by parsing the default text, so a bad default pattern would throw
        /// ArgumentException while constructing any instance.
        /// </summary>
        HashSet<String> logPruningDirectoryFilters =
            _MakeDirectoryFilterSet(LOG_PRUNING_DIRECTORY_FILTERS_DEFAULT);
        /// <summary>
        /// Raw text of the directory-filters key as read from the file, or null when the key is
        /// absent; _LoadProperties stores it before parsing.
        /// </summary>
        private string logPruningDirectoryFiltersString = null;
        HashSet<String> logPruningFileFilters =
            _MakeFileFilterSet(LOG_PRUNING_FILE_FILTERS_DEFAULT);
        /// <summary>
        /// Raw text of the file-filters key, or null when absent, kept alongside the parsed set.
        /// </summary>
        private string logPruningFileFiltersString = null;

        // Threadpool monitor properties
        private int threadpoolMonitorMinLevelThresholdPercent =
            THREADPOOL_MONITOR_MINLEVEL_THRESHOLD_PERCENT_DEFAULT;
        private int threadpoolMonitorRepeatCountUntilLog =
            THREADPOOL_MONITOR_REPEAT_COUNT_UNTIL_LOG_DEFAULT;

        /// <summary>
        /// Milliseconds; XioRequestTimeout rejects anything below 1, so this 30000 default is well
        /// inside the allowed range.
        /// </summary>
        public static readonly int DEFAULT_XIO_REQ_TIMEOUT = 30000; // 30 sec

        /// <summary>
        /// Prefer a server to client in the local zone.
        /// </summary>
        public String[] PreferZones
        {
            set
            {
                // Stores the caller's array itself, so later changes to that array's elements show
                // through this property.
                this.preferZones = value;
            }
            get
            {
                return preferZones;
            }
        }

        /// <summary>
        /// Retry timeout in milliseconds.
        /// </summary>
        public int RequestRetryTimeout
        {
            set
            {
                // The lowest accepted value is -1; for example -1 and 0 are stored, while -2 is
                // logged and throws. FileModified catches that exception, so a bad edit to the
                // file leaves the old value in place.
                if (value < -1)
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), value, REQUEST_RETRY_TIMEOUT);
                    String exceptionString = String.Format(
                        "Value {0} is invalid for {1}. A valid value is any integer greater than or equal to zero.",
                       value,
                       REQUEST_RETRY_TIMEOUT);
                    throw new ArgumentException(exceptionString);
                }
                this.requestRetryTimeout = value;
            }
            get
            {
                return requestRetryTimeout;
            }
        }

        public bool ShuffleBootstrapAddresses
        {
            set
            {
                this.shuffleBootstrapAddresses = value;
            }
            get
            {
                return shuffleBootstrapAddresses;
            }
        }

        public int MaxXIONetworkThreads
        {
            set
            {
                this.maxXIONetworkThreads = value;
            }
            get
            {
                return maxXIONetworkThreads;
            }
        }

        public int MaxXIOWorkerThreads
        {
            set
            {
                this.maxXIOWorkerThreads = value;
            }
            get
            {
                return maxXIOWorkerThreads;
            }
        }

        public int MinXIOWorkerThreads
        {
            set
            {
                this.minXIOWorkerThreads = value;
            }
            get
            {
                return minXIOWorkerThreads;
            }
        }

        public int MinXIONetworkThreads
        {
            set
            {
                this.minXIONetworkThreads = value;
            }
            get
            {
                return minXIONetworkThreads;
            }
        }

        /// <summary>
        /// XIO Request timeout in milliseconds.
        /// </summary>
        public int XioRequestTimeout
        {
            set
            {
                // Zero is rejected here, unlike most timeouts in this class; for example 0 throws
                // and 1 is stored.
                if (value < 1)
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), value,
                                 PROP_XIO_REQUEST_TIMEOUT);
                    String exceptionString = String.Format(
                        "Value {0} is invalid for {1}. A valid value is any integer greater than or equal to 1.",
                       value,
                       PROP_XIO_REQUEST_TIMEOUT);
                    throw new ArgumentException(exceptionString);
                }
                this.xioRequestTimeout = value;
            }
            get
            {
                return xioRequestTimeout;
            }
        }

        /// <summary>
        /// KeepAlive interval in seconds.
        /// </summary>
        public int XioTimeout
        {
            set
            {
                // Zero is accepted; only negative values are logged and rejected.
                if (value < 0)
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"),
                                 value, XIO_TIMEOUT);
                    String exceptionString = String.Format(
                        "Value {0} is invalid for {1}. A valid value is any integer greater than or equal to zero.",
                       value,
                       XIO_TIMEOUT);
                    throw new ArgumentException(exceptionString);
                }
                this.xioTimeout = value;
            }
            get
            {
                return xioTimeout;
            }
        }

        /// <summary>
        /// Is extreme memory enabled.
        /// </summary>
        public Boolean EnableXM
        {
            set
            {
                this.enableXM = value;
            }
            get
            {
                return enableXM;
            }
        }

        /// <summary>
        /// Is security enabled.
        /// </summary>
        public Boolean IsSecurityEnabled
        {
            // Has no setter; only _LoadProperties sets it through the field reference, and the
            // _Set* parsers and SetSslProtocol read it to decide between logging and throwing.
            get
            {
                return isSecurityEnabled;
            }
        }

        /// <summary>
        /// Read-only, loaded from enableDynamicConfiguration in the file; within this class nothing
        /// else reads it apart from ToString.
        /// </summary>
        public Boolean EnableDynamicConfiguration
        {
            get
            {
                return enableDynamicConfiguration;
            }
        }

        /// <summary>
        /// Type of transport required.
        /// </summary>
        public int TransportType
        {
            set
            {
                // Only the three SecurityConstants codes pass; any other integer is logged and
                // thrown. The file loader skips this setter and writes the field through
                // _SetTransportType instead.
                if ((value != SecurityConstants.SSL_REQUIRED)
                    && (value != SecurityConstants.SSL_SUPPORTED)
                    && (value != SecurityConstants.TCP_IP))
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), value, TRANSPORT_TYPE);
                    String exceptStr = String.Format(
                        "Value {0} is invalid for {1}. The valid values are: SecurityConstants.SSL_REQUIRED, SecurityConstants.SSL_SUPPORTED, and SecurityConstants.TCP_IP.",
                       value,
                       TRANSPORT_TYPE);
                    throw new System.ArgumentException(exceptStr);
                }
                this.transportType = value;
            }
            get
            {
                return transportType;
            }
        }

        /// <summary>
        ///  The number of times Credential authentication is retried.
        /// </summary>
        public int AuthenticationRetryCount
        {
            set
            {
                // Zero means no retries and is allowed; _LoadProperties assigns through this
                // setter, so a negative count in the file throws during loading.
                if (value < 0)
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"),
                                 value, AUTHENTICATION_RETRY_COUNT);
                    String exceptString = String.Format(
                        "Value {0} is invalid for {1}. A valid value is any integer greater than or equal to zero.",
                       value,
                       AUTHENTICATION_RETRY_COUNT);
                    throw new System.ArgumentException(exceptString);
                }
                this.authenticationRetryCount = value;
            }
            get
            {
                return authenticationRetryCount;
            }
        }

        /// <summary>
        /// Type of credential authentication.
        /// </summary>
        public int CredentialAuthentication
        {
            set
            {
                // Only the three SecurityConstants credential codes pass. The file loader writes
                // the field directly through _SetCredentialAuthentication, not through this
                // setter.
                if ((value != SecurityConstants.CREDENTIAL_AUTHENTICATION_REQUIRED)
                    && (value != SecurityConstants.CREDENTIAL_AUTHENTICATION_SUPPORTED)
                    && (value != SecurityConstants.CREDENTIAL_AUTHENTICATION_NEVER))
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), value, CREDENTIAL_AUTHENTICATION);
                    String exceptStr = String.Format(
                        "Value {0} is invalid for {1}. The valid values are: SecurityConstants.CREDENTIAL_AUTHENTICATION_REQUIRED, SecurityConstants.CREDENTIAL_AUTHENTICATION_SUPPORTED, or SecurityConstants.CREDENTIAL_AUTHENTICATION_NEVER.",
                       value,
                       CREDENTIAL_AUTHENTICATION);
                    throw new System.ArgumentException(exceptStr);
                }
                this.credentialAuthentication = value;
            }
            get
            {
                return credentialAuthentication;
            }
        }

        /// <summary>
        /// Credential Generator Assembly.
        /// </summary>
        public string CredentialGeneratorAssembly
        {
            set
            {
                this.credentialGeneratorAssembly = value;
            }
            get
            {
                // The stored value keeps its escaping; each read returns a new string with every
                // backslash-equals pair turned into '=', for example Version\=1 read back as
                // Version=1.
                string result = credentialGeneratorAssembly;
                if (result != null)
                {
                    result = result.Replace("\\=", "=");
                }
                return result;
            }
        }

        /// <summary>
        /// Credential Generator Class.
        /// </summary>
        public string CredentialGeneratorClass
        {
            set
            {
                this.credentialGeneratorClass = value;
            }
            get
            {
                return credentialGeneratorClass;
            }
        }

        /// <summary>
        /// Credential Generator Properties.
        /// </summary>
        public string CredentialGeneratorProps
        {
            set
            {
                this.credentialGeneratorProps = value;
            }
            get
            {
                // Like the assembly getter, but it also turns backslash-colon into ':', for
                // example a\=b\:c read back as a=b:c. The stored value is never changed.
                string result = credentialGeneratorProps;

                if (result != null)
                {
                    result = result.Replace("\\=", "=");
                    result = result.Replace("\\:", ":");
                }

                return result;
            }
        }

        /// <summary>
        /// Protocol to be used.
        /// </summary>
        public SslProtocols Protocol
        {
            set
            {
                this.protocol = value;
            }
            get
            {
                return protocol;
            }
        }

        /// <summary>
        /// public key file
        /// </summary>
        public string PublicKeyFile
        {
            set
            {
                this.publicKeyFile = value;
            }
            get
            {
                if (publicKeyFile != null)
                {
                    //Replacing "\\:" in the KeyStore would interfere with subsequent parsing,
                    //so keep the "\\:" value around in a protected manner.
                    return publicKeyFile.Replace("\\:", ":");
                }
                else
                {
                    // Null passes through unchanged when the key was absent from the file.
                    return publicKeyFile;
                }
            }
        }

        /// <summary>
        /// Indicates if log pruning is enabled.
        /// </summary>
        public bool LogPruningEnabled
        {
            set { this.logPruningEnabled = value; }
            get { return this.logPruningEnabled; }
        }
        /// <summary>
        /// The maximum size of all logs in bytes.
        /// </summary>
        public int LogPruningMaxTotalLogSize
        {
            set
            {
                // The check depends on LogPruningEnabled, which is why _LoadProperties sets that
                // flag first. With pruning disabled, a negative size such as -5 is stored without
                // complaint.
                if ((value < 0) && this.LogPruningEnabled)
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), value,
                                 LOG_PRUNING_MAX_TOTAL_LOG_SIZE);
                    String exceptionString = String
                        .Format("Value {0} is invalid for {1}. A valid value is any integer greater than or equal to zero.",
                                value,
                                LOG_PRUNING_MAX_TOTAL_LOG_SIZE);
                    throw new ArgumentException(exceptionString);
                }
                this.logPruningMaxTotalLogSize = value;
            }
            get { return this.logPruningMaxTotalLogSize; }
        }

        /// <summary>
        /// The age in days after which we should delete eligible log files.
        /// </summary>
        public TimeSpan LogPruningMaxLogfileAge
        {
            set
            {
                // Zero is allowed here, so TimeSpan.Zero passes; only negative spans are rejected,
                // and only while pruning is enabled. The error text reports the whole-day part of
                // the span.
                if ((value < TimeSpan.Zero) && this.LogPruningEnabled)
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), value.Days,
                                 LOG_PRUNING_MAX_LOG_FILE_AGE);
                    String exceptionString = String
                        .Format("Value {0} is invalid for {1}. A valid value is any integer greater than zero.",
                                value.Days,
                                LOG_PRUNING_MAX_LOG_FILE_AGE);
                    throw new ArgumentException(exceptionString);
                }
                this.logPruningMaxLogfileAge = value;
            }
            get { return this.logPruningMaxLogfileAge; }
        }

        /// <summary>
        /// The interval, in hours, we wait to rerun the aging process that
        /// renames log files to longer and longer names based on their age.
        /// </summary>
        public TimeSpan LogPruningInterval
        {
            set
            {
                // Unlike the age check, a zero interval is rejected too, so a file value of 0
                // hours throws when pruning is enabled.
                if ((value <= TimeSpan.Zero) && this.LogPruningEnabled)
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), value.Hours,
                                 LOG_PRUNING_INVERVAL);
                    String exceptionString = String
                        .Format("Value {0} is invalid for {1}. A valid value is any integer greater than zero.",
                                value.Hours,
                                LOG_PRUNING_INVERVAL);
                    throw new ArgumentException(exceptionString);
                }
                this.logPruningInterval = value;
            }
            get { return this.logPruningInterval; }
        }

        /// <summary>
        /// The interval, in minutes, to check the logs to see if we should prune.
        /// </summary>
        public TimeSpan LogPruningTriggerCheckInterval
        {
            set
            {
                // A zero trigger interval passes; only negative spans fail. The error reports the
                // span's Minutes component, so -90 minutes would show as -30.
                if ((value < TimeSpan.Zero) && this.LogPruningEnabled)
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), value.Minutes,
                                 LOG_PRUNING_TRIGGER_CHECK_INVERVAL);
                    String exceptionString = String
                        .Format("Value {0} is invalid for {1}. A valid value is any integer greater than zero.",
                                value.Minutes,
                                LOG_PRUNING_TRIGGER_CHECK_INVERVAL);
                    throw new ArgumentException(exceptionString);
                }
                this.logPruningTriggerCheckInterval = value;
            }
            get { return this.logPruningTriggerCheckInterval; }
        }

        /// <summary>
        /// A set of filter strings identifying which directory names are eligible for pruning
        /// </summary>
        public HashSet<string> LogPruningDirectoryFilters
        {
            set
            {
                // Null restores the parsed default set rather than storing null. _LoadProperties
                // depends on this: when the key is absent, _MakeDirectoryFilterSet returns null
                // and this branch puts the default back.
                if (value == null)
                {
                    this.logPruningDirectoryFilters =
                      _MakeDirectoryFilterSet(LOG_PRUNING_DIRECTORY_FILTERS_DEFAULT);
                }
                else
                {
                    this.logPruningDirectoryFilters = value;
                }
            }
            get { return this.logPruningDirectoryFilters; }
        }

        /// <summary>
        /// A set of filter strings identifying which log file names are eligible for pruning
        /// </summary>
        public HashSet<string> LogPruningFileFilters
        {
            set
            {
                // Null likewise falls back to a default set, so an absent file-filters key leaves
                // a non-null set in place.
                if (value == null)
                {
                    this.logPruningFileFilters =
                      _MakeDirectoryFilterSet(LOG_PRUNING_FILE_FILTERS_DEFAULT);
                }
                else
                {
                    this.logPruningFileFilters = value;
                }
            }
            get { return this.logPruningFileFilters; }
        }

        public int ThreadpoolMonitorMinLevelThresholdPercent
        {
            set
            {
                // Bounds are inclusive: 0 and 100 are stored, while 101 or -1 is logged and
                // thrown.
                if (value >= 0 && value <= 100 /* percent */ )
                {
                    this.threadpoolMonitorMinLevelThresholdPercent = value;
                }
                else
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), value,
                                 THREADPOOL_MONITOR_MINLEVEL_THRESHOLD_PERCENT);
                    String exceptionString = String
                        .Format("Value {0} is invalid for {1}. A valid value is any integer greater than or equal to zero and less than or equal to 100.",
                                value,
                                THREADPOOL_MONITOR_MINLEVEL_THRESHOLD_PERCENT);
                    throw new ArgumentException(exceptionString);
                }
            }
            get
            {
                return this.threadpoolMonitorMinLevelThresholdPercent;
            }
        }

        public int ThreadpoolMonitorRepeatCountUntilLog
        {
            set
            {
                // Zero is accepted; only negative counts throw.
                if (value >= 0)
                {
                    this.threadpoolMonitorRepeatCountUntilLog = value;
                }
                else
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), value,
                                 THREADPOOL_MONITOR_REPEAT_COUNT_UNTIL_LOG);
                    String exceptionString = String
                        .Format("Value {0} is invalid for {1}. A valid value is any integer greater than zero.",
                                value,
                                THREADPOOL_MONITOR_REPEAT_COUNT_UNTIL_LOG);
                    throw new ArgumentException(exceptionString);
                }
            }
            get
            {
                return this.threadpoolMonitorRepeatCountUntilLog;
            }
        }

        /// <summary>
        /// Splits the text on commas, trims each piece, skips pieces that trim to nothing and
        /// checks each of the others with IsValidDirectoryFilterString. Null input returns null,
        /// which the property setters treat as a request for the default. One bad entry rejects the
        /// whole string with ArgumentException rather than dropping only that entry. For example
        /// "a*, ,b?" gives {"a*","b?"}.
        /// </summary>
        private static HashSet<string> _MakeDirectoryFilterSet(string filterString)
        {
            HashSet<String> filterSet = new HashSet<string>();

            // Null is the signal used by _LoadProperties when the key is absent; returning null
            // here rather than an empty set lets the property setter substitute the default.
            if (filterString == null)
            {
                filterSet = null;
                return filterSet;
            }

            // Add each directory filter, which are denoted in our syntax as strings separated
            // by commas.
            string[] filters = filterString.Split(new Char[] { ',' },
                                                  StringSplitOptions.RemoveEmptyEntries);
            foreach (string filter in filters)
            {
                // RemoveEmptyEntries drops only truly empty pieces; a piece holding just spaces
                // survives the split, trims to length 0 and is skipped here.
                string testFilter = filter.Trim();
                if (testFilter.Length == 0)
                    continue;
                if (IsValidDirectoryFilterString(testFilter))
                {
                    filterSet.Add(testFilter);
                }
                else
                {
                    // The log and the exception report the whole original string, not only the
                    // entry that failed; the failing character itself is logged by the validator
                    // when FFDC logging is on.
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), filterString,
                                 LOG_PRUNING_DIRECTORY_FILTERS);
                    string exceptionString = String
                        .Format("Value '{0}' is invalid for {1}. A valid value is a comma separated list of valid directory search patterns.",
                                Modify.ToString(filterString),
                                LOG_PRUNING_DIRECTORY_FILTERS);
                    throw new ArgumentException(exceptionString);
                }
            }

            return filterSet;
        }

        /// <summary>
        /// Same splitting, trimming and all-or-nothing rule as _MakeDirectoryFilterSet, but each
        /// entry is checked with IsValidFileFilterString. Null input returns null, which
        /// LogPruningFileFilters replaces with a default set.
        /// </summary>
        private static HashSet<string> _MakeFileFilterSet(string filterString)
        {
            HashSet<String> filterSet = new HashSet<string>();

            if (filterString == null)
            {
                filterSet = null;
                return filterSet;
            }

            // Add each directory filter, which are denoted in our syntax as strings separated
            // by commas.
            string[] filters = filterString.Split(new Char[] { ',' },
                                                  StringSplitOptions.RemoveEmptyEntries);
            foreach (string filter in filters)
            {
                string testFilter = filter.Trim();
                if (testFilter.Length == 0)
                    continue;
                if (IsValidFileFilterString(testFilter))
                {
                    filterSet.Add(testFilter);
                }
                else
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), filterString,
                                 LOG_PRUNING_FILE_FILTERS);
                    string exceptionString = String
                        .Format("Value '{0}' is invalid for {1}. A valid value is a comma separated list of valid file search patterns.",
                                Modify.ToString(filterString),
                                LOG_PRUNING_FILE_FILTERS);
                    throw new ArgumentException(exceptionString);
                }
            }

            return filterSet;
        }

        /// <summary>
        /// Tests whether a given filter is a legal filter for matching a directory
        ///    name.
        /// </summary>
        /// <param name="filter">Tested filter.</param>
        /// <returns>true if valid, false if not.</returns>
        private static bool IsValidDirectoryFilterString(string filter)
        {
            // The filter is valid unless it holds a character that is invalid in a path; the
            // wildcards '*' and '?' are exempt so that search patterns pass. For example a filter
            // containing a tab character fails, while "*_*_*" passes.
            bool isValid = true;

            int i = 0;
            int j = 0;
            // The array is sized to the full invalid list, but only j slots are filled; the
            // remaining slots stay '\0', which IndexOfAny then also treats as invalid.
            char[] invalidPathChars = System.IO.Path.GetInvalidPathChars();
            char[] invalidChars = new char[invalidPathChars.Length];
            // Invalid DirectoryFilterString would not contain '?' and '*'
            for (i = 0; i < invalidPathChars.Length; i++)
            {
                // Removing the two wildcards from the invalid set keeps patterns such as
                // "SystemOut_?????.log" legal even on runtimes that list '*' or '?' as invalid
                // path characters.
                if (invalidPathChars[i] != '*' && invalidPathChars[i] != '?')
                {
                    invalidChars[j++] = invalidPathChars[i];
                }
            }

            // IndexOfAny gives the first offending position, which is reused to name the bad
            // character in the first-failure log.
            if (-1 != (i = filter.IndexOfAny(invalidChars)))
            {
                if (logger.IsFFDCEnabled)
                {
                    logger.FirstFail("Pruning directory filter {0} has an invalid character '{1}'",
                                     filter, filter[i]);
                }
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Tests whether a given filter is a legal filter for matching a file
        ///    name.
        /// </summary>
        /// <param name="filter">Tested filter.</param>
        /// <returns>true if valid, false if not.</returns>
        private static bool IsValidFileFilterString(string filter)
        {
            // Applies the same rule as the directory validator: any invalid path character except
            // '*' and '?' makes the filter invalid. The result is used by _MakeFileFilterSet.
            bool isValid = true;

            int i = 0;
            int j = 0;
            // The invalid list comes from the path-character set, not the file-name set, so a '\'
            // inside a file filter is not rejected here.
            char[] invalidPathChars = System.IO.Path.GetInvalidPathChars();
            char[] invalidChars = new char[invalidPathChars.Length];
            // Invalid FileFilterString would not contain '?' and '*'
            for (i = 0; i < invalidPathChars.Length; i++)
            {
                if (invalidPathChars[i] != '*' && invalidPathChars[i] != '?')
                {
                    invalidChars[j++] = invalidPathChars[i];
                }
            }

            if (-1 != (i = filter.IndexOfAny(invalidChars)))
            {
                if (logger.IsFFDCEnabled)
                {
                    logger.FirstFail("Pruning file filter {0} has an invalid character '{1}'",
                                     filter, filter[i]);
                }
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Starts watching the properties file at propPath. The watcher is stored on this instance,
        /// while changes are applied to clientProp, so the two are the same object only when the
        /// caller passes this. Each call creates a new watcher and overwrites the field, and
        /// stopDynamicConfigWatcher reaches only the most recent one.
        /// </summary>
        public void MonitorClientProperties(string propPath, ClientProperties clientProp)
        {
            // The path must contain a backslash: for C:\cfg\client.props the directory is C:\cfg
            // and the file is client.props. With no backslash, LastIndexOf returns -1 and
            // Substring(0, -1) throws ArgumentOutOfRangeException; forward slashes are not treated
            // as separators.
            String parentDirectoryPath = propPath.Substring(0, propPath.LastIndexOf('\\'));
            String fileToBeMonitored = propPath.Substring(propPath.LastIndexOf('\\') + 1);

            if (logger.IsDebugEnabled)
                logger.Debug("The Client properties file currently being used is: " + parentDirectoryPath + "\\" + fileToBeMonitored);

            //Created to help find the property file for monitoring the client
            watcher = new FileSystemWatcher(parentDirectoryPath, fileToBeMonitored);

            // The handler captures clientProp and its current propertyMap. Later edits are
            // compared against this map, whose requestRetryTimeout entry follows each applied change.
            watcher.Changed += new FileSystemEventHandler((s, e) => FileModified(s, e, clientProp.propertyMap, clientProp));
            // Watcher errors only go to the error log; they do not stop monitoring or raise
            // rrthandler.
            watcher.Error += new System.IO.ErrorEventHandler(FileError);
            watcher.IncludeSubdirectories = false;
            // Events start flowing only after this flag is set, so both handlers are wired first
            // and no change is missed between setup steps.
            watcher.EnableRaisingEvents = true;
            if (logger.IsDebugEnabled)
                logger.Debug("Listening for events in the loaded client property file");
        }

        /// <summary>
        /// Parses the modified file and gets the list of new properties modified after its been changed. 
        /// </summary>
        /// <param name="iProp">
        /// A list of input properties which were loaded and to be dynamically modified if the new property does not resemble this.
        /// </param>
        public static void FileModified(Object o, FileSystemEventArgs e, IDictionary<string, string> iProp, ClientProperties prop)
        {
            // Runs on the thread that raises the watcher event. Its flow: wait, reparse the file,
            // diff it against iProp, apply requestRetryTimeout if that value changed, notify
            // subscribers and record the applied value back into iProp.
            if (logger.IsDebugEnabled)
                logger.Debug("Event Fired and File {0} has been {1}", e.FullPath, e.ChangeType);

            // Without some delay it would throw file in use Exception. At present-purely empirical didn't  want to use an event handler
            Thread.Sleep(2000);

            // Parse the client properties file.
            IDictionary<string, string> newClientProperties;
            try
            {
                // ParseProperties reads the whole file again. If the file is still locked or gone,
                // the IOException is logged at debug level and this change is ignored; the next
                // Changed event tries again.
                newClientProperties = prop.ParseProperties(e.FullPath);
            }
            catch (IOException ex)
            {
                if (logger.IsDebugEnabled) logger.Debug("Error reading client properties file {0} - {1}. {2}", e.FullPath, ex.GetType(), ex.Message);
                return;
            }

            var changedPropertyList = new Dictionary<string, string>();

            // Only keys that were in the originally loaded map are compared, so properties newly
            // added to the file are ignored without any log.
            foreach (var key in iProp.Keys)
            {
                if (newClientProperties.Keys.Contains(key))
                {
                    // Values are compared as trimmed strings, so 5000 changed to 05000 counts as a
                    // change even though the number is the same.
                    if (!iProp[key].Equals(newClientProperties[key]))
                    {
                        changedPropertyList.Add(key, newClientProperties[key]);
                    }
                }
                else
                {
                    // A key deleted from the file keeps its loaded value; only this debug message
                    // records it.
                    if (logger.IsDebugEnabled) logger.Debug("Property {0} cannot be dynamically removed at this time.", key);
                }
            }

            if (logger.IsDebugEnabled)
            {
                foreach (var kvp in changedPropertyList)
                {
                    logger.Debug("Changed value list, Key: {0}, Value: {1}", kvp.Key, kvp.Value);
                }
            }

            //the dynamic configuration properties are checked here
            try
            {
                // Everything below hinges on requestRetryTimeout being among the changed keys; if
                // only other keys changed, nothing is applied and each is merely logged.
                var timeout = changedPropertyList.ContainsKey(REQUEST_RETRY_TIMEOUT);

                if (timeout)
                {
                    //Property name - requestRetryTimeout
                    var property = Convert.ToInt32(changedPropertyList[REQUEST_RETRY_TIMEOUT]);
                    // Both branches apply the value and raise the event in the same way; the else
                    // branch only adds a debug note that the other changed keys were not applied.
                    // For example, with requestRetryTimeout 5000→10000 and xioTimeout 30→60, the
                    // timeout becomes 10000 and xioTimeout stays 30.
                    if (changedPropertyList.Count == 1)
                    {
                        prop.RequestRetryTimeout = property;
                        if (rrthandler != null)
                        {
                            rrthandler(prop);
                        }
                    }
                    else
                    {
                        // The setter runs before the event, so subscribers reading
                        // prop.RequestRetryTimeout see the new value. If the setter throws on a
                        // value below -1, the event is not raised.
                        prop.RequestRetryTimeout = property;
                        if (rrthandler != null)
                        {
                            rrthandler(prop);
                        }
                        if (logger.IsDebugEnabled) logger.Debug("Only requestRetryTimout is dynamically modifiable at this time.");
                    }
                    // Recording the applied value makes the next comparison see no change for this
                    // key. Other changed keys are not recorded, so they are reported as changed
                    // again on every later event.
                    iProp[REQUEST_RETRY_TIMEOUT] = changedPropertyList[REQUEST_RETRY_TIMEOUT];
                }
                else
                {
                    if (logger.IsDebugEnabled)
                    {
                        foreach (var kvp in changedPropertyList)
                        {
                            logger.Debug("The Property {0} is not dynamically modifiable at this time", kvp.Key);
                        }
                    }
                }

                // Both maps are local to this call, so clearing them has no effect outside it.
                newClientProperties.Clear();
                changedPropertyList.Clear();
            }
            catch (Exception ex)
            {
                // Catches a non-numeric value from Convert.ToInt32, an out-of-range value rejected
                // by the setter and any exception thrown by an rrthandler subscriber; in every
                // case it is only logged at debug level and iProp keeps its previous entry.
                if (logger.IsDebugEnabled) logger.Debug("Error during Dynamic client configuration requestRetryTimeout() parsing - {0}. {1}", ex.GetType(), ex.Message);
            }
        }

        /// <summary>
        /// Null until MonitorClientProperties runs; public, so other code can reach the watcher
        /// directly.
        /// </summary>
        public System.IO.FileSystemWatcher watcher;

        /// <summary>
        /// Static because it uses no instance state; the message comes from the exception carried
        /// by the watcher's error event.
        /// </summary>
        public static void FileError(Object o, ErrorEventArgs e)
        {
            logger.Error("Error while monitoring Client properties file: " + e.GetException().Message);
        }

        /// <summary>
        /// Does nothing when monitoring was never started. Raising is disabled before disposal, and
        /// the field keeps the disposed watcher afterwards.
        /// </summary>
        public void stopDynamicConfigWatcher()
        {
            if (watcher != null)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
            }
        }

        /// <summary>
        /// Connection multiplicity limit.
        /// </summary>
        public uint XIOMultiplicityLimit
        {
            // The setter accepts any uint; the lower bound of 1 is enforced only when
            // _LoadProperties reads the value from the file.
            set
            {
                this.xioMultiplicityLimit = value;
            }
            get
            {
                return xioMultiplicityLimit;
            }
        }

        /// <summary>
        /// Buffer pool depth.
        /// </summary>
        public int BufferPoolDepth
        {
            set
            {
                // Zero is accepted; only negative depths are logged and thrown.
                if (value < 0)
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), value, BUFFER_POOL_DEPTH);
                    String exceptStr = String.Format(
                        "Value {0} is invalid for {1}. A valid value is any integer greater than or equal to zero.",
                       value,
                       BUFFER_POOL_DEPTH);
                    throw new System.ArgumentException(exceptStr);
                }
                this.bufferPoolDepth = value;
            }
            get
            {
                return bufferPoolDepth;
            }
        }

        /// <summary>
        /// Buffer pool sizes.
        /// </summary>
        public int[] BufferPoolSizes
        {
            set
            {
                // Stores the caller's array without validation; checking that each entry parses as
                // an integer happens in _LoadProperties.
                bufferPoolSizes = value;
            }
            get
            {
                return bufferPoolSizes;
            }
        }
        /// <summary>
        /// Stays null when the file has no bufferPoolSizes key, and ResetToDefault puts it back to
        /// null before each load.
        /// </summary>
        private int[] bufferPoolSizes = null;

        /// <summary>
        /// XIO Read timeout in seconds.
        /// </summary>
        public int XioReadTimeout
        {
            set
            {
                // Zero is allowed; negative values throw. The write-timeout setter below applies
                // the same rule.
                if (value < 0)
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"),
                                 value, XIO_READ_TIMEOUT);
                    String exceptionString = String.Format(
                        "Value {0} is invalid for {1}. A valid value is any integer greater than or equal to zero.",
                       value,
                       XIO_READ_TIMEOUT);
                    throw new ArgumentException(exceptionString);
                }
                this.xioReadTimeout = value;
            }
            get
            {
                return xioReadTimeout;
            }
        }

        /// <summary>
        /// XIO Write timeout in seconds.
        /// </summary>
        public int XioWriteTimeout
        {
            set
            {
                if (value < 0)
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"),
                                 value, XIO_WRITE_TIMEOUT);
                    String exceptionString = String.Format(
                        "Value {0} is invalid for {1}. A valid value is any integer greater than or equal to zero.",
                       value,
                       XIO_WRITE_TIMEOUT);
                    throw new ArgumentException(exceptionString);
                }
                this.xioWriteTimeout = value;
            }
            get
            {
                return xioWriteTimeout;
            }
        }

        /// <summary>
        /// Certificate Alias.
        /// </summary>
        public string Alias
        {
            set
            {
                this.alias = value;
            }
            get
            {
                return alias;
            }
        }

        /// <summary>
        /// Client Certificate key store.
        /// </summary>
        public StoreLocation ClientCertificateKeyStoreLocation
        {
            set
            {
                clientCertificateKeyStoreLocation = value;
            }
            get
            {
                return clientCertificateKeyStoreLocation;
            }
        }

        /// <summary>
        /// Maps the file text to a StoreLocation, ignoring case: "currentuser" and "LocalMachine"
        /// both match. An empty or null value selects CurrentUser. Any other text is logged; it
        /// throws only when security is enabled, otherwise the property keeps its previous value.
        /// </summary>
        private void _SetKeyStoreLocation(string location)
        {
            if (location == null || location.Length == 0)
            {
                ClientCertificateKeyStoreLocation = CLIENT_CERTIFICATE_KEY_STORE_LOCATION_DEFAULT;
            }
            else if (location.ToLower().Equals(StoreLocation.CurrentUser.ToString().ToLower()))
            {
                ClientCertificateKeyStoreLocation = StoreLocation.CurrentUser;
            }
            else if (location.ToLower().Equals(StoreLocation.LocalMachine.ToString().ToLower()))
            {
                ClientCertificateKeyStoreLocation = StoreLocation.LocalMachine;
            }
            else
            {
                logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), location, CLIENT_CERTIFICATE_KEY_STORE_LOCATION);
                // isSecurityEnabled must already be loaded for this check to work; _LoadProperties
                // reads it well before calling this method.
                if (isSecurityEnabled)
                {
                    String exceptString = String.Format(
                        "Value {0} is invalid for property {1}. The valid values are: " + StoreLocation.CurrentUser + ", " + StoreLocation.LocalMachine,
                       location,
                       CLIENT_CERTIFICATE_KEY_STORE_LOCATION);
                    throw new ArgumentException(exceptString);
                }
            }
        }

        /// <summary>
        /// Client Certificate key store.
        /// </summary>
        public string ClientCertificateKeyStore
        {
            set
            {
                clientCertificateKeyStore = value;
            }
            get
            {
                return clientCertificateKeyStore;
            }
        }

        /// <summary>
        /// A friendly name string from the X509 certificate to be used to find the cert
        /// </summary>
        public string ClientCertificateFriendlyName
        {
            set
            {
                clientCertificateFriendlyName = value;
            }
            get
            {
                return clientCertificateFriendlyName;
            }
        }

        /// <summary>
        /// A subject string from the X509 certificate to be used to find the cert
        /// </summary>
        public string ClientCertificateSubject
        {
            set
            {
                clientCertificateSubject = value;
            }
            get
            {
                return clientCertificateSubject;
            }
        }

        /// <summary>
        /// Key store.
        /// </summary>
        public string KeyStore
        {
            set
            {
                keyStore = value;
            }
            get
            {
                return keyStore;
            }
        }

        /// <summary>
        /// Type of key store.
        /// </summary>
        public string KeyStoreType
        {
            set
            {
                keyStoreType = value;
            }
            get
            {
                return keyStoreType;
            }
        }

        /// <summary>
        /// Password for key store.
        /// </summary>
        public string KeyStorePassword
        {
            set
            {
                keyStorePassword = value;
            }
            get
            {
                return keyStorePassword;
            }
        }

        /// <summary>
        /// Trust store.
        /// </summary>
        public string TrustStore
        {
            set
            {
                trustStore = value;
            }
            get
            {
                return trustStore;
            }
        }

        /// <summary>
        /// Type of trust store.
        /// </summary>
        public string TrustStoreType
        {
            set
            {
                trustStoreType = value;
            }
            get
            {
                return trustStoreType;
            }
        }

        /// <summary>
        /// Password for trust store.
        /// </summary>
        public string TrustStorePassword
        {
            set
            {
                trustStorePassword = value;
            }
            get
            {
                return trustStorePassword;
            }
        }

        /// <summary>
        /// The amount of time, in milliseconds, to wait while executing a socket
        /// send operation during transport probing.  The default value is 1000.
        /// 0 (or less) means wait indefinitely.
        /// </summary>
        public int TransportProbeSocketSendTimeout
        {
            set
            {
                // -1 is the lowest accepted value; the doc text above also describes 0 and below
                // as waiting indefinitely, while -2 or lower is logged and thrown. The stream-read
                // timeout below uses the same rule.
                if (value < -1)
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), value,
                                 TRANSPORT_PROBE_SOCKET_SEND_TIMEOUT);
                    string exceptionString = String.Format(
                        "Value {0} is invalid for {1}. " +
                        "A valid value is any integer greater than or equal to -1 (infinite timeout).",
                       value, TRANSPORT_PROBE_SOCKET_SEND_TIMEOUT);
                    throw new ArgumentException(exceptionString);
                }
                this.transportProbeSocketSendTimeout = value;
            }
            get
            {
                return transportProbeSocketSendTimeout;
            }
        }
        /// <summary>
        /// Milliseconds; used both as the field initializer and by ResetToDefault.
        /// </summary>
        public const int TRANSPORT_PROBE_SOCKET_SEND_TIMEOUT_DEFAULT = 1000;

        /// <summary>
        /// The amount of time, in milliseconds, to wait while reading from the network 
        /// stream during transport probing.  The default value is 1000.
        /// 0 (or less) means wait indefinitely.
        /// </summary>
        public int TransportProbeStreamReadTimeout
        {
            set
            {
                if (value < -1)
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), value,
                                 TRANSPORT_PROBE_STREAM_READ_TIMEOUT);
                    string exceptionString = String.Format(
                        "Value {0} is invalid for {1}. " +
                        "A valid value is any integer greater than or equal to -1 (infinite timeout).",
                       value, TRANSPORT_PROBE_STREAM_READ_TIMEOUT);
                    throw new ArgumentException(exceptionString);
                }
                this.transportProbeStreamReadTimeout = value;
            }
            get
            {
                return transportProbeStreamReadTimeout;
            }
        }
        public const int TRANSPORT_PROBE_STREAM_READ_TIMEOUT_DEFAULT = 1000;

        /// <summary>
        /// Matches DEFAULT_XIO_MULTIPLICITY_LIMIT; ResetToDefault writes the same literal 2 again.
        /// </summary>
        private uint xioMultiplicityLimit = 2;  /* DEFAULT_XIO_MULTIPLICITY_LIMIT */
        // Buffer pool depth
        private int bufferPoolDepth = 10; // Default value is 10.
        // Read timeout

        private int xioReadTimeout = XIO_DEFAULT_TIMEOUT; // Default value is 30
        // Write timeout (Default value 30s)
        private int xioWriteTimeout = XIO_DEFAULT_TIMEOUT; // Default value is 30
        private string alias = null; // Default value is null.
        /// <summary>
        /// Constants are initialized at compile time, so these initializers can refer to constants
        /// declared lower in the class.
        /// </summary>
        private StoreLocation clientCertificateKeyStoreLocation =
           CLIENT_CERTIFICATE_KEY_STORE_LOCATION_DEFAULT;
        /// <summary>
        /// The store name defaults to "My"; _LoadProperties also restores it when the key is
        /// missing, because that read first assigns null.
        /// </summary>
        private string clientCertificateKeyStore = CLIENT_CERTIFICATE_KEY_STORE_DEFAULT;
        private string clientCertificateFriendlyName = null;
        private string clientCertificateSubject = null;
        private string keyStore = null; // Default value is null.
        private string keyStoreType = null; // Default value is null.
        private string keyStorePassword = null; // Default value is null.
        private string trustStore = null; // Default value is null.
        private string trustStoreType = null; // Default value is null.
        private string trustStorePassword = null;
        private int transportProbeSocketSendTimeout = TRANSPORT_PROBE_SOCKET_SEND_TIMEOUT_DEFAULT;
        private int transportProbeStreamReadTimeout = TRANSPORT_PROBE_STREAM_READ_TIMEOUT_DEFAULT;

        /// <summary>
        /// Default constructor for ClientProperties instance.
        /// </summary>
        public ClientProperties()
        {
            // TLS detection must come before any SetSslProtocol call, because that method reads
            // the flags this call sets. The empty map makes _GetValue safe to use before any file
            // is read.
            DetectTlsSupport();
            propertyMap = new Dictionary<string, string>();

        }

        /// <summary>
        /// ClientProperties constructor to load the properties values from
        /// a property file.
        /// </summary>
        /// <param name="propertyFile">name of the property file.</param>
        /// <exception cref="System.ArgumentException">If there is error in the
        /// value of properties read from the property file.</exception>
        public ClientProperties(String propertyFile)
            : this()
        {
            // Chaining to this() guarantees TLS detection and a non-null propertyMap before
            // ReadFile clears and replaces the map. File-read errors and invalid values propagate
            // out of the constructor.
            ReadFile(propertyFile);
        }

        /// <summary>
        /// Walks every SslProtocols enum value and matches member names against "Tls12" and "Tls11"
        /// ignoring case. Finding them by name means SetSslProtocol accepts those two names only
        /// when the running framework's enum defines them.
        /// </summary>
        private void DetectTlsSupport()
        {
            foreach (var protocolOption in System.Enum.GetValues(typeof(System.Security.Authentication.SslProtocols)))
            {
                // Enum.GetName returns one name per value, so if a value had several names this
                // comparison could miss an alias; a plain match sets the flag and keeps the enum
                // value for later use.
                if (0 == String.Compare(System.Enum.GetName(typeof(System.Security.Authentication.SslProtocols), protocolOption), TLS12, System.StringComparison.OrdinalIgnoreCase))
                {
                    isTls12Supported = true;
                    tls12Protocol = (System.Security.Authentication.SslProtocols)protocolOption;
                }
                else if (0 == String.Compare(System.Enum.GetName(typeof(System.Security.Authentication.SslProtocols), protocolOption), TLS11, System.StringComparison.OrdinalIgnoreCase))
                {
                    isTls11Supported = true;
                    tls11Protocol = (System.Security.Authentication.SslProtocols)protocolOption;
                }
            }
        }

        /// <summary>
        /// Sets all values to defaults
        /// </summary>
        public void ResetToDefault()
        {
            // Restores the connection, security, buffer and transport-probe fields. The
            // log-pruning, thread-pool-monitor, XIO thread-count, key-store-location and
            // certificate-name fields are not touched here; _LoadProperties assigns most of them
            // afterwards, but the thread counts and an invalid, ignored key-store location keep
            // their current values.
            preferZones = null; // Default value is null.
            requestRetryTimeout = -1; // Default value is -1.
            shuffleBootstrapAddresses = true;
            xioRequestTimeout = DEFAULT_XIO_REQ_TIMEOUT; // Default value is 30s
            xioTimeout = XIO_DEFAULT_TIMEOUT; // Default value is 30
            enableXM = false; // Default value is false.
            isSecurityEnabled = false;//default is false
            enableDynamicConfiguration = false;//default is false.
            transportType = SecurityConstants.SSL_SUPPORTED;
            authenticationRetryCount = 0; // Default value is 0.
            credentialAuthentication = SecurityConstants.CREDENTIAL_AUTHENTICATION_SUPPORTED;
            credentialGeneratorAssembly = null;
            credentialGeneratorClass = null;
            credentialGeneratorProps = null;
            protocol = System.Security.Authentication.SslProtocols.Default;
            publicKeyFile = null; // Default value is NULL.
            xioMultiplicityLimit = 2;  /* DEFAULT_XIO_MULTIPLICITY_LIMIT */
            // Buffer pool depth
            bufferPoolDepth = 10; // Default value is 10.
            bufferPoolSizes = null;
            // Read timeout

            xioReadTimeout = XIO_DEFAULT_TIMEOUT; // Default value is 30
            // Write timeout (Default value 30s)
            xioWriteTimeout = XIO_DEFAULT_TIMEOUT; // Default value is 30
            alias = null; // Default value is null.
            keyStore = null; // Default value is null.
            keyStoreType = null; // Default value is null.
            keyStorePassword = null; // Default value is null.
            trustStore = null; // Default value is null.
            trustStoreType = null; // Default value is null.
            trustStorePassword = null;
            transportProbeSocketSendTimeout = TRANSPORT_PROBE_SOCKET_SEND_TIMEOUT_DEFAULT;
            transportProbeStreamReadTimeout = TRANSPORT_PROBE_STREAM_READ_TIMEOUT_DEFAULT;
        }

        /// <summary>
        /// This function is to read the client properties from a property file. 
        /// </summary>
        /// <param name="propertyFile">name of the property file.</param>
        public void ReadFile(String propertyFile)
        {
            // Resetting first means any key missing from the new file falls back to its default
            // rather than keeping a value from an earlier load.
            ResetToDefault();
            // Clearing empties the old dictionary for every holder of that reference, including a
            // handler set up by MonitorClientProperties, before the field is pointed at a freshly
            // parsed dictionary.
            propertyMap.Clear();
            propertyMap = ParseProperties(propertyFile);
            // Runs after the new map is in place, because every _GetValue call reads propertyMap.
            // An ArgumentException from a bad value stops loading partway, leaving earlier
            // settings loaded and later ones at their defaults.
            _LoadProperties();
        }

        /// <summary>
        /// This function reads the client properties from a property file and returns an IDictionary of properties. 
        /// </summary>
        /// <param name="propertyFile">name of the property file.</param>
        public IDictionary<String, String> ParseProperties(String propertyFile)
        {
            // A local map that shadows the field, so this method does not change the instance;
            // FileModified relies on that to parse without disturbing current settings.
            IDictionary<string, string> propertyMap = new Dictionary<string, string>();
            // Reads the whole file at once; a missing or locked file throws from here, which
            // FileModified catches as IOException.
            String[] lines = File.ReadAllLines(propertyFile);
            String key;
            String value;
            int index;

            foreach (string line in lines)
            {
                // A line is skipped when it holds a '#' anywhere, so a value containing '#' is
                // dropped along with real comment lines. A line with no '=' is also skipped.
                if (line.Contains("=") && !line.Contains("#"))
                {
                    // find the first occurrence of '=' in the property string
                    index = line.IndexOf('=');
                    // Splitting at the first '=' keeps any later '=' in the value: "a = b=c" gives
                    // key "a" and value "b=c". Both sides are trimmed.
                    key = line.Substring(0, index).Trim();
                    value = line.Substring(index + 1).Trim();
                    // Indexer assignment rather than Add, so a repeated key does not throw and the
                    // last occurrence in the file wins.
                    propertyMap[key] = value;
                }
            }

            return propertyMap;
        }

        // load properties into place.
        private void _LoadProperties()
        {

            // tempInt is shared by every numeric read. _GetValue leaves it unchanged when a key is
            // absent, so each read is either guarded by an if or followed by an explicit default
            // to avoid reusing the previous key's number.
            int tempInt = 0;
            bool tempBool = false;

            // load 'preferZones'
            string tempString = _GetValue(PREFER_ZONES);
            // The split is on ',' with no trimming or empty-entry removal, so "zoneA, zoneB" gives
            // "zoneA" and " zoneB", and "zoneA," gives a trailing empty string.
            if (tempString != null && tempString.Length > 0)
            {
                // assuming ',' for delimiter.
                this.PreferZones = tempString.Split(new Char[] { ',' });
            }

            // Assigned through the setter, so a value below -1 in the file throws during loading.
            if (_GetValue<int>(REQUEST_RETRY_TIMEOUT, ref tempInt))
            {
                RequestRetryTimeout = tempInt;
            }

            // Written straight into the field by reference: when the key is absent the field keeps
            // the true that ResetToDefault set, and a value such as "yes" throws because
            // Boolean.TryParse rejects it.
            _GetValue<Boolean>(SHUFFLE_BOOTSTRAP_ADDRESSES, ref shuffleBootstrapAddresses);

            if (_GetValue<int>(XIO_TIMEOUT, ref tempInt))
            {
                XioTimeout = tempInt;
            }

            if (_GetValue<int>(PROP_XIO_REQUEST_TIMEOUT, ref tempInt))
            {
                XioRequestTimeout = tempInt;
            }

            _GetValue<Boolean>(ENABLE_EXTREMEMEMORY, ref enableXM);

            // The security flag is loaded before the transport, credential, protocol and key-store
            // parsers below, because each of them reads it to choose between only logging and
            // throwing. Moving these calls later would make those parsers treat security as
            // disabled.
            _GetValue<Boolean>(SECURITY_ENABLED, ref isSecurityEnabled);
            _GetValue<Boolean>(ENABLE_DYNAMIC_CONFIGURATION, ref enableDynamicConfiguration);

            _SetTransportType(_GetValue(TRANSPORT_TYPE));

            // A missing retry count becomes 0. The warning appears only when security is enabled,
            // since the count matters only then.
            if (!_GetValue<int>(AUTHENTICATION_RETRY_COUNT, ref tempInt))
            {
                tempInt = 0;
                if (isSecurityEnabled)
                {
                    logger.Warn(new MessageKey("NULL_VALUE_WARNING_CWOBJ0007"), AUTHENTICATION_RETRY_COUNT, 0);
                }
            }

            AuthenticationRetryCount = tempInt;
            _SetCredentialAuthentication(_GetValue(
                                               CREDENTIAL_AUTHENTICATION));
            CredentialGeneratorAssembly = _GetValue(CREDENTIAL_GENERATOR_ASSEMBLY);
            CredentialGeneratorClass = _GetValue(CREDENTIAL_GENERATOR_CLASS);
            // The escaped forms are stored as read; the property getters remove backslash escapes
            // on every read.
            CredentialGeneratorProps = _GetValue(CREDENTIAL_GENERATOR_PROPS);
            // After we got these properties, we need to change the string "\\:" to ":" in the right way
            SetSslProtocol(_GetValue(PROTOCOL));
            // Stored with its escapes intact; the getter turns backslash-colon into ':' when the
            // value is read.
            PublicKeyFile = _GetValue(PUBLIC_KEY_FILE);

            if (this._GetValue<int>(XIO_MULTIPLICITY_LIMIT, ref tempInt))
            {
                // The file value must be at least 1: 0 or -3 throws here, while 4 is stored as 4u.
                // The cast to uint is only reached after this check.
                if (1 > tempInt)
                {
                    throw new System.ArgumentException("Connection multiplicity limit must be non-negative, value was " + tempInt);
                }
                XIOMultiplicityLimit = (uint)tempInt;
            }

            if (_GetValue<int>(BUFFER_POOL_DEPTH, ref tempInt))
            {
                BufferPoolDepth = tempInt;
            }

            // A comma-separated list of integers, for example "1024, 4096" gives [1024, 4096],
            // since Int32.Parse accepts surrounding whitespace. An empty piece, as in
            // "1024,,4096", fails to parse.
            tempString = _GetValue(BUFFER_POOL_SIZES);
            if (tempString != null && tempString.Length > 0)
            {
                string[] sizes = tempString.Split(new Char[] { ',' });
                int[] intsizes = new int[sizes.Length];
                // Any parse failure, whether a format error or an overflow, is caught and rethrown
                // as ArgumentException naming the whole list, and BufferPoolSizes keeps its reset
                // value of null.
                try
                {
                    for (int i = 0; i < sizes.Length; i++)
                    {
                        intsizes[i] = Int32.Parse(sizes[i]);
                    }

                    BufferPoolSizes = intsizes;
                }
                catch
                {
                    logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), tempString, BUFFER_POOL_SIZES);
                    throw new System.ArgumentException(
                        String.Format("Value {0} is invalid for property {1}.",
                                      tempString, BUFFER_POOL_SIZES));
                }
            }

            if (_GetValue<int>(XIO_READ_TIMEOUT, ref tempInt))
            {
                XioReadTimeout = tempInt;
            }

            if (_GetValue<int>(XIO_WRITE_TIMEOUT, ref tempInt))
            {
                XioWriteTimeout = tempInt;
            }

            Alias = _GetValue(ALIAS);
            // Reads the key-store location through the helper above; an empty key and a missing
            // key both give CurrentUser.
            _SetKeyStoreLocation(_GetValue(CLIENT_CERTIFICATE_KEY_STORE_LOCATION));

            // default value of ClientCertificateKeyStore is "My"
            ClientCertificateKeyStore = _GetValue(CLIENT_CERTIFICATE_KEY_STORE);

            // _GetValue returned null for a missing key and overwrote the default, so the "My"
            // store name is put back here.
            if (ClientCertificateKeyStore == null)
                ClientCertificateKeyStore = CLIENT_CERTIFICATE_KEY_STORE_DEFAULT;

            ClientCertificateSubject = _GetValue(CLIENT_CERTIFICATE_KEY_SUBJECT);
            ClientCertificateFriendlyName = _GetValue(CLIENT_CERTIFICATE_KEY_FRIENDLYNAME);

            // Plain strings copied as read, with no validation or unescaping; a missing key leaves
            // null.
            KeyStore = _GetValue(KEY_STORE);
            KeyStoreType = _GetValue(KEY_STORE_TYPE);
            KeyStorePassword = _GetValue(KEY_STORE_PASSWORD);
            TrustStore = _GetValue(TRUST_STORE);
            TrustStoreType = _GetValue(TRUST_STORE_TYPE);
            TrustStorePassword = _GetValue(TRUST_STORE_PASSWORD);

            if (_GetValue<int>(TRANSPORT_PROBE_SOCKET_SEND_TIMEOUT, ref tempInt))
            {
                TransportProbeSocketSendTimeout = tempInt;
            }

            if (_GetValue<int>(TRANSPORT_PROBE_STREAM_READ_TIMEOUT, ref tempInt))
            {
                TransportProbeStreamReadTimeout = tempInt;
            }

            // Log pruning properties
            if (!_GetValue<Boolean>(LOG_PRUNING_ENABLED, ref tempBool))
            {
                // The enabled flag is settled before any pruning limit is assigned, because each
                // limit's setter validates only while pruning is enabled.
                tempBool = LOG_PRUNING_ENABLED_DEFAULT;
            }
            LogPruningEnabled = tempBool;

            if (!_GetValue<int>(LOG_PRUNING_MAX_TOTAL_LOG_SIZE, ref tempInt))
            {
                tempInt = LOG_PRUNING_MAX_TOTAL_LOG_SIZE_DEFAULT;
            }
            // A missing key falls back to 0, which the setter accepts.
            LogPruningMaxTotalLogSize = tempInt;

            if (!_GetValue<int>(LOG_PRUNING_MAX_LOG_FILE_AGE, ref tempInt))
            {
                tempInt = LOG_PRUNING_MAX_LOG_FILE_AGE_DEFAULT;
            }
            // Whole days only: for example a file value of 7 gives a seven-day span, and -1 throws
            // when pruning is enabled. Large values can overflow TimeSpan and throw from FromDays
            // itself.
            LogPruningMaxLogfileAge = TimeSpan.FromDays(tempInt);

            if (!_GetValue<int>(LOG_PRUNING_INVERVAL, ref tempInt))
            {
                tempInt = LOG_PRUNING_INVERVAL_DEFAULT;
            }
            // Whole hours: a file value of 0 throws while pruning is enabled, because the interval
            // setter rejects zero.
            LogPruningInterval = TimeSpan.FromHours(tempInt);

            logPruningDirectoryFiltersString = _GetValue(LOG_PRUNING_DIRECTORY_FILTERS);
            // When the key is absent the helper returns null and the setter substitutes the
            // default set. A present but invalid list throws from the helper, before the setter
            // runs.
            LogPruningDirectoryFilters = _MakeDirectoryFilterSet(logPruningDirectoryFiltersString);

            logPruningFileFiltersString = _GetValue(LOG_PRUNING_FILE_FILTERS);
            // Same flow as the directory filters: an absent key yields null and the setter falls
            // back to a default set.
            LogPruningFileFilters = _MakeFileFilterSet(logPruningFileFiltersString);

            if (!_GetValue<int>(LOG_PRUNING_TRIGGER_CHECK_INVERVAL, ref tempInt))
            {
                tempInt = LOG_PRUNING_TRIGGER_CHECK_INVERVAL_DEFAULT;
            }
            // Whole minutes, so 15 in the file gives a 15-minute span.
            LogPruningTriggerCheckInterval = TimeSpan.FromMinutes(tempInt);

            // Threadpool Monitor properties
            if (!_GetValue<int>(THREADPOOL_MONITOR_MINLEVEL_THRESHOLD_PERCENT, ref tempInt))
            {
                tempInt = THREADPOOL_MONITOR_MINLEVEL_THRESHOLD_PERCENT_DEFAULT;
            }
            // A missing key falls back to 80, and the setter checks the 0 to 100 range for a value
            // read from the file.
            ThreadpoolMonitorMinLevelThresholdPercent = tempInt;

            if (!_GetValue<int>(THREADPOOL_MONITOR_REPEAT_COUNT_UNTIL_LOG, ref tempInt))
            {
                tempInt = THREADPOOL_MONITOR_REPEAT_COUNT_UNTIL_LOG_DEFAULT;
            }
            // A missing key falls back to 5; a negative file value throws.
            ThreadpoolMonitorRepeatCountUntilLog = tempInt;

        }

        /// <summary>
        /// Gets the property value for the given <tt>propName</tt> as a string, and parses it as an object of
        /// type <tt>T</tt>.
        ///
        /// Returns the result as type <tt>T</tt>.
        /// </summary>
        /// <param name="propName">the name of the property.</param>
        /// 
        /// <param name="value">
        ///            An object reference that will contain the property value
        ///            associated with the specified propName. If the key is not
        ///            present the value will not be modified.
        /// </param>
        /// <returns>
        /// True - If key is found. False - If key is not present.
        /// </returns>
        /// <exception cref="ArgumentException"> Thrown if the matching value is mal-formed.</exception>
        private bool _GetValue<T>(String property, ref T value)
        {
            string stringVal;
            // A missing key returns false and leaves value untouched, which is what lets callers
            // keep a field's current value by passing it by reference.
            bool got = propertyMap.TryGetValue(property, out stringVal);
            if (!got)
            {
                return false;
            }
            // Using reflection to call the TryParse method on type 'T'
            Type typeT = typeof(T);
            // Looks up a static TryParse(string, out T) on T through reflection; in this class T
            // is only int or Boolean, and both have that overload.
            MethodInfo mi = typeT.GetMethod("TryParse",
                                            new[] { typeof(String), typeT.MakeByRefType() });
            // The null second slot stands for the out argument; Invoke writes the parsed result
            // back into this array.
            object[] parameters = new object[] { stringVal, null };
            // By Ref params accepted by default
            got = (bool)mi.Invoke(null, parameters);
            // A present but malformed value is an error, not a miss: "30s" for an int or "yes" for
            // a bool is logged and throws, and value is left unchanged.
            if (false == got)
            {
                logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), stringVal, property);
                throw new System.ArgumentException(
                    String.Format("Value {0} is invalid for property {1}.",
                                  stringVal, property));
            }
            // The parsed value comes back out of the argument array filled in by Invoke, for
            // example "30" becomes the boxed int 30 and is then unboxed.
            value = (T)parameters[1];
            return true;
        }

        /// <summary>
        /// Gets a string property
        /// </summary>
        /// <param name="propName">The name of the property.</param>
        /// 
        /// <returns>The property value as a string.</returns>
        private String _GetValue(String property)
        {
            // Returns the trimmed string as parsed, or null when the key is missing; an empty
            // value such as "alias=" gives "" rather than null.
            string value;
            bool got = propertyMap.TryGetValue(property, out value);

            if (!got)
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// Matches the three transport names ignoring case, so "ssl-required" selects SSL_REQUIRED.
        /// Empty or missing text selects SSL_SUPPORTED.
        /// </summary>
        private void _SetTransportType(String transportTypeStr)
        {
            if (transportTypeStr == null || transportTypeStr.Length == 0)
            {
                transportType = SecurityConstants.SSL_SUPPORTED;
            }
            else if (transportTypeStr.Equals("SSL-Required", System.StringComparison.OrdinalIgnoreCase))
            {
                transportType = SecurityConstants.SSL_REQUIRED;
            }
            else if (transportTypeStr.Equals("SSL-Supported", System.StringComparison.OrdinalIgnoreCase))
            {
                transportType = SecurityConstants.SSL_SUPPORTED;
            }
            else if (transportTypeStr.Equals("TCP/IP", System.StringComparison.OrdinalIgnoreCase))
            {
                transportType = SecurityConstants.TCP_IP;
            }
            else
            {
                logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), transportTypeStr, TRANSPORT_TYPE);
                // Unrecognized text is always logged; it throws only with security enabled.
                // Otherwise the field keeps whatever it held, which after ResetToDefault is
                // SSL_SUPPORTED.
                if (isSecurityEnabled)
                {
                    String exceptString = String.Format(
                        "Value {0} is invalid for property {1}. The valid values are: {2}, {3}, and {4}.",
                        new Object[] { transportTypeStr, TRANSPORT_TYPE, "TCP/IP", "SSL-Supported", "SSL-Required" });
                    throw new System.ArgumentException(exceptString);
                }
            }
        }

        /// <summary>
        /// Internal, unlike the other parsers, so code outside this class can set the protocol from
        /// text. The names are compared ignoring case.
        /// </summary>
        internal void SetSslProtocol(String value)
        {
            // Null means no protocol key, so the current protocol is kept; an empty string instead
            // reaches the error branch.
            if (value == null)
            {
                return;
            }
            else if (SSL2.Equals(value, System.StringComparison.OrdinalIgnoreCase))
            {
                protocol = SslProtocols.Ssl2;
            }
            else if (SSL3.Equals(value, System.StringComparison.OrdinalIgnoreCase))
            {
                protocol = SslProtocols.Ssl3;
            }
            else if (TLS.Equals(value, System.StringComparison.OrdinalIgnoreCase))
            {
                protocol = SslProtocols.Tls;
            }
            else if (DEFAULT.Equals(value, System.StringComparison.OrdinalIgnoreCase))
            {
                protocol = SslProtocols.Default;
            }
            else if (TLS11.Equals(value, System.StringComparison.OrdinalIgnoreCase) && isTls11Supported == true)
            {
                // "Tls11" and "Tls12" are accepted only when DetectTlsSupport found those enum
                // members; otherwise they fall through to the error branch like any unknown name.
                protocol = tls11Protocol;
            }
            else if (TLS12.Equals(value, System.StringComparison.OrdinalIgnoreCase) && isTls12Supported == true)
            {
                protocol = tls12Protocol;
            }
            else
            {
                logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), value, PROTOCOL);
                // The list of valid names in the message is built from the same detection flags,
                // so it shows Tls11 and Tls12 only when they would have been accepted.
                if (isSecurityEnabled)
                {
                    StringBuilder builder = new StringBuilder(SSL2 + ", " + SSL3 + ", " + TLS);
                    if (isTls11Supported)
                        builder.Append(", " + TLS11);
                    if (isTls12Supported)
                        builder.Append(", " + TLS12);
                    builder.Append(", " + DEFAULT);
                    String exceptString = String.Format(
                        "Value {0} is invalid for property {1}. The valid values are: " + builder.ToString(),
                       value,
                       PROTOCOL);
                    throw new ArgumentException(exceptString);
                }
            }
        }

        /// <summary>
        /// Maps "Never", "Supported" and "Required" ignoring case. Missing or empty text selects
        /// Supported and warns only when security is enabled. Unknown text is logged and throws
        /// only with security enabled.
        /// </summary>
        private void _SetCredentialAuthentication(String credentialAuthStr)
        {
            if (credentialAuthStr == null || credentialAuthStr.Length == 0)
            {
                credentialAuthentication = SecurityConstants.CREDENTIAL_AUTHENTICATION_SUPPORTED;
                if (isSecurityEnabled)
                {
                    logger.Warn(new MessageKey("NULL_VALUE_WARNING_CWOBJ0007"),
                                CREDENTIAL_AUTHENTICATION, "Supported");
                }
            }
            else if (credentialAuthStr.Equals("Never", System.StringComparison.OrdinalIgnoreCase))
            {
                credentialAuthentication = SecurityConstants.CREDENTIAL_AUTHENTICATION_NEVER;
            }
            else if (credentialAuthStr.Equals("Supported", System.StringComparison.OrdinalIgnoreCase))
            {
                credentialAuthentication = SecurityConstants.CREDENTIAL_AUTHENTICATION_SUPPORTED;
            }
            else if (credentialAuthStr.Equals("Required", System.StringComparison.OrdinalIgnoreCase))
            {
                credentialAuthentication = SecurityConstants.CREDENTIAL_AUTHENTICATION_REQUIRED;
            }
            else
            {
                logger.Error(new MessageKey("INVALID_VALUE_ERROR_CWOBJ0008"), credentialAuthStr, CREDENTIAL_AUTHENTICATION);
                if (isSecurityEnabled)
                {
                    String exceptString = String.Format(
                        "Value {0} is invalid for property {1}. The valid values are: {2}, {3}, and {4}.",
                        new Object[] {
                    credentialAuthStr,
                    CREDENTIAL_AUTHENTICATION,
                    "Never",
                    "Supported",
                    "Required"
                });
                    throw new System.ArgumentException(exceptString);
                }
            }

        }

        /// <summary>
        /// Key-to-value map from the last ReadFile; replaced, not updated, on each reload, and also
        /// handed to FileModified as the baseline for change detection.
        /// </summary>
        internal IDictionary<string, string> propertyMap;

        // overriding the toString() of the object.

        public override String ToString()
        {
            // Builds a one-line summary of the settings. The key-store and trust-store passwords
            // are left out entirely.
            StringBuilder builder = new StringBuilder();
            builder.Append("[preferZones=")
                .Append(preferZones);
            builder.Append(", requestRetryTimeout=")
                .Append(requestRetryTimeout);
            builder.Append(", shuffleBootstrapAddresses=")
                .Append(shuffleBootstrapAddresses);
            builder.Append(", xioTimeout=")
                .Append(xioTimeout);
            builder.Append(". xioRequestTimeout=")
                .Append(xioRequestTimeout);
            builder.Append(", enableXM=")
                .Append(enableXM);
            builder.Append(", isSecurityEnabled=")
                .Append(isSecurityEnabled);
            builder.Append(", enableDynamicConfiguration=")
                .Append(enableDynamicConfiguration);
            builder.Append(", transportType=")
                .Append(TransportTypeToString());
            builder
                .Append(", authenticationRetryCount=")
                .Append(authenticationRetryCount);
            builder
                .Append(", credentialAuthentication=")
                .Append(CredentialAuthenticationToString());
            builder
                .Append(", credentialGeneratorAssembly=")
                .Append(credentialGeneratorAssembly);
            builder
                .Append(", credentialGeneratorClass=")
                .Append(credentialGeneratorClass);
            String p = ", credentialGeneratorProps=";
            // The credential generator properties are masked: the output shows "Null" when unset
            // and a fixed placeholder otherwise, so the real value never appears.
            if (credentialGeneratorProps == null)
            {
                builder.Append(p).Append("Null");
            }
            else
            {
                builder.Append(p)
                    .Append(
                    "XXXXXXXX");
            }
            builder.Append(", protocol=")
                .Append(protocol);
            builder.Append(", publicKeyFile=")
                .Append(publicKeyFile);
            builder.Append(", transportProbeSocketSendTimeout=")
                .Append(transportProbeSocketSendTimeout);
            builder.Append(", transportProbeStreamReadTimeout=")
                .Append(transportProbeStreamReadTimeout);

            // Log file pruning properties
            builder.Append(", ")
                .Append(LOG_PRUNING_ENABLED).Append("=")
                .Append(this.LogPruningEnabled);
            builder.Append(", ")
                .Append(LOG_PRUNING_MAX_TOTAL_LOG_SIZE).Append("=")
                .Append(this.logPruningMaxTotalLogSize);
            builder.Append(", ")
                .Append(LOG_PRUNING_MAX_LOG_FILE_AGE).Append("=")
                .Append(this.LogPruningMaxLogfileAge);
            builder.Append(", ")
                .Append(LOG_PRUNING_INVERVAL).Append("=")
                .Append(this.LogPruningInterval);
            builder.Append(", ")
                .Append(LOG_PRUNING_TRIGGER_CHECK_INVERVAL).Append("=")
                .Append(this.LogPruningTriggerCheckInterval);
            builder.Append(", ")
                .Append(LOG_PRUNING_DIRECTORY_FILTERS).Append("=")
                .Append(Modify.ToString(this.LogPruningDirectoryFilters));
            builder.Append(", ")
                .Append(LOG_PRUNING_FILE_FILTERS).Append("=")
                .Append(Modify.ToString(this.LogPruningFileFilters));
            builder.Append("]");

            // Threadpool Monitor properties
            builder.Append(", ")
                .Append(THREADPOOL_MONITOR_MINLEVEL_THRESHOLD_PERCENT).Append("=")
                .Append(this.ThreadpoolMonitorMinLevelThresholdPercent);
            builder.Append(", ")
                .Append(THREADPOOL_MONITOR_REPEAT_COUNT_UNTIL_LOG).Append("=")
                .Append(this.ThreadpoolMonitorRepeatCountUntilLog);

            return builder.ToString();
        }

        /// <summary>
        /// Turns the numeric transport code back into the file's text form; any code outside the
        /// three known values prints as an empty string.
        /// </summary>
        private String TransportTypeToString()
        {
            switch (transportType)
            {
                case SecurityConstants.SSL_REQUIRED:
                    return "SSL-Required";
                case SecurityConstants.SSL_SUPPORTED:
                    return "SSL-Supported";
                case SecurityConstants.TCP_IP:
                    return "TCP/IP";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Reverse of _SetCredentialAuthentication's mapping, used by ToString; an unknown code
        /// prints as an empty string.
        /// </summary>
        private String CredentialAuthenticationToString()
        {
            switch (credentialAuthentication)
            {
                case SecurityConstants.CREDENTIAL_AUTHENTICATION_NEVER:
                    return "Never";
                case SecurityConstants.CREDENTIAL_AUTHENTICATION_SUPPORTED:
                    return "Supported";
                case SecurityConstants.CREDENTIAL_AUTHENTICATION_REQUIRED:
                    return "Required";
                default:
                    return "";
            }
        }

        // Property XIO multiplicity limit name
        private const String XIO_MULTIPLICITY_LIMIT = "xioMultiplicityLimit";
        /// <summary>
        /// The same value is written as the literal 2 in the field initializer and in
        /// ResetToDefault.
        /// </summary>
        private const uint DEFAULT_XIO_MULTIPLICITY_LIMIT = 2;

        // Property buffer pool depth name
        private const String BUFFER_POOL_DEPTH = "bufferPoolDepth";
        // Property buffer pool sizes name
        private const String BUFFER_POOL_SIZES = "bufferPoolSizes";

        // Property XIO Read timeout name
        private const String XIO_READ_TIMEOUT = "xioReadTimeout";
        // Property XIO Write timeout name
        private const String XIO_WRITE_TIMEOUT = "xioWriteTimeout";

        /// <summary>
        /// Seconds; it is the default for the keep-alive, read and write timeouts. As a static
        /// readonly field it is set before any instance field initializer reads it.
        /// </summary>
        public static readonly int XIO_DEFAULT_TIMEOUT = 30; // 30 sec

        // Certificate Alias
        private const String ALIAS = "alias";

        // ClientCertificatekeyStoreLocation
        private const string CLIENT_CERTIFICATE_KEY_STORE_LOCATION = "clientCertificateKeyStoreLocation";

        private const StoreLocation CLIENT_CERTIFICATE_KEY_STORE_LOCATION_DEFAULT =
            StoreLocation.CurrentUser;
        private const string CLIENT_CERTIFICATE_KEY_STORE = "clientCertificateKeyStore";
        /// <summary>
        /// The store name used when the clientCertificateKeyStore key is missing.
        /// </summary>
        private const string CLIENT_CERTIFICATE_KEY_STORE_DEFAULT = "My";

        // CertificateFriendlyNames
        private const string CLIENT_CERTIFICATE_KEY_FRIENDLYNAME =
            "clientCertificateFriendlyName";

        // CertificateSubject
        private const string CLIENT_CERTIFICATE_KEY_SUBJECT =
            "clientCertificateSubject";

        // Property key store name
        private const String KEY_STORE = "keyStore";
        // Property key store type name
        private const String KEY_STORE_TYPE = "keyStoreType";
        // Property key store password name
        private const String KEY_STORE_PASSWORD = "keyStorePassword";

        // Property trust store.
        private const String TRUST_STORE = "trustStore";
        // Property trust store type name
        private const String TRUST_STORE_TYPE = "trustStoreType";
        // Property trust store password name
        private const String TRUST_STORE_PASSWORD = "trustStorePassword";

        /// <summary>
        /// File keys for the two transport-probe timeouts, read in _LoadProperties and named in the
        /// setters' error messages.
        /// </summary>
        private const string TRANSPORT_PROBE_SOCKET_SEND_TIMEOUT =
            "transportProbeSocketSendTimeout";
        private const string TRANSPORT_PROBE_STREAM_READ_TIMEOUT =
            "transportProbeStreamReadTimeout";
    }
}
