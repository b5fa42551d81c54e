using System;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{

    /// <summary>
    /// MessageType for when we're requesting a Dynamic Map. 
    /// Legacy requesting mechanisms (such as through Get/Put/Remove) included
    /// publicvoid transactionControl
    /// which doesn't include usefuld info such as mapName	
    /// Dynamic Maps creation will be used solely through
    /// pubicvoid transactionControl
    /// which can include the mapName	
    /// </summary>

    internal sealed class DynamicMapRequestEvent: RequestSystemEvent
    {
        public DynamicMapRequestEvent()
            : base()
        {
            this.messageType = SystemEventTypeCatalog.DYNAMIC_MAP_CREATION_REQUEST_EVENT;
        }

        /// <summary>
        /// Create an event for when requesting Dynamic Maps.
        /// </summary>
        /// <param name="mapName">Map name required to ensure correct
        /// Map has been successfully created</param>
        public DynamicMapRequestEvent(String mapName)
            : this()
        {
            setMapName(mapName);
        }

        public DynamicMapRequestEvent(
            String tranType,
            int messageType,
            int operationType,
            bool isReadWriteTransaction,
            bool isInitialReadWriteOperation,
            int sessionTimeout,
            bool isClientLoad,
            short messageVersion,
            String mapName,
            Xid xid)
            : base(
                 messageType,
                 operationType,
                 isReadWriteTransaction,
                 isInitialReadWriteOperation,
                 sessionTimeout,
                 isClientLoad,
                 messageVersion,
                 mapName,
                 xid)
        {
            this.messageType = SystemEventTypeCatalog.DYNAMIC_MAP_CREATION_REQUEST_EVENT;
        }
    }
}
