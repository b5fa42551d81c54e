using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching
{
    /// <summary>
    /// Thrown when session.begin is called on a session that is already active
    /// </summary>
    public class TransactionAlreadyActiveException : TransactionException
    {
        private const long serialVersionUID = -4967224424760327210L;

        /// <summary>
        /// As in NoActiveTransactionException, every constructor passes false as the last
        /// TransactionException argument.
        /// </summary>
        public TransactionAlreadyActiveException() : base(string.Empty, false)
        {
        }

        public TransactionAlreadyActiveException(string message) : base(message, false)
        {
        }

        /// <summary>
        /// Forwards the cause without a message through the TransactionException(Exception, bool)
        /// overload.
        /// </summary>
        public TransactionAlreadyActiveException(Exception cause) : base(cause, false)
        {
        }

        public TransactionAlreadyActiveException(string message, Exception cause) : base(message, cause, false)
        {
            //The following are the supported foundation Exception constructors:  
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }
    }
}
