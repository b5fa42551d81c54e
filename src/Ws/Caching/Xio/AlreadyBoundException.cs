namespace IBM.Ws.Caching.Xio
{
    using System;

    /// <summary>
    /// Thrown if code attempts to connect an already-connected channel. 
    /// Only channels which are in the unbound state can be connected.
    /// </summary>
    class AlreadyBoundException : ObjectGridXIOException
    {
        /// <summary>
        /// Internal by default, so only this assembly can name this type.
        /// </summary>
        public AlreadyBoundException()
            : base()
        {
        }

        public AlreadyBoundException(String message)
            : base(message)
        {
        }

        public AlreadyBoundException(String message, Exception cause)
            : base(message, cause)
        {
        }

        public AlreadyBoundException(Exception cause)
            : base(cause)
        {
        }

        /// <summary>
        /// Flag goes straight to the base constructor; nothing here reads it.
        /// </summary>
        public AlreadyBoundException(Boolean init) : base(init) { }
    }

}
