using System;
using Messages = IBM.Ws.Caching.Logging.Messages;

namespace IBM.Ws.Caching.Xio
{

    /// <summary>
    /// Internal Exception class for unrecognised classnames received on the remote server end
    /// </summary>

    internal class UnknownException : ObjectGridXIOException
    {
        /// <summary>
        /// serial version UID
        /// </summary>
        private const long serialVersionUID = 1L;
        /// <summary>
        /// Class name received from the remote side that was not recognised. It is set only by the
        /// constructor.
        /// </summary>
        private String originalClassName;

        /// <summary>
        /// Internal Exception constructor given message, originalClassName, and cause
        /// </summary>
        /// <param name="message"></param>
        /// <param name="originalClassName"></param>
        /// <param name="cause"></param>
        public UnknownException(String message, String originalClassName, Exception cause)
            : base(message, cause)
        {
            this.originalClassName = originalClassName;
        }
    }
}
