/*
 * Carries the XIORef involved in an ObjectNotExist transport failure, so a handler that catches it
 * can see which reference was rejected. Every constructor chains to one of the two two-argument
 * constructors, which store the reference. The message-only and flag-only forms leave it null. The
 * reference can be read or replaced later through the getter and setter.
 */
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Sub-classes the  {#link TransportException.ObjectNotExist } addition information
    /// about the xioref that is not valid.
    /// </summary>
    internal class InvalidXIORefException : TransportException.ObjectNotExist
    {
        /// <summary>
        /// Null unless a reference was passed in or set afterwards, so readers must allow for null.
        /// </summary>
        private com.ibm.ws.xs.xio.protobuf.XIORef destinationXIORef;
        
        /// <summary>
        /// Passes false as the flag, matching what ObjectNotExist's parameterless constructor
        /// forwards.
        /// </summary>
        public InvalidXIORefException(com.ibm.ws.xs.xio.protobuf.XIORef destXIORef) : this(false, destXIORef)
        {
        }
        
        public InvalidXIORefException(string message) : this(message, null)
        {
        }
        
        public InvalidXIORefException(bool init) : this(init, null)
        {
        }
        
        public InvalidXIORefException(string message, com.ibm.ws.xs.xio.protobuf.XIORef destXIORef) : base(message)
        {
            this.destinationXIORef = destXIORef;
        }
        
        public InvalidXIORefException(bool init, com.ibm.ws.xs.xio.protobuf.XIORef destXIORef) : base(init)
        {
            this.destinationXIORef = destXIORef;
        }
        
        /// <summary>
        /// Returns whatever was last stored by a constructor or the setter, possibly null.
        /// </summary>
        public com.ibm.ws.xs.xio.protobuf.XIORef getDestinationXIORef()
        {
            return destinationXIORef;
        }
        
        public void setDestinationXIORef(com.ibm.ws.xs.xio.protobuf.XIORef xioref)
        {
            destinationXIORef = xioref;
        }
    }
}
