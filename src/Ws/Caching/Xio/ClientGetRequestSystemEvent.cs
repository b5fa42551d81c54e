/*
 * Carries a get request for a list of keys together with its locking options: the for-update flag,
 * a lock mode byte, a no-lock-on-remote flag, a lock timeout override and an isolation level. It
 * also holds the transaction type and the target map. The default constructor sets only the
 * message type and the "DEFAULT" transaction type. The second constructor copies lock options from
 * a ClientGetRequestInfo. The third takes every value directly and passes the fields shared with
 * other requests to the base class. The key list, the flags, the transaction type and the map are
 * NonSerialized; the lock mode, the timeout and the isolation level are not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IBM.VeltaNor.Caching.Map;
using IBM.Ws.Caching.Logging;
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    internal sealed class ClientGetRequestSystemEvent : RequestSystemEvent
    {
        /// <summary>
        /// List of keys
        /// </summary>
        [NonSerialized]
        private IList keyList;

        /// <summary>
        ///  Specify the lock strategy, true - pessimistic lock, false - optimistic lock
        /// </summary>
        [NonSerialized]
        private bool forUpdate;

        /// <summary>
        /// False unless a ClientGetRequestInfo, the full constructor or setGetRequestInfo supplies
        /// a value.
        /// </summary>
        [NonSerialized]
        private bool ivNoLockOnRemote;

        [NonSerialized]
        private String transactionType;

        [NonSerialized]
        private BaseMap baseMap;

        /// <summary>
        /// Stays 0 until a ClientGetRequestInfo, the full constructor or setLockMode supplies a
        /// value.
        /// </summary>
        private byte lockMode;

        /// <summary>
        /// -1 is kept when no value is supplied; the second constructor leaves the timeout at -1
        /// when getInfo is null.
        /// </summary>
        private int ivLockTimeout = -1;
        private int ivLockIsolationLevel = -1;

        /// <summary>
        /// ClientGetRequestSystemEvent
        /// </summary>
        public ClientGetRequestSystemEvent()
        {
            // Only the message type and transaction type are set here, so the key list and the map
            // stay null and forUpdate stays false until the setters run.
            base.messageType = SystemEventTypeCatalog.GET_REQUEST_EVENT;
            transactionType = "DEFAULT";
        }

        /// <summary> Constructor assigns instance variables with matching constructor parameters.
        /// 
        /// </summary>
        /// <param name="keyList">-
        /// </param>
        public ClientGetRequestSystemEvent(IList keyList, BaseMap baseMap, bool forUpdate, ClientGetRequestInfo getInfo, String tranType, int tranIsolation)
            : base()
        {
            // The message type is set after base() runs, so it replaces whatever the base
            // constructor stored.
            base.messageType = SystemEventTypeCatalog.GET_REQUEST_EVENT;
            this.transactionType = tranType;
            this.keyList = keyList;
            this.baseMap = baseMap;
            this.forUpdate = forUpdate;
            this.ivLockIsolationLevel = tranIsolation;
            // A null getInfo keeps the defaults: no-lock-on-remote false, timeout -1, lock mode 0.
            // Unlike setGetRequestInfo, this constructor takes the isolation level from
            // tranIsolation, never from getInfo.
            if (getInfo != null)
            {
                ivNoLockOnRemote = getInfo.ivNoLockOnRemote;
                ivLockTimeout = getInfo.ivLockTimeoutOverride;
                this.lockMode = getInfo.ivLockMode;
            }
        }

        /// <summary>
        /// baseMap is not a parameter here, so it stays null until setBaseMap is called. The
        /// messageType argument goes to the base constructor instead of the GET_REQUEST_EVENT
        /// constant.
        /// </summary>
        public ClientGetRequestSystemEvent(bool isForUpdate, byte lockRequestMode, bool isNoLockOnRemote, IList keyList, String transactionType, int lockTimeout, int isolationlevel, String shadowMapName, int messageType,
                                           int operationType, bool isReadWriteTransaction, bool isInitialReadWriteOperation, int sessionTimeout, bool isClientLoad,
                                           short messageVersion, String mapName, Xid txXID, bool isReadOnly)
            : base(messageType, operationType, isReadWriteTransaction, isInitialReadWriteOperation, sessionTimeout, isClientLoad, messageVersion, mapName, txXID)
        {
            forUpdate = isForUpdate;
            lockMode = lockRequestMode;
            ivNoLockOnRemote = isNoLockOnRemote;
            this.keyList = keyList;
            this.transactionType = transactionType;
            ivLockTimeout = lockTimeout;
            ivLockIsolationLevel = isolationlevel;
            // Read-only state is kept by the base class through its setter, not in a field of this
            // class.
            setReadOnly(isReadOnly);
        }

        /// <returns> Returns the forUpdate.
        /// </returns>
        public bool getForUpdate()
        {
            return forUpdate;
        }

        /// <summary>
        /// Sets the forUpdate. </summary>
        /// <param name="forUpdate">The forUpdate to set.
        /// </param>
        public void setForUpdate(bool forUpdate)
        {
            this.forUpdate = forUpdate;
        }

        /// <summary>
        /// Returns the KeyList.
        /// </summary>
        /// <returns> Returns the keyList.
        /// </returns>
        public IList getKeyList()
        {
            return keyList;
        }

        /// <summary>
        /// Sets the KeyList.
        /// </summary>
        /// <param name="keyList">The keyList to set.
        /// </param>

        public void setKeyList(IList keyList)
        {
            this.keyList = keyList;
        }

        public bool getNoLockOnRemote()
        {
            return ivNoLockOnRemote;
        }

        /// <param name="type">The transaction type.
        /// </param>
        public void setTransactionType(String type)
        {
            transactionType = type;
        }

        /// <returns> Returns the transaction Type.
        /// </returns>
        public String getTransactionType()
        {
            return transactionType;
        }

        public void setBaseMap(BaseMap baseMap)
        {
            this.baseMap = baseMap;
        }

        public BaseMap getBaseMap()
        {
            return baseMap;
        }

        /// <summary>
        /// Replaces all four lock settings, including the isolation level given at construction.
        /// getInfo is dereferenced directly, so it must not be null.
        /// </summary>
        public void setGetRequestInfo(ClientGetRequestInfo getInfo)
        {
            ivNoLockOnRemote = getInfo.ivNoLockOnRemote;
            ivLockTimeout = getInfo.ivLockTimeoutOverride;
            ivLockIsolationLevel = getInfo.ivLockIsolationLevel;
            this.lockMode = getInfo.ivLockMode;
        }

        /// <summary>
        /// Returns -1 when no override was supplied.
        /// </summary>
        public int getLockTimeoutOverride()
        {
            return ivLockTimeout;
        }

        public int getLockIsolationLevel()
        {
            return ivLockIsolationLevel;
        }

        public byte getLockMode()
        {
            return lockMode;
        }

        public void setLockMode(byte lockMode)
        {
            this.lockMode = lockMode;
        }
    }
}
