using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
    /**
	 * Replication Group information.
	 */
    internal class XIOReplicationGroupInfoImpl : IReplicationGroupInfo
    {
        public static readonly string PRIMARY_DESTROYED = "LIFECYCLE_FAILED_PRIMARY_DESTROYED";
        public static readonly string REPLICA_DESTROYED = "LIFECYCLE_FAILED_REPLICA_DESTROYED";

        /// <summary>
        /// If this is a local client partition map used for local transport
        /// </summary>
        public static readonly short LOCAL_TRANSPORT = 0;

        /// <summary>
        /// This is a catalog partition map for remote transport
        /// </summary>
        public static readonly short CATALOG_TRANSPORT = 1;

        /// <summary>
        /// Replication Group info can only be created in a manager or container JVM.
        /// </summary>
        private com.ibm.ws.xs.xio.protobuf.ReplicationGroupInfo.Builder rgiBuilder;

        private bool discarded;

        private IShardRouteInfo primary;

        private IList<IShardRouteInfo> replicas = new List<IShardRouteInfo>();


        private XIOServiceMessageHandler messageHandler;

        /// <summary>
        /// Whether the info is local or remote
        /// </summary>
        private short version = LOCAL_TRANSPORT;

        /**
         * Constructor
         * @param rgi The proto buffer object of replication group info.
         */
        public XIOReplicationGroupInfoImpl(com.ibm.ws.xs.xio.protobuf.ReplicationGroupInfo rgi)
        {
            // Replicas are built from the message, but the primary is not; getPrimary builds it
            // lazily from the builder on first use.
            init2(rgi);
        }

        public XIOReplicationGroupInfoImpl(com.ibm.ws.xs.xio.protobuf.ReplicationGroupInfo rgi,
            XIOServiceMessageHandler serviceMessageHandler)
        {
            // Must run before init2, which hands this handler to every replica wrapper it creates.
            messageHandler = serviceMessageHandler;
            init2(rgi);
        }

        /// <summary>
        /// Init from a protocol buffer message
        /// </summary>
        /// <param name="rgi"></param>
        private void init2(com.ibm.ws.xs.xio.protobuf.ReplicationGroupInfo rgi)
        {
            // The builder is a copy of the message, so later setters change this object's state
            // and never the message that was passed in.
            rgiBuilder = ReplicationGroupInfo.CreateBuilder(rgi);
            // Each replica wrapper is built with the current messageHandler, so the two-argument
            // constructor must set the handler before calling init2.
            if (rgi.ReplicaListList != null)
            {
                foreach (com.ibm.ws.xs.xio.protobuf.ShardRouteInfo sri in rgi.ReplicaListList)
                {
                    replicas.Add(new XIOShardRouteInfoImpl(sri, messageHandler));
                }
            }
        }

        /**
         * Constructor
         * @param domainName The domain name.
         * @param zoneName The zone name.
         * @param objectGridName The objectGrid name.
         * @param mapSetName The mapset name.
         * @param partitionName The partiton name.
         */
        public XIOReplicationGroupInfoImpl(String domainName, String zoneName, String objectGridName,
            String mapSetName, String partitionName)
        {
            // This constructor starts with no primary, no replicas and no epoch; each name passed
            // as null leaves that field unset in the message.
            rgiBuilder = com.ibm.ws.xs.xio.protobuf.ReplicationGroupInfo.CreateBuilder();
            setDomainName(domainName);
            setZoneName(zoneName);
            setObjectGridName(objectGridName);
            setMapSetName(mapSetName);
            setName(partitionName);
        }

        /// <summary>
        /// Getter
        /// Return the epoch value.
        /// It will be the time stamp when the info is modified. 
		/// </summary>
        /// <returns></returns>
        public long getEpoch()
        {
            return rgiBuilder.Epoch;
        }

        /// <summary>
        /// Set the epoch value.
        /// It is the time stamp or a work id number.
        /// </summary>
        public void setEpoch(long epoch)
        {
            rgiBuilder.SetEpoch(epoch);
        }

        /// <summary>
        /// Getter
        /// Return the domain name.
        /// A domain is an entity which identifies a group 
        /// of partitions, not across process boundaries. But
        /// process here really means a logical process. Domain
        /// can be deescribed as the universal container to 
        /// which a Replication group(or its partitions to be exact)
        /// belong.
        ///
        /// It is used as one of the fragments to form
        /// fully-qualified name of the replication group
        /// 
        /// name = domain_name + [“/” + zone_name] 
        /// + “/” + objectGrid_name + “/” +
        /// mapset_name + “/” + partition_name.
        /// @return The domain name.
        /// </summary>
        /// <returns></returns>
        public String getDomainName()
        {
            return rgiBuilder.DomainName;
        }

        /// <summary>
        /// Set the domain name.
        /// A domain is an entity which identifies a group 
        /// of partitions, not across process boundaries. But
        /// process here really means a logical process. Domain
        /// can be deescribed as the universal container to 
        /// which a Replication group(or its partitions to be exact)
        /// belong.
        ///
        /// It is used as one of the fragments to form
        /// fully-qualified name of the replication group
        /// 
        /// name = domain_name + [“/” + zone_name] 
        /// + “/” + objectGrid_name + “/” +
        /// mapset_name + “/” + partition_name.
        /// </summary>
        /// <param name="domainName"></param>
        public void setDomainName(String domainName)
        {
            // The builder rejects a null value, so null clears the field; a later get then returns
            // the message's default instead of null.
            if (domainName != null)
            {
                rgiBuilder.SetDomainName(domainName);
            }
            else
            {
                rgiBuilder.ClearDomainName();
            }
        }

        /// <summary>
        /// Returns the zone name.
        /// A zone is separated software or hardware failure domain that an 
        /// operator is trying to insulate a partition from.  A zone is 
        /// configured per process by a value chosen by the operator.
        /// </summary>
        /// <returns></returns>
        public String getZoneName()
        {
            return rgiBuilder.ZoneName;
        }

        /// <summary>
        /// Set the zone name.
        /// A zone is separated software or hardware failure domain that an 
        /// operator is trying to insulate a partition from.  A zone is 
        /// configured per process by a value chosen by the operator.
        /// </summary>
        /// <param name="zoneName"></param>
        public void setZoneName(String zoneName)
        {
            if (zoneName != null)
            {
                rgiBuilder.SetZoneName(zoneName);
            }
            else
            {
                rgiBuilder.ClearZoneName();
            }
        }

        /// <summary>
        /// Getter
        /// Return the mapset name.
        /// A MapSet is the universal group of backing maps that are replicated as a
        /// unit.  A MapSet is a map of KeyType to ValueType objects which spans one
        /// or more ReplicationGroups.  This allows Maps to interact locally across
        /// maps, which is critical in an index build during a commit or rollback. 
        /// All maps in a mapset are owned by the same object_grid and share the 
        /// same partitioning strategy.
        /// </summary>
        /// <returns></returns>
        public String getMapSetName()
        {
            return rgiBuilder.MapSetName;
        }

        /// <summary>
        /// Setter
        /// Sets the mapset name.
        /// A MapSet is the universal group of backing maps that are replicated as a
        /// unit.  A MapSet is a map of KeyType to ValueType objects which spans one
        /// or more ReplicationGroups.  This allows Maps to interact locally across
        /// maps, which is critical in an index build during a commit or rollback. 
        /// All maps in a mapset are owned by the same object_grid and share the 
        /// same partitioning strategy.
        /// </summary>
        /// <param name="mapSetName"></param>
        public void setMapSetName(String mapSetName)
        {
            if (mapSetName != null)
            {
                rgiBuilder.SetMapSetName(mapSetName);
            }
            else
            {
                rgiBuilder.ClearMapSetName();
            }
        }

        /// <summary>
        /// Gets the ObjectGrid name the replication group, and
        /// thus the destination partition_id, applies to.
        /// </summary>
        /// <returns></returns>
        public String getObjectGridName()
        {
            return rgiBuilder.ObjectGridName;
        }

        /// <summary>
        /// Sets the ObjectGrid name the replication group, and
        /// thus the destination partition_id, applies to.
        /// </summary>
        /// <param name="objectGridName"></param>
        public void setObjectGridName(String objectGridName)
        {
            if (objectGridName != null)
            {
                rgiBuilder.SetObjectGridName(objectGridName);
            }
            else
            {
                rgiBuilder.ClearObjectGridName();
            }
        }
        /**
	     * Return primary.
	     */
        public IShardRouteInfo getPrimary()
        {
            // The wrapper is built once and cached, so a later change to the builder's primary is
            // only seen through setPrimary, which also replaces this field.
            if (primary == null)
            {
                if (rgiBuilder.HasPrimary)
                {
                    primary = new XIOShardRouteInfoImpl(rgiBuilder.Primary, messageHandler);
                }
            }
            return primary;
        }

        /**
	     * Set primary.
	     */
        public void setPrimary(IShardRouteInfo new_primary)
        {
            // don't set to -1
            long stamp = XioDotNetUtils.currentTimeMillis();
            // The message copy and the cached wrapper are both replaced, so getPrimary and
            // getMessage stay in step.
            if (new_primary != null)
            {
                rgiBuilder.Primary = XSConvert.abstractToProtoShardRouteInfo(new_primary);
            }
            else
            {
                rgiBuilder.ClearPrimary();
            }

            // The epoch moves to the current time on every primary change, including clearing it
            // to null.
            rgiBuilder.SetEpoch(stamp);

            this.primary = new_primary;
        }

        /**
	     * @return replicas.
	     */
        public IList<IShardRouteInfo> getReplicas()
        {
            // Returns a copy, so callers can neither change this list nor see later changes
            // through it.
            return new List<IShardRouteInfo>(replicas);
        }

        /**
         * @param index The index of the replica to set
         * @param replica The new replica
         */
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void setReplica(int index, IShardRouteInfo replica)
        {
            // The local list and the builder list share indexes and must be changed together; an
            // index outside either list throws.
            replicas[index] = replica;
            // Unlike addReplica and removeReplica, replacing a replica leaves the epoch unchanged.
            rgiBuilder.SetReplicaList(index, XSConvert.abstractToProtoShardRouteInfo(replica));
        }
        /**
         * Get the partition name.
         */
        public String getName()
        {
            return rgiBuilder.PartitionName;
        }

        /**
         * Set the partition name.
         */
        public void setName(String name)
        {
            if (name != null)
            {
                rgiBuilder.SetPartitionName(name);
            }
            else
            {
                rgiBuilder.ClearPartitionName();
            }
        }

        public bool isNative()
        {
            return rgiBuilder.Native;
        }

        public void setNative(bool isNative)
        {
            rgiBuilder.SetNative(isNative);
        }

        /**
         * Add a replica to the replica list.
         * @param replica The replica to add.
         */
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void addReplica(IShardRouteInfo replica)
        {
            // The local list and the builder list grow together, so index i refers to the same
            // replica in both.
            replicas.Add(replica);
            rgiBuilder.AddReplicaList(XSConvert.abstractToProtoShardRouteInfo(replica));
            // Every add stamps the epoch with the current time.
            rgiBuilder.SetEpoch(XioDotNetUtils.currentTimeMillis());
        }

        /// <summary>
        /// Remove a replica from the replica list. Note that this 
        /// just removes the replica from the local set of replicas 
        /// and does not implicitly remove the replica from the 
        /// remote container.
        /// </summary>
        /// <param name="replica"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool removeReplica(IShard replica)
        {
            // Only the first matching replica is removed; any duplicates stay.
            for (int i = 0; i < replicas.Count; ++i)
            {
                if (replicas[i].getShard()._is_equivalent(replica))
                {
                    replicas.RemoveAt(i);
                    // Removes the same index from the builder list so both lists keep the same
                    // order and length.
                    rgiBuilder.ReplicaListList.RemoveAt(i);
                    rgiBuilder.SetEpoch(XioDotNetUtils.currentTimeMillis());
                    return true;
                }
            }
            return false;
        }

        /**
	     * Validate the object.
	     */
        public bool validate()
        {
            // Valid only when a primary exists and its shard holds a reference; no replica is
            // needed.
            IShardRouteInfo p = getPrimary();
            if (p != null && p.getShard().getRef() != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if it's discarded
        /// </summary>
        /// <returns></returns>
        public bool isDiscarded()
        {
            return discarded;
        }

        /// <summary>
        /// Mark discarded.
        /// </summary>
        /// <param name="flag"></param>
        public void setDiscarded(bool flag)
        {
            discarded = flag;
        }

        /// <summary>
        /// Gets the work_id associated with the replication groups 
        /// former_destination routing table entry.
        /// </summary>
        /// <returns></returns>
        public long getWorkId()
        {
            return rgiBuilder.WorkId;
        }

        public void setWorkId(long workId)
        {
            rgiBuilder.SetWorkId(workId);
        }

        /// <summary>
        /// Set the version of the info. Used to indicate if the info is local in memory updates or if it is from a 
        /// remote catalog
        /// </summary>
        /// <param name="version"></param>
        public void setVersion(short version)
        {
            // Only stored and copied by cloneInfo; LOCAL_TRANSPORT is the default.
            this.version = version;
        }

        /// <summary>
        /// The clone is built from a copy of the message, so changes to one do not reach the other.
        /// The message handler is not passed on, so replica wrappers in the clone have none.
        /// </summary>
        public IReplicationGroupInfo cloneInfo()
        {
            XIOReplicationGroupInfoImpl clone =
                new XIOReplicationGroupInfoImpl(getMessage());
            clone.discarded = this.discarded;
            clone.version = this.version;
            return clone;
        }

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append(this.GetType().Name).Append('@').Append(this.GetHashCode());
            buf.Append(' ').Append(getDomainName());
            buf.Append(' ').Append(getObjectGridName());
            buf.Append(' ').Append(getMapSetName());
            buf.Append(' ').Append(getName());
            buf.Append(" message=[");
            buf.Append(getMessage());
            buf.Append(']');
            return buf.ToString();
        }

        /// <summary>
        /// Get the protocol buffer message.
        /// protocol buff can only be sent in the manager or catalog server JVM.
        /// At other places, the info will be updated through protocol buffers.
        /// </summary>
        /// <returns></returns>
        public ReplicationGroupInfo getMessage()
        {
            // The builder is cloned before Build, so the returned message is a snapshot and this
            // object can still be changed afterwards.
            return rgiBuilder.Clone().Build();
        }
    }
}
