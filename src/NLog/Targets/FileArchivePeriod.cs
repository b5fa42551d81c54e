namespace NLog.Targets
{
    /// <summary>
    /// File archival period for <see cref="FileTarget"/>.
    /// </summary>
    public enum FileArchivePeriod
    {
        /// <summary>
        /// No special action (default).
        /// </summary>
        None,

        /// <summary>
        /// Create new file per year, add years to archived files and remove such are older than MaxArchiveFiles
        /// </summary>
        Year,

        /// <summary>
        /// Create new file per month, add months to archived files and remove such are older than MaxArchiveFiles.
        /// </summary>
        Month,

        /// <summary>
        /// Create new file per day, add dates to archived files and remove such are older than MaxArchiveFiles
        /// </summary>
        Day,

        /// <summary>
        /// Create new file per hour  and remove such are older than MaxArchiveFiles
        /// </summary>
        Hour,

        /// <summary>
        /// Create new file per minute  and remove such are older than MaxArchiveFiles
        /// </summary>
        Minute,
    }
}
