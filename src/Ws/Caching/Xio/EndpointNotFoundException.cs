using System;

using IBM.Ws.Caching;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// This exception indicates we cannot reach the endpoint. The server maybe 
    /// dead or network connection has been lost.
    /// 
    /// Note: This exception is an internal XIO exception. Do not change the API.
    /// </summary>
    internal class EndpointNotFoundException : TransportException.CommFailure
    {
        /// <summary>
        /// Each constructor only forwards to the matching TransportException.CommFailure
        /// constructor, so callers catching CommFailure also catch this exception.
        /// </summary>
        public EndpointNotFoundException() : base() { }
        public EndpointNotFoundException(String message) : base(message) { }
        public EndpointNotFoundException(String message, Exception cause) : base(message, cause) { }
        public EndpointNotFoundException(Exception cause) : base(cause) { }
        public EndpointNotFoundException(bool init) : base(init) { }
    }                
}
