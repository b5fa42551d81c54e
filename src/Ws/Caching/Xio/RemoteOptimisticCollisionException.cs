using System;
using System.Collections.Generic;
using System.Text;
using IBM.VeltaNor.Caching;
using IBM.VeltaNor.Caching.Map;


namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Representation of exceptions that happen during transaction callback calls on remote
    /// client, which result in a rollback of transaction.
    /// Default exception handling will check for possibility of wrapped OptimisticCollisionException
    /// and will try to rollback all maps that appear in logSequceList.
    /// </summary>
    class RemoteOptimisticCollisionException : TransactionCallbackException
    {
        /// <summary>
        /// The SerialVersionUID for distributed clustering.
        /// </summary>
        private new const long serialVersionUID = -5363264128301182285L;


        /// <summary>
        /// Instance variables that record the content.
        /// </summary>
        private IList<LogSequence> ivLogSequenceList;
        private bool ivTransactionRolledBack;

        /// <summary>
        /// Creates the exception that wraps the original OptimisticCollisionException.
        /// </summary>
        /// <param name="message">The message to print.</param>
        /// <param name="logSequenceList">The log sequence list.</param>
        /// <param name="cause">The original OptimisticCollisionExcaption.</param>
        /// <param name="tranRolledBack">True if transaction was rolled back.</param>
        public RemoteOptimisticCollisionException(String message,
             IList<LogSequence> logSequenceList,
             OptimisticCollisionException cause, bool tranRolledBack)
            : base(message, cause)
        {
            // The list is kept by reference, not copied; callers that change it later change what
            // rollback sees.
            ivLogSequenceList = logSequenceList;
            ivTransactionRolledBack = tranRolledBack;
        }


        /// <summary>
        /// Returns the log sequence list for rollback.
        /// </summary>
        /// <returns>The log sequence list.</returns>
        public IList<LogSequence> getLogSequenceList()
        {
            return ivLogSequenceList;
        }


        /// <summary>
        /// Returns the original OptimisticCollisionException.
        /// </summary>
        /// <returns>The original OptimisticCollisionException.</returns>
        public OptimisticCollisionException getOptimisticCollisionException()
        {
           // The cast throws InvalidCastException if the inner exception is not an
           // OptimisticCollisionException; the constructor only accepts that type, so the cast
           // holds for instances built here.
           return (OptimisticCollisionException) InnerException;

        }


        /// <summary>
        /// Returns true if transaction was rolled back in this exception.
        /// </summary>
        /// <returns>True if transaction was rolled back.</returns>
        public bool wasTransactionRolledBack()
        {
            return ivTransactionRolledBack;
        }


        /// <summary>
        /// Dumps every thing.
        /// </summary>
        /// <returns>Dumps self</returns>
        public string dumpSelf()
        {
            // Assumes InnerException is set; a null cause makes the getKey call below throw.
            OptimisticCollisionException oex = (OptimisticCollisionException)InnerException;
            StringBuilder sb = new StringBuilder(1024);
            String msg = "RemoteOptimisticCollisionException occured for" +
            "\n key: "+ oex.getKey() +
            "\nmap: " + oex.getMapName() +
            "\nObjectGrid: " + oex.getGridName() + "\n";
            sb.Append(msg);
            sb.Append("LogSequence list for maps: ");
            // The list stored by the constructor is used as given, so a null list throws here
            // while an empty one just ends the text after the heading.
            foreach (LogSequence ls in ivLogSequenceList)
            {
                sb.Append(ls.getMapName() + " ");
            }
            return sb.ToString();

        }
    }
}
