using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching
{
    /// <summary>
    /// Thrown when an exception occurs in the process of a callback. For most transactions the cause of rollback is handled
    /// properly and this exception is simply thrown. In some cases the object grid is rolled back because of a failure in comment.
    /// When this happens the failure of comment exception is logged and this exception is thrown.
    /// </summary>
    public class TransactionCallbackException : GridException
    {
        private const long serialVersionUID = -2814805498971400437L;

        /// <summary>
        /// Base for ReplicationVotedToRollbackTransactionException and
        /// ClientServerTransactionCallbackException. Catch those before this type when they need
        /// separate handling.
        /// </summary>
        public TransactionCallbackException()
        {
        }

        public TransactionCallbackException(string message) : base(message)
        {
        }

        public TransactionCallbackException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:  
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// Uses an empty message rather than null. Subclasses that call base(cause) inherit this,
        /// so their Message is empty too.
        /// </summary>
        public TransactionCallbackException(Exception cause) : base(string.Empty, cause)
        {
        }
    }
}
