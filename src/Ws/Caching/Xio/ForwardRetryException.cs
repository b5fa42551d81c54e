/*
 * Declares two exception types derived from the grid's GridException. RetryPrimaryException only
 * passes a message and/or cause to the base. ForwardRetryException can also hold a Request to
 * resend. It also declares string codes naming server and routing conditions inside or beyond a
 * replication group.
 */
using System;


namespace IBM.Ws.Caching.Xio
{
    internal class RetryPrimaryException : VeltaNor.Caching.GridException
    {
        private const long serialVersionUID = -5176039080888942179L;

        public RetryPrimaryException() { }
        public RetryPrimaryException(String message) : base(message) { }
        public RetryPrimaryException(String message, Exception cause) : base(message, cause) { }
        public RetryPrimaryException(Exception cause): base(cause){   }
    }

    /// <summary>
    /// Used when a server needs the request to be resent.  It is acceptable for the
    /// exception to propagate to the user, but it also carries a request for resend
    /// (or max retry).  The additional data is primarily used if the error is being
    /// shipped back to a client
    /// </summary>
    [Serializable]
    internal class ForwardRetryException : VeltaNor.Caching.GridException
    {
        /// <summary>
        /// These codes are plain dotted strings that are only declared here. Each name pairs a
        /// server or routing condition with whether it lies inside (IN_RG) or beyond (BEYOND_RG)
        /// the replication group.
        /// </summary>
        public const String WRONGSERVER_IN_RG = "wrong.server.in.replication.group";
        public const String DEADSERVER_IN_RG = "dead.server.in.replication.group";
        public const String TEMP_NOT_AVAILABLE_SERVER_IN_RG = "temporary.not.available.server.in.replication.group";
        public const String SERVER_BEYOND_RG = "wrong.server.beyond.replication.group";
        public const String UNKNOWNSERVER_IN_RG = "unknown.server.in.replication.group";
        public const String NOT_RESPONSIVE_SERVER_IN_RG = "not.responsive.server.in.replication.group";
        public const String SLOW_RESPONSIVE_SERVER_IN_RG = "slow.responsive.server.in.replication.group";
        public const String TIMEOUT_RESPONSIVE_SERVER_IN_RG = "timeout.responsive.server.in.replication.group";
        public const String INCONSISTENT_ROUTING_IN_RG = "inconsistent.routing.in.replication.group";
        public const String INCONSISTENT_ROUTING_BEYOND_RG = "inconsistent.routing.beyond.replication.group";
        public const String STALE_ROUTING_IN_RG = "stale.routing.in.replication.group";
        public const String STALE_ROUTING_BEYOND_RG = "stale.routing.beyond.replication.group";
        private const long serialVersionUID = -326339480128099199L;

        /// <summary>
        /// This stays null unless it is set through the Request-taking constructors or the
        /// NewRequest setter.
        /// </summary>
        private Request newRequest;

        /// <summary>
        /// The setter lets the request be replaced after the exception has been built.
        /// </summary>
        public Request NewRequest
        {
            get { return newRequest; }
            set { newRequest = value; }
        }

        public ForwardRetryException() { }
        public ForwardRetryException(Request request) { newRequest = request; }
        public ForwardRetryException(String message) : base(message) { }
        /// <summary>
        /// No constructor takes both a cause and a request, so a wrapped exception can only get a
        /// request through NewRequest.
        /// </summary>
        public ForwardRetryException(String message, Request request)
            : base(message) { newRequest = request; }
        public ForwardRetryException(Exception cause) : base(cause) { }
        public ForwardRetryException(String message, Exception cause) : base(message, cause) { }
    }
}
