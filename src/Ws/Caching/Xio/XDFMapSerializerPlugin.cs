using IBM.Ws.Caching.Serializer;
using System.IO;

namespace IBM.Ws.Caching.Xio
{
    /**
     * XDFMapSerializerPlugin is a plugin that provides XDF serialization for maps.
     * 
     *<p>A map must have KeySerializerPlugin and ValueSerializerPlugin instances for map operation.
     *
     * @see KeySerializerPlugin
     * @see ValueSerializerPlugin
     */
    internal class XDFMapSerializerPlugin : MapSerializerPlugin
    {


        private SerializerFactory serializerFactory;
        private XDFKeySerializerPlugin keyPlugin;
        private XDFValueSerializerPlugin valuePlugin;
        private bool initialized = false;
        private bool destroyed = false;
        private  BackingMap backingMap;


        public XDFMapSerializerPlugin()
        {
	        // Passes null cast to ObjectGrid to choose one constructor overload. The factory is
	        // then not tied to any grid.
	        serializerFactory = new SerializerFactory((ObjectGrid)null);
            // Both child plugins share this plugin's factory, so keys and values resolve
            // descriptors from the same registry.
            keyPlugin = new XDFKeySerializerPlugin(serializerFactory);
            valuePlugin = new XDFValueSerializerPlugin(serializerFactory);
        }

        public XDFMapSerializerPlugin(SerializerFactory factory)
        {
	        serializerFactory = factory;
            keyPlugin = new XDFKeySerializerPlugin(serializerFactory);
            valuePlugin = new XDFValueSerializerPlugin(serializerFactory);
        }

        /**
         * @see MapSerializerPlugin#getKeySerializerPlugin()
         */
        public KeySerializerPlugin getKeySerializerPlugin()
        {
            return keyPlugin;
        }

        /**
         * @see MapSerializerPlugin#getValueSerializerPlugin()
         */
        public ValueSerializerPlugin getValueSerializerPlugin()
        {
            return valuePlugin;
        }

        /**
         * @see MapSerializerPlugin#setBackingMap(BackingMap)
         */
        public void setBackingMap(BackingMap map)
        {
            this.backingMap = map;
        }

        /**
         * @see MapSerializerPlugin#getBackingMap()
         */
        public BackingMap getBackingMap()
        {
            return this.backingMap;
        }

        /**
        * Sets up and initializes the keySerializer and valueSerializer. 
	    */
        public void initialize()
        {
	        // The factory can be replaced through setSerializerFactory after construction, so it
	        // is checked again here. IOException is what a caller of initialize has to catch.
	        if(serializerFactory == null){
		        throw new IOException("XDFMapSerializerPlugin: The serializerFactory must be set before calling initialize()");		
	        }
	        // Pushes the current factory down to both children in case setSerializerFactory
	        // replaced it after they were built.
	        if(keyPlugin != null){
		        // Make sure it's the same serializerFactory as the owning plugin.
		        keyPlugin.serializerFactory = serializerFactory;
	        }
	        if(valuePlugin!=null){
		        // Make sure it's the same serializerFactory as the owning plugin.
		        valuePlugin.serializerFactory = serializerFactory;
	        }		
	
	        // The key plugin is initialized before the value plugin. initialized is set only if
	        // both succeed.
	        keyPlugin.initialize();
	        valuePlugin.initialize();
	        
            initialized  = true;
        }

        /**
         * @see MapSerializerPlugin#isInitialized()
         */
        public bool isInitialized()
        {
            return initialized;
        }

        /**
         * Sets the serializer factory used by this plugin.
         */
        public void setSerializerFactory(SerializerFactory factory)
        {
            serializerFactory = factory;
        }

        /**
         * Returns the serializer factory used by this plugin.
         */
        public SerializerFactory getSerializerFactory()
        {
            return serializerFactory;
        }

        /**
         * @see MapSerializerPlugin#destroy()
         */
        public void destroy()
        {
            // Only sets the flag. The child plugins and the backing map are left untouched.
            destroyed = true;
        }

        /**
         * @see MapSerializerPlugin#isDestroyed()
         */
        public bool isDestroyed()
        {
            return destroyed;
        }
    }
}
