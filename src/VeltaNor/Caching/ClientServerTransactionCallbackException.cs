using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching
{
    /// <summary>
    /// This exception is thrown when a problem happens that would otherwise cause an inconsistency in the
    /// transaction.  For example, if we do not write the data to a back end store for various reasons.
    /// </summary>
    public class ClientServerTransactionCallbackException : TransactionCallbackException
    {
        private const long serialVersionUID = 1288863074760537914L;

        /// <summary>
        /// A TransactionCallbackException subtype, so general callback handlers also catch it.
        /// Catch it first to handle back-end write problems separately.
        /// </summary>
        public ClientServerTransactionCallbackException()
        {
        }

        public ClientServerTransactionCallbackException(string message) : base(message)
        {
        }

        public ClientServerTransactionCallbackException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:  
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// Via TransactionCallbackException(Exception), the message is empty.
        /// </summary>
        public ClientServerTransactionCallbackException(Exception cause) : base(cause)
        {
        }
    }
}
