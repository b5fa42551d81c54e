using System;

using System.Security.Permissions;


namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// The TransportException, CommFailure, BadOperation.NoMessage subclass of TransportException.
    /// 
    /// This exception is thrown on the client when no message is included in the request
    /// 
    /// GridException does not implement serializable or have an assembly export
    /// attribute. It is assumed that this is to mirror the java serializable model.
    /// </summary>
    class NoMessageSuppliedException : TransportException.BadOperation
    {
        public NoMessageSuppliedException() : base()
        {
        }

        public NoMessageSuppliedException(string message)
            : base(message)
        {
        }

        public NoMessageSuppliedException(string message, Exception cause)
            : base(message, cause)
        {
        }

        public NoMessageSuppliedException(Exception cause)
            : base(cause)
        {
        }

        /// <summary>
        /// Passes the init flag straight to the base constructor.
        /// </summary>
        public NoMessageSuppliedException(bool init)
            : base(init)
        {
        }
    }
}
