using System;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// The request system event to register/deregister listener.
    /// 
    /// This has to stay as is in the XIO code.
    /// </summary>
    internal sealed class LogSequenceListenerRequestEvent : RequestSystemEvent
    {
        /// <summary>
        /// Request type for registering a log sequence listener.
        /// </summary>
        public const short OPERATION_REGISTER = 0;

        /// <summary>
        /// Request type for de-registering a log sequence listener.
        /// </summary>
        public const short OPERATION_DEREGISTER = 1;


        private string listenerStub;

        /// <summary>
        /// Starts at -1 when built by the parameterless constructor; setRequestType applies no
        /// check, unlike the validating constructor.
        /// </summary>
        private short requestType = -1;

        public LogSequenceListenerRequestEvent()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="stub">string representation of the listener stub.</param>
        /// <param name="operationType"></param>
        public LogSequenceListenerRequestEvent(string stub, short operationType)
        {
            if (stub == null)
            {
                // The argument is passed as the parameter name, so the message shown is not the
                // usual one.
                throw new System.ArgumentNullException("Stub should not be null.");
            }

            // Message type 6001 is set only by this constructor; the parameterless one leaves it
            // unchanged.
            messageType = SystemEventTypeCatalog.LOG_SEQUENCE_LISTENER_REQUEST_EVENT;


            // Only REGISTER (0) and DEREGISTER (1) are accepted; anything else is rejected before
            // the stub is stored.
            switch (operationType)
            {
                case OPERATION_REGISTER:
                case OPERATION_DEREGISTER:
                    requestType = operationType;
                    break;
                default:
                    throw new System.ArgumentException("Unknown request type " + operationType);
            }

            listenerStub = stub;

        }

        /// <summary>
        /// Get the string representation for the listener stub.
        /// </summary>
        /// <returns>the string representation of the listener stub.</returns>
        public string getListener()
        {
            return listenerStub;
        }

        public short getRequestType()
        {
            return requestType;
        }

        public void setRequestType(short requestType)
        {
            this.requestType = requestType;
        }
    }
}
