/*
 * Keeps a remote stack trace as text and writes it to standard error on request.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// This exception is transferred from a remote object
    /// </summary>
    class XIOProtobufException : System.Exception
    {

        private String _stackTrace;
        /// <summary>
        /// Leaves the base exception message at its default; the text is held only in _stackTrace.
        /// </summary>
        public XIOProtobufException(String stackTrace)
        {
            this._stackTrace = stackTrace;
        }

        /// <summary>
        /// Also passes the stack trace text to the base as the exception message.
        /// </summary>
        public XIOProtobufException(String stackTrace, System.Exception innerException)
            : base(stackTrace, innerException)
        {
            this._stackTrace = stackTrace;
        }

        public void printStackTrace()
        {
            System.Console.Error.WriteLine(_stackTrace.ToString());
        }

    }
}
