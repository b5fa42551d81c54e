using System.Net.Sockets;

namespace NLog.Internal.NetworkSenders
{
    /// <summary>
    /// Interface for a generic socket.
    /// </summary>
   internal interface ISocket
    {
        /// <summary>
        /// Same bool-returning async pattern as Socket, where false means the call completed
        /// synchronously.
        /// </summary>
        bool ConnectAsync(SocketAsyncEventArgs args);
        void Close();
        bool SendAsync(SocketAsyncEventArgs args);
        bool SendToAsync(SocketAsyncEventArgs args);
    }
}
