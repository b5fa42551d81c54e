namespace NLog.Internal
{
    using NLog.Config;

    /// <summary>
    /// Interface for supporting initialization/closing.
    /// </summary>
    internal interface ISupportsInitialize
    {
        /// <summary>
        /// Initializes this instance. Is called after configuration has been loaded.
        /// </summary>
        void Initialize(LoggingConfiguration configuration);

        /// <summary>
        /// Closes this instance.Is called when the configuration is removed.
        /// </summary>
        void Close();

    }
}
