using System;
using System.Linq;
using System.Text;
using IBM.Ws.Caching.Xio;
using ClientInfo = IBM.Ws.Caching.Client.ClientInfo;

namespace IBM.Ws.Caching.Xio {
   /// <summary>
   /// Serializable, so every field without NonSerialized travels with the object, including the
   /// plugin type and config metadata.
   /// </summary>
   [Serializable()]
    internal class PluginImpl  :   Plugin, ICompatibleConfig{

       private const long serialVersionUID = 6128615773059791191L;

        private PluginType ivPluginType;
        private String className;
        /// <summary>
        /// Marked NonSerialized, so a deserialized instance always starts with this flag false and
        /// its class name must be checked again.
        /// </summary>
        [NonSerialized]
        private bool validated = false;
        private String osgiService = null;

        /// <summary>
        /// Both type and class name start as null; ToString then prints the type as "UNKNOWN"
        /// until setPluginType is called.
        /// </summary>
        public PluginImpl(): this(null,null){
            
        }

         /**
         * @return true if this class name been validated, false otherwise.
         */
        public bool isClassNameValidated() {
            return validated;
        }

        /**
         * Sets the validated flag to true.
         */
        public void setClassNameValidated() {
            validated = true;
        }

        /**
     * Constructor.
     *
     * @param pluginType the plugin type
     * @param className the name of the plugin implementation class
     */
        public PluginImpl(PluginType pluginType, String className) {

            ivPluginType = pluginType;

            this.className = className;
        }

        /**
         * Returns the plugin type.
         *
         * @return the plugin type
         */
        public PluginType getPluginType()
        {

            return ivPluginType;
        }

        /**
         * Returns the name of the plugin implementation class as a String.
         *
         * @return the name of the plugin implementation class as a String
         */
        public String getClassName()
        {

            return className;
        }

        /**
         * Sets the plugin type.
         *
         * @param pluginType the type of the plugin
         */
        public void setPluginType(PluginType pluginType) {
            ivPluginType = pluginType;
        }

        /**
         * Sets the name of the plugin implementation class.
         *
         * @param className the name of the plugin implementation class
         */
        public void setClassName(String className) {
            // Changing the class name makes any earlier check stale, so the flag is cleared here;
            // setPluginType and setOSGiService leave it untouched.
            this.className = className;

            // Reset the validated flag to be safe.
            validated = false;
        }

        /**
         * {@inheritDoc}
         */
        public String getOSGiService() {
            return osgiService;
        }

        /**
         * {@inheritDoc}
         */
        public void setOSGiService(String osgiService) {

            this.osgiService = osgiService;
        }

        public override string ToString()
        {

            // Get the system end of line character.
            String endOfLine = Environment.NewLine;

            StringBuilder plugin = new StringBuilder();

            // Define tabs.
            String tab24 = "                        ";

            // Get the type of the plugin          
            String pluginType;
            // Matches the type against each known PluginTypeImpl value by Equals; a type outside
            // this list prints as "UNKNOWN", so adding a new type needs a branch here.
            if (ivPluginType == null) {
                pluginType = "UNKNOWN";
            } else if (ivPluginType.Equals(PluginTypeImpl.EVICTOR)) {
                pluginType = "Evictor";
            } else if (ivPluginType.Equals(PluginTypeImpl.LOADER)) {
                pluginType = "Loader";
            } else if (ivPluginType.Equals(PluginTypeImpl.MAP_EVENT_LISTENER)) {
                pluginType = "MapEventListener";
            } else if (ivPluginType.Equals(PluginTypeImpl.MAP_LIFECYCLE_LISTENER)) {
                pluginType = "BackingMapLifecycleListener";
            } else if (ivPluginType.Equals(PluginTypeImpl.OBJECT_TRANSFORMER)) {
                pluginType = "ObjectTransformer";
            } else if (ivPluginType.Equals(PluginTypeImpl.OPTIMISTIC_CALLBACK)) {
                pluginType = "OptimisticCallback";
            } else if (ivPluginType.Equals(PluginTypeImpl.OBJECTGRID_EVENT_LISTENER)) {
                pluginType = "ObjectGridEventListener";
            } else if (ivPluginType.Equals(PluginTypeImpl.OBJECTGRID_LIFECYCLE_LISTENER)) {
                pluginType = "ObjectGridLifecycleListener";
            } else if (ivPluginType.Equals(PluginTypeImpl.SUBJECT_SOURCE)) {
                pluginType = "SubjectSource";
            } else if (ivPluginType.Equals(PluginTypeImpl.SUBJECT_VALIDATION)) {
                pluginType = "SubjectValidation";
            } else if (ivPluginType.Equals(PluginTypeImpl.TRANSACTION_CALLBACK)) {
                pluginType = "TransactionCallback";
            } else if (ivPluginType.Equals(PluginTypeImpl.AUTHENTICATOR)) {
                pluginType = "Authenticator";
            } else if (ivPluginType.Equals(PluginTypeImpl.MAP_INDEX_PLUGIN)) {
                pluginType = "MapIndexPlugin";
            } else if (ivPluginType.Equals(PluginTypeImpl.SYSTEM_CREDENTIAL_GENERATOR)) {
                pluginType = "SystemCredentialGenerator";
            }

            else if (ivPluginType.Equals(PluginTypeImpl.OBJECTGRID_AUTHORIZATION)) {
                pluginType = "ObjectGridAuthorization";
            }

            else if (ivPluginType.Equals(PluginTypeImpl.COLLISION_ARBITER)) {
                pluginType = "CollisionArbiter";
            }

            else if (ivPluginType.Equals(PluginTypeImpl.MAP_SERIALIZER_PLUGIN)) {
                pluginType = "MapSerializer";
            }

            else {
                pluginType = "UNKNOWN";
            }

            plugin.Append("Plugin: ").Append(pluginType).Append(endOfLine);
            // A null class name prints as "className: " with nothing after it, since string
            // concatenation turns null into an empty string.
            plugin.Append(tab24).Append("className: " + this.className + endOfLine);

            // The service line is left out when the name is null, empty or only whitespace; for
            // example "  " prints nothing.
            if (osgiService != null && osgiService.Trim().Length > 0) {
                plugin.Append(tab24).Append("osgiService: ").Append(this.osgiService).Append(endOfLine);
            }

            return plugin.ToString();
        }

        public ConfigMetadata getConfigMetadata() {

            return configMetadata;
        }

        /// <summary>
        /// The applyToChildren flag is not used, because this entry has no children to pass the
        /// metadata to.
        /// </summary>
        public void setConfigMetadata(ConfigMetadata configMetadata, bool applyToChildren) {

            // Null is refused here; removeConfigMetadata is the only way to clear the metadata,
            // and after it getConfigMetadata returns null.
            if (configMetadata == null) {
                throw new ArgumentException("ConfigMetadata must not be null");
            }

            this.configMetadata = configMetadata;
        }

        public void removeConfigMetadata() {

            this.configMetadata = null;
        }

        /// <summary>
        /// Starts as ConfigMetadata.DEFAULT, so getConfigMetadata returns non-null until
        /// removeConfigMetadata is called.
        /// </summary>
        private ConfigMetadata configMetadata = ConfigMetadata.DEFAULT;

        /// <summary>
        /// Left empty, so an entry keeps all of its settings whatever client info is given.
        /// </summary>
        public void removeIncomptableConfiguration(ClientInfo clientInfo) {
        }
    }
}
