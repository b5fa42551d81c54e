/*
 * Declares XDFError, an exception carrying a message and, optionally, an inner cause.
 */
using System;
namespace IBM.Ws.Caching.Xio
{
    internal class XDFError : Exception
    {
        public XDFError(String message):base(message)
        {
        }
        public XDFError(String message, Exception cause) : base(message,cause)
        {
        }
    }
    
} 
