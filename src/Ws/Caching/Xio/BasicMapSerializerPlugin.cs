/*
 * Holds the key and value serializer plugins for one backing map, along with a property string for
 * each, and drives their lifecycle. Property strings are comma-separated name=value lists that are
 * parsed into maps and rebuilt with escaping. A State field moves from NEW through INITIALIZING to
 * INITIALIZED, and destroy moves it through DESTROYING to DESTROYED. Every setter checks that
 * state, so all configuration must happen before initialize finishes. initialize sets up the key
 * serializer first and then the value serializer, handing each the backing map.
 */
namespace IBM.Ws.Caching.Xio
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Text;

    using IBM.Ws.Caching.Utils;
    using IBM.VeltaNor.Caching;

    using NLog;
    using IBM.Ws.Caching.Serializer;
    using IBM.Ws.Caching.Logging;
    using IBM.Ws.Caching.Xio.Plugins.Io;

    internal class BasicMapSerializerPlugin : MapSerializerPlugin, BackingMapPlugin, Initializable, Destroyable
    {
        /// <summary>
        /// svClassName is a const, so it can be used in this static initializer even though it is
        /// declared below.
        /// </summary>
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Plugins", svClassName);

        const string svClassName = "BasicMapSerializerPlugin";

        private BackingMap map;

        private KeySerializerPlugin serKey;

        private ValueSerializerPlugin serValue;

        private string mapAssociations;

        private string keySerializerClassName;

        private string valueSerializerClassName;

        /// <summary>
        /// Lifecycle of this plugin; checkPreInitializedState accepts only NEW and INITIALIZING,
        /// which gates every setter.
        /// </summary>
        private enum State
        {
            NEW,
            INITIALIZING,
            INITIALIZED,
            DESTROYING,
            DESTROYED
        }
        private State state = State.NEW;

        /// <summary>
        /// Both property maps start empty and are replaced whole by internalSetProperties, never
        /// merged into.
        /// </summary>
        private LinkedHashMap<string, string> keyProperties = new LinkedHashMap<string, string>();
        private LinkedHashMap<string, string> valueProperties = new LinkedHashMap<string, string>();

        public BasicMapSerializerPlugin()
        {
        }

        public BasicMapSerializerPlugin(KeySerializerPlugin serKey, ValueSerializerPlugin serValue)
        {
            this.serKey = serKey;
            this.serValue = serValue;
        }

        public void setKeyProperties(string property)
        {
            internalSetProperties(property, true);
        }

        public String getKeyProperties()
        {
            return internalGetProperties(true);
        }

        public void setValueProperties(String properties)
        {
            internalSetProperties(properties, false);
        }

        public String getValueProperties()
        {
            return internalGetProperties(false);
        }

        /// <summary>
        /// Throws ArgumentException on null input. Each rebuilt entry is assembled in
        /// strBuilder and stored in keyProperties or valueProperties.
        /// </summary>
        private void internalSetProperties(string propertyIn, bool key)
        {
            // Properties are frozen once initialization completes or destruction has begun.
            checkPreInitializedState();
            if (propertyIn == null)
                throw new System.ArgumentException("Property must not be null");

            // Marks an escaped backslash before a comma as a backslash plus space, so the split
            // below still treats that comma as a separator.
            propertyIn = propertyIn.Replace("\\\\,", "\\ ,"); // Convert actual \, to "backslash" and separate ","
            // A field ending in a single backslash came from an escaped comma, and its text
            // continues into the next field. For example, a=x\,y,b=z\\,c splits into "a=x\", "y",
            // "b=z\ " and "c", and stores a=x,y then b=z\ then c with an empty value.
            string[] arrFields = propertyIn.Split(',');
            StringBuilder strBuilder = new StringBuilder();
            LinkedHashMap<string, string> props = new LinkedHashMap<string, string>();
            for (int i = 0; i < arrFields.Length; i++)
            {
                // Empty fields, such as those produced by ",," or by a leading or trailing comma,
                // are skipped.
                if (arrFields[i].Length != 0)
                {
                    strBuilder.Append(arrFields[i]);
                    if (arrFields[i].EndsWith("\\"))  // was a separator
                    {
                        // remove the backslash we just added
                        strBuilder.Remove(strBuilder.Length - 1, 1);
                        // add the comma back
                        strBuilder.Append(",");
                    }
                    else
                    {
                        if (arrFields[i].EndsWith("\\ "))  // value ended in a backslash
                            strBuilder.Remove(strBuilder.Length - 1, 1);
                        storeProperty(props, strBuilder.ToString());
                        strBuilder.Length = 0;
                    }
                }
            }
            // Flushes an entry whose last field ended in an escaped comma; for example, "a=x\,"
            // stores a as "x,".
            if (strBuilder.Length != 0)
                storeProperty(props, strBuilder.ToString());
            // Replaces the whole map, so a later call discards all names set by an earlier one.
            if (key)
                keyProperties = props;
            else
                valueProperties = props;
        }

        private static void storeProperty(LinkedHashMap<string, string> props, string entry)
        {
            // Splits at the first '=' only, so "k=a=b" stores k as "a=b". A name without '=' gets
            // an empty value, and a repeated name keeps its last value.
            int eq = entry.IndexOf('=');
            if (eq < 0)
                props[entry] = "";
            else
                props[entry.Substring(0, eq)] = entry.Substring(eq + 1);
        }

        /// <summary>
        /// Rebuilds a string that internalSetProperties can parse back into the same entries, with
        /// commas in values escaped as "\,".
        /// </summary>
        private String internalGetProperties(bool key)
        {
            LinkedHashMap<String, String> props = key ? keyProperties : valueProperties;
            StringBuilder sb = new StringBuilder();
            int size = props.Count;
            int count = 0;
            foreach (KeyValuePair<string, string> entry in props)
            {
                count++;
                //keys can be assumed to not contain commas and thus don't need an escape character.

                string value = entry.Value;

                if (value.Contains(","))  // This check is for performance
                    value = value.Replace(",", "\\,");

                sb.Append(entry.Key);
                sb.Append("=");
                sb.Append(value);
                // count reaches size only on the final entry, so no separator follows it.
                if (count < size)   // have another??
                {
                    // A value ending in a backslash gets a second one before the separator. For
                    // example, b="z\" followed by c is written as "b=z\\,c=", which the setter's
                    // replace step turns back into a value ending in one backslash.
                    if (value.EndsWith("\\"))
                        sb.Append("\\");
                    sb.Append(",");
                }
            }
            return sb.ToString();
        }

        public KeySerializerPlugin getKeySerializerPlugin()
        {
            return serKey;
        }

        public void setKeySerializerPlugin(KeySerializerPlugin keySerializerPlugin)
        {
            checkPreInitializedState();
            serKey = keySerializerPlugin;
        }

        public void setKeySerializerPluginClass(String serClass)
        {
            checkPreInitializedState();
            keySerializerClassName = serClass;
        }

        public String getKeySerializerPluginClass()
        {
            return keySerializerClassName;
        }
        public void setValueSerializerPluginClass(String serClass)
        {
            checkPreInitializedState();
            valueSerializerClassName = serClass;
        }

        public ValueSerializerPlugin getValueSerializerPlugin()
        {
            return serValue;
        }

        public void setValueSerializerPlugin(ValueSerializerPlugin valueSerializerPlugin)
        {
            checkPreInitializedState();
            serValue = valueSerializerPlugin;
        }

        public void setAssociations(String mapAssociations)
        {
            checkPreInitializedState();
            this.mapAssociations = mapAssociations;
        }

        public String getAssociations()
        {
            return mapAssociations;
        }

        /// <summary>
        /// Can run from any state. Serializers that are null or already destroyed are skipped, and
        /// afterwards every setter throws.
        /// </summary>
        public void destroy()
        {
            state = State.DESTROYING;
            if (serKey != null && !serKey.isDestroyed())
            {
                serKey.destroy();
            }
            if (serValue != null && !serValue.isDestroyed())
            {
                serValue.destroy();
            }
            state = State.DESTROYED;
        }

        public bool isDestroyed()
        {
            return state == State.DESTROYED;
        }

        public void initialize()
        {
            logger.Entry(() => "initialize: entry, map = '{0}'", map);
            // INITIALIZING still passes checkPreInitializedState, so the property and map setters
            // remain usable while serializers are being set up.
            state = State.INITIALIZING;
            try
            {
                // Serializer class names are only logged here; no serializer is created from them.
                if (keySerializerClassName != null)
                {
                    logger.Debug("initialize: Ignoring KeySerializerClassName");
                }
                if (serKey != null)
                {
                    internalSetProperties(serKey, keyProperties);
                    serKey.setBackingMap(map);
                    serKey.initialize();
                }

            }
            catch (Exception ex)
            {
                logger.Debug(() => "initialize:  BasicMapSerializerPlugin key serializer encountered an unexpected exception: '{0}'", ex.ToString());
                // GridExceptions pass through unchanged, while any other failure is wrapped with
                // the map name, or "null" when no map has been set. After a key failure the value
                // serializer is never touched and the state stays INITIALIZING.
                if (ex is GridException)
                    throw;
                throw new GridException("Failed to initialize KeySerializer for map: " + (map == null ? "null" : map.getName()), ex);
            }

            try
            {
                if (valueSerializerClassName != null)
                {
                    logger.Debug("initialize: Ignoring ValueSerializerClassName");
                }
                if (serValue != null)
                {
                    internalSetProperties(serValue, valueProperties);
                    serValue.setBackingMap(map);
                    serValue.initialize();
                }
            }
            catch (Exception ex)
            {
                logger.Debug(() => "initialize:  BasicMapSerializerPlugin value serializer encountered an unexpected exception: '{0}'", ex.ToString());
                if (ex is GridException)
                    throw;
                throw new GridException("Failed to initialize ValueSerializer for map: " + (map == null ? "null" : map.getName()), ex);
            }

            // Reached only when both the key and value steps complete without throwing.
            state = State.INITIALIZED;
        }

        private void internalSetProperties(DataSerializer ds, IEnumerable<KeyValuePair<string, string>> properties)
        {
            checkPreInitializedState();
            throw new InvalidOperationException("Not implemented");
        }

        public bool isInitialized()
        {
            return state == State.INITIALIZED;
        }

        public void setBackingMap(BackingMap map)
        {
            checkPreInitializedState();
            this.map = map;
        }

        public BackingMap getBackingMap()
        {
            return map;
        }
        private void checkPreInitializedState()
        {
            // NEW and INITIALIZING are the only states that allow configuration; INITIALIZED,
            // DESTROYING and DESTROYED all throw.
            if (state != State.NEW && state != State.INITIALIZING)
            {
                throw new InvalidOperationException ("BasicMapSerialier already initialized.  Current state: " + state);
            }
        }
    }
}
