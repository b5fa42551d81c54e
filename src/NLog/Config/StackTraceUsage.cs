namespace NLog.Config
{
    using Targets;

    /// <summary>
    /// Determines how stack trace should be captured when processing log events.
    /// </summary>
    public enum StackTraceUsage
    {
        /// <summary>
        /// Stack trace should not be captured.
        /// </summary>
        None,

        /// <summary>
        /// Stack trace should be captured without source-code information.
        /// </summary>
        WithoutSource,

        /// <summary>
        /// Stack trace should be captured including source-code information.
        /// </summary>
        WithSource,

        /// <summary>
        /// Highest defined value.
        /// </summary>
        Max = WithSource,
    }
}
