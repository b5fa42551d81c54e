
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Response to a LogSequenceListenerRequest 
    /// piggybacks ResponseSystemEvent
    /// </summary>

    internal sealed class LogSequenceListenerResponseEvent : ResponseSystemEvent
    {
        /// <summary>
        /// Constructor with no arguments - required for serialization
        /// </summary>
        public LogSequenceListenerResponseEvent() : base() { }

        /// <summary>
        /// Passes the originating request, the serviced GMID and the message version to
        /// ResponseSystemEvent, which pairs this reply with its request.
        /// </summary>
        internal LogSequenceListenerResponseEvent(LogSequenceListenerRequestEvent request, string servicedGMID, short messageVersion)
            : base(request, servicedGMID, messageVersion)
        {
        }
    }
}
