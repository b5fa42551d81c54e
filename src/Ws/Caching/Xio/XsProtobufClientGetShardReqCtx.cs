using System;
using System.Collections;
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    sealed internal class XsProtobufClientGetShardReqCtx : XsProtobufClientShardReqCtx
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio",
            "XsProtobufClientGetShardReqCtx");

        IList keyList;

        BaseMap baseMap;

        XsByteBuffer[] chunks;

        com.ibm.ws.xs.xio.protobuf.GetRequestMessage.Builder grm;

        public XsProtobufClientGetShardReqCtx(ClientGetRequestSystemEvent requestEvent,
            String partitionName, String mapSetName) : base(requestEvent, partitionName, mapSetName)
        {
            grm = com.ibm.ws.xs.xio.protobuf.GetRequestMessage.CreateBuilder();
            String transactionType = requestEvent.getTransactionType();
            if (transactionType != null)
            {
                // The transaction type is stored only when present, so requestEventData.TranType
                // stays unset for requests without one.
                requestEventData.SetTranType(transactionType);
            }
            // Request event data is built into the message here, so changes to requestEventData
            // after this line do not reach grm.
            grm.SetRequestEventData(requestEventData.Build());
            this.baseMap = requestEvent.getBaseMap();
            this.keyList = requestEvent.getKeyList();
            // Runs last because it reads baseMap and keyList, which are set just above.
            deflateToProtobuf(requestEvent, partitionName, mapSetName);
        }

        /**
         * @return Whether this is a for-update request.
         */
        public bool getForUpdate()
        {
            return grm.IsForUpdate;
        }

        /**
         * @return Get the key list for this request.
         */
        public IList getKeyList()
        {
            return this.keyList;
        }

        /**
         * @return Lock isolation level (backward compatibility only).
         *
         * The 'lockIsolationLevel' is the option provided by ObjectGrid.getSession(int isolationLevel) api.
         *
         * 0 - used internally, mainly for statistical purpose
         * 1 - Cursor Stability ; Normal map.get
         * 2 - Repeatable read ; session.lock (READ, WRITE)
         * 4 - Uncommitted Read ; no lock needed
         *
         */
        public int getLockIsolationLevel()
        {
            return grm.LockIsolationLevel;
        }

        /**
         * @return The lock timeout override.
         */
        public int getLockTimeout()
        {
            return grm.LockTimeout;
        }

        /**
         * @return Whether no lock on remote.
         */
        public bool getNoLockOnRemote()
        {
            return grm.IsNoLockOnRemote;
        }

        /**
         * @return Get the shadow map name.
         */
        public String getShadowMapName()
        {
            return grm.ShadowMapName;
        }

        /**
         * @return Whether the transaction type was set.
         */
        public bool isSetTransactionType()
        {
            return grm.IsSetTransactionType;
        }

        public String getTransactionType()
        {
            return requestEventData.TranType;
        }

        /**
         * Flatten to bytes.
         */
        private XsByteBuffer[] deflateToProtobuf(ClientGetRequestSystemEvent requestEvent,
            String partitionName, String mapSetName)
        {
            /*
             * Setup the get-only fields.
             */
            grm.SetIsForUpdate(requestEvent.getForUpdate());
            grm.SetIsNoLockOnRemote(requestEvent.getNoLockOnRemote());

            grm.SetLockTimeout(requestEvent.getLockTimeoutOverride());
            grm.SetLockIsolationLevel(requestEvent.getLockIsolationLevel());


            byte lockMode = requestEvent.getLockMode();
            // Lock mode 0 leaves the field unset, so the receiver sees the protobuf default rather
            // than an explicit 0.
            if (lockMode != 0)
            {
                grm.SetLockRequestMode(lockMode);
            }

            /*
            * Setup the key bytes.
            */
            int n = keyList.Count;
            // One buffer per key, in key list order; entry i pairs with the i-th key hash added
            // below.
            chunks = new XsByteBuffer[n];

            // Re-serialization happens only when the event asks for it and the map copies to
            // bytes, so both must be true to reset cached key bytes.
            bool copyIfRequired = requestEvent.needToReserialize();
            // don't perform the re-serialization if the util.copyOnGet flag was not enabled
            if (!baseMap.isCopyToBytesXDF()) copyIfRequired = false;
            
            if (n > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    Object k = keyList[i];
                    
                    if (copyIfRequired && k is KeyDataBytesImpl)
                        ((KeyDataBytesImpl)k).resetBytes();
                    // when copyIfRequired is false, we'll just use the key
                    // object as per normal
                    XsByteBuffer keyBytes = baseMap.objectToByteBuffer(k,
                        CopyToBytesType.KEY);
                    if (logger.IsDebugEnabled)
                        logger.Debug("deflateToProtobuf: key=" + k + ", chunk=" + keyBytes);

                    chunks[i] = keyBytes;

                    // The hash is the key object's GetHashCode cast to uint, so a negative hash
                    // such as -1 is sent as 4294967295.
                    uint keyHash = (uint)k.GetHashCode();
                    grm.AddKeyHash(keyHash);
                }
            }
            return chunks;
        }

        public XsByteBuffer[] getChunks()
        {
            return chunks;
        }

        public override IMessage getMessage()
        {
            // Build produces a new message from the builder's current state on each call.
            return grm.Build();
        }

    }
}
