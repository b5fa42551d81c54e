/*
 * Holds one transport message as it passes through the client: the protobuf message, its sender, a
 * failure, the serialized byte chunks, a timeout and the security contexts. A failure can arrive
 * in three ways: set through setException, recorded through SetCausedBy, or carried as an
 * ExceptionMessage in place of a reply. GetMessage() throws whichever failure is present before it
 * hands back the message, while GetException reports the failure without throwing. Each instance
 * takes its request ID from a counter shared by all instances.
 */
using System;
using System.Text;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    using com.ibm.ws.xs.xio.protobuf;
    using Google.ProtocolBuffers;
    using IBM.Ws.Caching.Security;
    using IBM.Ws.Caching.Utils;

    internal class MessageInfo
    {
        private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger( "Client.Xio", "MessageInfo");
        /// <summary>
        /// Starting timeout for every new instance until SetTimeout replaces it.
        /// </summary>
        private static long defaultMessageTimeout = 30000L;
        protected IMessage _message;
        protected ActorRef _sender;
        private ByteString senderEndpointId;
        private ObjectGridXIOException _exception;
        protected Exception _causedBy;
        private ChunkAllocator _chunkAllocator;
        private XsByteBuffer[] _chunks;
        private long _messageTimeout = defaultMessageTimeout;
        /// <summary>
        /// Taken once per instance from the static counter declared below. Static fields are
        /// initialized before any instance exists, so the counter is ready even though it is
        /// declared later. Each new MessageInfo gets the counter's next value.
        /// </summary>
        private long _requestID = _requestIDGenerator.GetAndIncrement();
        private static AtomicLong _requestIDGenerator = new AtomicLong();

        private ClientSecurityContext _clientSecurityContext;
        private SessionSecurityContext _sessionSecurityContext;

        protected MessageInfo() { }

        protected MessageInfo(IMessage msg)
            : this()
        {
            if (LOGGER.IsDebugEnabled)
            {
                String className = (msg != null) ? msg.GetType().Name : "null";
                LOGGER.Debug("MessageInfo ctor: " + className);
            }
            this._message = msg;
        }

        protected MessageInfo(IMessage msg, ActorRef senderRef)
            : this()
        {
            if (LOGGER.IsDebugEnabled)
            {
                String className = (msg != null) ? msg.GetType().Name : "null";
                LOGGER.Debug("MessageInfo ctor: " + className + ", ref=" + senderRef);
            }
            this._message = msg;
            this._sender = senderRef;
        }

        /// <summary>
        /// With throwException false, the message is returned as stored, even when it is an
        /// ExceptionMessage or a failure has been recorded.
        /// </summary>
        public IMessage GetMessage(bool throwException)
        {
            if (throwException)
            {
                ThrowException();
            }

            return _message;
        }

        /// <summary>
        /// Checks the failure sources in a fixed order. An exception set through setException is
        /// thrown as it is. Otherwise a recorded cause is wrapped in a new exception, and otherwise
        /// an ExceptionMessage is converted. If none of these applies, the method returns and the
        /// caller gets the message.
        /// </summary>
        private void ThrowException()
        {
            if (_exception != null)
            {
                throw _exception;
            }
            else if (_causedBy != null)
            {
                //Check the type of _causedBy Exception. If it is an instance Of RoutingException.MessageTimeOutException
                ObjectGridXIOException obj = null;
                // A cause that is already an XIO exception is rewrapped in the same kind, so a
                // timeout stays a timeout. Its endpoint, message and exception IDs are copied
                // across, so the new exception reports the same origin as the cause.
                if (_causedBy is ObjectGridXIOException)
                {
                    if (_causedBy is MessageTimeOutException)
                    {
                        obj = new MessageTimeOutException(_causedBy.Message, _causedBy);
                    }
                    else
                    {
                        obj = new ObjectGridXIOException(_causedBy.Message, _causedBy);
                    }
                    ObjectGridXIOException xio = (ObjectGridXIOException)_causedBy;
                    obj.setCausedByEndpointId(xio.getCausedByEndpointId());
                    obj.setCausedByMessageId(xio.getCausedByMessageId());
                    obj.setExceptionId(xio.getExceptionId());
                    obj.setOriginatingEndpointId(xio.getOriginatingEndpointId());
                }
                else
                {
                    if (LOGGER.IsTraceEnabled)
                        LOGGER.Trace("ThrowException: wrapping caused by exception in new ObjectGridXIOException; msg = "
                                    + _causedBy.Message + " causedBy = " + _causedBy);
                    obj = new ObjectGridXIOException(_causedBy.Message, _causedBy);
                }
                throw obj;
            }
            else if (_message is ExceptionMessage)
            {
                // The converted exception is thrown directly when it is already an
                // ObjectGridXIOException. Any other type is wrapped, so callers only ever see that
                // exception type.
                Exception ex = XIOExceptionConverter.ConvertExceptionMessageToException((ExceptionMessage)_message);
                if (ex is ObjectGridXIOException)
                {
                    throw (ObjectGridXIOException)ex;
                }
                if (LOGGER.IsTraceEnabled)
                    LOGGER.Trace("ThrowException: wrapping exception message in new ObjectGriXIOException; msg = "
                                + ex.Message + " causedBy = " + ex);
                throw new ObjectGridXIOException(ex.Message, ex);
            }
        }

        /// <summary>
        /// This method will not cause exceptions to be thrown.
        /// It returns the cause of the failure. If there is not failure cause,
        /// null is returned.
        /// </summary>
        /// <returns>cause of failure</returns>
        public Exception GetException()
        {
            // Unlike ThrowException, this returns the stored exception and cause without wrapping
            // them.
            if (_exception != null)
            {
                return _exception;
            }

            // Converting an ExceptionMessage stores the result in _causedBy. Later calls then
            // return that same object, and a later ThrowException wraps it as a recorded cause
            // rather than converting the message again.
            if (_causedBy == null && _message is ExceptionMessage)
            {
                _causedBy = XIOExceptionConverter.ConvertExceptionMessageToException((ExceptionMessage)_message);
            }

            return _causedBy;
        }

        public void SetCausedBy(Exception error)
        {
            this._causedBy = error;
        }

        /// <summary>
        /// Errors of other types are wrapped, so _exception only ever holds an
        /// ObjectGridXIOException. A null error fails when its Message is read.
        /// </summary>
        public void setException(Exception error)
        {
            if (error is ObjectGridXIOException)
            {
                this._exception = (ObjectGridXIOException)error;
            }
            else
            {
                this._exception = new ObjectGridXIOException(error.Message, error);
            }
        }

        /// <summary>
        /// Throws any recorded failure before returning the message; see ThrowException for the
        /// order.
        /// </summary>
        public IMessage GetMessage()
        {
            return this.GetMessage(true);
        }

        public long GetTimeout()
        {
            return this._messageTimeout;
        }

        public void SetMessage(IMessage message)
        {
            this._message = message;
        }

        public void SetTimeout(long timeout)
        {
            this._messageTimeout = timeout;
        }

        public ActorRef GetSender()
        {
            return _sender;
        }

        public void SetSender(ActorRef senderRef)
        {
            _sender = senderRef;
        }

        public long GetRequestID()
        {
            return _requestID;
        }

        /// <summary>
        /// Example: a message with no failure and seven chunks prints its type name, exc=null and
        /// cause=null. Then comes the count 7 and the first five chunks, then &lt;...&gt;, and
        /// finally the timeout. With no chunks the braces hold just 0.
        /// </summary>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append('[');
            if (_message != null)
            {
                stringBuilder.Append(_message.GetType().Name);
            }
            else
            {
                stringBuilder.Append("null");
            }
            if (_exception != null)
            {
                stringBuilder.Append(",exc=");
                stringBuilder.Append(_exception.GetType().Name);
            }
            else
            {
                stringBuilder.Append(",exc=null");
            }
            if (_causedBy != null)
            {
                stringBuilder.Append(",cause=");
                stringBuilder.Append(_causedBy.GetType().Name);
            }
            else
            {
                stringBuilder.Append(",cause=null");
            }
            stringBuilder.Append(",{");
            if (_chunks != null && 0 < _chunks.Length)
            {
                stringBuilder.Append(_chunks.Length).Append(',');
                stringBuilder.Append(_chunks[0]);
                int lim = Math.Min(_chunks.Length, 5);
                for (int i = 1; i < lim; i++)
                {
                    stringBuilder.Append(',').Append(_chunks[i]);
                }
                stringBuilder.Append(']');
                if (lim != _chunks.Length)
                {
                    stringBuilder.Append(",<...>");
                }
            }
            else
            {
                stringBuilder.Append('0');
            }
            stringBuilder.Append("}, timeout=").Append(_messageTimeout);
            stringBuilder.Append(']');
            return stringBuilder.ToString();
        }

        public ChunkAllocator GetChunkAllocator()
        {
            return _chunkAllocator;
        }

        public void SetChunkAllocator(ChunkAllocator chunkAllocator)
        {
            this._chunkAllocator = chunkAllocator;
        }

        /// <summary>
        /// Drops only the reference to the chunk array; the buffers themselves are not released
        /// here.
        /// </summary>
        protected void DisconnectChunks()
        {
            this._chunks = null;
        }

        /// <summary>
        /// Copy the XsByteBuffer array Ref to this message. It should only be called by sub-class.
        /// </summary>
        /// <param name="buffers"></param>
        public void SetChunks(XsByteBuffer[] buffers)
        {
            // Keeps the caller's array itself, not a copy, so later changes to that array show up
            // here.
            this._chunks = buffers;

            if (LOGGER.IsDebugEnabled)
                LOGGER.Debug("SetChunks: {0}", this);
        }

        /// <summary>
        /// Return the XsByteBuffer array Ref in the MessageInfo.
        /// </summary>
        /// <returns>Array of XsByteBuffers. </returns>
        public XsByteBuffer[] GetChunks()
        {
            return _chunks;
        }

        /// <summary>
        /// Return the ClientSecurityContext object
        /// </summary>
        /// <returns></returns>
        public ClientSecurityContext GetClientSecurityContext()
        {
            return this._clientSecurityContext;
        }

        /// <summary>
        /// Return the SessionSecurityContext object
        /// </summary>
        /// <returns></returns>
        public SessionSecurityContext GetSessionSecurityContext()
        {
            return this._sessionSecurityContext;
        }

        /// <summary>
        /// Set the ClientSecurityContext
        /// </summary>
        /// <param name="context"></param>
        public void SetClientSecurityContext(ClientSecurityContext context)
        {
            _clientSecurityContext = context;
        }

        /// <summary>
        /// Set the SessionSecurityContext
        /// </summary>
        /// <param name="context"></param>
        public void SetSessionSecurityContext(SessionSecurityContext context)
        {
            _sessionSecurityContext = context;
        }

        public void setSenderEndpointId(ByteString val)
        {
            senderEndpointId = val;
        }

        public ByteString getSenderEndpointId()
        {
            return senderEndpointId;
        }
    }
}
