namespace IBM.Ws.Caching.Xio
{
    using System;

    /// <summary>
    /// Thrown if code attempts to register a protocol family twice with an XIODeviceProtocolFamily.
    /// Only one family of each name may be registered at a given time.
    /// </summary>
    class AlreadyRegisteredException : ObjectGridXIOException
    {
        public AlreadyRegisteredException()
            : base()
        {
        }

        public AlreadyRegisteredException(String message)
            : base(message)
        {
        }

        public AlreadyRegisteredException(String message, Exception cause)
            : base(message, cause)
        {
        }

        /// <summary>
        /// Carries only the cause; no message text is supplied here.
        /// </summary>
        public AlreadyRegisteredException(Exception cause)
            : base(cause)
        {
        }

        /// <summary>
        /// Forwards the flag unchanged; any meaning it has is given by ObjectGridXIOException, not
        /// here.
        /// </summary>
        public AlreadyRegisteredException(Boolean init) : base(init) { }
    }

}
