namespace NLog.Targets
{
    /// <summary>
    /// Web service protocol.
    /// </summary>
    public enum WebServiceProtocol
    {
        /// <summary>
        /// Calls to a web service will marshal to the web service using SOAP 1.1.
        /// </summary>
        Soap11,

        /// <summary>
        ///  Calls to a web service will marshal to the web service using SOAP 1.2.
        /// </summary>
        Soap12,

        /// <summary>
        /// Calls to a web service will marshal to the web service using HTTP POST.
        /// </summary>
        HttpPost,

        /// <summary>
        /// Calls to a web service will marshal to the web service using HTTP GET.
        /// </summary>
        HttpGet
    }
}
