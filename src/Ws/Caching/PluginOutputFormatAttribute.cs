/*
 * Class-level attribute that declares key and value output formats for a plugin; both are
 * UNDEFINED unless the usage sets them.
 */
using System;
using OutputFormat = IBM.Ws.Caching.Xio.OutputFormat;

namespace IBM.Ws.Caching
{
    /// <summary>
    /// Inherited = false keeps subclasses from picking it up.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    class PluginOutputFormatAttribute : Attribute
    {
        public OutputFormat KeyFormat { get; set; }
        public OutputFormat ValueFormat { get; set; }

        public PluginOutputFormatAttribute()
        {
            KeyFormat = OutputFormat.UNDEFINED;
            ValueFormat = OutputFormat.UNDEFINED;
        }


    }

}
