/*
 * Defines the response event sent back for a client read-write request. The parameterless
 * constructor and the request-based constructor both fix the message type to the read-write
 * response value. The field-by-field constructor instead keeps whatever message type its caller
 * passes to the base.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
    internal sealed class ClientReadWriteResponseSystemEvent : ResponseSystemEvent
    {
        /// <summary>
        /// For XIO deserialization
        /// </summary>
        public ClientReadWriteResponseSystemEvent() : base()
        {
            // This runs after base(), so an instance built for deserialization always reports the
            // read-write response type.
            messageType = SystemEventTypeCatalog.READWRITE_RESPONSE_EVENT;
        }

        /// <summary>
        /// The message type below is assigned after the base constructor runs, so it overrides
        /// anything the base assigned.
        /// </summary>
        public ClientReadWriteResponseSystemEvent(ClientReadWriteRequestSystemEvent request, string servicedGMID, Int16 messageVersion) :
            base(request, servicedGMID, messageVersion)
        {
            messageType = SystemEventTypeCatalog.READWRITE_RESPONSE_EVENT;
        }

        public ClientReadWriteResponseSystemEvent(Int16 messageVersion, string objectGridName, string mapName, string rgmID, bool qs,
                bool result, Exception resultException, int messageType)
            : base(messageVersion, objectGridName, mapName, rgmID, qs, result, resultException, messageType)
        {
           
        }
    } // ClientReadWriteResponseSystemEvent
} // namespace IBM.Ws.Caching.Xio
