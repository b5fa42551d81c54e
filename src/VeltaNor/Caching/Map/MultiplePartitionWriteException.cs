using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Map
{
    /// <summary>
    /// This exception is thrown when a transaction has writes that are made to more than one
    /// static cache partition. In a partitioned grid of clients, each write must be routed to
    /// the owning partition (primary); therefore any single transaction is only allowed to
    /// write to a single partition.
    /// </summary>
    public class MultiplePartitionWriteException : GridException
    {
        private const long serialVersionUID = -5241472187667771796L;

        /// <summary>
        /// Carries no partition identifiers. Any detail about which partitions were written has to
        /// go in the message.
        /// </summary>
        public MultiplePartitionWriteException()
        {
        }

        public MultiplePartitionWriteException(string message) : base(message)
        {
        }

        public MultiplePartitionWriteException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// Through GridException(Exception) the message is null, so Message shows the default type
        /// text.
        /// </summary>
        public MultiplePartitionWriteException(Exception cause) : base(cause)
        {
        }
    }
}
