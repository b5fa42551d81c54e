/*
 * Transaction exception whose four constructors each forward to TransactionException with false as
 * the final argument, so all instances share that flag value.
 */
using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching
{
    public class NoActiveTransactionException : TransactionException
    {
        private const long serialVersionUID = 7049920576337725518L;

        public NoActiveTransactionException() : base(string.Empty, false)
        {
        }

        public NoActiveTransactionException(string message) : base(message, false)
        {
        }

        public NoActiveTransactionException(string message, Exception cause) : base(message, cause, false)
        {
            //The following are the supported foundation Exception constructors:  
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// As in the parameterless form, an empty message is passed, here together with the
        /// supplied cause.
        /// </summary>
        public NoActiveTransactionException(Exception cause) : base(string.Empty, cause, false)
        {
        }
    }
}
