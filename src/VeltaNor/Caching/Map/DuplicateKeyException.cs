using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Map
{
    /// <summary>
    /// An exception thrown when an insert operation is called for a key
    ///  which is already found in the ObjectMap.
    /// </summary>
    public class DuplicateKeyException : GridException
    {
        public DuplicateKeyException()
        {
        }

        public DuplicateKeyException(string message) : base(message)
        {
        }

        public DuplicateKeyException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// GridException(Exception) sets a null message, so Message is the default type text. The
        /// original error remains in InnerException.
        /// </summary>
        public DuplicateKeyException(Exception cause) : base(cause)
        {
        }
    }
}
