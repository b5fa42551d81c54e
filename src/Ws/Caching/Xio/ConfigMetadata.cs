using System;
using System.Collections.Generic;
using System.Text;
using ClientInfo = IBM.Ws.Caching.Client.ClientInfo;

namespace IBM.Ws.Caching.Xio
{
    internal class ConfigMetadata
    {
        /// <summary>
        /// uid
        /// </summary>
        private const long serialVersionUID = -5395513244615569503L;
        
        /// <summary>
        /// feature XIO system
        /// </summary>
        public const string FEATURE_SYSTEM = "XSSYSTEM";

        public static HashSet<string> RESERVED_FEATURES = new HashSet<string>();

        private int _minVersion;
        private HashSet<string> _requiredFeatures;
        private bool _readonly;

        public static ConfigMetadata DEFAULT = new ConfigMetadata((HashSet<string>)null);
        public static ConfigMetadata SYSTEM;

        /// <summary>
        /// Construct a new instance of collaboration metadata with a min version of 0
        /// and no required features.
        /// </summary>
        public ConfigMetadata()
        {
            _minVersion = 0;
            _readonly = false;
        }

        /// <summary>
        /// Constructor for readonly metadata.
        /// </summary>
        /// <param name="features"></param>
        private ConfigMetadata(HashSet<string> features)
        {
            _minVersion = 0;
            _readonly = true;
            if (features == null)
            {
                _requiredFeatures = null;
            }
            else
            {
                _requiredFeatures = new HashSet<string>(features);
            }
        }


        public int getMinVersion()
        {
            return _minVersion;
        }

        public void setMinVersion(int version)
        {
            if (_readonly)
            {
                throw new InvalidOperationException("This ConfigMetadata is read-only.");
            }
           
           _minVersion = version;
        }

        public HashSet<string> getRequiredFeatures()
        {
            if (_requiredFeatures == null)
            {
                return new HashSet<string>();
            }
            else
            {
                return new HashSet<string>(_requiredFeatures);
            }
        }

        public void addRequiredFeature(string feature)
        {

            if (_readonly)
            {
                throw new InvalidOperationException("This ConfigMetadata is read-only.");
            }
        
            if (_requiredFeatures == null)
            {
                _requiredFeatures = new HashSet<string>();
            }
            _requiredFeatures.Add(feature);
        }

        public bool removeRequiredFeature(string feature)
        {
            if (_readonly)
            {
                throw new InvalidOperationException("This ConfigMetadata is read-only.");
            }

            if (_requiredFeatures == null)
            {
                return false;
            }
            else
            {
                return _requiredFeatures.Remove(feature);
            }
        }

        /// <summary>
        /// Determine if the client or server is compatible with this collaboration
        /// metadata.  The client is compatible iff its version is the same or higher
        /// than the minimum version and the set of enabled features is a superset of
        /// the required features.
        /// </summary>
        /// <param name="clientInfo"></param>
        /// <returns></returns>
        public bool isCompatible(ClientInfo clientInfo)
        {
            int v = clientInfo.getXsVersion();
            HashSet<string> s = clientInfo.getEnabledFeatures();
            bool i = clientInfo.isIncludeNonFeatureConfigurations();

            return isCompatible(v, s, i);
        }

        public bool isCompatible(int version, HashSet<string> enabledFeatures, bool includeNonFeatureConfigurations)
        {
            // Check the version
            if (version < _minVersion)
            {
                return false;
            }

            // Check the features
            bool hasRequirements = _requiredFeatures != null && _requiredFeatures.Count > 0;
            bool isEnriched = enabledFeatures != null && enabledFeatures.Count > 0;

            if (hasRequirements)
            {
                if (!isEnriched || !enabledFeatures.IsSupersetOf(_requiredFeatures))
                {
                    return false;
                }
            }
            else
            {
                if (isEnriched)
                {
                    // A feature enabled client is incompatible with a non-feature
                    // configuration if non-feature configurations are not permitted
                    // by the feature enabled client.
                    if (!includeNonFeatureConfigurations)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override String ToString()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append("minver=").Append(_minVersion).Append(",").Append(_requiredFeatures);
            return buf.ToString();
        }

        
        /// <summary>
        /// this is for internal system configurations.
        /// </summary>
        static ConfigMetadata()
        {
            RESERVED_FEATURES.Add(FEATURE_SYSTEM);
            SYSTEM = new ConfigMetadata(new HashSet<string>() { FEATURE_SYSTEM });
        }
    }
}
