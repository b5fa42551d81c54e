/*
 * Carries the reply to a client get request as a system event: the returned entries, a list of
 * serialization domain entries and per-entry lock results sit in fields that a constructor or the
 * get/set pairs fill and read. Each constructor fixes the event's message type, either to the
 * get-response type or to the type the caller passes on to the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    internal sealed class ClientGetResponseSystemEvent : ResponseSystemEvent
    {
        //List<Entry> data, List<String> ownerList
        [NonSerialized]
        internal System.Collections.IList dataList;

        /// <summary>
        /// Filled only through setDomainNameList; no constructor sets it, so it stays null until
        /// that call.
        /// </summary>
        [NonSerialized]
        public System.Collections.Generic.IList<SerializationDomainInfo> ivDomainOrDomainNameList;

        /// <summary>
        /// [NonSerialized] keeps these lists out of runtime formatter serialization, so a copy made
        /// that way has them null.
        /// </summary>
        [NonSerialized]
        internal System.Collections.Generic.IList<bool> lockResult;

        public ClientGetResponseSystemEvent()
            : base()
        {
            // The parameterless base() receives no message type, so it is set here.
            messageType = SystemEventTypeCatalog.GET_RESPONSE_EVENT;
        }

        public ClientGetResponseSystemEvent(BaseMap map, ClientGetRequestSystemEvent request, string servicedGMID, Int16 messageVersion)
            : base((RequestSystemEvent)request, servicedGMID, messageVersion)
        {
            // Only the request, serviced ID and version go to the base; the data, domain and lock
            // lists start null and must be filled through the setters.
            messageType = SystemEventTypeCatalog.GET_RESPONSE_EVENT;
        }

        public ClientGetResponseSystemEvent(Int16 messageVersion,
                                String objectGridName,
                                String mapName,
                                String rgmID,
                                Boolean qs,
                                Boolean result,
                                Exception resultException,
                                int messageType,
                                IList dataList, /* List<Entry> */
                                Object graph,
                                String shadowMapName, 
                                System.Collections.Generic.IList<bool> lockResult) 
            : base(messageVersion, objectGridName, mapName,
                                          rgmID, qs, result, resultException, messageType)
        {
            // The lists are stored by reference, not copied, so later changes by the caller show
            // through in this event.
            this.dataList = dataList;
            this.lockResult = lockResult;
        }

        public System.Collections.IList getDataList()
        {
            return this.dataList;
        }

        public System.Collections.Generic.IList<SerializationDomainInfo> getDomainNameList()
        {
            return this.ivDomainOrDomainNameList;
        }

        public void setDataList(IList dataList)
        {
            this.dataList = dataList;
        }

        public void setDomainNameList(System.Collections.Generic.IList<SerializationDomainInfo> ownerList)
        {
            this.ivDomainOrDomainNameList = ownerList;
        }

        /// <summary>
        /// Gets the lock result list.
        /// </summary>
        public System.Collections.Generic.IList<bool> getLockResult()
        {
            return this.lockResult;
        }

        public void setLockResult(System.Collections.Generic.IList<bool> lockResult)
        {
            this.lockResult = lockResult;
        }


    }
}
