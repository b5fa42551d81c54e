namespace NLog.Targets
{
    /// <summary>
    /// Specifies new line characters to use.
    /// </summary>
    public enum LineEndingMode
    {
        /// <summary>
        /// Use default end of line value, i.e. Windows CRLF or unix LF.
        /// </summary>
        Default,

        /// <summary>
        /// Use CR LF (Carriage-return, line-feed)
        /// </summary>
        CRLF,

        /// <summary>
        /// Use CR (Carriage-return)
        /// </summary>
        CR,

        /// <summary>
        /// Use LF (line-feed)
        /// </summary>
        LF,

        /// <summary>
        /// No new line characters
        /// </summary>
        None
    }
}
