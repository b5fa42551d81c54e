namespace NLog.Layouts
{
    /// <summary>
    /// Specifies allowed quoting modes for CSV files.
    /// </summary>
    public enum CsvQuotingMode
    {
        /// <summary>
        /// Quote all column.
        /// </summary>
        All,

        /// <summary>
        /// Quote nothing.
        /// </summary>
        Nothing,

        /// <summary>
        /// Quote only whose values contain the quote symbol or
        /// the separator.
        /// </summary>
        Auto
    }
}
