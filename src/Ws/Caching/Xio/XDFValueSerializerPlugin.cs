/*
 * Gives map values their own plugin type with no members of its own, so all behaviour comes from
 * the base plugin.
 */
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Xio.Plugins.Io;

namespace IBM.Ws.Caching.Xio
{
    /**
 * XDFValueSerializerPlugin provides a ValueDataSerializer. 
 * 
 * @see ValueDataSerializer
 * @see DataSerializer
 */
    internal class XDFValueSerializerPlugin : XDFSerializerPlugin, ValueSerializerPlugin, ValueDataSerializer
    {
        /// <summary>
        /// XDFMapSerializerPlugin.initialize reassigns this factory, which keeps the key and value
        /// plugins on the same factory.
        /// </summary>
        public XDFValueSerializerPlugin(SerializerFactory factory)
            : base(factory)
        {
        }
    }
}
