using IBM.VeltaNor.Caching;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Exception raised for data descriptor errors.
    /// </summary>
    internal class DataDescriptorException : GridException
    {

        /// <summary>
        /// <code>serialVersionUID</code> required for serializable classes.
        /// </summary>
        private const long serialVersionUID = -7026428029360751132L;

        /// <summary>
        /// Construct a DataDiscriptorException.
        /// </summary>
        public DataDescriptorException()
        {
            // Do nothing
        }

        /// <summary>
        /// Constructs a DataDescriptorException with the specified detail
        /// message and cause.  A detail message is a String that describes
        /// this particular exception.
        /// </summary>
        /// <param name="message">the detail message</param>
        /// <param name="cause">the cause, which is saved for later retrieval
        /// through the InnerException property.  A null value is permitted,
        /// and indicates that the cause is nonexistent or unknown.</param>
        public DataDescriptorException(string message, System.Exception cause) : base(message, cause)
        {
            // Do nothing
        }

        /// <summary>
        /// Constructs a new DataDescriptorException with the specified detail message.
        /// </summary>
        /// <param name="message">the detail message</param>
        public DataDescriptorException(string message) : base(message)
        {
            // Do nothing
        }

        /// <summary>
        /// Constructs a new DataDescriptorException with the specified cause and
        /// a detail message of String.empty.
        /// </summary>
        /// <param name="cause">The cause, which is saved for later retrieval through
        /// the InnerException property.  A null value is permitted,
        /// and indicates that the cause is nonexistent or unknown.</param>
        public DataDescriptorException(System.Exception cause) : base(string.Empty, cause)
        {
            // Do nothing
        }

    } // class DataDescriptorException
} // namespace
