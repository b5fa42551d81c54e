namespace NLog.Internal
{
    /// <summary>
    /// Types of operating system.
    /// </summary>
    internal enum RuntimeOS
    {
        /// <summary>
        /// Any operating system.
        /// </summary>
        Any,

        /// <summary>
        /// Unix/Linux operating system.
        /// </summary>
        Unix,

        /// <summary>
        /// Windows CE.
        /// </summary>
        WindowsCE,

        /// <summary>
        /// Desktop versions of Windows (95, 98, ME).
        /// </summary>
        Windows,

        /// <summary>
        /// Windows NT, 2000, 2003 and future versions based on NT technology.
        /// </summary>
        WindowsNT,

        /// <summary>
        /// An operating system that could not be detected.
        /// </summary>
        Unknown,
    }
};
