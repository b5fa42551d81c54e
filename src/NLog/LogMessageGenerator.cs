namespace NLog
{
    /// <summary>
    /// Delegate used to asynchonously obtain log message.
    /// </summary>
    /// <returns>Log message.</returns>
    public delegate string LogMessageGenerator();
}
