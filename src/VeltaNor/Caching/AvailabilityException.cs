using System;
using IBM.VeltaNor.Caching;

namespace IBM.VeltaNor.Caching
{
    /// <summary>
    /// This exception is thrown when an operation is attempted which is not permitted based on the current availability level.
    /// </summary>
    public class AvailabilityException : GridException
    {
        private const long serialVersionUID = 7049920576337725518L;

        public AvailabilityException()
        {
        }

        public AvailabilityException(string message)
            : base(message)
        {
        }

        public AvailabilityException(string message, Exception cause)
            : base(message, cause)
        {
            //The following are the supported foundation Exception constructors:  
            //1)	Exception()
            //2)	Exception(String)
            //3)	Exception(String, Exception)
        }

        /// <summary>
        /// Through GridException(Exception) the message is null, so Message falls back to the
        /// default text.
        /// </summary>
        public AvailabilityException(Exception cause) : base(cause)
        {
        }

        /// <summary>
        /// No constructor sets this. It keeps the default value of AvailabilityState until the
        /// thrower assigns it.
        /// </summary>
        private AvailabilityState newAvailabilityState;

        public AvailabilityState NewAvailabilityState
        {
            get { return newAvailabilityState; }
            set { newAvailabilityState = value; }
        }
    }
}
