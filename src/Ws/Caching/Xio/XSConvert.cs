/*
 * Converts between the protobuf messages exchanged over XIO and the client's bind, routing and
 * configuration objects, in both directions. The outbound methods fill protobuf builders, reusing
 * a stored message when the object already wraps one. The inbound methods either wrap a message in
 * an implementation class or copy its fields into new configuration objects. Deployment conversion
 * runs top-down: grid configuration first, then each map set with its backing maps, plugins and
 * shard mappings. Unsupported bind types and shard classes are rejected with GridException. No
 * state is kept apart from the logger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;
using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;
using IBM.VeltaNor.Caching;

using Modify = IBM.Ws.Caching.Logging.Modify;
using ClientInfo = IBM.Ws.Caching.Client.ClientInfo;
namespace IBM.Ws.Caching.Xio
{
    /// <summary> 
    /// Utility class for Xio Intra-grid packets communication. 
    /// Defines methods for converting protobuff objects into 
    /// framework objects.
    /// </summary>
    internal class XSConvert
    {
        private static readonly ClientLogger logger = ClientLogger
                 .GetClientLogger("Client.Xio", "XSConvert");

        /// <summary>
        /// Sets the common fields (version and generate-name flag) first, then lets the concrete
        /// subtype choose the bind type and its extra fields. Any BindInfo that is neither the
        /// container nor the server kind is logged as a first failure and rejected with
        /// GridException.
        /// </summary>
        public static BindInfoMessage abstractToProtoBindInfo(BindInfo bindInfo) 
        {
            BindInfoMessage.Builder bindInfoMessage = BindInfoMessage.CreateBuilder();

            VersionInfo.Builder versionInfo = VersionInfo.CreateBuilder();
            versionInfo.SetVersion(bindInfo.getVersion());
            bindInfoMessage.SetVersionInfo(versionInfo.Build());

            bindInfoMessage.SetGenerateName(bindInfo.isGenerateName());

            if (bindInfo is XIOContainerBindInfo)
            {
                XIOContainerBindInfo xioBindInfo = (XIOContainerBindInfo)bindInfo;
                bindInfoMessage.SetXioRefIor(xioBindInfo.getXIORefIOR());
                bindInfoMessage.SetBindType(BindInfoType.CONTAINER_BIND);
                bindInfoMessage.SetZoneName(xioBindInfo.getZoneName());
                bindInfoMessage.SetContainingServerName(xioBindInfo.getContainingServerName());
            }
            else if (bindInfo is XIOServerBindInfo)
            {
                XIOServerBindInfo xioBindInfo = (XIOServerBindInfo)bindInfo;
                bindInfoMessage.SetXioRefIor(xioBindInfo.getXIORefIOR());
                bindInfoMessage.SetBindType(BindInfoType.SERVER_BIND);
                bindInfoMessage.SetJmxServiceUrl(xioBindInfo.getJMXServiceURL());
                bindInfoMessage.SetHostName(xioBindInfo.getHost());
            }
            else
            {
                string bindInfoClassName = bindInfo.GetType().Name;
                GridException exc = new GridException("BindInfo is not of expected type.  BindInfo className: "
                                                      + bindInfoClassName);
                logger.FirstFail("abstractToProtoBindInfo: Invalid type of BindInfo. BindInfo className: "
                                 + bindInfoClassName + "; bindinfo: " + bindInfo
                                 + "");
                throw exc;
            }

            return bindInfoMessage.Build();
        }

        /// <summary>
        /// EMPTY_BIND yields null, and SERVER_BIND and GENERIC_BIND build their matching objects.
        /// Every other value, including CONTAINER_BIND, is logged and thrown as GridException.
        /// </summary>
        public static BindInfo protoToAbstractBindInfo(BindInfoMessage bindInfoMessage)
        {
            BindInfoType bindType = bindInfoMessage.BindType;
            BindInfo toRet;
            if (bindType == BindInfoType.EMPTY_BIND)
            {
                toRet = null;
            }
            else if (bindType == BindInfoType.SERVER_BIND)
            {
                toRet = new XIOServerBindInfo(bindInfoMessage.HostName,
                                              bindInfoMessage.JmxServiceUrl, bindInfoMessage.XioRefIor,
                                              bindInfoMessage.GenerateName);
            } //CONTAINER_BIND unsupported for client
            else if (bindType == BindInfoType.GENERIC_BIND)
            {
                toRet = new XIOBindInfo(bindInfoMessage.GenerateName, 55, bindInfoMessage.XioRefIor);
            }
            else
            {
                GridException exc = new GridException("Unexpected BindInfoType value: " + bindType);
                logger.FirstFail("protoToAbstractBindInfo: Invalid BindInfoType value: " + bindType
                                 + "; bindInfoMessage " + bindInfoMessage + "");
                throw exc;
            }
            return toRet;
        }


        /// <summary>
        /// Converts each element through the single-item overload, keeping array order. A null
        /// element becomes a null entry in the result.
        /// </summary>
        public static IList<ReplicationGroupInfo> abstractToProtoReplicationGroupInfo(IReplicationGroupInfo[] partitionRouteInfos)
        {
            IList<ReplicationGroupInfo> toRet = new List<ReplicationGroupInfo>();
            foreach (IReplicationGroupInfo replicationGroupInfo in partitionRouteInfos)
            {
                toRet.Add(abstractToProtoReplicationGroupInfo(replicationGroupInfo));
            }
            return toRet;

        }
        /// <summary>
        /// Partitions are appended in the source order.
        /// </summary>
        public static MapSetRouteInfo abstractToProtoMapSetRouteInfo(IMapSetRouteInfo msri)
        {
            MapSetRouteInfo.Builder builder = MapSetRouteInfo.CreateBuilder();
            builder.SetEpoch(msri.getEpoch());
            builder.SetMapSetName(msri.getMapSetName());
            builder.SetObjectGridName(msri.getObjectGridName());
            IList<IReplicationGroupInfo> partitions = msri.getPartitions();
            // A null partition list produces a message with no partitions instead of failing.
            if (partitions != null)
            {
                for (int i = 0; i < partitions.Count; i++)
                {
                    builder.AddPartitions(abstractToProtoReplicationGroupInfo(
                        partitions[i]));
                }
            }
            return builder.Build();
        }

        public static ReplicationGroupInfo abstractToProtoReplicationGroupInfo(IReplicationGroupInfo rgi)
        {
            if (rgi == null)
            {
                return null;
            }
            // An object that already wraps a message returns that message directly and skips the
            // field-by-field rebuild below.
            if (rgi is XIOReplicationGroupInfoImpl)
            {
                return ((XIOReplicationGroupInfoImpl)rgi).getMessage();
            }

            ReplicationGroupInfo.Builder builder = ReplicationGroupInfo.CreateBuilder();
            builder.SetDomainName(rgi.getDomainName());
            builder.SetEpoch(rgi.getEpoch());
            builder.SetMapSetName(rgi.getMapSetName());
            builder.SetPartitionName(rgi.getName());
            builder.SetNative(rgi.isNative());
            builder.SetObjectGridName(rgi.getObjectGridName());
            builder.SetPrimary(abstractToProtoShardRouteInfo(rgi.getPrimary()));
            builder.SetZoneName(rgi.getZoneName());
            IList<IShardRouteInfo> replicas = rgi.getReplicas();
            // Null replicas leave the replica list empty.
            if (replicas != null)
            {
                for (int i = 0; i < replicas.Count; i++)
                {
                    // Replicas are likewise appended, keeping the source order.
                    builder.AddReplicaList(
                        abstractToProtoShardRouteInfo(replicas[i]));
                }
            }

            return builder.Build();
        }
        public static ShardRouteInfo abstractToProtoShardRouteInfo(IShardRouteInfo iSRI)
        {
            if (iSRI == null)
            {
                return null;
            }
            ShardRouteInfo.Builder builder = ShardRouteInfo.CreateBuilder();
            IShard shard = iSRI.getShard();
            // Only XIO remote shards carry an XIORef that can be put in the message; any other
            // shard kind throws GridException.
            if (shard is XIORemoteShardImpl)
            {
                builder.SetShard(((XIORemoteShardImpl)shard).getXIORef());
            }
            else
            {
                throw new GridException(
                    "abstractToProtoShardRouteInfo received a non-XIOShardImpl"
                    + iSRI);
            }
            builder.SetRepresentation(iSRI.getRepresentation());
            IRoutingTags irt = iSRI.getRoutingTags();
            // Tags are optional in the message and stay unset when the source has none.
            if (irt != null)
            {
                builder.SetTags(abstractToProtoRoutingTags(irt));
            }
            return builder.Build();
        }

        public static RoutingTags abstractToProtoRoutingTags(IRoutingTags irt)
        {
            // Values pass through XIORoutingTagsWrapper, which supplies the protobuf builder.
            // Placement scope and strategy are sent as their int values.
            XIORoutingTagsWrapper routingTag = new XIORoutingTagsWrapper(
                irt.getZoneName(), irt.getIPAddress(), irt
                    .getTags(), irt.getLoad(), irt.getDomainName(), irt
                    .getContainerName(), (int)irt.getPlacementScope(),
                (int)irt.getPlacementStrategy(), irt.getVersion());
            // The heartbeat interval is not a constructor argument, so it must be set before the
            // builder is built.
            routingTag.setHeartbeatInterval(irt.getHeartbeatInterval());
            return routingTag.getProtoTagsBuilder().Build();
        }
        /// <summary>
        /// The inbound routing tag and replication group conversions wrap the message instead of
        /// copying its fields.
        /// </summary>
        public static IRoutingTags protoToAbstractRoutingTags(RoutingTags routingTags)
        {
            return new XIORoutingTagsWrapper(routingTags);
        }
        public static IReplicationGroupInfo protoToAbstractReplicationGroupInfo(ReplicationGroupInfo replicationGroupInfo)
        {
            return new XIOReplicationGroupInfoImpl(replicationGroupInfo);
        }

        public static com.ibm.ws.xs.xio.protobuf.ClientInfo clientInfoToProto(
            ClientInfo ogCI)
        {
            com.ibm.ws.xs.xio.protobuf.ClientInfo.Builder builder = com.ibm.ws.xs.xio.protobuf.ClientInfo.CreateBuilder();
            builder.SetXsVersion(ogCI.getXsVersion());
            builder.SetIncludeNonFeatureConfigurations(ogCI
                .isIncludeNonFeatureConfigurations());
            // A null feature set adds no enabled features.
            HashSet<string> enabledFeatures = ogCI.getEnabledFeatures();
            if (enabledFeatures != null)
            {
                builder.AddRangeEnabledFeature(enabledFeatures);
            }
            return builder.Build();
        }

        public static ObjectGridDeployment protoToObjectGridDeployment(com.ibm.ws.xs.xio.protobuf.ObjectGridDeployment protoOGD)
        {
            // A missing deployment message maps to null.
            if (protoOGD == null)
            {
                return null;
            }
            // The configuration is converted and attached first, then each map set is added to the
            // same deployment object.
            ObjectGridConfiguration ogc = protoToObjectGridConfiguration(protoOGD.ObjectGridConfiguration);
            ObjectGridDeploymentImpl ogd = new ObjectGridDeploymentImpl();
            ogd.setObjectGridConfiguration(ogc);

            protoToMapSetsList(ogd, protoOGD.MapSetList);

            return ogd;
        }

        private static void protoToMapSetsList(ObjectGridDeployment ogd, IList<com.ibm.ws.xs.xio.protobuf.MapSet> mapSetList)
        {
            if (mapSetList != null)
            {
                foreach (com.ibm.ws.xs.xio.protobuf.MapSet protoMS in mapSetList)
                {
                    ogd.addMapSet(protoToMapSet(protoMS));
                }
            }

        }

        private static IMapSet protoToMapSet(com.ibm.ws.xs.xio.protobuf.MapSet protoMS)
        {
            // Copies scalar fields one by one; the placement-related values are narrowed to byte
            // for the setters.
            MapSetImpl ogMS = new MapSetImpl();
            ogMS.setAutoReplaceLostShards(protoMS.AutoReplaceLostShards);
            ogMS.setDevelopmentMode(protoMS.DevelopmentMode);
            ogMS.setMaxAsyncReplicas(protoMS.MaxAsyncReplicas);
            ogMS.setMaxSyncReplicas(protoMS.MaxSyncReplicas);
            ogMS.setMinSyncReplicas(protoMS.MinSyncReplicas);
            ogMS.setName(protoMS.Name);
            ogMS.setNumberOfPartitions(protoMS.NumberOfPartitions);
            ogMS.setNumInitialContainers(protoMS.NumInitialContainers);
            ogMS.setPlacementStrategy((byte)protoMS.PlacementStrategy);
            ogMS.setReplicaReadEnabled(protoMS.ReplicaReadEnabled);
            ogMS.setPlacementScope((byte)protoMS.PlacementScope);
            ogMS.setPlacementScopeTopology((byte)protoMS.PlacementScopeTopology);

            // Config metadata is copied only when the message has it; otherwise it is not set
            // here.
            if (protoMS.HasConfigMetadata)
            {
                ogMS.setConfigMetadata(protoToConfigMetadata(protoMS.ConfigMetadata), false);
            }
            // Backing maps of a map set are added without filtering, unlike the grid
            // configuration's list, which drops names matching the write-behind prefixes.
            protoToBackingMapConfigList(ogMS, protoMS.BackingMapConfigurationList);
            protoToShardMappingList(ogMS, protoMS.ShardMappingsList);
            return ogMS;
        }

        private static ConfigMetadata protoToConfigMetadata(com.ibm.ws.xs.xio.protobuf.ConfigMetadata protoCMD)
        {
            ConfigMetadata ogCMD = new ConfigMetadata();
            ogCMD.setMinVersion(protoCMD.MinVersion);

            // Required features are added in message order.
            foreach (string s in protoCMD.RequiredFeatureList)
            {
                ogCMD.addRequiredFeature(s);
            }
            return ogCMD;
        }

        private static void protoToBackingMapConfigList(IMapSet ogMS, IList<com.ibm.ws.xs.xio.protobuf.BackingMapConfiguration> protoBMCs)
        {

            if (protoBMCs != null)
            {
                foreach (com.ibm.ws.xs.xio.protobuf.BackingMapConfiguration protoBMC in protoBMCs)
                {
                    IBackingMapConfiguration ogBMC = protoToBackingMapConfig(protoBMC);
                    ogMS.addMap(ogBMC);

                }
            }

        }

        private static IList<IBackingMapConfiguration> protoToBackingMapConfigListNoAuto(IList<com.ibm.ws.xs.xio.protobuf.BackingMapConfiguration> protoBMCs)
        {
            IList<IBackingMapConfiguration> backingMapConfigList = new List<IBackingMapConfiguration>();

            if (protoBMCs != null)
            {
                foreach (com.ibm.ws.xs.xio.protobuf.BackingMapConfiguration protoBMC in protoBMCs)
                {
                    IBackingMapConfiguration ogBMC = protoToBackingMapConfig(protoBMC);

                    // A map whose name starts with one of the prefixes checked in okayMapToAdd is
                    // left out of the list.
                    if (okayMapToAdd(ogBMC))
                    {
                        backingMapConfigList.Add(ogBMC);
                    }

                }
            }
            return backingMapConfigList;
        }

        /// <summary>
        /// Returns false as soon as the name starts with any of the three prefixes and true when
        /// none match. String.StartsWith with a string argument compares using the current culture.
        /// </summary>
        private static bool okayMapToAdd(IBackingMapConfiguration ogBMC)
        {
            string[] automaticMapPrefixes = {  Constants.WRITE_BEHIND_QUEUE_MAP_PREFIX1,
                                     Constants.WRITE_BEHIND_QUEUE_MAP_PREFIX2,
                                     WriteBehindLoaderConstants.WRITE_BEHIND_FAILED_UPDATES_MAP_PREFIX
                                  };

            string mapName = ogBMC.getName();

            foreach (string automaticMapPrefix in automaticMapPrefixes)
            {
                if ((mapName).StartsWith(automaticMapPrefix))
                {
                    return false;
                }
            }

            return true;
        }

        private static IBackingMapConfiguration protoToBackingMapConfig(com.ibm.ws.xs.xio.protobuf.BackingMapConfiguration protoBMC)
        {
            // The optional name, value interface class name, write-behind setting and config
            // metadata each become null when their Has flag is false.
            string name = null;
            if (protoBMC.HasName)
            {
                name = protoBMC.Name;
            }
            BackingMapConfigurationImpl ogBMC = new BackingMapConfigurationImpl(name, protoBMC.InternalMap);
            ogBMC.setTimeToLive(protoBMC.TimeToLive);
            ogBMC.setTtlEvictorType(TTLType.valueOf((byte)protoBMC.TtlEvictorType));
            ogBMC.setPlugins(protoToPluginList(protoBMC.PluginList));
            string valueInterfaceClassName = protoBMC.HasValueInterfaceClassName ? protoBMC.ValueInterfaceClassName : null;
            // Copy mode is set together with the value interface class name, which may be null.
            ogBMC.setCopyMode(protoBMC.CopyMode, valueInterfaceClassName);

            ogBMC.setLockStrategy(protoBMC.LockStrategy);
            ogBMC.setLockTimeout(protoBMC.LockTimeout);
            ogBMC.setReadOnly(protoBMC.ReadOnly);
            ogBMC.setNullValuesSupported(protoBMC.NullValueSupported);

            string writeBehind = protoBMC.HasWriteBehind ? protoBMC.WriteBehind : null;
            ogBMC.setWriteBehind(writeBehind);
            ogBMC.setTemplate(protoBMC.Template);
            ConfigMetadata configMetadata = protoBMC.HasConfigMetadata ? protoToConfigMetadata(protoBMC.ConfigMetadata) : null;
            ogBMC.setConfigMetadata(configMetadata, false);
            // Custom properties are set only when the message carries at least one entry.
            if ( protoBMC.CustomPropertiesCount > 0 )
            {
                ogBMC.setCustomProperties( protoToCustomProperties(protoBMC.CustomPropertiesList ) );
            }
            return ogBMC;
        }

        private static IList<Plugin> protoToPluginList(IList<com.ibm.ws.xs.xio.protobuf.Plugin> protoPIs)
        {
            // Always returns a list, which is empty when the input is null.
            IList<Plugin> ogPIs = new List<Plugin>();

            if (protoPIs != null)
            {
                foreach (com.ibm.ws.xs.xio.protobuf.Plugin protoPIMsg in protoPIs)
                {
                    Plugin ogPI = new PluginImpl();
                    ogPI.setClassName(protoPIMsg.ClassName);
                    ogPI.setOSGiService(protoPIMsg.OsgiService);
                    ogPI.setPluginType(PluginTypeImpl.valueOf((System.Byte)protoPIMsg.PluginType));
                    ogPIs.Add(ogPI);
                }
            }

            return ogPIs;
        }

        private static void protoToShardMappingList(IMapSet ogMS, IList<com.ibm.ws.xs.xio.protobuf.ShardMapping> protoSMs)
        {
            if (protoSMs != null)
            {
                foreach (com.ibm.ws.xs.xio.protobuf.ShardMapping protoSM in protoSMs)
                {
                    ShardType st = ShardType.valueOf((System.Byte)protoSM.ShardType);
                    com.ibm.ws.xs.xio.protobuf.ZoneRule protoZR = protoSM.HasZoneRule ? protoSM.ZoneRule : null;

                    // A shard mapping is added only when the message carries a zone rule; an entry
                    // without one adds nothing to the map set.
                    if (protoZR != null)
                    {
                        ZoneRuleImpl zrule = new ZoneRuleImpl(protoZR.Name);
                        // Exclusive placement is set only when present, so an absent flag leaves
                        // the ZoneRuleImpl default.
                        if (protoZR.HasExclusivePlacement)
                        {
                            zrule.setExclusivePlacement(protoZR.ExclusivePlacement);
                        }

                        if (protoZR.ZonesList != null)
                        {
                            foreach (string s in protoZR.ZonesList)
                            {
                                zrule.addZone(s);
                            }
                        }

                        {
                            IShardMapping ogSM = new ShardMappingImpl(st, zrule);
                            ogMS.addShardMapping(ogSM);
                        }
                    }

                }
            }
        }

        private static IObjectGridConfiguration protoToObjectGridConfiguration(com.ibm.ws.xs.xio.protobuf.ObjectGridConfiguration protoOGC)
        {
            // The factory result is later cast to ObjectGridConfigurationImpl to set metadata, so
            // a factory returning another implementation would make that cast throw
            // InvalidCastException.
            IObjectGridConfiguration ogc = ObjectGridConfigFactory.createObjectGridConfiguration(
                protoOGC.Name);
            ogc.setTxIsolation(protoOGC.TxIsolationLevel);
            ogc.setTxTimeout(protoOGC.TxTimeout);
            // This list goes through the filtering variant, so maps whose names match the
            // write-behind prefixes are dropped.
            IList<IBackingMapConfiguration> backingMapConfigList = protoToBackingMapConfigListNoAuto(protoOGC.BackingMapConfigurationList);

            ogc.setBackingMapConfigurations((IList)backingMapConfigList);

            ObjectGridConfigurationImpl ogcImpl = (ObjectGridConfigurationImpl)ogc;
            // Unlike map sets and backing maps, metadata here is converted without checking a Has
            // flag.
            ogcImpl.setConfigMetadata(
                protoToConfigMetadata(protoOGC.ConfigMetadata), false);
            ogc.setSecurityEnabled(protoOGC.SecurityEnabled);
            ogc.setPermissionCheckPeriod(protoOGC.PermissionCheckPeriod);
            ogc.setAuthorizationMechanism(protoOGC.AuthorizationMechanism);
            if (protoOGC.EntityConfigMapCount > 0)
            {
                ogc.setEntityConfigMap(new Dictionary<object, object>());
            }
            // Access-by-creator mode is set only when present; otherwise it stays as the factory
            // created it.
            if (protoOGC.HasAccessByCreatorOnly)
            {
                ogc.setAccessByCreatorOnlyMode(protoOGC.AccessByCreatorOnly);
            }
            if ( protoOGC.CustomPropertiesCount > 0 )
            {
                ogc.setCustomProperties( protoToCustomProperties( protoOGC.CustomPropertiesList ) );
            }
            return ogc;
        }

        public static ClientInfo protoToClientInfo(
            com.ibm.ws.xs.xio.protobuf.ClientInfo protoCI)
        {
            if (protoCI == null)
            {
                return null;
            }
            // XsVersion is narrowed to byte. In the default unchecked context, larger values wrap,
            // so 257 becomes 1.
            ClientInfo ogci = new ClientInfo(
                (System.Byte)protoCI.XsVersion);
            if (protoCI.EnabledFeatureList != null)
            {
                foreach (string s in protoCI.EnabledFeatureList)
                {
                    ogci.addEnabledFeature(s);
                }
            }
            ogci
                .setIncludeNonFeatureConfigurations(protoCI
                    .IncludeNonFeatureConfigurations);
            return ogci;
        }

        private static IDictionary<string, string> protoToCustomProperties( IList<CustomProperty> protoCPList )
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so duplicate property
            // keys in the message make the conversion fail.
            IDictionary<string, string> props = new Dictionary<string, string>();
            foreach (CustomProperty customProp in protoCPList)
            {
                props.Add( customProp.Key, customProp.Value );
            }
            return props;
        }
        
        public static ObjectGridOrbContextData
            protoToObjectGridOrbContextData(
                RequestResponseContext contextData,
                XIORemoteShardImpl shard)
        {
            IBM.Ws.Caching.Utils.UUID uuid = null;
            // The UUID is optional. It is rebuilt from raw bytes when present, and its absence is
            // only traced.
            if (contextData.HasUuid)
            {
                uuid = new IBM.Ws.Caching.Utils.UUID(contextData.Uuid.ToByteArray());
            }
            else 
            {
                if ( logger.IsTraceEnabled )
                    logger.Trace(" Client UUID not received in RequestResponseContext message");
            }

            IReplicationGroupInfo newRoutingTable = null;
            if (contextData.HasReplicationGroupInfo)
            {
                newRoutingTable = protoToAbstractReplicationGroupInfo(contextData
                    .ReplicationGroupInfo);
            }
            IList<ReplicationGroupInfo> iterList = contextData
                .ReplicationGroupInfosList;
            // The list is presized to the incoming count and keeps message order.
            IList<IReplicationGroupInfo> replicationGroupInfos = new List<IReplicationGroupInfo>(iterList.Count);
            foreach (ReplicationGroupInfo replicationGroupInfo in iterList)
            {
                replicationGroupInfos.Add(protoToAbstractReplicationGroupInfo(replicationGroupInfo));
            }
            IRoutingTags routingTags = null;
            if (contextData.HasRoutingTags)
            {
                routingTags = protoToAbstractRoutingTags(contextData
                    .RoutingTags);
            }
            // Optional parts missing from the message are passed to the constructor as null.
            ObjectGridOrbContextData ogcd = new ObjectGridOrbContextData(
                contextData.Epoch, (System.Byte)contextData.Version, newRoutingTable,
                uuid, routingTags, replicationGroupInfos, contextData
                    .SelectedTarget, shard, contextData.IsReadOnly);

            return ogcd;
        }

        public static RequestResponseContext.Builder
            objectGridOrbContextDataToProto(
                ObjectGridOrbContextData ogcd)
        {
            // The builder is returned unbuilt, so Build must still be called on it to obtain a
            // message.
            RequestResponseContext.Builder builder = RequestResponseContext
                .CreateBuilder();
            builder.SetIsReadOnly(ogcd.isReadOnly());
            builder.SetSelectedTarget(ogcd.getSelectedTarget());
            builder.SetEpoch(ogcd.getEpoch());
            IReplicationGroupInfo newRoutingTable = ogcd.getNewRoutingTable();
            if (newRoutingTable != null)
            {
                builder
                    .SetReplicationGroupInfo(abstractToProtoReplicationGroupInfo(newRoutingTable));
            }
            IList<IReplicationGroupInfo> replicationGroupInfos = ogcd
                .getRoutingUpdateList();
            // A null routing update list adds no replication group entries.
            if (replicationGroupInfos != null)
            {
                IList<ReplicationGroupInfo> repGroupInfos = new List<ReplicationGroupInfo>();
                foreach (IReplicationGroupInfo replicationGroupInfo in replicationGroupInfos)
                {
                    repGroupInfos
                        .Add(abstractToProtoReplicationGroupInfo(replicationGroupInfo));
                }
                builder.AddRangeReplicationGroupInfos(repGroupInfos);
            }
            // Routing tags are converted without a null check, unlike the routing table and UUID.
            builder.SetRoutingTags(abstractToProtoRoutingTags(ogcd
                .getRoutingTags()));
            builder.SetVersion(ogcd.getVersion());
            IBM.Ws.Caching.Utils.UUID uuid = ogcd.getClientUUID();
            if (uuid != null)
            {
                // The UUID's bytes are copied into an immutable ByteString.
                builder.SetUuid(ByteString.CopyFrom(uuid.toByteArray()));
            }
            return builder;
        }
    }
}
