using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Map
{
    /// <summary>
    /// Represents exceptions thrown by the ClientServerLoader. Client/server loaders may have an exception due
    /// a failure to communicate with a datasource, typically because the server or network has failed. An application
    /// generally has the choice to retry the operation or rollback the transaction and retry it later.
    /// </summary>
    public class ClientServerLoaderException : LoaderException
    {
        private const long serialVersionUID = 1714572831196472681L;

        /// <summary>
        /// A LoaderException subtype, so a LoaderException catch also receives it. Catch it first
        /// when communication failures should be retried differently.
        /// </summary>
        public ClientServerLoaderException()
        {
        }

        public ClientServerLoaderException(string message) : base(message)
        {
        }

        public ClientServerLoaderException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// Reaches LoaderException(null, cause), so Message is the default type text.
        /// </summary>
        public ClientServerLoaderException(Exception cause) : base(cause)
        {
        }
    }
}
