using System;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// This exception indicates that the Actor is not found and could not be loaded.
    /// </summary>
    internal class ActorNotFoundException : TransportException.ObjectNotExist
    {
        public ActorNotFoundException() : base()
        {
        }

        public ActorNotFoundException(string message)
            : base (message)
        {
        }

        public ActorNotFoundException(String message, Exception cause)
            : base (message, cause)
        {
        }

        public ActorNotFoundException(Exception cause)
            : base(cause)
        {
        }

        /// <summary>
        /// Passes the flag straight to the ObjectNotExist base constructor.
        /// </summary>
        public ActorNotFoundException(bool init)
            : base(init)
        {
        }
    }
}
