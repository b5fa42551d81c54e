using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Map
{
    /// <summary>
    /// Represents exceptions thrown by loaders. Implementers should to thrown this exception when a problem is encountered
    /// in a loader. If the object grid is not transactional (see TransactionCallback.HasXAResource()) then this exception
    /// is thrown to the application. Otherwise the problem exception will be logged and replaced by a TransactionCallbackException.
    /// </summary>
    public class LoaderException : GridException
    {
        private const long serialVersionUID = 227960010672470837L;

        /// <summary>
        /// ClientServerLoaderException, UnavailableServiceException and
        /// TransactionAffinityException derive from this type, so a LoaderException catch also
        /// receives them.
        /// </summary>
        public LoaderException()
        {
        }

        public LoaderException(string message) : base(message)
        {
        }

        public LoaderException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// Passes null directly, the same as GridException(Exception), so Message falls back to the
        /// default text. Subclasses that call base(cause) end up here.
        /// </summary>
        public LoaderException(Exception cause) : base(null, cause)
        {
        }
    }
}
