namespace NLog.Targets
{
    /// <summary>
    /// Action taken when maximum on pendent connectionAttempts is reached
    /// </summary>
    public enum NetworkTargetOverflowAction
    {
        /// <summary>
        /// Indicates that an error should be raised
        /// </summary>
        Error,
        
        /// <summary>
        /// Indicates that messages should be split
        /// </summary>
        Split,
        
        /// <summary>
        /// Indicates that messages should be discarded
        /// </summary>
        Discard
    }
}
