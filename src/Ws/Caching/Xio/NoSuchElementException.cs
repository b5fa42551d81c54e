using System;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// A no such element exception.
    /// </summary>
    class NoSuchElementException : ObjectGridXIOException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public NoSuchElementException()

        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Message.</param>
        public NoSuchElementException(String message)
            : base(message)
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="cause">Cause</param>
        public NoSuchElementException(String message, Exception cause)
            : base(message, cause)
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="init">Initialization flag passed to the base exception.</param>
        public NoSuchElementException(string message, bool init)
            : base(message, init)
        {

        }
    }
}
