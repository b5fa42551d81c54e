using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Map
{
    /// <summary>
    /// Thrown whenever an exception occurs handling locking. This can occur, for instance, when
    /// an exception is thrown by the LockStrategy or if the locking manager does not respond
    /// properly.
    /// </summary>
    public class LockException : GridException
    {
        private const long serialVersionUID = -4497037898915673731L;

        /// <summary>
        /// Base for LockTimeoutException and, through it, LockDeadlockException, so catching this
        /// type also receives timeouts and deadlocks.
        /// </summary>
        public LockException()
        {
        }

        public LockException(string message) : base(message)
        {
        }

        public LockException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// Null message via GridException(Exception), so Message falls back to the default text.
        /// </summary>
        public LockException(Exception cause) : base(cause)
        {
        }
    }
}
