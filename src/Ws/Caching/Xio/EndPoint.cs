namespace IBM.Ws.Caching.Xio
{
    using System.Net.Sockets;

    /// <summary>
    /// Summary description for EndPoint.
    /// </summary>
    internal class EndPoint
    {
        /// <summary>
        /// These fields are only visible to subclasses and have no accessors here.
        /// </summary>
        protected string host;
        protected int port;
    }
}
