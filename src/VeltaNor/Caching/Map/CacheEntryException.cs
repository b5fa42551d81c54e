using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Map
{
    /// <summary>
    /// Indicates that an unexpected exception has occurred while accessing a CacheEntry.
    /// </summary>
    public class CacheEntryException : GridException
    {
        public CacheEntryException()
        {
        }

        public CacheEntryException(string message) : base(message)
        {
        }

        public CacheEntryException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// Via GridException(Exception) the message is null, so Message falls back to the default
        /// type text. The cause remains available as InnerException.
        /// </summary>
        public CacheEntryException(Exception cause) : base(cause)
        {
        }
    }
}
