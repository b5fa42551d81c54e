using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Map
{
    /// <summary>
    /// Transaction affinity exception thrown when there is a failure in a transaction with transaction affinity.
    /// If the an external resource is associated with the transaction the application should retry the complete 
    /// transaction which took place at the time of the failure.
    /// </summary>
    public class TransactionAffinityException : UnavailableServiceException
    {
        /// <summary>
        /// Adds no state of its own. ReplicationGroup is inherited, and the cause-only constructor
        /// still ends in LoaderException(null, cause), which leaves Message as the default text. A
        /// catch for UnavailableServiceException or LoaderException also receives this type, so
        /// place the more specific catch first when the complete transaction must be retried.
        /// </summary>
        private const long serialVersionUID = 6246666158621555121L;

        /// <summary>
        /// No argument constructor.
        /// </summary>
        public TransactionAffinityException()
        {
        }

        /// <summary>
        /// Contructor containing message.
        /// </summary>
        /// <param name="message">The message to contain in the exception.</param>
        public TransactionAffinityException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Contructor containing message and cause.
        /// </summary>
        /// <param name="message">The message to contain in the exception.</param>
        /// <param name="cause">The root cause Exception.</param>
        public TransactionAffinityException(string message, Exception cause)
            : base(message, cause)
        {
        }

        /// <summary>
        /// Creates an exception that is wrapping the supplied cause Exception.
        /// </summary>
        /// <param name="cause">The root cause Exception.</param>
        public TransactionAffinityException(Exception cause)
            : base(cause)
        {
        }
    }
}
