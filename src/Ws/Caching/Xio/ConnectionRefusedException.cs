/*
 * A connection-refused failure derived from TransportException.CommFailure, so handlers for that
 * type also catch it. Each constructor passes its arguments straight to the matching base
 * constructor and adds no state.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
    internal class ConnectionRefusedException : TransportException.CommFailure
    {
        public ConnectionRefusedException()
            : base()
        {
        }

        public ConnectionRefusedException(String message)
            : base(message)
        {
        }

        public ConnectionRefusedException(bool init)
            : base(init)
        {
        }

        public ConnectionRefusedException(String message, Exception cause)
            : base(message, cause)
        {
        }

        public ConnectionRefusedException(Exception cause)
            : base(cause)
        {
        }

        private const long serialVersionUID = 7692611910235924164L;
    }
}
