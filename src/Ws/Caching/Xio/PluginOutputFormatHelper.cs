namespace IBM.Ws.Caching.Xio
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    using IBM.Ws.Caching.Logging;


    /// <summary>
    /// Helper class to facilitate caching and retrieval of the {@link com.ibm.veltanor.xsspi.xio.PluginOutputFormat}.
    /// </summary>
    internal static class PluginOutputFormatHelper
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "PluginOutputFormatHelper");

        /// <summary>
        /// Map of class names to output formats.
        /// </summary>
        private static IDictionary<string, PluginOutputFormatInfo> outputFormatMap = new Dictionary<string, PluginOutputFormatInfo>();

        /// <summary>
        /// Immutable array of formats 
        /// </summary>
        private static readonly PluginOutputFormatInfo[,] FORMATS = null;

        /// <summary>
        /// Intialize
        /// </summary>
        static PluginOutputFormatHelper()
        {
            // Builds one shared instance for every key and value pair so lookups never allocate;
            // indexing by enum value assumes the values are 0 to n-1.
            Array values = Enum.GetValues(typeof(OutputFormat));
            OutputFormat[] enumValues = (OutputFormat[])values;
            FORMATS = new PluginOutputFormatInfo[enumValues.Length, enumValues.Length];
            foreach (OutputFormat keyFormat in enumValues)
            {
                foreach (OutputFormat valueFormat in enumValues)
                {
                    FORMATS[(int)keyFormat, (int)valueFormat] = new PluginOutputFormatInfo(keyFormat, valueFormat);
                }
            }
        }

        /// <summary>
        /// Returns the {@link PluginOutputFormat} for the specified class, or {@link PluginOutputFormat.UNDEFINED}
        /// if there is no such annotation.
        /// </summary>
        /// <param name="pluginClass">The plugin to look for the annotation</param>
        /// <returns>the output format of the plugin</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static PluginOutputFormatInfo GetPluginOutputFormat<X>()
        {
            Type pluginClass = typeof(X);
            // Keyed by the simple type name, so two plugin types with the same name in different
            // namespaces share one entry.
            if (outputFormatMap.ContainsKey(pluginClass.Name))
            {
                return outputFormatMap[pluginClass.Name];
            }
            OutputFormat keyFormat = OutputFormat.UNDEFINED;
            OutputFormat valueFormat = OutputFormat.UNDEFINED;
            Object[] array = pluginClass.GetCustomAttributes(typeof(PluginOutputFormatAttribute), true);
            PluginOutputFormatAttribute[] annotations = (PluginOutputFormatAttribute[])array;
            // Only the first attribute is used; without one both formats stay UNDEFINED.
            if (annotations.Length > 0)
            {
                keyFormat = annotations[0].KeyFormat;
                valueFormat = annotations[0].ValueFormat;
            }
            PluginOutputFormatInfo outputFormatInfo = FORMATS[(int)keyFormat, (int)valueFormat];
            outputFormatMap.Add(pluginClass.Name, outputFormatInfo);
            logger.Debug(delegate { return "Caching PluginOutputFormat for {0}: {1}"; }, pluginClass.Name, outputFormatInfo);
            return outputFormatInfo;
        }

        /// <summary>
        /// Returns the {@link PluginOutputFormatInfo} for the specified {@link OutputFormat} key/value pair.
        /// </summary>
        /// <param name="keyFormat">the output format of a plugin's key</param>
        /// <param name="valueFormat">the output format of a plugin's value</param>
        /// <returns>the output format info</returns>
        public static PluginOutputFormatInfo GetFixedPluginOutputFormatInfo(OutputFormat keyFormat, OutputFormat valueFormat)
        {
            return FORMATS[(int)keyFormat, (int)valueFormat];
        }
    }
}
