namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Immutable tuple for wrapping the key and value output format.
    /// </summary>
    internal class PluginOutputFormatInfo
    {
        /// <summary>
        /// Returns the key output format (ProtocolBuffer or XDF)
        /// </summary>
        public OutputFormat KeyOutputFormat { get; private set; }

        /// <summary>
        /// Returns the value output format (ProtocolBuffer or XDF)
        /// </summary>
        public OutputFormat ValueOutputFormat { get; private set; }

        /// <summary>
        /// Constructs a tuple with Undefined key and value output formats
        /// </summary>
        public PluginOutputFormatInfo()
        {
            // Both formats start as UNDEFINED until given explicitly.
            this.KeyOutputFormat = OutputFormat.UNDEFINED;
            this.ValueOutputFormat = OutputFormat.UNDEFINED;
        }

        /// <summary>
        /// Constructs a tuple with the specified key and value output formats
        /// </summary>
        /// <param name="keyOutputFormat">key output format</param>
        /// <param name="valueOutputFormat">value output format</param>
        public PluginOutputFormatInfo(OutputFormat keyOutputFormat, OutputFormat valueOutputFormat)
        {
            this.KeyOutputFormat = keyOutputFormat;
            this.ValueOutputFormat = valueOutputFormat;
        }

        /// <summary>
        /// Returns a string representation of the key and value output formats.
        /// </summary>
        /// <returns>The string with key and value output formats.</returns>
        public override string ToString()
        {
            return "KeyOutputFormat=" + this.KeyOutputFormat
                 + " ValueOutputFormat=" + this.ValueOutputFormat;
        }
    }
}
