namespace NLog.Targets.Wrappers
{
    /// <summary>
    /// Action to be taken when there are more than <see cref="AsyncTargetWrapper.QueueLimit"/> 
    /// pending log messages.
    /// </summary>
    public enum AsyncTargetWrapperOverflowAction
    {
        /// <summary>
        /// Grow the queue.
        /// </summary>
        Grow,

        /// <summary>
        /// Discard the overflowing item.
        /// </summary>
        Discard,

        /// <summary>
        /// Block until there's more room in the queue.
        /// </summary>
        Block
    }
}
