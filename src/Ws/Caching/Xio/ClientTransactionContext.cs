using System;
using System.Collections.Generic;
using System.Collections;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Properties;

namespace IBM.Ws.Caching.Xio
{

    /// <summary>
    /// Client-side transaction context enables client reroute retries for transactions.
	/// </summary>
    sealed class ClientTransactionContext
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.XIO", "ClientTransactionContext");

        public readonly TxID ivTxID;
        public readonly UUID ivTranUUID;
        public UUID ivClientUUID = null;

        public bool ivIsReadWriteTransaction = false;
        public string ivPinnedMapSet = null;
        /// <summary>
        /// -1 means no partition is pinned. moreThanOneTargetsInTran treats -1 as untracked.
        /// </summary>
        public int ivPinnedPartition = -1;

        public object ivPrimaryShardOrRGM = null;
        public bool ivIsInitialRWTranOperation = false;
        public bool ivPendingReadWriteChanges = false;

        public IList<LogSequence> ivEnlistedLogSequences = new List<LogSequence>();
        public ArrayList ivEnlistedPartitions = new ArrayList();

        public int ivMapFlushPartition = -1;
        public LogSequence ivMapFlushLogSequence = null;

        public int ivPerRequestCounter = 0;
        private long requestExpirationTime = 0;
        private int requestRetryTimeout = 0;

        public ClientTransactionContext(TxID txid)
        {
            this.ivTxID = txid;
            this.ivTranUUID = ((TxIDImpl)txid).getCurrentID();
        }

        public long getRequestExpirationTime(ClientProperties clientProp)
        {
            // The expiration is recomputed the first time, after a reset, or when the configured
            // retry timeout changes. Otherwise the same deadline is kept across retries.
            if(requestExpirationTime == 0 || requestRetryTimeout != clientProp.RequestRetryTimeout)
            {
                if (logger.IsDebugEnabled) logger.Debug("getRequestExpirationTime: RequestRetryTimeout Value: {0} requestExpirationTime {1}",clientProp.RequestRetryTimeout, requestExpirationTime);
                SessionImpl session = (SessionImpl)this.ivTxID.getSession(); 
                requestExpirationTime = session.getRequestExpiration(clientProp, XioDotNetUtils.currentTimeMillis());
            }
            requestRetryTimeout = clientProp.RequestRetryTimeout;
            if (logger.IsDebugEnabled) logger.Debug("getRequestExpirationTime: requestExpirationTime {0} {1}",requestExpirationTime, requestExpirationTime - XioDotNetUtils.currentTimeMillis());
            return requestExpirationTime;
        }

        public void resetRequestExpirationTime()
        {
            requestExpirationTime = 0;
        }

        /// <summary>
        /// Try to establish a new read/write transaction for the given MapSet/partition.
        /// This function will set the managed context to read/write and initial if this
        /// is a new managed context.  If there is already an existing read/write managed 
        /// context, it will check to see if it is the same MapSet/partition and return true.
        /// Otherwise, it will return false.
        /// </summary>
        /// <param name="mapSetName"></param>
        /// <param name="pinnedPartition"></param>
        /// <returns>true if there is a match or not intialized, false if read/write to other mapset/partition</returns>
        public bool establishReadWriteTran(String mapSetName, int pinnedPartition)
        {
            // Should not be null and should not be -1
            if (pinnedPartition == -1)
                throw new ArgumentException("partition number should not be -1");
            // The -1 check runs first, so a call with both -1 and a null name reports the
            // partition.
            if (mapSetName == null)
                throw new ArgumentException("mapSetName should not be null");

            bool retValue = true;
            
            if (this.ivIsReadWriteTransaction == false)
            {	//not yet a read/write tran
                this.ivIsReadWriteTransaction = true;
                this.ivIsInitialRWTranOperation = true;
                this.ivPinnedPartition = pinnedPartition;
                this.ivPinnedMapSet = mapSetName; 
            } else
            { 	//check to see if we are still single partition
                // A read/write transaction stays pinned to its first MapSet and partition. Any
                // other target returns false without changing the pin.
                retValue = (this.ivPinnedPartition == pinnedPartition &&
                    this.ivPinnedMapSet.Equals(mapSetName));
            }

            return retValue;
        }

        /// <summary>
        /// This function resets the read/write transaction and pins so
        /// that a new partition can be chosen instead for subsequent read/write
        /// requests in the context.
        /// </summary>
        public void resetReadWriteTransaction()
        {
            // Does nothing unless a read/write transaction is active. In that case all pin and
            // shard state is cleared together.
            if (this.ivIsReadWriteTransaction)
            {
                this.ivIsReadWriteTransaction = false;
                this.ivIsInitialRWTranOperation = false;
                this.ivPrimaryShardOrRGM = null;
                this.ivPendingReadWriteChanges = false;
                this.ivPinnedPartition = -1;
                this.ivPinnedMapSet = null; 
            }
        }

        /// <summary>
        /// Check to see if we are not in the context of one partition.  This check
        /// is meant for determining whether we can continue routing to the same
        /// next target during reroute retry.
        /// </summary>
        /// <param name="mapSetName"></param>
        /// <param name="pc"></param>
        /// <returns>otherwise true if dynamic is not tracked by this context OR if the mapset/partition is different.</returns>
        public bool moreThanOneTargetsInTran(String mapSetName, int pc) {
	        // Always false when nothing is pinned. mapSetName must be non-null when a partition is
	        // pinned.
	        return ivPinnedPartition != -1 &&
			        (ivPinnedPartition != pc ||
					        !mapSetName.Equals(ivPinnedMapSet));
        }

        /// <summary>
        /// Set the client UUID for the current transaction context.
        /// </summary>
        public void setClientUUID(UUID clientUUID)
        {
            this.ivClientUUID = clientUUID;
        }
    }
}
