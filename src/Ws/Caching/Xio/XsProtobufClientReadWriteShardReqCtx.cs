/*
 * Builds the protobuf read-write request for one shard from a client read-write event. The
 * constructor fills the request builder in a fixed order: request event data with the transaction
 * type, one XA participant per event participant, the isolation level, and one log sequence
 * context per log sequence. Along the way it collects the serialized diff-map value chunks into an
 * array. The message itself is produced later by getMessage, and the chunks are kept separately
 * for getChunks.
 */
using System; 
using System.Collections.Generic; 
                                  
using IBM.Ws.Caching; 
using IBM.Ws.Caching.Logging; 
using IBM.Ws.Caching.Utils; 
using com.ibm.ws.xs.xio.protobuf; 
using Google.ProtocolBuffers;

namespace IBM.Ws.Caching.Xio
{
    internal sealed class XsProtobufClientReadWriteShardReqCtx : XsProtobufClientShardReqCtx
    {
        private ClientReadWriteRequestSystemEvent requestEvent;
        /// <summary>
        /// Cached copy of the event's log sequences, filled on the first call to getLogSequences.
        /// </summary>
        private IList<LogSequence> logSequenceList = null;
        /// <summary>
        /// Buffers produced while serializing every log sequence, kept in log sequence order.
        /// </summary>
        private IBM.Ws.Caching.Utils.XsByteBuffer[] chunks;
        private ReadWriteRequestMessage.Builder rwrm;

        public XsProtobufClientReadWriteShardReqCtx(ClientReadWriteRequestSystemEvent reqEvent, string partitionName, string mapSetName) : base(reqEvent, partitionName, mapSetName)
        {
            requestEvent = reqEvent;
            rwrm = ReadWriteRequestMessage.CreateBuilder();

            String transType = reqEvent.getTransactionType();
            if (transType != null)
            {
                // The transaction type must be set before the event data is built on the next
                // step. Build takes a snapshot, so later changes to requestEventData do not reach
                // rwrm.
                requestEventData.SetTranType(transType);
            }
            
            rwrm.SetRequestEventData(requestEventData.Build()); 
                                                                
            for (int i = 0; i < reqEvent.getParticipantCount(); i++)
            {
                XAParticipant.Builder xap = XAParticipant.CreateBuilder();
                xap.SetMapSetName(reqEvent.getParticipant(i).mapSetName);
                xap.SetPartitionId(reqEvent.getParticipant(i).partition);
                rwrm.AddParticipantList(xap);
            }

            // rwrm must already exist at this point, because deflateToProtobuf writes the
            // isolation level and the log sequence contexts into it.
            IList<XsByteBuffer> bbList = deflateToProtobuf(reqEvent, partitionName, mapSetName);
            chunks = new XsByteBuffer[bbList.Count];
            bbList.CopyTo(chunks, 0);
        }

        #region XsProtobufClientReadWriteShardReqCtx methods

        public override RequestSystemEvent getEvent()
        {
            return requestEvent;
        }

        public override bool isInitialReadWriteOperation()
        {
            return requestEventData.IsInitialReadWriteOperation;
        }

        public IList<LogSequence> getLogSequences()
        {
            // The list is built once; later calls return the same list even if the event's log
            // sequences change.
            if (logSequenceList == null)
            {
                logSequenceList = new List<LogSequence>(requestEvent.getLogSequenceCount());
                for (int i = 0; i < requestEvent.getLogSequenceCount(); i++)
                {
                    logSequenceList.Add(requestEvent.getLogSequence(i));
                }
            }

            return logSequenceList;
        }

        public String getTransactionType()
        {
            return requestEventData.TranType;
        }

        public Boolean isEntityManagerCalled()
        {
            return rwrm.IsEntitymanagerCalled;
        }

        private IList<XsByteBuffer> deflateToProtobuf(ClientReadWriteRequestSystemEvent requestEvent, string partitionName, string mapSetName)
        {
            rwrm.SetTranIsolationLevel(requestEvent.getTransactionIsolationLevel());
            return deflateLogSequenceToProtobuf(rwrm, requestEvent);
        }

        private IList<XsByteBuffer> deflateLogSequenceToProtobuf(ReadWriteRequestMessage.Builder rwrm,
               ClientReadWriteRequestSystemEvent requestEvent)
        {
            int numberOfLogSequences = requestEvent.getLogSequenceCount();
            LogSequenceContext.Builder logSeqCont = null;
            LogSequenceImpl logSeqElem = null;

            List<XsByteBuffer> chunkList = new List<XsByteBuffer>();
            // When the event needs reserializing, each element is flagged only for its own
            // serialization, and the flag is cleared again afterwards.
            bool reSerialize = requestEvent.needToReserialize();
            for (int i = 0; i < numberOfLogSequences; i++)
            {
                logSeqCont = LogSequenceContext.CreateBuilder();
                logSeqElem = (LogSequenceImpl)requestEvent.getLogSequence(i);
                if (reSerialize)
                    logSeqElem.setReSerialize(true);
                logSeqCont.SetObjectGridName(logSeqElem.getObjectGridName());
                logSeqCont.SetMapName(logSeqElem.getMapName());
                logSeqCont.SetDistributionMode(logSeqElem.getDistributionMode().toInt());
                logSeqCont.SetIsRollingBack(logSeqElem.isRollback());

                // Chunks are appended in log sequence order; for example, two sequences yielding 3
                // and 2 chunks give a list of 5, with the first sequence's 3 chunks first.
                chunkList.AddRange(deflateLogSequenceElementToProtobuf(logSeqCont, logSeqElem));

                rwrm.AddLogSequenceContext(logSeqCont);
                if (reSerialize)
                    logSeqElem.setReSerialize(false);
            }
            return chunkList;
        }

        private IList<XsByteBuffer> deflateLogSequenceElementToProtobuf(LogSequenceContext.Builder logSequenceContext, LogSequenceImpl logSeqImpl)
        {
            // serializeDiffMapValues returns an array whose element 1 is the chunk list and whose
            // element 2 holds the diff-map value builders.
            object[] results = logSeqImpl.serializeDiffMapValues(null);
            IList<XsByteBuffer> chunkList = (IList<XsByteBuffer>)results[1];
            IList<ProtoDiffMapValue.Builder> protoClientDiffMapValueList = (IList<ProtoDiffMapValue.Builder>)results[2];

            // Create ProtoDiffMapValues. 
            // DO NOT DO THIS INSIDE THE METHOD DiffMapXsProtobufValue.serializeDiffMapValues.
            foreach (ProtoDiffMapValue.Builder pcmvb in protoClientDiffMapValueList)
            {
                logSequenceContext.AddProtoDiffMapValues(pcmvb);
            }
            return chunkList;
        }

        public XsByteBuffer[] getChunks()
        {
            return chunks;
        }

        public int getTransactionIsolationLevel()
        {
            return rwrm.TranIsolationLevel;
        }

        public override IMessage getMessage()
        {
            // Each call builds a new message from the builder's state at that moment.
            return rwrm.Build();
        }

        #endregion
    }
}
