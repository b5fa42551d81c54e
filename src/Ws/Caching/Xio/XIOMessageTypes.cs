/*
 * Gives every supported protocol buffer message type a fixed integer ID and records, for each
 * type, every chain of message-typed fields that leads from its root down to an XIORef field. The
 * static constructor walks the list built by initStandardMessageArray in order, so each message's
 * position in that list becomes its ID. Each message's descriptor is scanned recursively and the
 * paths found are frozen into a MessageMetadata. After that, callers can look up an ID from a CLR
 * type, a default message instance from an ID, or the XIORef field paths for an ID.
 */
using System;
using System.Collections.Generic;
using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Descriptors;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// All state is static and is filled once by the static constructor, so every lookup method
    /// below sees the same fixed tables without needing any setup call.
    /// </summary>
    class XIOMessageTypes
    {
        /// <summary>
        /// This is the full name of messages with xios
        /// </summary>
        private static readonly String xioRefQualifiedName = XIORef.Descriptor.FullName;
        /// <summary>
        /// This is the logger for this class
        /// </summary>
        private readonly static ClientLogger logger = ClientLogger.GetClientLogger("Client.Transport", "XIOMessageTypes");
        /// <summary>
        /// This array contains all the message standard messages types and provides a
        /// mapping between an int and a Class.  Once this mapping is
        /// established, this class will be able to provide the XIO path to any part 
        /// of the message class <br/>
        /// 
        /// The order of the messages in the list is very important and must not be changed
        /// in order for the system to work correctly.  A particular message type can only be maped 
        /// to the int by adding it at the end.  This perserves the static mapping already handed 
        /// out to the client <br/>
        /// 
        /// IF a proto buffer message containing a XIORef is added:<br/>
        /// 1) Add the new message as the end of this array in a non-conditional way<br/>
        /// 2) Added the .class to the end of the array (The client must map one to one) <br/>
        /// </summary>
        public static MessageMetadata[] messageMetadataArray;

        /// <summary>
        /// Reverse index of messageMetadataArray, from a message's CLR type to its ID. It is
        /// declared with an initializer so it exists before the static constructor body runs and
        /// fills it.
        /// </summary>
        private static Dictionary <Type, int> classToMessageIDMap = new Dictionary<Type, int>();
        // Static Constructor
        static XIOMessageTypes()
        {
            // Static field initializers run before this body, so the logger, xioRefQualifiedName
            // and the empty dictionary are already usable here.
            IMessage[] messageArray = initStandardMessageArray();
            messageMetadataArray = new MessageMetadata[messageArray.Length];
            // The counter i moves in step with m, so each ID equals the message's position in the
            // list. For example, BootStrapRequest gets 0, BootStrapResponse gets 1 and
            // XIORefLookupRequest gets 2.
            int i = 0;
            for (int m = 0; m < messageArray.Length; m++)
            {
                // Builds the metadata before the XIORef scan so the scan can append paths to it.
                // lookForXIORefs also finalizes the paths with convert.
                MessageMetadata mm = new MessageMetadata(i, messageArray[m]);
                // Runs the descriptor scan for this message type; when it returns, mm holds its
                // frozen XIORef paths, or null paths if the type has none.
                lookForXIORefs(messageArray[m], mm);

                try
                {
                    // Uses the runtime type of the default instance as the key, which is the same
                    // type getIdForMessageType receives for a message of that kind.
                    classToMessageIDMap[messageArray[m].GetType()] = i;

                    if (logger.IsTraceEnabled)
                    {
                        logger.Trace("<sinit> xio messageType({0})={1} messageMetaData={2}", i, messageArray[m].GetType(), mm);
                    }
                }
                catch (Exception e)
                {
                    // Any exception while recording the mapping or tracing stops type
                    // initialization, so no lookup on this class can succeed afterwards.
                    throw new DuplicateNameException("Duplicate message types. Check messageArray for duplicate.", e);
                }

                // The metadata is stored at the same index as the ID, which lets
                // getMessageTypeForID and getXIORefPositions index the array directly with an ID.
                messageMetadataArray[i] = mm; // Map this class to the int value
                i++;                   // Move to next integer value for the next class
            }
        }

        /// <summary>
        /// Reserves the standard message types
        /// </summary>
        private static IMessage[] initStandardMessageArray()
        {
            // Only the default instances are needed here, because their descriptors and runtime
            // types are all the static constructor reads. Each entry's position is its wire ID, so
            // new entries belong only at the end.
            IMessage[] messageArray = new IMessage[] {
            BootStrapRequest.DefaultInstance, 
            BootStrapResponse.DefaultInstance, 
            XIORefLookupRequest.DefaultInstance, 
            XIORefLookupResponse.DefaultInstance, 
            Request1.DefaultInstance, 
            Response1.DefaultInstance, 
            EndpointLookupRequest.DefaultInstance, 
            EndpointLookupResponse.DefaultInstance, 
            ExceptionMessage.DefaultInstance, 
            EmptyMessage.DefaultInstance, 
            ForceJavaCore.DefaultInstance, 
            SubscriptionRequest.DefaultInstance, 
            SubscriptionCancel.DefaultInstance, 
            SubscriptionCancelAcknowledgement.DefaultInstance, 
            SubscriptionAcknowledgement.DefaultInstance, 
            TopicMessage.DefaultInstance, 
            MapSetIdentity.DefaultInstance, 
            MapSetRouteInfo.DefaultInstance, 
            ReplicationGroupInfo.DefaultInstance, 
            ShardRouteInfo.DefaultInstance, 
            RoutingTags.DefaultInstance, 
            CurrentVersion.DefaultInstance, 
            BindRequest.DefaultInstance, 
            BindResponse.DefaultInstance, 
            ResolveRequest.DefaultInstance, 
            ClusterConfig.DefaultInstance, 
            GetDomainIdentifierRequest.DefaultInstance, 
            GetDomainIdentifierResponse.DefaultInstance, 
            DeploymentBytesRequest.DefaultInstance, 
            DeploymentBytesResponse.DefaultInstance, 
            ContainerRegistrationRequest.DefaultInstance, 
            ContainerRegistrationResponse.DefaultInstance, 
            ImportRouteInfoBatchRequest.DefaultInstance, 
            JoinPlacementRequest.DefaultInstance, 
            GetObjectGridRouteInfoRequest.DefaultInstance, 
            ObjectGridRouteInfo.DefaultInstance, 
            CheckEpochForObjectGridRouteInfoRequest.DefaultInstance, 
            CoreGroupProperties.DefaultInstance, 
            ClassifyServerRequest.DefaultInstance, 
            ClassifyServerResponse.DefaultInstance, 
            JoinPlacementGroup.DefaultInstance, 
            HeartbeatRequest.DefaultInstance, 
            HeartbeatResponse.DefaultInstance, 
            TearDownContainerRequest.DefaultInstance, 
            TearDownContainerResponse.DefaultInstance, 
            DeregisterObjectGridServerRequest.DefaultInstance, 
            MoveShardRequest.DefaultInstance, 
            BindInfoMessage.DefaultInstance, 
            RegisterWithWASRequest.DefaultInstance, 
            RegisterWithWASResponse.DefaultInstance, 
            ObjectGridMapSetPartition.DefaultInstance, 
            UnbindRequest.DefaultInstance, 
            BatchProcess.DefaultInstance, 
            FirstServer.DefaultInstance, 
            JMXServiceURL.DefaultInstance, 
            Nonexistent.DefaultInstance, 
            Stop.DefaultInstance, 
            com.ibm.ws.xs.xio.protobuf.Version.DefaultInstance, 
            ContainerName.DefaultInstance, 
            WorkQueue.DefaultInstance, 
            WorkCompleteMessage.DefaultInstance, 
            ReadWriteRequestMessage.DefaultInstance, 
            GetRequestMessage.DefaultInstance, 
            ReadWriteResponseMessage.DefaultInstance, 
            GetResponseMessage.DefaultInstance, 
            WorkCompleteBatchRequest.DefaultInstance, 
            GetNextRequestMessage.DefaultInstance, 
            GetNextResponseMessage.DefaultInstance, 
            AcquireShardRequest.DefaultInstance, 
            AcquireOrReturnShardResponse.DefaultInstance, 
            ReturnShardRequest.DefaultInstance, 
            StopContainersMessage.DefaultInstance, 
            ShardRevisionTypeInfoRequest.DefaultInstance, 
            ShardRevisionTypeInfo.DefaultInstance, 
            InitializeShardMessageRequest.DefaultInstance, 
            InitializeShardMessageResponse.DefaultInstance, 
            EnterPeerModeRequest.DefaultInstance, 
            EnterPeerModeResponse.DefaultInstance, 
            AddMapsRequest.DefaultInstance, 
            AddMapsResponse.DefaultInstance, 
            GetPropertyMapRequest.DefaultInstance, 
            GetPropertyMapResponse.DefaultInstance, 
            InitializeRequest.DefaultInstance, 
            GetIShardRequest.DefaultInstance, 
            GetIShardResponse.DefaultInstance, 
            DestroyRequest.DefaultInstance, 
            IsInPeerModeRequest.DefaultInstance, 
            IsInPeerModeResponse.DefaultInstance, 
            CompleteCommitsRequest.DefaultInstance, 
            ReregisterRequest.DefaultInstance, 
            ReregisterResponse.DefaultInstance, 
            GetReplicationGroupInfoRequest.DefaultInstance, 
            GetReplicationGroupInfoResponse.DefaultInstance, 
            PropagateRoutingTableRequest.DefaultInstance, 
            PropagateRoutingTableResponse.DefaultInstance, 
            GetIRoutingTagsRequest.DefaultInstance, 
            GetIRoutingTagsResponse.DefaultInstance, 
            DistributedCommandRequestMessage.DefaultInstance, 
            DistributedCommandResponseMessage.DefaultInstance, 
            IndexOperationRequestMessage.DefaultInstance, 
            IndexOperationResponseMessage.DefaultInstance, 
            QueryRequest.DefaultInstance, 
            QueryResponse.DefaultInstance, 
            DestroyShardRequest.DefaultInstance, 
            GetReplicasCommonResponse.DefaultInstance, 
            GetReplicasCommonRequest.DefaultInstance, 
            GetAvailabilityStateRequest.DefaultInstance, 
            GetAvailabilityStateResponse.DefaultInstance, 
            AbdicateLeadershipRequest.DefaultInstance, 
            AbdicateLeadershipResponse.DefaultInstance, 
            HandleContainerFailureRequest.DefaultInstance, 
            GetXsTransportHostAndPortRequest.DefaultInstance, 
            GetXsTransportHostAndPortResponse.DefaultInstance, 
            DeregisterRequest.DefaultInstance, 
            IsContainerAvailableRequest.DefaultInstance, 
            IsContainerAvailableResponse.DefaultInstance, 
            GetShardTypeResponse.DefaultInstance, 
            GetShardTypeRequest.DefaultInstance, 
            AgentResponse.DefaultInstance, 
            ApplyTransactionalParams.DefaultInstance, 
            ApplyTransactionalResponse.DefaultInstance, 
            QueryRevisionRequestContext.DefaultInstance, 
            QueryRevisionResponseContext.DefaultInstance, 
            CommitParams.DefaultInstance, 
            RollbackParams.DefaultInstance, 
            ApplyRevisionParams.DefaultInstance, 
            ApplyRevisionResponse.DefaultInstance, 
            GetOGDeploymentRequest.DefaultInstance, 
            com.ibm.ws.xs.xio.protobuf.ObjectGridDeployment.DefaultInstance, 
            JMXAddressesResponse.DefaultInstance, 
            GenericBytesMessage.DefaultInstance, 
            NonExistentRequest.DefaultInstance, 
            NonExistentResponse.DefaultInstance, 
            IsPrimary.DefaultInstance, 
            IsMaster.DefaultInstance, 
            AuthenticationResponse.DefaultInstance,
            ClientSecurityContextMessage.DefaultInstance,
            BootstrapData.DefaultInstance,
            UpdateCatalogServerBootstrapsResponse.DefaultInstance,
            CatalogServerBootstrapsMessage.DefaultInstance,
            ListServerJMXAddressRequest.DefaultInstance,
            ListServerJMXAddressResponse.DefaultInstance,
            ListServerJMXAddressWithInfoResponse.DefaultInstance,
            ListServerJMXAddressWithInfoRequest.DefaultInstance,
            GetAllServersInCoreGroupResponse.DefaultInstance,
            GetAllServersInCoreGroupRequest.DefaultInstance,
            ReconnectWithWAS.DefaultInstance,
            GetCoreGroups.DefaultInstance,
            TearDownServersRequest.DefaultInstance,
            TearDownServersResponse.DefaultInstance,            
            SessionSecurityContextMessage.DefaultInstance,
            ListAllServersJMXAddresses.DefaultInstance,
            ListCoreGroupMembersResponse.DefaultInstance,
            ListCoreGroupMembersRequest.DefaultInstance,
            ListObjectGridPlacementResponse.DefaultInstance,
            ListObjectGridPlacementRequest.DefaultInstance,
            WorkSkipped.DefaultInstance,
            PingCheck.DefaultInstance,
            EntityQuerySingleResponseSystemEvent.DefaultInstance,
            ListPartitionRequest.DefaultInstance,
			ListPartitionResponse.DefaultInstance,
            /*
             * Added in 7.1 XIO messages 
             */
            SetDCSHeartBeatInterval.DefaultInstance,
            SetDCSHeartBeatMaxThreads.DefaultInstance,
            SetDCSHeartBeatMinThreads.DefaultInstance,
            SetDCSHeartBeatTimeout.DefaultInstance,
            DomainName.DefaultInstance,
            HAPorts.DefaultInstance,
            HAPortsForCoreGroup.DefaultInstance,
            ObjectGridNames.DefaultInstance,
            ImportRouteInfo.DefaultInstance,
            InhibitRequest.DefaultInstance,
            InhibitResponse.DefaultInstance,
            GetPlacementServiceMessage.DefaultInstance,
            Broadcast.DefaultInstance,
            VerifyCoreGroupMembershipRequest.DefaultInstance,
            VerifyCoreGroupMembershipResponse.DefaultInstance,
            TriggerPlacementRequest.DefaultInstance,
            TriggerPlacementResponse.DefaultInstance,
            SwapRolePartitionRequest.DefaultInstance,
            SwapRolePartitionResponse.DefaultInstance,
            LeaderManagerHeartBeatPropertyRequest.DefaultInstance,
            ReservationRequest.DefaultInstance,
            ReservationResponse.DefaultInstance,
            SlideBarPositionRequest.DefaultInstance,
            SlideBarPositionResponse.DefaultInstance,
            ListShardsRequest.DefaultInstance,
            ListShardsResponse.DefaultInstance,
            ListVerifiedRoutingTableRequest.DefaultInstance,
            ListVerifiedRoutingTableResponse.DefaultInstance,
            RegisterContainerRequest.DefaultInstance,
            RegisterContainerResponse.DefaultInstance,
            BalanceShardTypesRequest.DefaultInstance,
            BalanceShardTypesResponse.DefaultInstance,
            BalanceStatusRequest.DefaultInstance,
            BalanceStatusResponse.DefaultInstance,
            ReplaceLostShardsRequest.DefaultInstance,
            ReplaceLostShardsResponse.DefaultInstance,
            PlacementException.DefaultInstance,
            DeploymentPolicyRequest.DefaultInstance,
            DeploymentPolicyMessage.DefaultInstance,
            GetObjectGridContainersRequest.DefaultInstance,
            GetObjectGridContainersResponse.DefaultInstance,
            DoesPartitionExistRequest.DefaultInstance,
            DoesPartitionExistResponse.DefaultInstance,
            DisjoinPlacementRequest.DefaultInstance,
            DisjoinPlacementResponse.DefaultInstance,
            CollectContainerStatusRequest.DefaultInstance,
            CollectContainerStatusResponse.DefaultInstance,

            CheckEpochForMapSetRouteInfoRequest.DefaultInstance,
            CheckEpochForMapSetRouteInfoResponse.DefaultInstance,
            RemoveObjectGridServerWithWASRequest.DefaultInstance,
            RemoveObjectGridServerWithWASResponse.DefaultInstance,
            TerminateContainerRequest.DefaultInstance,
            TerminateContainerResponse.DefaultInstance,
            ChangeMaster.DefaultInstance,
            StopServerAndContainerRequest.DefaultInstance,
            StopServerAndContainerResponse.DefaultInstance,
             
            /*
             * Added in 7.1.1.1 XIO messages 
             */
            MoveReplicasOffContainerRequest.DefaultInstance,
            MoveReplicasOffContainerResponse.DefaultInstance,

            /*
             * 
             * Added in 7.1.1.2 XIO messages
             */
            ReleaseRequest.DefaultInstance,
            ReleaseResponse.DefaultInstance,
            RetrieveMapSetNameRequest.DefaultInstance,
            RetrieveMapSetNameResponse.DefaultInstance,
		
            TearDownServersWithIDL.DefaultInstance,

            /*
             * Added in XS 7.14 700853
             */
            ExchangeRequest.DefaultInstance,
            ExchangeResponse.DefaultInstance,
            DismissLinkRequest.DefaultInstance,
            DismissLinkResponse.DefaultInstance,
            EstablishLinkRequest.DefaultInstance,
            EstablishLinkResponse.DefaultInstance,
            GetLinkedDomainsRequest.DefaultInstance,
            GetLinkedDomainsResponse.DefaultInstance,
            GetLinkedDomainsWithGridsRequest.DefaultInstance,
            GetLinkedDomainsWithGridsResponse.DefaultInstance,
            ForgetParams.DefaultInstance,
            ResolveDomainRequest.DefaultInstance,
            ResyncRequest.DefaultInstance,
            ResyncResponse.DefaultInstance,
            GetRoutingServiceMessage.DefaultInstance,
            SetAvailabilityStateRequest.DefaultInstance,
            ProbeMessage.DefaultInstance,
            ProbeReply.DefaultInstance,
            ProbeSubscription.DefaultInstance,
            ProbeSubscriptionAck.DefaultInstance,
            ClockRequest.DefaultInstance,
            ClockReply.DefaultInstance,
            ProbeSubscriptionCancel.DefaultInstance,
            ProbeSubscriptionIsCancelled.DefaultInstance,
            ReconnectContainersRequest.DefaultInstance,
            ReconnectContainersResponse.DefaultInstance,
            StopReplicationRequest.DefaultInstance,
            DynamicMapRequestMessage.DefaultInstance,
            DynamicMapResponseMessage.DefaultInstance,
            OSGIOperation.DefaultInstance,
            JoinPlacementResponse.DefaultInstance,
            JoinPlacementGroup2.DefaultInstance,
            ClientHelloRequest.DefaultInstance,
            ClientHelloResponse.DefaultInstance,
            ServerHelloRequest.DefaultInstance,
            ServerHelloResponse.DefaultInstance,
            EndpointHelloRequest.DefaultInstance,
            EndpointHelloResponse.DefaultInstance,
            GetXC10NumServersRequest.DefaultInstance,
            GetXC10NumServersResponse.DefaultInstance,
            SetXC10NumServers.DefaultInstance,
            SingleCatalogServerRecycle.DefaultInstance,

            /*
             * Added in XS 8.0
             */
            DoesPartitionExistOnContainerRequest.DefaultInstance,
            CreateDynamicMapIndexRequest.DefaultInstance,
            CreateDynamicMapIndexResponse.DefaultInstance,
            RemoveDynamicMapIndexRequest.DefaultInstance,
            RemoveDynamicMapIndexResponse.DefaultInstance,
            CoreCacheMetadataTransportRequest.DefaultInstance,
            CoreCacheMetadataTransportResponse.DefaultInstance,
            };
            // The length of this array sets the length of messageMetadataArray and the range of
            // valid IDs, from 0 to Length - 1.
            return messageArray;
        }

        /// <summary>
        /// Starts a depth-first search of one message's descriptor tree with an empty path, then
        /// freezes the collected paths into arrays.
        /// </summary>
        private static void lookForXIORefs(IMessage message, MessageMetadata mm)
        {
            // Works from the schema descriptor and not from field values, so the paths describe
            // where an XIORef can appear, not where one is set.
            MessageDescriptor typeDescriptor = message.DescriptorForType;
            // This list is the single working path shared by the whole recursion. Fields are
            // pushed on the way down and popped on the way back up.
            IList<FieldDescriptor> pathToXIORef = new List<FieldDescriptor>();
            recursiveLookForXIORefs(typeDescriptor, mm, pathToXIORef, 0);
            // Must follow the recursion, because convert copies only the paths collected up to
            // that moment.
            mm.convert();
        }

        /// <summary>
        /// The path length always equals depth on entry: the caller pushed depth fields before
        /// calling. So the field this call pushes sits at index depth, and that is what the
        /// RemoveAt at the end of each iteration pops.
        /// </summary>
        private static void recursiveLookForXIORefs(MessageDescriptor descriptor, MessageMetadata mm, IList<FieldDescriptor> pathToXIORef, int depth)        
        {
            // Only message-typed fields are followed. Scalar, enum and string fields cannot lead
            // to an XIORef. A message type already on the current path is skipped, so
            // self-referencing or mutually recursive schemas end instead of recursing forever.
            foreach (FieldDescriptor field in descriptor.Fields)
            {
                // We only work with messages
                if (field.FieldType.Equals(FieldType.Message) && !alreadySawThisField(field, pathToXIORef))
                {
                    // This field is part of the XIOPath so add it the list
                    pathToXIORef.Add(field);

                    // For a repeated message field this is still the element's message type, so
                    // repeated fields are walked the same way as single ones.
                    MessageDescriptor messageDesc = field.MessageType;

                    // When the field's type is XIORef, the search stops going deeper on this
                    // branch. A path is recorded, and its last element is the XIORef field itself.
                    // For example, if a message has field a of type B, and B has field r of type
                    // XIORef, the path recorded is [a, r].
                    if (messageDesc.FullName.Equals(xioRefQualifiedName))
                    {
                        // We have found a path to an XORef message so save it
                        mm.addPathToXIORef(new List<FieldDescriptor>(pathToXIORef));
                    }
                    else
                    {
                        // We have found a message.  Look inside to see if we can find an XIORef
                        recursiveLookForXIORefs(messageDesc, mm, pathToXIORef, depth+1);
                    }

                    // Remove this field and go to the next field
                    pathToXIORef.RemoveAt(depth);
                }
            }
        }
        /// <summary>
        /// Returns true when some field already on the current path has the same message type as
        /// the candidate field. This makes a message type appear at most once along any single
        /// path.
        /// </summary>
        private static bool alreadySawThisField(FieldDescriptor field, IList<FieldDescriptor> path)
        {
            foreach (FieldDescriptor pathField in path)
            {
                // Only called for message-typed candidates, and every field on the path is
                // message-typed, so both MessageType values here describe messages.
                if (pathField.MessageType.Equals(field.MessageType))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Maps a message class to the int message type ID that was assigned to it. <br/>
        /// </summary>
        /// <param name="messageType">the message class to look up</param>
        public static int getIdForMessageType(Type messageType)
        {
            // Throws ArgumentException for a type that is not in the list, which includes any CLR
            // subtype or wrapper whose runtime type differs from the registered default instance's
            // type.
            int result;
            try
            {
                // Dictionary lookup by exact Type. The dictionary indexer throws
                // KeyNotFoundException when the key is missing, and that exception is what the
                // catch below turns into an ArgumentException.
                result = classToMessageIDMap[messageType];
            }
            catch (KeyNotFoundException e)
            {
                throw new ArgumentException("missing message for " + messageType, e);
            }

            if (logger.IsTraceEnabled)
            {
                logger.Trace("getIdForMessageType {0} {1}", messageType, result);
            }
            return result;
        }

        /// <summary>
        /// Lookup is called immediately after 
        /// inspecting the size of the incoming XIO buffer.  Before this function is called we should know
        /// which deployed message we are looking for and what the message type ID is.  We simply map this
        /// to a Class that we can use for transformation. <br/>
        /// </summary>
        /// <param name="id">the message type ID</param>
        public static IMessage getMessageTypeForID(int id)
        {
            // An id outside 0 to Length - 1 throws IndexOutOfRangeException from the array access.
            // A valid id returns the shared default instance stored for that type.
            IMessage res = messageMetadataArray[id].getMessage();

            if (logger.IsTraceEnabled)
            {
                String n;
                // The null test keeps the trace call from failing if a slot's message is null, as
                // happens for metadata made with the Type constructor.
                if (res != null)
                {
                    n = res.GetType().Name;
                }
                else
                {
                    n = "null";
                }
                logger.Trace("getMessageTypeForID {0} [{1}]", id, n);
            }
            return res;
        }

        /// <summary>
        /// Returns the frozen path arrays for an ID. Each inner array runs from a top-level field
        /// down to an XIORef field. The result is null when the message type contains no XIORef at
        /// any depth.
        /// </summary>
        public static FieldDescriptor[][] getXIORefPositions(int id)
        {
            // Indexes by ID like getMessageTypeForID, so an id outside the array's range throws
            // before the null test below is reached.
            MessageMetadata mm = messageMetadataArray[id];

            if (mm == null)
            {
                return null;
            }
            // Returns the stored array itself, so a caller that writes into it changes the paths
            // every later caller sees.
            return mm.getPaths();
        }

        /// <summary>
        /// Holds one message type's ID, its default instance and its XIORef paths. Paths are
        /// gathered in a growable list during the scan and then copied into jagged arrays by
        /// convert for lookups.
        /// </summary>
        internal class MessageMetadata
        {
            int messageTypeID;
            IMessage message;
            /// <summary>
            /// Jagged array of the XIORef paths. It stays null until convert runs, and it stays
            /// null after convert when no path was found.
            /// </summary>
            FieldDescriptor[][] paths;
            /// <summary>
            /// Collects the paths as the scan finds them. Each entry is its own copy of the shared
            /// working path, taken at the moment an XIORef was reached.
            /// </summary>
            readonly IList<IList<FieldDescriptor>> listOfXIOPaths = new List<IList<FieldDescriptor>>();

            public MessageMetadata(int i, IMessage msg)
            {
                messageTypeID = i;
                message = msg;
            }

            /// <summary>
            /// Leaves the message and paths null and the ID at 0. The class1 argument is not used.
            /// </summary>
            public MessageMetadata(Type class1)
            {
                messageTypeID = 0;
            }

            /// <summary>
            /// Copies each collected path list into its own fixed-size array, keeping the order in
            /// which the depth-first scan found them. Calling it again rebuilds paths from the full
            /// list, including any paths added in between.
            /// </summary>
            internal void convert()
            {
                int count = listOfXIOPaths.Count;

                if (count == 0)
                {
                    // Null rather than an empty array marks "no XIORef" for getXIORefPositions and
                    // for ToString.
                    paths = null;
                }
                else
                {
                    paths = new FieldDescriptor[count][];
                    int gOff = 0;
                    foreach (IList<FieldDescriptor> lGOff in listOfXIOPaths)
                    {
                        paths[gOff] = new FieldDescriptor[lGOff.Count];
                        // Copies into the array just sized to this path's length, so later changes
                        // to the list entries do not reach paths.
                        lGOff.CopyTo(paths[gOff], 0);
                        gOff++;
                    }
                }
            }

            /// <summary>
            /// Reflects only what convert last produced, not paths added after it.
            /// </summary>
            internal FieldDescriptor[][] getPaths()
            {
                return paths;
            }

            /// <summary>
            /// Stores the given list reference as is. The caller passes a fresh copy, because the
            /// working path keeps changing after this call.
            /// </summary>
            public void addPathToXIORef(IList<FieldDescriptor> pathToXIORef)
            {
                listOfXIOPaths.Add(pathToXIORef);
            }

            /// <summary>
            /// Equals the message's index in messageMetadataArray when built by the static
            /// constructor.
            /// </summary>
            public int getMessageTypeID()
            {
                return messageTypeID;
            }

            /// <summary>
            /// Returns the stored default instance, which getMessageTypeForID hands to its callers.
            /// </summary>
            public IMessage getMessage()
            {
                return message;
            }

            /// <summary>
            /// Produces a compact trace string in which commas separate the paths and arrows join
            /// the field names within a path. For example, paths [a, r] and [b] print as
            /// "[a-&gt;r,b]", and no paths print as "[]".
            /// </summary>
            public override String ToString()
            {
                if (paths == null)
                {
                    return "[]";
                }
                System.Text.StringBuilder str = new System.Text.StringBuilder();
                str.Append('[');
                // Reads the frozen arrays, so it shows nothing for paths added but not yet
                // converted.
                for (int u = 0; u < paths.Length; ++u)
                {
                    if (0 < u)
                    {
                        str.Append(',');
                    }
                    for (int gOff = 0; gOff < paths[u].Length; ++gOff)
                    {
                        if (0 < gOff)
                        {
                            str.Append("->");
                        }
                        // Uses the field's short protobuf name, not its full name, so fields with
                        // the same name in different message types print the same.
                        str.Append(paths[u][gOff].Name);
                    }
                }
                str.Append(']');
                return str.ToString();
            }
        } // internal class MessageMetadata

    }
}
