using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using IBM.Ws.Caching.Logging;
namespace IBM.Ws.Caching.Client
{
    /// <summary>
    /// Client side ClientInfo.
    /// This object is for the client to send its own information to Catalog Server.
    /// </summary>
    internal class ClientInfo
    {
        /// <summary>
        /// The parameterless constructor sets version 55, records environment details and always
        /// enables XSSYSTEM.
        /// </summary>
        private const long serialVersionUID = 1725977374372649881L;

        /// <summary>
        /// xsVersion. xsVersion can not be changed.
        /// </summary>
        private byte _xsVersion;

        /// <summary>
        /// Features that this client is enabled
        /// </summary>
        private HashSet<String> _enabledFeatures;

        /// <summary>
        /// Flag to determine whether non-feature dependent configuration are included in Map Update/Create
        /// </summary>
        private bool _includeNonFeatureConfigurations = true;

        /// <summary>
        /// System Properties of client
        /// </summary>
        private Hashtable _systemProps = new Hashtable();

        /// <summary>
        /// Initialize ClientInfo with the default xsVersion.
        /// </summary>
        public ClientInfo()
            : this(IBM.Ws.Caching.Xio.VersionConstants.CURRENT_VERSION)
        {
            //Collect .NET system props
            _systemProps.Add("CurrentDir", Environment.CurrentDirectory);
            _systemProps.Add("MachineName", Environment.MachineName);
            _systemProps.Add("OSVersion", Environment.OSVersion.VersionString);
            _systemProps.Add("ProcessorCount", Environment.ProcessorCount);
            _systemProps.Add("UserDomainName", Environment.UserDomainName);
            _systemProps.Add("UserName", Environment.UserName);
            _systemProps.Add("CLRVersion", Environment.Version.ToString());
            _systemProps.Add("AppDomainName", AppDomain.CurrentDomain.FriendlyName);
            _systemProps.Add("AppDomainId", AppDomain.CurrentDomain.Id);
            // The domain manager is recorded as the text "null" when absent, so the property is
            // always present.
            AppDomainManager adm = AppDomain.CurrentDomain.DomainManager;
            if (adm == null)
            {
                _systemProps.Add("DomainManager", "null");
            }
            else
            {
                _systemProps.Add("DomainManager", adm.GetType().FullName);
            }

            //Always send back features supported by the client.
            addEnabledFeature("XSSYSTEM");
        }

        public static ClientInfo LEGACY_SYSTEM_CLIENTINFO;

        /// <summary>
        /// Adding XSSYSTEM again does nothing because the constructor already added it and the set
        /// ignores duplicates.
        /// </summary>
        static ClientInfo()
        {
            LEGACY_SYSTEM_CLIENTINFO = new ClientInfo();
            //Setting default is fine, because this will only be sent to the server when the client is doing a connect request.
            LEGACY_SYSTEM_CLIENTINFO.addEnabledFeature("XSSYSTEM");
        }

        /// <summary>
        /// This constructor collects no system properties and enables no features.
        /// </summary>
        public ClientInfo(byte xsVersion)
        {
            _xsVersion = xsVersion;
        }

        public ClientInfo(HashSet<String> enabledFeatures)
            : this()
        {
            // The given set is copied, replacing the one the parameterless constructor made, so
            // XSSYSTEM is kept only if the caller's set has it.
            _enabledFeatures = new HashSet<String>(enabledFeatures);
        }

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder("ClientInfo{");
            buf.Append("xsver=").Append(_xsVersion);
            buf.Append(",features=").Append(Modify.ToString<String>(_enabledFeatures));
            buf.Append(",sysprop=").Append(Modify.ToString(_systemProps));
            buf.Append(",unmarkedCfgd=").Append(_includeNonFeatureConfigurations);
            buf.Append("}");
            return buf.ToString();
        }

        /// <summary>
        /// Return the xsVersion
        /// </summary>
        public byte getXsVersion()
        {
            return _xsVersion;
        }

        /// <summary>
        /// Add an enabled feature
        /// </summary>
        /// <param name="feature"></param>
        public void addEnabledFeature(String feature)
        {
            if (_enabledFeatures == null)
            {
                _enabledFeatures = new HashSet<String>();
            }
            _enabledFeatures.Add(feature);
        }

        /// <summary>
        /// Remove an enabled Feature
        /// </summary>
        public bool removeEnabledFeature(String feature)
        {
            if (_enabledFeatures == null)
            {
                return false;
            }
            return _enabledFeatures.Remove(feature);
        }

        /// <summary>
        /// Get all enabled features
        /// </summary>
        public HashSet<String> getEnabledFeatures()
        {
            if (_enabledFeatures == null)
            {
                return new HashSet<String>();
            }
            return new HashSet<String>(_enabledFeatures);  //Prevents clients from modifying it.
        }

        /// <summary>
        /// Get all system props
        /// </summary>
        public Hashtable getSystemProps()
        {
            // Returns the live table, not a copy, so callers' changes show up in this object.
            return _systemProps;
        }

        /// <summary>
        /// Get whether no feature configurations are included in processing
        /// </summary>
        public bool isIncludeNonFeatureConfigurations()
        {
            return _includeNonFeatureConfigurations;
        }

        /// <summary>
        /// Set whether non feature configurations need to be included in processing
        /// </summary>
        public void setIncludeNonFeatureConfigurations(bool includeNonFeatureConfigurations)
        {
            _includeNonFeatureConfigurations = includeNonFeatureConfigurations;
        }
    }
}
