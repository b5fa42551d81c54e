namespace IBM.Ws.Caching.Xio
{
    using System;

    /// <summary>
    /// Thrown when a peer channel receives a message from its connected peer, but the message type enumeration is not known to the channel.
    /// </summary>
    class UnknownMessageTypeException : ObjectGridXIOException
    {
        public UnknownMessageTypeException()
            : base()
        {
        }

        public UnknownMessageTypeException(String message)
            : base(message)
        {
        }

        public UnknownMessageTypeException(String message, Exception cause)
            : base(message, cause)
        {
        }

        /// <summary>
        /// No message is set here; wraps cause only.
        /// </summary>
        public UnknownMessageTypeException(Exception cause)
            : base(cause)
        {
        }

        /// <summary>
        /// The flag goes to the base constructor unchanged; this class adds no state or behaviour
        /// of its own.
        /// </summary>
        public UnknownMessageTypeException(Boolean init) : base(init) { }
    }

}
