using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Map
{
    /// <summary>
    /// Thrown when a deadlock is detected. Instances deriving from TransactionCallbackExceptions are for backward compatibility.
    /// </summary>
    public class LockDeadlockException : LockTimeoutException
    {
        private const long serialVersionUID = 4220263513660488784L;

        /// <summary>
        /// This is a LockTimeoutException, so timeout handlers also catch deadlocks, and it
        /// inherits LockRequestQueueDetails and getMessage. Catch it first to tell the two apart.
        /// </summary>
        public LockDeadlockException()
        {
        }

        public LockDeadlockException(string message) : base(message)
        {
        }

        public LockDeadlockException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        public LockDeadlockException(Exception cause) : base(cause)
        {
        }
    }
}
