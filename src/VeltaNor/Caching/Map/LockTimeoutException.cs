using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Map
{
    /// <summary>
    /// Thrown if a lock request times out. If no LockListener is registered, the lock timeout is
    /// set to Long.MAX_VALUE, to wait forever, but the lock request will time out if a deadlock
    /// is detected.
    /// </summary>
    public class LockTimeoutException : LockException
    {
        private const long serialVersionUID = 3806095146526796058L;

        public LockTimeoutException()
        {
        }

        public LockTimeoutException(string message) : base(message)
        {
        }

        public LockTimeoutException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        public LockTimeoutException(Exception cause) : base(cause)
        {
        }

        /// <summary>
        /// Set only through LockRequestQueueDetails. The constructors leave it null.
        /// </summary>
        private string ivDetails;

        public string LockRequestQueueDetails
        {
            get { return ivDetails; }
            set { ivDetails = value; }
        }

        /// <summary>
        /// This is a separate method, not an override of Message, so Message and ToString leave the
        /// details out. The parts are joined without a separator: "timed out" and " queue=2" give
        /// "timed out queue=2". Null details add nothing.
        /// </summary>
        public string getMessage() => base.Message + ivDetails;
    }
}
