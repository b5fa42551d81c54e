/*
 * Adds no behaviour of its own beyond a ToString override; its attributes, initialized flag and
 * path separator all come from AbstractDataDescriptor.
 */
using System;

using IBM.Ws.Caching.Serializer;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>A ValueDataDescriptor implementation.</summary>
    internal sealed class ValueDataDescriptorImpl : AbstractDataDescriptor, ValueDataDescriptor, DataDescriptor, Initializable
    {
        /// <summary>
        /// Joins the inherited attributes, initialized and pathSep fields into one line for
        /// diagnostics.
        /// </summary>
        public override String ToString()
        {
            return "ValueDataDescriptorImpl [attributes=" + attributes + ", initialized=" + initialized + ", pathSep="
                + pathSep + "]";
        }

    } // End class
}
