/*
 * Timeout exception deriving from TransportException.NoResponse; its four constructors pass their
 * arguments straight to the matching base constructors.
 */
using System;



namespace IBM.Ws.Caching.Xio
{
    class MessageTimeOutException : TransportException.NoResponse
    {
        public MessageTimeOutException()
            : base()
        {
        }

        public MessageTimeOutException(string message)
            : base(message)
        {
        }

        public MessageTimeOutException(string message, Exception cause)
            : base(message, cause)
        {
        }

        public MessageTimeOutException(bool init)
            : base(init)
        {
        }
    }
}
