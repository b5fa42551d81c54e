using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Map
{
    /// <summary>
    /// Service not available exception thrown from put resolver calls to indicate that a service dependancy is temporarily unavailable.
    /// In the case of a service that enables mutual exclusion/distributed locking for put resolvers (such as DLM) then the application 
    /// should retry any failed puts or transactions which used the put method which resulted in this exception being thrown.  
    /// The data which was being put/modified remains unchanged as a result of this unavailability situation.
    /// </summary>
    public class UnavailableServiceException : LoaderException
    {
        private const long serialVersionUID = 6246666158621555323L;

        /// <summary>
        /// Derives from LoaderException, so loader error handling also catches it.
        /// TransactionAffinityException derives from it in turn.
        /// </summary>
        public UnavailableServiceException()
        {
        }

        public UnavailableServiceException(string message) : base(message)
        {
        }

        public UnavailableServiceException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// Reaches LoaderException(null, cause), so Message is the default type text.
        /// </summary>
        public UnavailableServiceException(Exception cause) : base(cause)
        {
        }

        /// <summary>
        /// No constructor sets this. It stays 0 until the thrower assigns it, so a group of 0
        /// cannot be told apart from an unset one.
        /// </summary>
        private int replicationGroup;

        /// <summary>
        /// An identifying number for a replication group of data.
        /// Essentially, it helps quickly group together multiple missed keys into a single group.  
        /// The intent is that the caller of this exception will group keys together and retry them as a group instead of one-by-one, 
        /// thus increasing efficiency when retrying the transaction. 
        /// 
        ///  In order to avoid regressions, this method will only be called in cases where the ORB initiating the call 
        ///  has already been determined to support this method.
        /// </summary>
        public int ReplicationGroup
        {
            // Plain field access with no check. Any int, including negative values, is stored as
            // given.
            get { return replicationGroup; }
            set { replicationGroup = value; }
        }
    }
}
