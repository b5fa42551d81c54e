namespace NLog.LogReceiverService
{
    /// <summary>
    /// WCF service configuration.
    /// </summary>
    internal static class LogReceiverServiceConfig
    {
        /// <summary>
        /// Web service namespace.
        /// </summary>
        internal const string WebServiceNamespace = "http://nlog-project.org/ws/";
    }
}
