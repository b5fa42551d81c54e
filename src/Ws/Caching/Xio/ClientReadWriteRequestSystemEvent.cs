/*
 * Carries a client read/write request event with its transaction type, an optional transaction
 * isolation level, an ordered list of log sequences and a list of map-set/partition participants.
 * The two public constructors fix the message type to the read/write request event. The internal
 * constructor instead passes every base field, message type included, on to RequestSystemEvent.
 * Callers fill the lists through the add methods and read them back by index, bounded by the
 * matching count methods.
 */
namespace IBM.Ws.Caching.Xio
{
    using System;
    using System.Collections.Generic;
    using IBM.Ws.Caching.Logging;
    using IBM.Ws.Caching.Security;

    using IBM.Ws.Caching.Utils;

    internal sealed class ClientReadWriteRequestSystemEvent : RequestSystemEvent
    {
        [NonSerialized]
        private String transactionType;
        /// <summary>
        /// Starts as an empty list so adds and counts work without a null check; the internal
        /// constructor replaces it only when it is given a non-null list.
        /// </summary>
        [NonSerialized]
        private IList<LogSequence> logSequences = new List<LogSequence>();
        [NonSerialized]
        private IList<ParticipantLog> participantList = new List<ParticipantLog>();
        /// <summary>
        /// -1 means no explicit level was recorded; getTransactionIsolationLevel returns the field
        /// as is.
        /// </summary>
        [NonSerialized]
        private int ivTranIsolationLevel = -1;

        /// <summary>
        /// Default constructor which initializes the message type to 
        /// the client read/write request.
        /// </summary>
        public ClientReadWriteRequestSystemEvent() : base()
        {
            this.messageType = SystemEventTypeCatalog.READWRITE_REQUEST_EVENT;
            // This transaction type is used when the caller gives none; setTransactionType can
            // change it later.
            this.transactionType = "DEFAULT";
        }

        /// <summary>
        /// Initializing the message type to the client read/write request. Callers of this
        /// constructor can setup dynacache transaction type and operation type explicitly
        /// </summary>
        /// <param name="type"></param>
        /// <param name="tranType"></param>
        public ClientReadWriteRequestSystemEvent(int type, String tranType, int tranIsolationLevel)
            : base()
        {
            this.messageType = SystemEventTypeCatalog.READWRITE_REQUEST_EVENT;
            this.transactionType = tranType;
            this.operationType = type;
            // A repeatable-read level is not stored, so the field stays at -1, the same value as
            // when no level is given; any other level is kept as passed.
            if (tranIsolationLevel != SessionConstants.TRANSACTION_REPEATABLE_READ)
            {
                ivTranIsolationLevel = tranIsolationLevel;
            }
        }

        internal ClientReadWriteRequestSystemEvent(int isolationLevel, String transactionType, bool isEntityManagerCalled, IList<LogSequence> logSequences, int messageType, int operationType, bool isReadWriteTransaction, bool isInitialReadWriteOperation, int sessionTimeout, bool isClientLoad, short messageVersion, String mapName, Xid txXID) :
            base(messageType, operationType, isReadWriteTransaction, isInitialReadWriteOperation, sessionTimeout, isClientLoad, messageVersion, mapName, txXID)
        {
            this.ivTranIsolationLevel = isolationLevel;
            this.transactionType = transactionType;
            if (logSequences != null)
            {
                this.logSequences = logSequences;
            }
        }

        /// <summary>
        /// Appends every element of the given list in order and keeps duplicates; a null list adds
        /// nothing.
        /// </summary>
        public void addLogSequence(IList<LogSequence> logSeqList)
        {
            if (logSeqList == null)
            {
                return;
            }

            foreach (LogSequence logSequence in logSeqList)
            {
                logSequences.Add(logSequence);
            }
        }

        public void addLogSequence(LogSequence logSeq)
        {
            if (logSeq == null)
            {
                return;
            }

            logSequences.Add(logSeq);
        }

        public int getLogSequenceCount()
        {
            return logSequences.Count;
        }

        /// <summary>
        /// i runs from 0 to getLogSequenceCount() - 1, in the order the sequences were added.
        /// </summary>
        public LogSequence getLogSequence(int i)
        {
            return logSequences[i];
        }

        /// <summary>
        /// Each call adds a new entry, so the same map set and partition can appear more than once.
        /// </summary>
        public void addParticipant(String mapSetName, int partition)
        {
            participantList.Add(new ParticipantLog(mapSetName, partition));
        }

        public ParticipantLog getParticipant(int i)
        {
            return participantList[i];
        }

        public int getParticipantCount()
        {
            return participantList.Count;
        }

        public void setTransactionType(String type)
        {
            this.transactionType = type;
        }

        public String getTransactionType()
        {
            return transactionType;
        }

        public int getTransactionIsolationLevel()
        {
            return ivTranIsolationLevel;
        }

        public class ParticipantLog
        {
            public String mapSetName;
            public int partition;

            public ParticipantLog(String mapSet, int partition)
            {
                this.mapSetName = mapSet;
                this.partition = partition;
            }
        }
    }
}
