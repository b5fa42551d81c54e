/*
 * Holds the settings for one backing map in mutable fields with getter/setter pairs, along with an
 * ordered plugin list and a custom-property map, and renders them all as an indented multi-line
 * report in ToString. Numeric settings start at -1 and reference or nullable settings start at
 * null, both meaning "not set", which ToString prints as "no value specified". Only the public
 * constructors set the name, allocate the plugin list and fix the internal flag; every other field
 * changes only through its setter. Custom properties pass through CustomPropertyHelper when stored
 * and when read back. Among the setters, only setConfigMetadata checks its own argument, throwing
 * on null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using NLog;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Represents the configuration settings of a BackingMap.
    /// <p/>
    /// An instance of this class is returned from the
    /// <code>ObjectGridConfiguration.createBackingMapConfigutation(String)</code>
    /// method. The default values of those settings may vary with the
    /// properties of their parent object: the bean
    /// <code>ObjectGridConfiguration</code> and the ObjectGrid server.
    /// Applications must set the proper name for the BackingMap before
    /// configuring it into the ObjectGrid instance.
    /// </summary>
    
    internal class BackingMapConfigurationImpl : IBackingMapConfiguration, IBackingMapConfigurationBase, ICompatibleConfig
    {
        private const long serialVersionUID = 6155654988910708081L;

        /// <summary>
        /// Class name for logging.
        /// </summary>
        private const string CLASS_NAME = "com.ibm.ws.objectgrid.BackingMapConfigurationImpl";

        /**
         * Immutable name of the BackingMap.
         */
        private String _BackingMapName;

        /**
         * Map of Plugins for a particular ObjectGridConfigurationBean.
         */
        private List<Plugin> _pluginList;

        /**
         * boolean flag to show whether the BackingMap and Value instance can be updated
         */
        private bool _ReadOnly = false;

        /**
         * Copy mode setting for this BackingMap.
         */
        private int _CopyMode = -1;

        /**
         * Flag to specify whether this BackingMap supports nulls or not. By
         * default we will assume that all BackingMaps support nulls.
         */
        private bool _NullValuesSupported = true;

        /**
         * Lock strategy for this BackingMap.
         */
        internal int ivLockStrategy = -1;

        /**
         * The lock timeout for the lock strategy in seconds.
         */
        private int ivLockTimeout = -1;

        /**
         * Expiration time in seconds for Map data to life on the cache.
         */
        private int _TimeToLive = -1;

        /**
         * TTL evictor type for this BackingMap.
         */
        private TTLType _TtlEvictorType = null;

        /// <summary>
        /// Fixed at construction and read only by isInternalMap; instances built through the
        /// one-argument constructor get false.
        /// </summary>
        private bool _internalMap = false;

        /// <summary>
        /// One logger shared by every instance; it receives the debug messages from the
        /// constructors, setCopyMode and setConfigMetadata.
        /// </summary>
        private static readonly ClientLogger logger =
            ClientLogger.GetClientLogger("Client.Xio.Config", "BackingMapConfigurationImpl");

        // append write behind lamr params. 
        private String _wbParam = null;

        // is this a template?
        private bool _template = false;

        /**
         * Config metadata for this BackingMap.
         */
        private ConfigMetadata _configMetadata = ConfigMetadata.DEFAULT;

        /// <summary>
        /// Stored and returned as given; nothing else in this class reads it.
        /// </summary>
        private IObjectGridConfiguration parentObjectGridConfig;

        /// <summary>
        /// Stays null until setCustomProperties is called, and ToString skips the custom-property
        /// section while it is null or empty.
        /// </summary>
        private IDictionary<string, string> _customProperties;

        /// <summary>
        /// Three-state flag where null means unset, printed by ToString as "no value specified";
        /// true and false print through Nullable's ToString.
        /// </summary>
        private Nullable<bool> nearCacheEnabled = null;

        /// <summary>
        /// Leaves the name null and the plugin list unallocated, because only the constructors that
        /// take a name create the list.
        /// </summary>
        private BackingMapConfigurationImpl()
        {
            // Logs the hash code so each instance's creation can be matched with later log lines
            // that print the same hash code.
            logger.Debug("ctor() hashcode(this) = {0}", GetHashCode());
        }

        /// <summary>
        /// Delegates with isInternal set to false, so maps created by name alone are never marked
        /// internal.
        /// </summary>
        public BackingMapConfigurationImpl(String name)
            : this(name, false)
        {
        }

        public BackingMapConfigurationImpl(String name, bool isInternal)
        {
            logger.Debug("ctor(string,bool) hashcode(this) = {0}", GetHashCode());
            _BackingMapName = name;
            // Each instance gets its own list, so plugins added to one configuration never appear
            // in another.
            _pluginList = new List<Plugin>();
            _internalMap = isInternal;
        }

        /**
         * Gets the name of this BackingMap.
         * 
         * @return the name of this BackingMap.
         */
        public String getName()
        {
            return _BackingMapName;
        }

        public void setName(String name)
        {
            this._BackingMapName = name;
        }

        public void addPlugin(Plugin plugin)
        {
            // Appends to the end with no duplicate or null check; ToString lists plugins in this
            // insertion order.
            _pluginList.Add(plugin);
        }

        public IList<Plugin> getPlugins()
        {
            // Returns the live list rather than a copy, so adding or removing through the returned
            // reference changes this configuration directly.
            return _pluginList;
        }

        public void setPlugins(IList<Plugin> plugins)
        {
            // Clears and refills the existing list instead of replacing the reference, so a list
            // obtained earlier from getPlugins reflects the new contents.
            _pluginList.Clear();
            foreach (Plugin plug in plugins)
            {
                addPlugin(plug);
            }
        }

        public void setLockStrategy(int lockStrategy)
        {
            // Stored unchecked; ToString names the three known constants, prints -1 as unset and
            // any other value as UNKNOWN.
            this.ivLockStrategy = lockStrategy;
        }

        public int getLockStrategy()
        {
            return ivLockStrategy;
        }

        public void setCopyMode(int copyMode, String valueInterfaceClassName)
        {
            // Logs the old and new values before overwriting, so a first call shows a switch from
            // -1 to the new mode.
            logger.Debug("setCopyMode : switched copy mode from '{0}' to '{1}' for '{2}", _CopyMode, copyMode, this._BackingMapName);
            this._CopyMode = copyMode;
        }

        public int getCopyMode()
        {
            return _CopyMode;
        }

        public override String ToString()
        {
            // Every setting line after the first is prefixed with these sixteen spaces and
            // separated by Constants.EOLN.
            String INDENT1 = "                ";
            String EOLN = Constants.EOLN;
            String NONE_SPECIFIED = "no value specified";
            StringBuilder s = new StringBuilder();
            s.Append("BackingMap: ").Append(_BackingMapName).Append(EOLN);
            s.Append(INDENT1).Append("Hashcode: ").Append(this.GetHashCode()).Append(EOLN);
            s.Append(INDENT1).Append("ReadOnly: ").Append(_ReadOnly).Append(EOLN);
            // The label is printed with no value, and the next Append starts with EOLN, so this
            // line ends empty.
            s.Append(INDENT1).Append("NumberOfBuckets: "); // NA for .NET
            s.Append(EOLN).Append(INDENT1).Append("LockStrategy: ");
            switch (ivLockStrategy)
            {
                case BackingMapConfigurationConstants.LOCK_STRATEGY_NONE:
                    s.Append("NONE");
                    break;
                case BackingMapConfigurationConstants.LOCK_STRATEGY_OPTIMISTIC:
                    s.Append("OPTIMISTIC");
                    break;
                case BackingMapConfigurationConstants.LOCK_STRATEGY_PESSIMISTIC:
                    s.Append("PESSIMISTIC");
                    break;
                // -1 is the field's initial value, so a strategy that was never set lands here.
                case -1:
                    s.Append(NONE_SPECIFIED);
                    break;
                default:
                    s.Append("UNKNOWN");
                    break;
            }
            s.Append(EOLN).Append(INDENT1).Append("LockTimeout: ");
            // Only -1 counts as unset; 0 or any other value prints as a number, so a timeout of 0
            // appears as "LockTimeout: 0".
            if (ivLockTimeout != -1)
            {
                s.Append(ivLockTimeout);
            }
            else
            {
                s.Append(NONE_SPECIFIED);
            }
            s.Append(EOLN).Append(INDENT1).Append("NullValuesSupported: ").Append(_NullValuesSupported);
            s.Append(EOLN).Append(INDENT1).Append("TTLEvictorType: ");
            // Each known TTLType is tested in turn; a null field reaches the null branch and
            // prints as unset, and any other instance prints UNKNOWN.
            if (_TtlEvictorType == TTLType.CREATION_TIME)
            {
                s.Append("CREATION_TIME");
            }
            else if (_TtlEvictorType == TTLType.LAST_ACCESS_TIME)
            {
                s.Append("LAST_ACCESS_TIME");
            }
            else if (_TtlEvictorType == TTLType.LAST_UPDATE_TIME)
            {
                s.Append("LAST_UPDATE_TIME");
            }
            else if (_TtlEvictorType == TTLType.NONE)
            {
                s.Append("NONE");
            }
            else if (_TtlEvictorType == null)
            {
                s.Append(NONE_SPECIFIED);
            }
            else
            {
                s.Append("UNKNOWN");
            }
            s.Append(EOLN).Append(INDENT1).Append("TimeToLive: ");
            // As with the lock timeout, -1 is the only unset marker, and all other values print as
            // given.
            if (_TimeToLive != -1)
            {
                s.Append(_TimeToLive);
            }
            else
            {
                s.Append(NONE_SPECIFIED);
            }
            s.Append(EOLN).Append(INDENT1).Append("CopyMode: ");
            // Maps the six known copy-mode constants to their names; -1 prints as unset and
            // anything else as UNKNOWN.
            switch (_CopyMode)
            {
                case BackingMapConfigurationConstants.COPY_ON_READ:
                    s.Append("COPY_ON_READ");
                    break;
                case BackingMapConfigurationConstants.COPY_ON_READ_AND_COMMIT:
                    s.Append("COPY_ON_READ_AND_COMMIT");
                    break;
                case BackingMapConfigurationConstants.COPY_ON_WRITE:
                    s.Append("COPY_ON_WRITE");
                    break;
                case BackingMapConfigurationConstants.NO_COPY:
                    s.Append("NO_COPY");
                    break;
                case BackingMapConfigurationConstants.COPY_TO_BYTES:
                    s.Append("COPY_TO_BYTES");
                    break;
                case BackingMapConfigurationConstants.COPY_TO_BYTES_RAW:
                    s.Append("COPY_TO_BYTES_RAW");
                    break;
                case -1:/* means we don't know */
                    s.Append(NONE_SPECIFIED);
                    break;
                default:
                    s.Append("UNKNOWN");
                    break;
            }
            s.Append(EOLN).Append(INDENT1).Append("nearCacheEnabled: ").Append(nearCacheEnabled == null ? "no value specified" : nearCacheEnabled.ToString());
            s.Append(EOLN).Append(INDENT1).Append("-----------------------");
            s.Append(EOLN).Append(INDENT1).Append("BackingMap Plugins");
            s.Append(EOLN).Append(INDENT1).Append("-----------------------").Append(EOLN);
            // An empty plugin list still produces a section, containing the single word NONE.
            if (_pluginList.Count == 0)
            {
                s.Append(INDENT1).Append("NONE").Append(EOLN);
            }

            else
            {
                foreach (Plugin plugin in _pluginList)
                {
                    // Each plugin contributes one line through its own ToString, in list order.
                    s.Append(INDENT1).Append(plugin.ToString()).Append(EOLN);
                }
            }

            // The whole section is left out when no map has been stored or the stored map is
            // empty.
            if (_customProperties != null && _customProperties.Count > 0)
            {
                s.Append(EOLN).Append(INDENT1).Append("-----------------------");
                s.Append(EOLN).Append(INDENT1).Append("Custom Properties");
                s.Append(EOLN).Append(INDENT1).Append("-----------------------").Append(EOLN);
                foreach (string key in _customProperties.Keys)
                {
                    // Each entry prints as "key -> value", in whatever order the dictionary
                    // enumerates its keys.
                    s.Append(INDENT1).Append(key).Append(" -> ").Append(_customProperties[key]).Append(EOLN);
                }
                s.Append(EOLN);
            }
            // Ends the report with a line break, so consecutive reports are visibly separated when
            // concatenated.
            s.Append(EOLN);
            return s.ToString();
        }

        public void setReadOnly(bool readOnly)
        {
            _ReadOnly = readOnly;
        }

        public bool getReadOnly()
        {
            return _ReadOnly;
        }

        public void setNullValuesSupported(bool nullValuesSupported)
        {
            _NullValuesSupported = nullValuesSupported;
        }

        public bool getNullValuesSupported()
        {
            return _NullValuesSupported;
        }

        /// <summary>
        /// Seconds stored unchecked; -1 restores the unset state that ToString reports as "no value
        /// specified".
        /// </summary>
        public void setLockTimeout(int seconds)
        {
            this.ivLockTimeout = seconds;
        }

        public int getLockTimeout()
        {
            return this.ivLockTimeout;
        }

        /// <summary>
        /// Seconds stored unchecked; -1 is the unset marker that ToString recognises.
        /// </summary>
        public void setTimeToLive(int seconds)
        {
            _TimeToLive = seconds;
        }

        public int getTimeToLive()
        {
            return _TimeToLive;
        }

        /// <summary>
        /// Null returns the evictor type to the unset state.
        /// </summary>
        public void setTtlEvictorType(TTLType ttlEvictorType)
        {
            _TtlEvictorType = ttlEvictorType;
        }

        public TTLType getTtlEvictorType()
        {
            return _TtlEvictorType;
        }

        public void setParentObjectGridConfig(IObjectGridConfiguration parentObjectGridConfig)
        {
            this.parentObjectGridConfig = parentObjectGridConfig;
        }

        public IObjectGridConfiguration getParentObjectGridConfig()
        {
            return this.parentObjectGridConfig;
        }

        public bool isInternalMap()
        {
            return _internalMap;
        }

        // get the associated writebehind param
        public String getWriteBehind()
        {
            return _wbParam;
        }

        // set the associated writebehind param
        public void setWriteBehind(String wbParam)
        {
            // Stored and returned as an opaque string; this class never parses it.
            _wbParam = wbParam;
        }

        // is this a template?
        public bool isTemplate()
        {
            return _template;
        }

        public void setTemplate(bool template)
        {
            // Stored as given; a plain flag with no effect on the other settings here.
            _template = template;
        }

        public ConfigMetadata getConfigMetadata()
        {
            return _configMetadata;
        }

        public void setConfigMetadata(ConfigMetadata configMetadata, bool applyToChildren)
        {
            // A null argument throws before assignment, so the field keeps its previous value,
            // starting from ConfigMetadata.DEFAULT.
            if (configMetadata == null)
            {
                logger.Debug("setConfigMetadata : null configMetadata parm");
                throw new NullReferenceException("ConfigMetadata must not be null");
            }
            
            // Assign the value
            _configMetadata = configMetadata;
        }
 

        public void setCustomProperties(IDictionary<string, string> customProps)
        {
            // Replaces any previously stored map entirely with whatever the helper returns, rather
            // than merging keys.
            this._customProperties =
                IBM.Ws.Caching.Utils.CustomPropertyHelper.getValidatedProperties(customProps);
        }

        public IDictionary<string, string> getCustomProperties()
        {
            // Returns the map through the helper's read-only wrapper instead of the stored
            // reference.
            return IBM.Ws.Caching.Utils.CustomPropertyHelper.getReadOnlyProperties(this._customProperties);
        }

        public bool? isNearCacheEnabled()
        {
            // Null means never set, as distinct from an explicit false.
            return nearCacheEnabled;
        }

        public void setNearCacheEnabled(bool? nearCacheEnabled)
        {
            this.nearCacheEnabled = nearCacheEnabled;
        }

    }
}
