using System;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Exception thrown when schema meta data needs to be synchronized between the client and server.  
    /// </summary>
    /// <remarks>
    /// This exception should not be exposed to the client.
    /// </remarks>
    class XDFMetadataConflictException : Exception
    {
        public XDFMetadataConflictException(string message) : base(message) { }
    }
}
