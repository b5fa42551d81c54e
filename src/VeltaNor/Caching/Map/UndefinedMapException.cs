using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching.Map
{
    /// <summary>
    /// An UndefinedMapException is thrown during commit when an ObjectMap has been accessed in a transaction but that map does not
    /// have  MapIndex(es) nor is it backed with a Loader.
    /// </summary>
    public class UndefinedMapException : GridException
    {
        private const long serialVersionUID = -8242789221320247874L;

        /// <summary>
        /// Derives directly from GridException and carries no map name, so the map name belongs in
        /// the message.
        /// </summary>
        public UndefinedMapException()
        {
        }

        public UndefinedMapException(string message) : base(message)
        {
        }

        public UndefinedMapException(string message, Exception cause) : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:  
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// Passes an empty message instead of null, so Message is empty, not the default text.
        /// </summary>
        public UndefinedMapException(Exception cause) : base(string.Empty, cause)
        {
        }
    }
}
