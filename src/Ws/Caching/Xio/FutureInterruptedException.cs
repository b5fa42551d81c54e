namespace IBM.Ws.Caching.Xio
{
    /** 
     * Runtime exception indicating that a wait for a result from a remote
     * target has been interrupted.
     */
    ///<summary>
    ///
    ///<c>FutureInterruptedException</c>
    ///
    ///</summary>
    class FutureInterruptedException : TransportException.NoResponse
    {
        /// <summary>
        /// Every constructor only forwards to the matching TransportException.NoResponse
        /// constructor, so handlers catching that type also catch this one.
        /// </summary>
        public FutureInterruptedException() : base() { }

        public FutureInterruptedException(string message) : base(message) { }

        public FutureInterruptedException(string message, System.Exception cause) : base(message, cause) { }

        public FutureInterruptedException(System.Exception cause) : base(cause) { }

        public FutureInterruptedException(bool init) : base(init) { }
    }
}
