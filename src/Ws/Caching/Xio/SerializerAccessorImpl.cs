/*
 * Holds the one map serializer plugin registered for a backing map and, in initialize, passes that
 * map to the plugin and to its value and key plugins before initializing each. It then builds the
 * default DataObjectContextImpl and checks that the key configuration is consistent. Register the
 * plugin and call setKeyType before initialize, which may succeed only once. destroy shuts down
 * the map plugin and then the value and key plugins it exposed.
 */
using System;
using System.Text;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;
using NLog;
using IBM.VeltaNor.Caching;

namespace IBM.Ws.Caching.Xio {
    internal sealed class SerializerAccessorImpl : SerializerAccessor {
        public const string CLASS_NAME = "SerializerAccessorImpl";
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Plugins", CLASS_NAME);

        const bool ALLOW_CUSTOM_DD = false;
        private MapSerializerPlugin mapSerializer;
        private readonly BaseMap map;
        private DataObjectContextImpl serCtx;
        private bool isInitialized;
        private XsByteBufferManager bufferMgr = XsByteBufferManager.getInstance();
        /// <summary>
        /// Starts as NATIVE; initialize switches it to BYTES whenever a key plugin exists,
        /// overriding any earlier setKeyType value.
        /// </summary>
        private KeyType keyType = KeyType.NATIVE;

        private string fullAddressableKeyName = "";

        public SerializerAccessorImpl(BaseMap map) {
            this.map = map;
        }

        /// <summary>
        /// Throws if already initialized or if the map is null. With no map serializer registered
        /// it still marks itself initialized but builds no context, so getDefaultContext then
        /// returns null.
        /// </summary>
        public void initialize() {
            logger.Entry(() => "initialize: map=" + (map == null ? null : map.getName()));

            Exception exc = null;
            try {
                if (isInitialized)
                    throw new InvalidOperationException("Already initialized.");

                // the backingMap must be set before calling
                if (map == null)
                    throw new InvalidOperationException("BackingMap not set.");

                // Each plugin receives the backing map before its own initialize call, and the map
                // plugin is initialized first so its value and key plugins can be read afterwards.
                if (mapSerializer != null) {
                    mapSerializer.setBackingMap(map);
                    mapSerializer.initialize();

                    ValueSerializerPlugin valuePlugin = mapSerializer.getValueSerializerPlugin();
                    if (valuePlugin != null) {
                        valuePlugin.setBackingMap(map);
                        valuePlugin.initialize();
                    }

                    KeySerializerPlugin keyPlugin = mapSerializer.getKeySerializerPlugin();
                    if (keyPlugin != null) {
                        keyType = KeyType.BYTES;
                        keyPlugin.setBackingMap(map);
                        keyPlugin.initialize();
                    }
                    // The two flags record whether key and value plugins exist, so the context
                    // knows which sides of an entry are held in serialized form.
                    serCtx = new DataObjectContextImpl(map, bufferMgr,
                        keyPlugin != null, valuePlugin != null);

                    // Runs after keyType has been settled, so it rejects only a BYTES key type set
                    // through setKeyType with no key plugin behind it.
                    validateConfig();
                }

                // Reached only when nothing above throws; after a failure the flag stays false and
                // initialize can be called again.
                isInitialized = true;
                logger.Debug(() => "initialize:  Initialized.  this = " + ToString());
            }
            catch (GridConfigurationException gce) {
                // The exception is kept only so the finally block can log it; the bare throw
                // rethrows it with its stack trace intact.
                exc = gce;
                throw;
            }
            catch (Exception e) {
                exc = e;
                throw;
            }
            finally {
                if (logger.IsExitEnabled) {
                    if (exc == null) {
                        logger.Exit("initialize:");
                    }
                    else {
                        logger.Exit("initialize:  exception = '{0}'", exc.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// The value and key plugins are fetched before the map plugin is destroyed, and each is
        /// then destroyed in turn. isInitialized is left unchanged.
        /// </summary>
        public void destroy() {
            if (mapSerializer != null) {
                ValueSerializerPlugin valuePlugin = mapSerializer.getValueSerializerPlugin();
                KeySerializerPlugin keyPlugin = mapSerializer.getKeySerializerPlugin();

                mapSerializer.destroy();
                if (valuePlugin != null) {
                    valuePlugin.destroy();
                }

                if (keyPlugin != null) {
                    keyPlugin.destroy();
                }
            }
        }

        #region SerializerAccessor Members

        /// <summary>
        /// Only one plugin may be registered at a time; call unregisterMapSerializerPlugin first to
        /// replace it.
        /// </summary>
        public void registerMapSerializerPlugin(MapSerializerPlugin serializers) {
            if (mapSerializer != null) {
                throw new ArgumentException("Serializer already registered");
            }

            mapSerializer = serializers;
        }

        /// <summary>
        /// Returns the plugin that was registered, or null if there was none. The built context and
        /// the initialized state stay as they are.
        /// </summary>
        public MapSerializerPlugin unregisterMapSerializerPlugin() {
            MapSerializerPlugin ret = mapSerializer;
            mapSerializer = null;

            return ret;
        }

      
        #endregion

        public MapSerializerPlugin getMapSerializerPlugin() {
            return mapSerializer;
        }

        public override string ToString() {
            StringBuilder sbuf = new StringBuilder("SerializerAccessorImpl [mapSerializer=")
                .Append(mapSerializer);
            sbuf.Append("]");
            return sbuf.ToString();
        }

        #region SerializerAccessor Members

        public KeySerializerPlugin getKeyDataSerializer() {
            if (mapSerializer == null)
                return null;
            return mapSerializer.getKeySerializerPlugin();
        }

        public ValueSerializerPlugin getValueDataSerializer() {
            if (mapSerializer == null)
                return null;
            return mapSerializer.getValueSerializerPlugin();
        }

        public BackingMap getBackingMap() {
            return map;
        }

        /// <summary>
        /// Null until initialize has run with a map serializer registered.
        /// </summary>
        public DataObjectContextExtensions getDefaultContext() {
            return serCtx;
        }


        public string getFullAddressableKey() {
            return fullAddressableKeyName;
        }

        public KeyType getKeyType() {
            return this.keyType;
        }

        /// <summary>
        /// Rejected once initialize has completed, because the key type has already shaped the
        /// context and the validation.
        /// </summary>
        public void setKeyType(KeyType type) {
            if (isInitialized) {
                throw new InvalidOperationException("setKeyType cannot be called after initialize is called on ObjectGrid interface.");
            }
            if (type == null) {
                throw new NullReferenceException();
            }
            this.keyType = type;
        }
        #endregion

        /// <summary>
        /// For example, setKeyType(BYTES) with a map plugin that has no key plugin fails here, and
        /// the message names the grid and the map.
        /// </summary>
        private void validateConfig() {
            // make sure that they've set a KeySerializerPlugin if they have set the
            // key type to BYTES.
            if (mapSerializer.getKeySerializerPlugin() == null && keyType.isBytes()) {
                throw new GridConfigurationException("A binary key configuration requires a KeySerializerPlugin for map " +
                        map.getObjectGridName() + ":" + map.getName());
            }
        }
    }
}
