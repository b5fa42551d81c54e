using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Map
{
    /// <summary>
    /// Thrown when a method that modifies an ObjectMap is called and the ObjectMap is in read only mode.
    /// </summary>
    public class ReadOnlyException : GridException
    {
        private const long serialVersionUID = -6711908695637677334L;

        public ReadOnlyException()
        {
        }

        public ReadOnlyException(string message) : base(message)
        {
        }

        public ReadOnlyException(string message, Exception cause) : base(message, cause)
        {
        }

        /// <summary>
        /// Passes an empty message rather than null, so Message is empty. InnerException still
        /// holds the cause.
        /// </summary>
        public ReadOnlyException(Exception cause) : base(string.Empty, cause)
        {
        }
    }
}
