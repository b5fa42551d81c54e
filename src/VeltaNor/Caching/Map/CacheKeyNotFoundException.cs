using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Map
{
    /// <summary>
    /// Thrown when the cache key lookup fails to find an entry. When this exception is thrown
    /// the thrower ensures the transaction has been marked for rollback.
    /// </summary>
    public class CacheKeyNotFoundException : GridException
    {
        /// <summary>
        /// The rollback promise in the summary is up to the thrower. These constructors mark
        /// nothing for rollback themselves.
        /// </summary>
        public CacheKeyNotFoundException()
        {
        }

        public CacheKeyNotFoundException(string message) : base(message)
        {
        }

        public CacheKeyNotFoundException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// Goes through GridException(Exception), which passes a null message, so Message is the
        /// default type text.
        /// </summary>
        public CacheKeyNotFoundException(Exception cause) : base(cause)
        {
        }
    }
}
