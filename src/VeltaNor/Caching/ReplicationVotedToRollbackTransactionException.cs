using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching
{
    /// <summary>
    /// Thrown if an exception occurs during synchronization in a replication environment. This is indicative of a conflict
    /// in the response from the replica or an unexpected error.
    /// </summary>
    public class ReplicationVotedToRollbackTransactionException : TransactionCallbackException
    {
        private const long serialVersionUID = -7316153923774644644L;

        /// <summary>
        /// A TransactionCallbackException catch also receives this type, so order catches from most
        /// to least specific when a replication rollback needs its own handling.
        /// </summary>
        public ReplicationVotedToRollbackTransactionException()
        {
        }

        public ReplicationVotedToRollbackTransactionException(string message) : base(message)
        {
        }

        public ReplicationVotedToRollbackTransactionException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:  
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// Reaches TransactionCallbackException(Exception), which sets an empty message.
        /// </summary>
        public ReplicationVotedToRollbackTransactionException(Exception cause) : base(cause)
        {
        }
    }
}
