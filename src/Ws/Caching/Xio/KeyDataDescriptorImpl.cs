/*
 * Key descriptor that only adds a ToString override, printing the inherited attributes,
 * initialized flag and path separator for diagnostics.
 */
#region

using IBM.Ws.Caching.Serializer;

#endregion

namespace IBM.Ws.Caching.Xio
{
    internal sealed class KeyDataDescriptorImpl : AbstractDataDescriptor, KeyDataDescriptor, DataDescriptor, Initializable
    {
        public override string ToString()
        {
            return "KeyDataDescriptorImpl [attributes=" + attributes + ", initialized=" + initialized + ", pathSep=" +
                   pathSep + "]";
        }
    }
}
