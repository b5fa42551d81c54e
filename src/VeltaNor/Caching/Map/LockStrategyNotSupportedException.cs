using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Map
{
    /// <summary>
    /// Thrown when a LockStrategy is required, but the LockStrategy is not supported. This
    /// occurs when an ObjectMap is getForUpdate but the ObjectMap is configured for a lock
    /// strategy other than PESSIMISTIC.
    /// </summary>
    public class LockStrategyNotSupportedException : GridException
    {
        /// <summary>
        /// Derives from GridException directly, not from LockException, so lock error handlers do
        /// not catch it.
        /// </summary>
        public LockStrategyNotSupportedException()
        {
        }

        public LockStrategyNotSupportedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Passes an empty message, so Message is empty instead of the default type text.
        /// </summary>
        public LockStrategyNotSupportedException(Exception cause) : base(string.Empty, cause)
        {
            //The following are the supported foundation Exception constructors:
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        public LockStrategyNotSupportedException(string message, Exception cause) : base(message, cause)
        {
        }
    }
}
