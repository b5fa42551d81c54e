/*
 * Carries one protocol-buffer message with its routing data and optional byte-buffer chunks, and
 * turns them into buffers for sending. Serialize builds a header, adds any security context and
 * lets optimizeChunks pack header, message and chunks into as few pool-sized buffers as will hold
 * them. getMessageAndChunkByteBuffers builds another layout: a length-delimited message followed
 * by the original chunks. Both cache their result in _preppedMessageAndChunks and return it on
 * later calls. Whichever runs first decides what the other returns until Cleanup or
 * Serialize(true) clears the cache.
 */
using System;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Transport;
using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;

namespace IBM.Ws.Caching.Xio
{
    [Serializable]
    internal class MessageInfoImpl : MessageInfo, ICloneable
    {
        /// <summary>
        /// Logger instance.
        /// </summary>
        private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger(
            "Client.Xio", "MessageInfoImpl");

        public MessageInfoImpl()
        {
        }

        public MessageInfoImpl(IMessage m)
            : base(m)
        {
        }

        public MessageInfoImpl(IMessage message2, ActorRef senderActorRef)
            : base(message2, senderActorRef)
        {
        }

        /// <summary>
        /// The shallow MemberwiseClone is passed to CloneNetObject, and whatever it stores in dest
        /// is returned.
        /// </summary>
        public Object Clone()
        {
            MessageInfoImpl src = (MessageInfoImpl)MemberwiseClone();
            MessageInfoImpl dest = null;
            CloneNetObject cloner = new CloneNetObject();
            cloner.GenericClone<MessageInfoImpl>(ref src, ref dest);
            return (Object)dest;
        }

        public void SetQueueSizeOnInsert(int queueSizeOnInsert)
        {
            _queueSizeOnInsert = queueSizeOnInsert;
        }

        public int GetQueueSizeOnInsert(){
            return _queueSizeOnInsert;
        }

        public void setTimeOfQueueInsert(long time)
        {
            _timeOfQueueInsert = time;
        }

        public long GetTimeOfQueueInsert()
        {
            return _timeOfQueueInsert;
        }

        public void Cleanup() {
            if (LOGGER.IsDebugEnabled) 
                LOGGER.Debug("Cleanup: " + this);

            // The cache field is cleared before release, so a later Serialize builds fresh buffers
            // instead of returning released ones. The chunks themselves, which
            // getMessageAndChunkByteBuffers caches as they are, are released once, below.
            XsByteBuffer[] cleanup = _preppedMessageAndChunks;
            _preppedMessageAndChunks = null;
            // Array.IndexOf finds entries that are chunk objects themselves and blanks them; other
            // entries, such as buffers optimizeChunks allocated, are released with the first call
            // below.
            if (cleanup != null && GetChunks() != null)
                for (int i = 0; i < cleanup.Length; i++)
                    if (Array.IndexOf(GetChunks(), cleanup[i]) >= 0) cleanup[i] = null;
            XsByteBufferUtilsInternal.releaseBufferArray(cleanup);
            XsByteBufferUtilsInternal.releaseBufferArray(GetChunks());
            DisconnectChunks();
        }

        /// <summary>
        /// With discard true the buffers are returned but no longer cached, so the next Serialize
        /// builds new ones and Cleanup does not release these.
        /// </summary>
        public XsByteBuffer[] Serialize(bool discard)
        {
            XsByteBuffer[] buffers = Serialize();
            if (discard) _preppedMessageAndChunks = null;
            return buffers;
        }

        public XsByteBuffer[] Serialize() {
            if (LOGGER.IsEntryEnabled) LOGGER.Entry("Serialize {0}", this);

            // A cached array is returned as is, even one built by getMessageAndChunkByteBuffers in
            // its own layout.
            if (_preppedMessageAndChunks != null) {
                if (LOGGER.IsExitEnabled) LOGGER.Exit("Serialize: already {0} buffers, ", _preppedMessageAndChunks.Length);
                return _preppedMessageAndChunks;
            }

            XIOMessageHdr.Builder headerBldr = GetXIOMessageHdrBuilder();

            // if there is security context, add it to XIOMessageHdr
            if (GetClientSecurityContext() != null || GetSessionSecurityContext() != null)
                XIOProtobufCommonMsgUtil.addSecurityContextToHeader(this, headerBldr);

            _preppedMessageAndChunks = optimizeChunks(headerBldr);

            if (LOGGER.IsExitEnabled) LOGGER.Exit("Serialize: {0} buffers", _preppedMessageAndChunks.Length);

            return _preppedMessageAndChunks;
        }

        /// <summary>
        /// Each chunk's remaining size is added to the header before Build, so the sizes appear in
        /// the sent header, with a null chunk counted as 0. If everything fits the largest pool
        /// buffer it goes into one buffer; otherwise it is split across buffers of that size.
        /// </summary>
        private XsByteBuffer[] optimizeChunks(XIOMessageHdr.Builder headerBldr)
        {
            XsByteBuffer[] chunks = GetChunks();

            IMessage xioMessage = GetMessage(false);
            // With no chunks, the header and message alone are written to one buffer and no
            // pool-size check applies.
            if (chunks == null) {
                XsByteBuffer[] _messageWithSeparateChunks = new XsByteBuffer[1];
                _messageWithSeparateChunks[0] = XIOProtobufCommonMsgUtil.writeToBuffer(headerBldr.Build(), xioMessage);
                return _messageWithSeparateChunks;
            }
           
            int chunkLength = 0;
            for (int i = 0; i < chunks.Length; i++) {
                int len = chunks[i] == null ? 0 : chunks[i].remaining();
                if (LOGGER.IsTraceEnabled) LOGGER.Trace("Adding chunk of size {0}", len);
                headerBldr.AddChunkSizes(len);
                chunkLength += len;
            }

            XsByteBufferManager bufferMgr = XsByteBufferManager.getInstance();
            int poolsize = bufferMgr.getLargestPoolSize();

            IMessage headers = headerBldr.Build();
            int msglen = XIOProtobufCommonMsgUtil.calculateSerializedSize(headers, xioMessage);
            int totallen = msglen + chunkLength;
            if (LOGGER.IsTraceEnabled) LOGGER.Trace("optimizeChunks: msg {0}, largest pool {1}", totallen, poolsize);
            // Header and message go first, then each chunk in order. Each chunk's position is
            // reset to 0 after copying so it can be read again, and flip readies the buffer for
            // reading.
            if (totallen <= poolsize)
            {
                XsByteBuffer msgWithHeadersBuf = bufferMgr.allocate(totallen);
                XIOProtobufCommonMsgUtil.writeToBuffer(msgWithHeadersBuf, headers, xioMessage, msglen, false);

                for (int chunkIndex = 0; chunkIndex < chunks.Length; ++chunkIndex)
                {
                    if (chunks[chunkIndex] != null)
                    {
                        msgWithHeadersBuf.put(chunks[chunkIndex]);
                        chunks[chunkIndex].position(0);
                    }
                }
                msgWithHeadersBuf.flip();

                // with appropriately sized buffer, it'll all fit, so no need to split chunks
                return new XsByteBuffer[] { msgWithHeadersBuf };
            }

            // A total of 25000 with a pool of 10000 gives 2 full buffers plus 5000, so 3 buffers
            // of 10000, 10000 and 5000. A total of 20000 leaves no remainder, so finalSize becomes
            // the full 10000 and there are 2 buffers.
            int totalChunks = (int)(totallen / poolsize);
            int finalSize = (int)(totallen % poolsize);
            if (0 < finalSize) totalChunks++;
            else finalSize = poolsize;

            if (LOGGER.IsTraceEnabled) LOGGER.Trace("optimizeChunks: {0} chunks into {1} buffers, last={2}", chunks.Length, totalChunks, finalSize);
            
            XsByteBuffer[] _messageWithMergedChunks = new XsByteBuffer[totalChunks];

            for (int i = 0; i < totalChunks - 1; i++) {
                _messageWithMergedChunks[i] = bufferMgr.allocate(poolsize);
            }
            _messageWithMergedChunks[totalChunks - 1] = bufferMgr.allocate(finalSize);

            // The header and message go whole into the first buffer, which is poolsize long, and
            // chunk bytes continue from where they end.
            XIOProtobufCommonMsgUtil.writeToBuffer(_messageWithMergedChunks[0], headers, xioMessage, msglen, false);
            for (int prevPos, destIndex = 0, srcIndex = 0; srcIndex < chunks.Length; ++srcIndex) {
                XsByteBuffer src = chunks[srcIndex];
                if (src == null) {
                    if (LOGGER.IsTraceEnabled) LOGGER.Trace("optimizeChunks: skipping null chunk at " + srcIndex);
                    // A null last chunk still flips the current destination, since no later copy
                    // would.
                    if ((srcIndex == chunks.Length - 1) && (destIndex < _messageWithMergedChunks.Length)) {
                        _messageWithMergedChunks[destIndex++].flip();
                    }
                    continue;
                }
            
                // Example: pool 10000, message 3000 and chunks of 8000 and 6000 give buffers of
                // 10000 and 7000. The first chunk is limited to the 7000 left in buffer 0, which
                // is then flipped. Its last 1000 bytes go into buffer 1, which stays open. The
                // 6000-byte last chunk then fills buffer 1, which is flipped.
                while (src.hasRemaining()) {
                    // When the source holds more than the destination can take, its limit is
                    // lowered to the destination's room for the copy and restored afterwards, so
                    // put copies only that much.
                    if (src.remaining() > _messageWithMergedChunks[destIndex].remaining()) {
                        prevPos = src.limit();
                        src.limit(src.position() + _messageWithMergedChunks[destIndex].remaining());
                        _messageWithMergedChunks[destIndex].put(src);
                        _messageWithMergedChunks[destIndex++].flip();
                        src.limit(prevPos);
                    } else {
                        _messageWithMergedChunks[destIndex].put(src);
                        // A destination is flipped and left once full, or after the last source
                        // chunk so that a final partly filled buffer is readable.
                        if ((srcIndex == chunks.Length - 1) || (!_messageWithMergedChunks[destIndex].hasRemaining())) {
                            _messageWithMergedChunks[destIndex++].flip();
                        }
                    }
                }
                // As in the one-buffer case, the source chunk can be read again.
                src.position(0);
            }
            return _messageWithMergedChunks;
        }

        /// <summary>
        /// Get sequence of ByteBuffers representing the whole
        /// message with its associated chunks.
        /// </summary>
        /// <returns>Array of ByteBuffers</returns>
        public XsByteBuffer[] getMessageAndChunkByteBuffers()
        {
            // With no message this returns null and caches nothing. Otherwise slot 0 holds the
            // length-delimited message without the header, and slots 1 onward hold the chunk
            // objects themselves, which is why Cleanup blanks them before releasing this array.
            XsByteBuffer[] _messageAndChunkByteBuffers = null;
            if (_preppedMessageAndChunks == null)
            {
                IMessage _xioMessage = GetMessage(false);
                if (_xioMessage == null)
                {
                    return null;
                }

                XsByteBuffer[] chunks = GetChunks();

                if (chunks != null)
                {
                    _messageAndChunkByteBuffers =
                        new XsByteBuffer[chunks.Length + 1];

                    for (int i = 0; i < chunks.Length; ++i) {
                        _messageAndChunkByteBuffers[i + 1] = chunks[i];
                    }
                }
                else {
                    _messageAndChunkByteBuffers = new XsByteBuffer[1];
                }

                _messageAndChunkByteBuffers[0] = XIOProtobufCommonMsgUtil.writeDelimitedToBufferFromMessage(_xioMessage);
                _preppedMessageAndChunks = _messageAndChunkByteBuffers;
            }
            else
            {
                _messageAndChunkByteBuffers = _preppedMessageAndChunks;
            }

            return _messageAndChunkByteBuffers;
        }

        /// <summary>
        /// Throws NoMessageSuppliedException when there is no message. The message id is the
        /// request id, and a sender id is set only when there is a sender. An unregistered message
        /// type surfaces as UnknownMessageTypeException naming the type.
        /// </summary>
        public XIOMessageHdr.Builder GetXIOMessageHdrBuilder()
        {
            IMessage _xioMessage = GetMessage(false);
            if (_xioMessage == null) {
                throw new NoMessageSuppliedException();
            }

            XIOMessageHdr.Builder headerBldr = XIOMessageHdr.CreateBuilder();
            headerBldr.SetTargetRefId(_target);
            if (_sender != null) {
                headerBldr.SetSenderRefId(_sender.GetID());
            }
            headerBldr.SetMessageId(GetRequestID());

            int messageType;
            try {
                messageType = XIOMessageTypes.getIdForMessageType(_xioMessage.GetType());
            } catch (ArgumentException iae) {
                throw new UnknownMessageTypeException(_xioMessage.GetType().FullName, iae);
            }

            // A work class of 0 leaves the field unset in the header.
            if (_workClass != 0)
                headerBldr.WorkClass = _workClass;

            headerBldr.SetMessageType(messageType);
            return headerBldr;
        }

        public XIOTargetServer GetXsTargetServer()
        {
            return _xsTargetServer;
        }

        public void SetXsTargetServer(XIOTargetServer xsTargetServer)
        {
            _xsTargetServer = xsTargetServer;
        }

        public void SetReusableMessage()
        {
            _reusableMessage = true;
        }

        public bool IsReusableMessage()
        {
            return _reusableMessage;
        }

        /// <summary>
        /// Returns a clone marked as a copy only for a reusable message that is not already a copy;
        /// any other message is returned itself, so a copy is never cloned again here.
        /// </summary>
        public MessageInfoImpl GetCopyIfNecessary()
        {
            if (!_copy && IsReusableMessage())
            {
                MessageInfoImpl cloneMessage = null;
                cloneMessage = (MessageInfoImpl)this.Clone();
                cloneMessage.SetCopy(true);
                return cloneMessage;
            }

            return this;
        }

        public void SetCopy(bool copy)
        {
            _copy = copy;
        }

        public void SetMessageId(long messageId)
        {
            _messageId = messageId;
        }

        public long GetMessageId()
        {
            return _messageId;
        }

        public void SetTarget(XIORef targetRef)
        {
            _target = targetRef;
        }

        public XIORef GetTarget()
        {
            return _target;
        }

        public void SetReplyToId(long id)
        {
            _replyToId = id;
        }

        public long GetReplyToId()
        {
            return _replyToId;
        }

        public void setWorkClass(int id){
            _workClass = id;
        }

        public int getWorkClass(){
            return _workClass;
        }

        public void setSSLConfig(XIOSSLConfig config)
        {
            sslConfig = config;
        }

        public XIOSSLConfig getSSLConfig()
        {
            return sslConfig;
        }

        public override String ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(128);
            builder.Append("[MessageInfoImpl ").Append(base.ToString());
            builder.Append(" reqId=").Append(GetRequestID());
            builder.Append(" msgId=").Append(_messageId);
            builder.Append(" workClass=").Append(_workClass);
            builder.Append(" target=").Append(XIORefUtility.toString(_target));
            builder.Append(" server=").Append(_xsTargetServer);
            builder.Append(" reuse=").Append(_reusableMessage);
            builder.Append(']');
            return builder.ToString();
        }

        private XIOTargetServer _xsTargetServer = null;
        private bool _reusableMessage = false;
        private bool _copy = false;

        private XIORef _target = null;
        private long _replyToId = -1;
        private long _messageId = -1;

        private int _workClass = 0;
        private XIOSSLConfig sslConfig = null;

        private int _queueSizeOnInsert = 0;
        /// <summary>
        /// The insert time defaults to the moment of construction in milliseconds until
        /// setTimeOfQueueInsert replaces it.
        /// </summary>
        private long _timeOfQueueInsert = XioDotNetUtils.currentTimeMillis();

        /// <summary>
        /// Cache shared by Serialize and getMessageAndChunkByteBuffers, cleared by Cleanup and by
        /// Serialize(true).
        /// </summary>
        private XsByteBuffer[] _preppedMessageAndChunks = null;
    }
}
