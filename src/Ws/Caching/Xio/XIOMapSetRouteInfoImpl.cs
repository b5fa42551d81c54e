/*
 * Holds the routing table for one map set in two forms. One is a dictionary of replication-group
 * entries keyed by partition name; the other is a protobuf MapSetRouteInfo builder with the names,
 * epoch and proto form of the same partitions. addPartition, removePartition and the copy
 * constructor change both under the write lock, keeping the builder's partition list in step with
 * the dictionary. For an unknown name, getPartition returns a placeholder kept in a bounded side
 * map rather than the route table. Readers take the read lock and then work on snapshots.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IBM.Ws.Caching.Logging;
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio {
    /**
     * This is a hashmap where the out-of-the-box LinkedHashMap is modified to override the
     * protected method removeEldestEntry so that out-of-the-box will run the logic when 
     * a new mapping is added.
     */
    class DummyRouteLinkedHashMap<TKey, TValue> : LinkedHashMap<TKey, TValue> {
        /// <summary>
        /// Upper bound on entries: RemoveEldestEntry reports true once Count exceeds it, for
        /// example at the 121st entry with the default of 120.
        /// </summary>
        public int NumOfEntriesCap { get; set; }

        public DummyRouteLinkedHashMap() {
            this.NumOfEntriesCap = 120;
        }

        protected override bool RemoveEldestEntry() {
            return this.Count > NumOfEntriesCap;
        }
    }


    class XIOMapSetRouteInfoImpl : IMapSetRouteInfo {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "XIOMapSetRouteInfoImpl");

        /// <summary>
        /// Wire form: names, epoch and a partition list kept in step with routeTable.
        /// </summary>
        MapSetRouteInfo.Builder msriBuilder;

        XIOServiceMessageHandler messageHandler;
        /// <summary>
        /// Live entries keyed by partition name; every access goes through rwLock.
        /// </summary>
        IDictionary<string, IReplicationGroupInfo> routeTable =  new Dictionary<string, IReplicationGroupInfo>();

        /// <summary>
        /// Placeholders handed out by getPartition for names missing from routeTable; they are
        /// never moved into routeTable.
        /// </summary>
        [NonSerialized]
        DummyRouteLinkedHashMap<string, IReplicationGroupInfo> dummyRoutes = new DummyRouteLinkedHashMap<string, IReplicationGroupInfo>();

        RWLock rwLock = new RWLock();

        public XIOMapSetRouteInfoImpl(XIOMapSetRouteInfoImpl orig) {
            this.msriBuilder = MapSetRouteInfo.CreateBuilder();
            this.msriBuilder.SetDomainName(orig.getDomainName());
            this.msriBuilder.SetEpoch(orig.getEpoch());
            this.msriBuilder.SetMapSetName(orig.getMapSetName());
            this.msriBuilder.SetObjectGridName(orig.getObjectGridName());
            this.msriBuilder.SetZoneName(orig.getZoneName());

            // The read lock on orig is what stops its routeTable from changing while the loop
            // below walks it.
            orig.rwLock.startReading();
            try {
                // MemberwiseClone is shallow, so copy.routeTable is the same dictionary as orig's.
                // The new instance shares the entry objects, but gets its own dictionary and,
                // through addProtoPartition, its own proto partition list. messageHandler stays
                // unset.
                XIOMapSetRouteInfoImpl copy = orig.MemberwiseClone() as XIOMapSetRouteInfoImpl;

                foreach (KeyValuePair<string, IReplicationGroupInfo> entry in copy.routeTable) {
                    this.routeTable.Add(entry);
                    addProtoPartition(entry.Value, entry.Key);
                }
            }
            finally {
                orig.rwLock.stopReading();
            }
        }

        public XIOMapSetRouteInfoImpl(MapSetRouteInfo msri, XIOServiceMessageHandler serviceMessageHandler) {
            this.messageHandler = serviceMessageHandler;
            // The builder starts with msri's partition list already in it, so only routeTable is
            // filled here. A repeated partition name in msri makes Dictionary.Add throw.
            this.msriBuilder = MapSetRouteInfo.CreateBuilder(msri);

            if (msri.PartitionsList != null) {
                foreach (ReplicationGroupInfo proto in msri.PartitionsList) {
                    XIOReplicationGroupInfoImpl impl = new XIOReplicationGroupInfoImpl(proto, this.messageHandler);
                    if (logger.IsDebugEnabled) {
                        logger.Debug("<init> xioRGI={0}, partitionName={1}", impl, proto.PartitionName);
                    }
                    this.routeTable.Add(proto.PartitionName, impl);
                }
            }
            if (logger.IsDebugEnabled) {
                logger.Debug("<init> this={0}", this);
            }
        }

        public XIOMapSetRouteInfoImpl(String domainName, String zoneName, String objectGridName, String mapSetName) {
            this.msriBuilder = MapSetRouteInfo.CreateBuilder();
            this.setDomainName(domainName);
            this.setZoneName(zoneName);
            this.setObjectGridName(objectGridName);
            this.setMapSetName(mapSetName);
            if (logger.IsDebugEnabled) {
                logger.Debug("<init2> this={0}", this);
            }
        }

        public long getEpoch() {
            return this.msriBuilder.Epoch;
        }

        public void setEpoch(long epoch) {
            this.msriBuilder.SetEpoch(epoch);
        }

        public String getMapSetName() {
            return this.msriBuilder.MapSetName;
        }

        public void setMapSetName(String name) {
            // A null name clears the builder field instead of setting it.
            if (name != null) {
                this.msriBuilder.SetMapSetName(name);
            }
            else {
                this.msriBuilder.ClearMapSetName();
            }
        }

        public String getObjectGridName() {
            return this.msriBuilder.ObjectGridName;
        }

        public void setObjectGridName(String name) {
            if (name != null) {
                this.msriBuilder.SetObjectGridName(name);
            }
            else {
                this.msriBuilder.ClearObjectGridName();
            }
        }

        private String getDomainName() {
            return this.msriBuilder.DomainName;
        }

        private void setDomainName(String name) {
            if (name != null) {
                this.msriBuilder.SetDomainName(name);
            }
            else {
                this.msriBuilder.ClearDomainName();
            }
        }

        private String getZoneName() {
            return this.msriBuilder.ZoneName;
        }

        private void setZoneName(String name) {
            if (name != null) {
                this.msriBuilder.SetZoneName(name);
            }
            else {
                this.msriBuilder.ClearZoneName();
            }
        }

        public void addPartition(IReplicationGroupInfo partition) {
            if (logger.IsDebugEnabled) {
                logger.Debug("addPartition partition: {0}", partition);
            }

            try {
                this.rwLock.startWriting();

                String partitionName = partition.getName();
                IReplicationGroupInfo existingValue = null;

                // The first entry seen for a name is always stored.
                if (!routeTable.TryGetValue(partitionName, out existingValue)) {
                    if (logger.IsDebugEnabled) {
                        logger.Debug("addPartition no existing value");
                    }

                    routeTable[partitionName] = partition;
                    addProtoPartition(partition, partitionName);
                } else {
                    long currentWorkId = partition.getWorkId();

                    // Equal or newer work ids replace the stored entry, and -1 always replaces.
                    // With an existing workId of 5, a received 7, 5 or -1 replaces it, while 4 is
                    // skipped and leaves both maps unchanged.
                    if (currentWorkId == -1 || currentWorkId >= existingValue.getWorkId()) {
                        if (logger.IsDebugEnabled) {
                            logger.Debug("addPartition replace existing value={0}", existingValue);
                        }

                        routeTable[partitionName] = partition;
                        addProtoPartition(partition, partitionName);
                    } else {
                        if (logger.IsDebugEnabled) {
                            logger.Debug("route info will be skipped in addPartition. Previous workId: " + existingValue.getWorkId() +
                                         " received workId: " + currentWorkId + " for routeInfo: " + partition);
                        }
                    }
                }
            }
            finally {
                this.rwLock.stopWriting();
            }
        }



        /// <summary>
        /// Converts the entry to proto form and overwrites the builder's partition of the same
        /// name, appending if none matches, so the list holds at most one per name. Nothing happens
        /// when the builder's list is null.
        /// </summary>
        private void addProtoPartition(IReplicationGroupInfo partition, String partitionName) {
            IList<ReplicationGroupInfo> protoPartitions = this.msriBuilder.PartitionsList;

            if (protoPartitions != null) {
                ReplicationGroupInfo protoPartition = XSConvert.abstractToProtoReplicationGroupInfo(partition);
                bool updated = false;

                for (int i = 0; i < protoPartitions.Count; i++) {
                    if (partitionName.Equals(protoPartitions[i].PartitionName)) {
                        this.msriBuilder.SetPartitions(i, protoPartition);
                        updated = true;
                        break;
                    }
                }

                if (!updated) {
                    this.msriBuilder.AddPartitions(protoPartition);
                }
            }
        }

        private void removeProtoPartition(String partitionName) {
            IList<ReplicationGroupInfo> protoPartitions = this.msriBuilder.PartitionsList;

            if (protoPartitions != null) {
                for (int i = 0; i < protoPartitions.Count; i++) {
                    if (partitionName.Equals(protoPartitions[i].PartitionName)) {
                        // Only the first match is removed, which is enough because
                        // addProtoPartition keeps one entry per name.
                        protoPartitions.RemoveAt(i);
                        return;
                    }
                }
            }
        }

        public IReplicationGroupInfo getPartition(String partitionName) {
            if (partitionName == null) {
                throw new System.NullReferenceException("The partitionName argument must not be null.");
            }

            if (logger.IsDebugEnabled) {
                logger.Debug("getPartition {0}, partitionName={1}", this, partitionName);
            }

            IReplicationGroupInfo existingValue;

            try {
                // Fast path under the read lock for names already in routeTable.
                this.rwLock.startReading();
                this.routeTable.TryGetValue(partitionName, out existingValue);
            }
            finally {
                this.rwLock.stopReading();
            }



            if (existingValue == null) {
                try {
                    this.rwLock.startWriting();
                    // Checked again under the write lock, because another thread may have added
                    // the name to either map between the two locks. Without this, two placeholders
                    // could be made for one name.
                    if (!routeTable.TryGetValue(partitionName, out existingValue) &&
                        !this.dummyRoutes.TryGetValue(partitionName, out existingValue)) {
                        // The main route table does not have the partition name, so let's keep track of this route name
                        // in the dummy routes table
                        existingValue = new XIOReplicationGroupInfoImpl(this.getDomainName(), this.getZoneName(),
                            this.getObjectGridName(), this.getMapSetName(), partitionName);

                        // The same placeholder is returned on later calls for this name until the
                        // cap evicts it; after that a fresh one is built.
                        this.dummyRoutes.Add(partitionName, existingValue);
                    }
                }
                finally {
                    this.rwLock.stopWriting();
                }
            }

            if (logger.IsDebugEnabled) {
                logger.Debug("getPartition result={0}", existingValue);
            }

            return existingValue;
        }



        public IList<IReplicationGroupInfo> getPartitions() {
            try {
                this.rwLock.startReading();
                // Returns a copy, so callers can iterate it while other threads add or remove
                // entries.
                return new List<IReplicationGroupInfo>(routeTable.Values);
            }
            finally {
                this.rwLock.stopReading();
            }
        }





        public void removePartition(String partitionName) {
            try {
                this.rwLock.startWriting();
                // Removing an unknown name is a no-op in both the dictionary and the builder.
                routeTable.Remove(partitionName);
                removeProtoPartition(partitionName);
            }
            finally {
                this.rwLock.stopWriting();
            }
        }

        public bool validate() {
            int count;
            XIOReplicationGroupInfoImpl[] targetArray;

            try {
                this.rwLock.startReading();

                count = routeTable.Count;

                // An empty table counts as invalid.
                if (count == 0) {
                    return false;
                }

                // Every routeTable value must be an XIOReplicationGroupInfoImpl; a value of any
                // other type makes this copy throw.
                targetArray = new XIOReplicationGroupInfoImpl[count];
                routeTable.Values.CopyTo(targetArray, 0);
            }
            finally {
                this.rwLock.stopReading();
            }

            // Entries are checked on the snapshot outside the lock, so slow checks do not block
            // writers. Any failing entry makes the whole set invalid.
            for (int i = 0; i < count; i++) {
                if (!targetArray[i].validate()) {
                    return false;
                }
            }

            return true;
        }


        public void resetPartitions() {
            try {
                this.rwLock.startWriting();

                int count = routeTable.Count;
                IReplicationGroupInfo[] targetArray = new IReplicationGroupInfo[count];
                routeTable.Values.CopyTo(targetArray, 0);

                for (int i = 0; i < count; i++) {
                    // Only entries in routeTable are reset; placeholders in dummyRoutes keep their
                    // version.
                    targetArray[i].setVersion(XIOReplicationGroupInfoImpl.LOCAL_TRANSPORT);
                }
            }
            finally {
                this.rwLock.stopWriting();
            }
        }



        public override String ToString() {
            StringBuilder buf = new StringBuilder();

            // Produces for example XIOMapSetRouteInfoImpl@123[4:dom:grid:ms:2] for epoch 4 and two
            // partitions; placeholders are not counted.
            buf.Append(this.GetType().Name).Append('@').Append(this.GetHashCode());
            buf.Append('[');
            buf.Append(getEpoch());
            buf.Append(':').Append(this.msriBuilder.DomainName);
            buf.Append(':').Append(this.msriBuilder.ObjectGridName);
            buf.Append(':').Append(this.msriBuilder.MapSetName);
            buf.Append(':').Append(this.routeTable.Count);
            buf.Append(']');

            return buf.ToString();
        }

        public XIOMapSetRouteInfoImpl clone() {
            // Goes through the copy constructor, so the clone gets its own dictionary and builder
            // while sharing the entry objects.
            return new XIOMapSetRouteInfoImpl(this);
        }
    }
}
