using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Utils;
using Google.ProtocolBuffers;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Transport;

namespace IBM.Ws.Caching.Xio{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Net;
    using com.ibm.ws.xs.xio.protobuf;

    internal class XIORegistry
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", 
            "XIORegistry");

        protected static ActorTable registry = new ActorTable();
        /// <summary>
        /// Actor ids and future ids are seeded on different parities (1 and 2, both with 2 as the
        /// step argument). GetXIOReferable treats an even id as a future, so these seeds must stay
        /// in step with that check.
        /// </summary>
        protected static WrappingAtomicInteger ActorIdGenerator = new WrappingAtomicInteger(1, Int32.MaxValue, 2);
        protected static WrappingAtomicInteger FutureIdGenerator = new WrappingAtomicInteger(2, Int32.MaxValue, 2);

        /** endpoint id of this process */
        protected static readonly ByteString localEndpointID = ByteString.CopyFrom(new UUID().toByteArray());
        protected static readonly byte[] localEndpointIdBytes = localEndpointID.ToByteArray();

        protected static SynchronizedHashTable<String, Actor> lookupMap = new SynchronizedHashTable<String, Actor>();

        protected static char[] randomNameChars = null;
        protected static System.Random rand = new System.Random();

        /// <summary>
        /// The XIO Reference used to access the dynamic registry in this process
        /// </summary>
        private static XIORef registryXIORef = null;

        /// <summary>
        /// Contains the endpoint that represents this process
        /// </summary>
        private static Endpoint localEndpoint = null;

	/// <summary>
	/// Maps an endpoint ID to a list of XIOTargetServers that can be used to connect to it.
	/// The first XIOTargetServer in the list is the one process will connect to. 
	/// </summary>
	private static SynchronizedHashTable<ByteString, IList<XIOTargetServer>> endpointToTargetsMap =
			new SynchronizedHashTable<ByteString, IList<XIOTargetServer>> ();
	/// <summary>
	/// Maps an endpoint id to a list of endpoints that contain the endpoint 
	/// information we received from a remote node.  This will typically be the
	/// only endpoint this node has for an endpoint id, but new protocols may
	/// provide more information in the future so the data structure is left
	/// as a list.
	/// </summary>
	private static SynchronizedHashTable<ByteString, IList<Endpoint>> endpointIDToEndpointsMap =
			new SynchronizedHashTable<ByteString, IList<Endpoint>> ();
	/// <summary>
	/// Maps an endpoint ID to the version of information we have about that ID
	/// </summary>
	private static IDictionary<ByteString, int> epIDVersions = new Dictionary<ByteString, int> ();
	/// <summary>
	/// Set of endpoint IDs that have been detected as invalid, i.e. the UUID was not reused.
	/// </summary>
	private static SynchronizedHashTable<ByteString, ByteString> invalidEndpointIDs =
			new SynchronizedHashTable<ByteString, ByteString> ();

        /// <summary>
        /// XioTargetServer that represents this local process
        /// </summary>
        private static XIOTargetServer localTargetServer = null;

        private static bool allowLocalBroadcast = false;


        static XIORegistry()
        {
            // The three loops fill all 62 slots: 10 ASCII digits (48..57), 26 upper-case letters
            // (65..90) and 26 lower-case letters (97..122).
            randomNameChars = new char[62];
            int j = 0;
            for (int i = 48; i < 58;i++)
            {
                randomNameChars[j++] = (char)i;
            }
            for (int i = 65;i < 91;i++)
            {
                randomNameChars[j++] = (char)i;
            }
            for (int i = 97;i < 123;i++)
            {
                randomNameChars[j++] = (char)i;
            }

            XIORegistryActor actor = new XIORegistryActor();
	        XIOReferable referable = new XIOReferable(actor);

	        // The registry actor is registered here, before any other actor can be, and it is
	        // given an empty endpoint id so its reference resolves as local in every process.
	        // Remote registries are reached by reusing this same reference with another endpoint
	        // id.
	        int index = registry.AddToSlot(referable);
	        int actorID = ActorIdGenerator.GetAndIncrement();
	        registryXIORef = CreateUnassignedEndpointXIORef(actorID, index);
	        actor.SetXIORef(registryXIORef);

            String host = determineHostname();

	        // The port stays 0 until start supplies the real listening port. complete puts it back
	        // to 0.
	        int port = 0;
	        Endpoint.Builder endpointBuilder = Endpoint.CreateBuilder();
	        endpointBuilder.Host = host;
	        endpointBuilder.Port = port;
	        localEndpoint = endpointBuilder.Build();

	        localTargetServer = new XIOTargetServer (host, port);

	        logger.Info<String>(new MessageKey("XIO_ENDPOINTID_CWOBJ9054I"), XIOProtobufCommonMsgUtil.hexString(localEndpointID));
	        if (logger.IsTraceEnabled) {
	       	    logger.Trace<String,String,int>("localEndpointID={0} localEndPoint host={1} localEndPoint port={2}", 
			        XIOProtobufCommonMsgUtil.hexString(localEndpointID), host, port);
	        }

	        IList<Endpoint> epList = new List<Endpoint> ();
	        epList.Add(localEndpoint);

	        // The local endpoint id is entered in the maps like any remote one. This lets
	        // GetTargetServerForEndpointID and GetEndpointsForEndpointID answer for this process
	        // too.
	        PutEndpointsForEndpointID(localEndpointID, epList);
	        // the version for the local endpoint id is irrelevant
	        PutVersionForEndpointID(localEndpointID, VersionConstants.CURRENT_VERSION);
	        DispatchExceptionListenerRegistry.initialize();
        }


        private static String determineHostname()
        {
	    String hostname;
	    try {
                IPAddress[] addresslist = Dns.GetHostAddresses(Dns.GetHostName());
             
		hostname = XioDotNetUtils.FindUsableIP(addresslist).ToString();
	    } catch (Exception e2) {
		hostname = "127.0.0.1";
		if (logger.IsDebugEnabled) {
		    logger.Debug("determineHostname: Exception '" + e2.GetType() + ' ' + e2.Message + "' caught during XioDotNetUtils.GetFqdnHostName(); using '127.0.0.1'");
		}
	    }

	    return hostname;
        }

        public static void start(int port)
        {
	    if (logger.IsEntryEnabled) {
		logger.Entry("start:  port " + port);
	    }

	    updateHostPort(port);

	    if (logger.IsExitEnabled) {
		logger.Exit("start:  endpoint " + localEndpoint);
	    }
        }

        public static void complete()
        {
	    if (logger.IsEntryEnabled) {
		logger.Entry("complete");
	    }

	    // reset the host/port to the ok default in case this gets restarted.  
	    // We don't want it silently reusing a port
	    updateHostPort(0);

	    if (logger.IsExitEnabled) {
		logger.Exit("complete");
	    }
        }

        /// <summary>
        /// The early return keeps the same Endpoint instance when nothing changed. Otherwise a new
        /// endpoint and target server replace the local entry under the same endpoint id.
        /// </summary>
        private static void updateHostPort(int port)
        {
	    String host = determineHostname();

	    // if we are not changing anything, don't do the update since these same endpoints can be sent out to remote processes.
	    if (localEndpoint.Port == port && host.Equals(localEndpoint.Host)) {
		return;
	    }
	    if (logger.IsTraceEnabled) {
		logger.Trace("updateHostPort: Updating registry port from " + localEndpoint.Host +  ":" + localEndpoint.Port + " to " + host + ":" + port);
	    }

	    // Only the port is copied into the rebuilt endpoint. The freshly determined host is used
	    // for localTargetServer.
	    Endpoint.Builder endpointBuilder = Endpoint.CreateBuilder(localEndpoint);
	    endpointBuilder.Port = port;
	    localEndpoint = endpointBuilder.Build();

	    localTargetServer = new XIOTargetServer (host, port);

	    IList<Endpoint> epList = new List<Endpoint> (1);
	    epList.Add(localEndpoint);
	    PutEndpointsForEndpointID(localEndpointID, epList);
	    if (logger.IsTraceEnabled) {
		logger.Trace("updateHostPort: Updated localEndpoint=" + localEndpoint);
	    }
        }

        /// <summary>
        /// An empty endpoint id is accepted as local by SendToTarget, targetExists and
        /// GetXIOReferable.
        /// </summary>
        private static XIORef CreateUnassignedEndpointXIORef(int id, int index)
        {
	        XIORef.Builder builder = XIORef.CreateBuilder();
	        builder.SetId(id);
            builder.SetIndex(index);
            builder.SetEndpointId(ByteString.Empty);
            return builder.Build();
        }

        private static XIORef CreateXIORef(int id, int index)
        {
	        XIORef.Builder builder = XIORef.CreateBuilder();

	        builder.SetEndpointId(localEndpointID);
	        builder.SetId(id);
	        builder.SetIndex(index);
            return builder.Build();
        }

        private static XIORef CreateXIORef(int id, int index, ByteString endpointID)
        {
	        XIORef.Builder builder = XIORef.CreateBuilder();

	        builder.SetEndpointId(endpointID);
	        builder.SetId(id);
	        builder.SetIndex(index);
            return builder.Build();
        }

        /// <summary>
        /// Returns false for a null referable, and also when its slot now holds a different
        /// referable. In that case the slot is left untouched.
        /// </summary>
        public static bool DeRegister(XIOReferable referable)
        {
	    bool deregisterSucceeded = false;
	    String namedActorDesc = "";
	    if (referable == null) {
		if (logger.IsTraceEnabled) {
		    logger.Trace("DeRegister: null referable parameter");
		}
		return deregisterSucceeded;
	    }
	    XIOReferable.REFERRABLE_TYPE type = referable.GetReferableType();

	    ActorRef registeredItem = referable.GetRegistered();
	// only actors can have a name - future and others don't
	    bool isActor = XIOReferable.REFERRABLE_TYPE.ACTOR.Equals(type);
	    if (isActor) {
		String name = ((Actor)registeredItem).GetName();
		if (name != null) {
		    // remove from the name lookup map
		    lookupMap.Remove(name);
		    if (logger.IsDebugEnabled) {
			namedActorDesc =  "(" + name + " " + registeredItem.GetType().Name + ")";
		    }
		} else if (logger.IsDebugEnabled) {
		    namedActorDesc =  "(unnamed actor " + registeredItem.GetType().Name + ")";
		}
	    } else if (XIOReferable.REFERRABLE_TYPE.TOMBSTONE.Equals(type)) {
		if (logger.IsTraceEnabled) {
		    namedActorDesc = referable.ToString();
		}
	    } else if (logger.IsTraceEnabled) {
		namedActorDesc = type.ToString();
	    }
	    
        int index = referable.GetSlot();
        XIOReferable existing = registry.GetActor(index); // Ok, actually a Referable, not an Actor
	    	    	    	   
	    // only deregister if getting removed object from registered location == this object
	    if (referable.Equals(existing)) {

            // An actor's slot is overlaid with a tombstone instead of being returned, so it is not
            // handed to another referable. targetExists reports a tombstoned target as absent.
            // Non-actors such as futures give their slot back for reuse.
            if (isActor) {
                TombstoneRef tr = new TombstoneRef(referable);
                if (logger.IsTraceEnabled) {
                    logger.Trace("DeRegister: Created " + tr);
                }
                registry.OverlaySlot(tr, index);
            } else {
                registry.ReturnSlot(index);
            }

            deregisterSucceeded = true;
	    }
	    
	    if (isActor) {
		if (logger.IsDebugEnabled) {
		    logger.Debug("deregister(actor): " + namedActorDesc + ' ' + XIORefUtility.toString (registeredItem.GetID ()) +  " " + deregisterSucceeded);
		}
            } else if (logger.IsTraceEnabled) {
		logger.Trace("DeRegister: index=" + index + " with success=" + deregisterSucceeded + " for " + namedActorDesc + ' ' + XIORefUtility.toString (registeredItem.GetID ()));
	    }
	    return deregisterSucceeded;
        }

        /// <summary>
        /// Only local, named actors are found here. An unknown name returns null.
        /// </summary>
        public static ActorRef Find(String name)
        {
	    Actor actor = null;
	    lookupMap.TryGetValue(name, out actor);
	    if (actor == null) {
		return null;
	    }

	    //return actor by name look up
	    return actor.GetActorRef();
        }

        public static ActorRef Find(String name, ByteString endpointID)
        {
	    if (logger.IsEntryEnabled) {
		logger.Entry<String, String>("Find: name {0}, endpointid {1}", name, XIOProtobufCommonMsgUtil.hexString(endpointID));
	    }
	    ActorRef result = null;
	    // Only a local endpoint id goes through the dispatcher. Any other id falls back to the
	    // local name map, not to a remote query.
	    if (endpointID.Equals(localEndpointID)) {
		int lookupID = 19;
		int index = 1;
		XIORef xioRef = CreateXIORef(index, lookupID, endpointID);
		XIORefLookupRequest.Builder builder = XIORefLookupRequest.CreateBuilder();
		XIORefLookupRequest request = builder.SetXioRefName(name).Build();
		MessageInfo message = MessageInfoFactory.GetInstance().CreateMessageInfo(request);
		Future future = MessageDispatcher.Ask(xioRef, message);
		XIORefLookupResponse response = null;
		try {
		    response = (XIORefLookupResponse) future.Get().GetMessage();
		    result = ActorRefFactory.GetActorRef(response.XioRef);
		} catch (ObjectGridXIOException e) {
		    if (logger.IsDebugEnabled) {
			logger.Debug<Type, String>( "Find: Exception caught while querying xioref: {0} {1}", e.GetType(), e.Message);
		    }
		    // A failed lookup yields null instead of an exception.
		    result = null;
		}
	    }  else {
		result = Find(name);
	    }
	    if (logger.IsExitEnabled) {
		logger.Exit<String>("Find: {0}", result != null ? result.ToString() : "null");
	    }
	    return result;
        }

        /// <summary>
        /// Every registry is asked in turn. Registries whose reply carries no XIORef, or whose
        /// lookup throws ObjectGridXIOException, are skipped, so the result may be shorter than the
        /// input or empty. A registry ref missing its index or id throws ArgumentException and ends
        /// the whole call.
        /// </summary>
        public static IList<ActorRef> FindAllRemote(String name, IList<ActorRef> xioRegistryActors)
        {
	        if (logger.IsTraceEnabled) {
		        logger.Trace<String, IList<ActorRef>>("FindAllRemote {0} {1}", name, xioRegistryActors);
            }

            IList<ActorRef> actorsToWrap = new List<ActorRef>();
	    // Iterate the xio refs and query all remote XIO Registries for the desired actor
	        foreach (ActorRef registryActor in xioRegistryActors) {
                XIORef registryXioRef = registryActor.GetID ();
		        if (!registryXioRef.HasIndex || !registryXioRef.HasId) {

		            logger.FirstFail("XIORegistry.FindAllRemote: uninitialized XIO ref for registry actor: name=" + name + ", actor registry=" + Modify.ToString<ActorRef> (xioRegistryActors)
			            + ", xio ref =" + XIORefUtility.toString(registryXioRef));

		            System.ArgumentException ae = new System.ArgumentException("uninitialized XIO ref for registry actor");
		            throw ae;
		        }
		
		        XIORefLookupRequest.Builder builder1 = XIORefLookupRequest.CreateBuilder();
		        builder1.SetXioRefName(name);
		        XIORefLookupRequest request1 = builder1.Build();
		        MessageInfo message = MessageInfoFactory.GetInstance().CreateMessageInfo(request1);
		        XIOTargetServer ts = ((ActorRefImpl)registryActor).GetXsTargetServer();
		        ((MessageInfoImpl)message).SetXsTargetServer(ts);
		
		        MessageInfo messageResult = null;
		        try {
		            Future future = MessageDispatcher.Ask(registryXioRef, message);
		            messageResult = future.Get();
		            XIORefLookupResponse response = (XIORefLookupResponse) messageResult.GetMessage();

		            if (!response.HasXioRef) {
			            logger.FirstFail("XIORegistry.FindAllRemote: Skipping response with no XIORef.  response=" + response
				                + "; name=" + name + "; messageinfo=" + message + "; messageresult=" + messageResult
				                + "; xioRegistry="  + Modify.ToString<ActorRef>(xioRegistryActors));
		                continue;
		            }
		            // The returned ref is given the target server of the registry that answered,
		            // so later messages go to that same process.
		            ActorRefImpl addr = (ActorRefImpl)ActorRefFactory.GetActorRef(response.XioRef);
	  	            addr.SetXsTargetServer(ts);
		            actorsToWrap.Add(addr);
		        } catch (ObjectGridXIOException e) {
		            if (logger.IsDebugEnabled) {
		                logger.Debug("FindAllRemote: Exception caught while querying xioref. e=" + e.GetType() + "; e.message=" + e.Message + "; name=" + name + "; targetserver="  + ts
		                        + "; messageResult=" + messageResult + "xioRef =" + XIORefUtility.toString (registryXioRef)  + "; xioRegistry="  + Modify.ToString<ActorRef>(xioRegistryActors));
		            }
		        }
	        }    
	        if (logger.IsTraceEnabled) {
	            logger.Trace("FindAllRemote: finished.  name=" + name + "; actorsToWrap=" + Modify.ToString<ActorRef> (actorsToWrap));
	        }
	        return actorsToWrap;
        }


        /// <summary>
        /// Returns a two-element array holding the first ref found and its position in
        /// xioRegistryActors, or null if none answers.
        /// </summary>
        public static Object[] FindFirst(String name, IList<ActorRef> xioRegistryActors, int startPosition)
        {
	    return FindFirst(name, xioRegistryActors, startPosition, null);
        }

        public static Object[] FindFirst(String name, IList<ActorRef> xioRegistryActors, int startPosition, ClientSecurityContext clientSecurityContext)
        {
    	    Object[] retObj = new Object[2];
	    int size = xioRegistryActors.Count;
	    ActorRef retVal = null;
	    if (logger.IsTraceEnabled) {
	        logger.Trace("FindFirst:  name=" + name + "; startPos=" + startPosition + "; size=" + size + "; xioRegistry=" + Modify.ToString<ActorRef> (xioRegistryActors));
	    }

	    // The search starts at startPosition and wraps to the beginning. For example, with 4
	    // registries and startPosition 2, the order is 2, 3, 0, 1. Each registry is tried once,
	    // and exceptions from one registry only skip it.
	    for (int i = startPosition;i < size; i++) {
		    try {		
		        retVal = FindRemote(name, xioRegistryActors[i], clientSecurityContext, null);
		        if (retVal != null) {
		            retObj[0] = retVal;
		            retObj[1] = i;
		            return retObj;
		        }
		    } catch (Exception e2) {
		        // skip this one and check the others.
		        if (logger.IsDebugEnabled) {
		            logger.Debug("FindFirst: skipped a failure to find.  Exception caught: " + e2.GetType() + "; " + e2.Message + "; name=" + name + "; remote=" + xioRegistryActors[i]);
		    	}
		    }
	    }
	    for (int i = 0; i < startPosition; i++) {
		    try {		
		        retVal = FindRemote(name, xioRegistryActors[i], clientSecurityContext, null);
		        if (retVal != null) {
		            retObj[0] = retVal;
		            retObj[1] = i;
		            return retObj;
		        }
		    } catch (Exception e2) {
		        // skip this one and check the others.
		        if (logger.IsDebugEnabled) {
		            logger.Debug("FindFirst: skipped a failure to find.  Exception caught: " + e2.GetType() + "; " + e2.Message + "; name=" + name + "; remote=" + xioRegistryActors[i]);
		        }
		    }
	    }
	    if (logger.IsTraceEnabled) {
		    logger.Trace("FindFirst: Didn't find a " + name + " on any remote registry");
	    }
	    return null;
        }

        public static ActorRef FindRemote(String name, ActorRef xioRegistryActor)
        {
	    return FindRemote(name, xioRegistryActor, null, null);
        }

        public static ActorRef FindRemote(String name, ActorRef xioRegistryActor, Callback cb)
        {
        	return FindRemote(name, xioRegistryActor, null, cb);
        }

        public static ActorRef FindRemote(String name, ActorRef xioRegistryActor, ClientSecurityContext clientSC)
        {
        	return FindRemote(name, xioRegistryActor, clientSC, null);
        }


        /// <summary>
        /// A registry ref without an index or id throws ArgumentException. With a callback the call
        /// returns null at once, and the result arrives through the callback.
        /// </summary>
        public static ActorRef FindRemote(String name, ActorRef xioRegistryActor, ClientSecurityContext clientSC, Callback cb)
        {
        	if (logger.IsEntryEnabled) {
        		logger.Entry("FindRemote {0}, {1}, {2}, {3}", name, xioRegistryActor, clientSC, cb);
        	}
        	XIORef registryXioRef = xioRegistryActor.GetID ();

        	if (!registryXioRef.HasIndex || !registryXioRef.HasId) {
        		logger.FirstFail("XIORegistry.FindAllRemote: uninitialized XIO ref for registry actor: name=" + name + ", xio ref =" + XIORefUtility.toString(registryXioRef));
        		System.ArgumentException ae = new System.ArgumentException("uninitialized XIO ref for registry actor");
        		throw ae;
        	}
        	
        	XIORefLookupRequest.Builder builder1 = XIORefLookupRequest.CreateBuilder();
        	builder1.SetXioRefName(name);
        	XIORefLookupRequest request1 = builder1.Build();
        	MessageInfo message = MessageInfoFactory.GetInstance().CreateMessageInfo(request1);
        	// The security context is attached only when security is enabled on it.
        	if ((clientSC != null) && (clientSC.isSecurityEnabled())) {
        		message.SetClientSecurityContext(clientSC);
        	}
        	XIOTargetServer ts = ((ActorRefImpl)xioRegistryActor).GetXsTargetServer();
        	((MessageInfoImpl)message).SetXsTargetServer(ts);
        	
        	Future future = MessageDispatcher.Ask(registryXioRef, message, cb);
        	if (cb != null) {
        		// callback is not null, therefore the dispatch is an asynch one, so there is no future set yet.
        		return null;
        	}
        	
        	XIORefLookupResponse response = (XIORefLookupResponse) future.Get().GetMessage();
            ActorRefImpl addr = (ActorRefImpl)ActorRefFactory.GetActorRef(response.XioRef);
  	        addr.SetXsTargetServer(ts);
  	        if (logger.IsExitEnabled) {
  	            logger.Exit<ActorRefImpl>("FindRemote: {0}", addr);
        	}
        	return addr;
        }

        /// <summary>
        /// Returns false for a null actor and for any exception during the round trip. Only an
        /// explicit "not nonexistent" reply counts as valid.
        /// </summary>
        public static bool IsActorValid(ActorRef actor, ClientSecurityContext security)
        {
	    if (logger.IsEntryEnabled) {
		logger.Entry("IsActorValid: " + actor);
	    }

	    bool valid = false;
	    if (actor != null) {
		try {
		    NonExistentRequest nonExistentRequest = NonExistentRequest.DefaultInstance;
		    MessageInfo inMessage = MessageInfoFactory.GetInstance().CreateMessageInfo(nonExistentRequest);
		    if (security != null) {
			    inMessage.SetClientSecurityContext(security);
		    }
		    Future future = actor.Ask(inMessage);
		    MessageInfo messageInfo = future.Get();
		    NonExistentResponse nonExistentResponse = (NonExistentResponse)messageInfo.GetMessage();
		
		    ClientSecurityContext returnSecurity = messageInfo.GetClientSecurityContext();
		    // When the reply carries an SSO token, it is copied back into the caller's context for
		    // later requests.
		    if (security != null && returnSecurity != null) {
		    	if (returnSecurity.isSSOEnabled()) {
				    security.setSSOToken(returnSecurity.getSSOToken());
			    }
		    }
		    valid = !nonExistentResponse.NonExistent;
		} catch (Exception e) {
		    if (logger.IsDebugEnabled) {
			logger.Debug("IsActorValid: " + "Error while validating an actor {" + actor + "} " + e);
		    }
		}
	    }

	    if (logger.IsExitEnabled) {
		logger.Exit("IsActorValid: " + valid);
	    }

	    return valid;
        }

        /// <summary>
        /// rand.Next(8) gives 0..7, and 3 * 8 is added, so names are 24 to 31 characters long.
        /// </summary>
        public static String GenerateName()
        {
	    int n = 8;

	    int length = rand.Next(n);
	    length += (3 * n);
	    int charRange = randomNameChars.Length - 1;
	    char[] cs = new char[length];
	    for (int i = 0; i < length; i++) {
	        int cIndex = rand.Next(charRange);
		    cs[i] = randomNameChars[cIndex];
	    }
	    return new String(cs, 0, length);
        }

        public static ByteString GetLocalEndPointID()
        {
		    return XIORegistry.localEndpointID;
        }

        public static byte[] GetLocalEndPointBytes()
        {
		    return XIORegistry.localEndpointIdBytes;
        }

        /// <summary>
        /// Gets the first target server known for the given endpoint id.
        /// </summary>
        /// <param name="endpointID">The endpoint id to get the target server for</param>
        /// <returns>The first XIOTargetServer for the endpoint, null if none found</returns>
        public static XIOTargetServer GetTargetServerForEndpointID(ByteString endpointID)
        {
            IList<XIOTargetServer> targets = null;
            endpointToTargetsMap.TryGetValue(endpointID, out targets);
            XIOTargetServer target = null;
            if (targets != null && targets.Count > 0)
            {
                target = targets[0];
            }
            if (logger.IsTraceEnabled)
            {
                logger.Trace<String, XIOTargetServer>("GetTargetServerForEndpointID: {0}, target={1}",
                    XIOProtobufCommonMsgUtil.hexString(endpointID), target);
            }
            return target;
        }

	    public static IList<ActorRef> getAllKnownXIORegistryActors()
        {
		    if (logger.IsEntryEnabled) {
				    logger.Entry("getAllKnownXIORegistryActors");
		    }
		    // Exceptions while walking the map are logged and swallowed, so the caller can get a
		    // partial list.
		    IList<ActorRef> refs = new List<ActorRef> (endpointIDToEndpointsMap.Count);

		    try {
                foreach (ByteString id in endpointIDToEndpointsMap.Keys)
                {
                    // only add eps that are remote since we can already talk to ourselves.
                    if (allowLocalBroadcast || (!id.Equals(localEndpointID) && ByteString.Empty != id))
                    {
                        if (!IsEndpointIDInvalid(id))
                        {
                            if (logger.IsTraceEnabled)
                            {
                                logger.Trace("Adding endpoint " + XIOProtobufCommonMsgUtil.hexString(id));
                            }
                            // Each remote registry is addressed by the well-known registry
                            // reference combined with that endpoint id.
                            refs.Add(ActorRefFactory.GetActorRef(registryXIORef, id));
                        }
                    }
                }
		    } catch (Exception e) {
		        logger.FirstFail("XIORegistry.getAllKnownXIORegistryActors: Error generating remote registry list: " + e.GetType() + "; " + e.Message );
		    }
		
		    if (logger.IsExitEnabled) {
			    logger.Exit("getAllKnownXIORegistryActors: return list of size " + refs.Count);
		    }
        	return refs;
	    }



        public static ActorRef GetXIORegistryActor(String host, int port)
        {
		    return ActorRefFactory.GetActorRef(registryXIORef, host, port);
        }

        public static ActorRef GetXIORegistryActor(ByteString endpointOverride)
        {
		    return ActorRefFactory.GetActorRef(registryXIORef, endpointOverride);
        }

        /// <summary>
        /// One registry actor is created per host:port string, in the same order as the input.
        /// </summary>
        public static IList<ActorRef> GetXIORegistryActors(HostPortHolder hostPortHolder)
        {
		    string[] hostPortArray = hostPortHolder.HostPort;

		    ActorRef[] actorsToAdd = new ActorRef[hostPortArray.Length];
		    XIORef xio = registryXIORef;
		    for (int i = 0; i < hostPortArray.Length; i++)
            {
			    actorsToAdd[i] = (ActorRefFactory.GetActorRef(xio, hostPortArray[i]));
            }
            return new List<ActorRef>(actorsToAdd);
	    }

        /// <summary>
        /// The name is claimed before a slot is taken, so a duplicate name throws
        /// DuplicateNameException with no slot or id consumed. An actor with a null name is
        /// registered without a lookup entry.
        /// </summary>
        public static XIOReferable Register(Actor a)
        {
		
		// The Name is optional however very useful
            String name = a.GetName();
		    if (name != null) {
                try
                {
                    lookupMap.Add(name, a);
			    } 
                catch (System.ArgumentException alreadyExists) 
                {
				    DuplicateNameException dne = new DuplicateNameException(name + " already exists in the registry", alreadyExists);
				    if (logger.IsDebugEnabled) {
					    String namedActorDesc = "(" + name + " " + a.GetType().Name + ")";
					    logger.Debug("Register: failed to re-add the same actor " + namedActorDesc + " to the registry");
				    }
                    throw dne;
			    }
		    }

            // The cast requires every registered actor to be a LocalActor.
            XIOReferable referable = new XIOReferable ((LocalActor)a);
	        int index;
            index = registry.AddToSlot(referable);
            int actorIDasInt = ActorIdGenerator.GetAndIncrement();

            XIORef xioRef = CreateXIORef(actorIDasInt, index);
		    a.SetXIORef(xioRef);

		    if (logger.IsDebugEnabled) {
                String namedActorDesc = "(" + name + " " + a.GetType().Name + ")";
                logger.Debug("Register(actor): added actor " + namedActorDesc
				    + " for " + XIORefUtility.toString(xioRef) + " to registry with endpoint " + XIOProtobufCommonMsgUtil.hexString (xioRef.EndpointId));
		    }
            return referable;
        }

        /// <summary>
        /// Futures are never named and take their id from the even-numbered generator.
        /// </summary>
        public static XIOReferable RegisterFuture(FutureImpl f)
        {
            XIOReferable referable = new XIOReferable(f);
            int index = registry.AddToSlot(referable);
            int id = FutureIdGenerator.GetAndIncrement();
            int actorIDasInt = id;
            XIORef xioRef = CreateXIORef(actorIDasInt, index);
		    f.SetXIORef(xioRef);
	    
            if (logger.IsTraceEnabled) {
    		    logger.Trace<FutureImpl, String>("RegisterFuture: future {0} to registry with endpoint: {1}", f, XIOProtobufCommonMsgUtil.hexString(xioRef.EndpointId));
	        }
		
            return referable;
        }

        /// <summary>
        /// Only targets in this process can be delivered here: an empty endpoint id or the local
        /// id. Every failure, including a foreign endpoint id, throws InvalidXIORefException after
        /// logging a dump of the registry.
        /// </summary>
        public static void SendToTarget(XIORef target, MessageInfo m)
        {
	        if (logger.IsEntryEnabled) {
		        logger.Entry<long,String,MessageInfo>("SendToTarget: msgid={0} target={1} msg={2}", m.GetRequestID(), XIORefUtility.toString(target), m);
	        }

	        String fail = null;

            ByteString endptID = target.EndpointId;
            int targetIndex = target.Index;
            if (endptID.Equals (localEndpointID) || ByteString.Empty == endptID)
            {
                if (!target.HasIndex || !target.HasId)
                {
                    fail = "XIORef is not initialized " + XIORefUtility.toString(target);
                }
                else
                {
			    XIOReferable referable = registry.GetActor(targetIndex);
			    if (referable != null) {
			        if (logger.IsTraceEnabled) {
				    logger.Trace<XIOReferable>("SendToTarget: found referable={0}", referable);
			        }


			        // check for mismatch ID which can arise if entry has been recycled
                    if (referable.GetRegistered().GetRegistryID() == target.Id)
                    {
                        referable.Dispatch(m);
			        } else {
				        fail = "XIORef at " + targetIndex + " does not have the same id as target xioref";
                    }

			    } else {
			        fail = "unable to find actor at index=" + targetIndex;
                    }
                }
            }
            else
            {
                fail = "supplied actor has an endpoint id=" + XIOProtobufCommonMsgUtil.hexString(endptID) + 
                    " but local endpoint id=" + XIOProtobufCommonMsgUtil.hexString(localEndpointID);
            }
            if (fail != null)
            {
			    StringBuilder buf = new StringBuilder();
			    Print(buf);
                logger.FirstFail<String>("XIORegistry.SendToTarget: targetRef=" + XIORefUtility.toString(target) +
                    "; targetEndPt=" + XIOProtobufCommonMsgUtil.hexString(endptID) + "; xioRegistry=" + buf.ToString() + " - throwing exception [{0}]", fail);

                throw new InvalidXIORefException(fail, target);
            }

	        if (logger.IsExitEnabled) {
		        logger.Exit("SendToTarget");
	        }
        }

        /// <summary>
        /// The caller has already resolved the referable. Only the id match against the target is
        /// checked here, not the endpoint or the slot.
        /// </summary>
        public static void SendToTarget(XIORef target, XIOReferable referable, MessageInfo msg)
        {
	        if (logger.IsEntryEnabled) {
                logger.Entry("SendToTarget: target=" + XIORefUtility.toString(target) + ", referable=" + referable + ", msg=" + msg);
	        }

	        // check for mismatch ID which can arise if entry has been recycled
	        // Note that only the actor object is guaranteed to be the same object once it has been registered.
	        // The id and sequentialID can change if its slot gets recycled.
            if (referable.GetRegistered().GetRegistryID() == target.Id)
            {
                referable.Dispatch(msg);
	        } else {
                InvalidXIORefException ex = new InvalidXIORefException("XIORef at " + target.Index + " does not have the same id as target xioref", target);
                StringBuilder buf = new StringBuilder();
                Print(buf);
                logger.FirstFail("XIORegistry.SendToTarget: throwing exception" + ex.Message
                    + ", target XIO Ref=" + XIORefUtility.toString(target) + ", registry=" + buf.ToString());
                throw ex;
            }

	        if (logger.IsExitEnabled) {
		        logger.Exit("SendToTarget");
	        }
        }

	    /// <summary>
	    /// Returns false for null, foreign or incomplete refs, empty slots, id mismatches and
	    /// tombstones. It never throws.
	    /// </summary>
	    public static bool targetExists(XIORef target) {
            if (target == null)
            {
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("targetExists: null target");
                }
                return false;

            }

            ByteString endptID = target.EndpointId;
            if (endptID.Equals (localEndpointID) || ByteString.Empty == endptID)
            {
                if (target.HasIndex && target.HasId)
                {
			    int targetIndex = target.Index;
			    XIOReferable referable = registry.GetActor(targetIndex);
			    if (referable != null) {
			        // check for mismatch ID which can arise if entry has been recycled
                        if (referable.GetRegistered().GetRegistryID() == target.Id)
                        {
				        if (logger.IsTraceEnabled) {
					        logger.Trace ("targetExists: " + XIORefUtility.toString(target) + "; " + referable);
				        }
				        // despite having a referable at the target index, if it is a tombstone then consider the
				        // target no longer present.
				        if (referable.GetReferableType() == XIOReferable.REFERRABLE_TYPE.TOMBSTONE) {
				        	return false;
				        }
                            return true;
			        }

			       
			    } 
                }
            } 
            if (logger.IsTraceEnabled) {
                logger.Trace("targetExists: " + XIORefUtility.toString(target) + "; false");
		    }
		    return false;
	    }
	    
	    /// <summary>
	    /// A null target, a foreign endpoint id, an incomplete ref, an empty slot or an id mismatch
	    /// all throw InvalidXIORefException. The exception is an even target id, which returns null
	    /// instead.
	    /// </summary>
	    public static XIOReferable GetXIOReferable(XIORef target) {
		    if (logger.IsEntryEnabled) {
			    logger.Entry<String>("GetXIOReferable: {0}", XIORefUtility.toString(target));
		    }
            if (target == null)
            {
					     throw new InvalidXIORefException("Null target");
            }
            String fail = "";
            ByteString endptID = target.EndpointId;
            if (endptID.Equals (localEndpointID) || ByteString.Empty == endptID)
            {
                if (!target.HasIndex || !target.HasId)
                {
                    fail = "XIORef is not complete [" + XIORefUtility.toString(target) + "]";
                } else
                {
			        // there's a potential race here between getting the index, getting the entry at the index and checking the uuid
			        // it is prevented from going wrong by the fact that deregister is only called after a global lock so the entry that gets
			        // passed out will be intact until the time has come where the app actively had to be de-registered.

			        int targetIndex = target.Index;
			    XIOReferable referable = registry.GetActor(targetIndex);
			    if (referable != null) {
			        // check for mismatch ID which can arise if entry has been recycled
                        if (referable.GetRegistered().GetRegistryID() == target.Id)
                        {
				        if (logger.IsExitEnabled) {
					        logger.Exit<XIOReferable>("GetXIOReferable: {0}", referable);
				        }				    
                            return referable;
			        } else {
				        fail = "XIORef at " + targetIndex + " does not have the same id (" + referable.GetRegistered().GetRegistryID()
				        	+ ") as target xioref (" + target.Id + ")";
                        }
                        
			    } else {
				        fail = "unable to find actor at index=" + targetIndex;
			    }
			    // check to see if it is a timed out future impl.  We don't want to clutter up the logs with these errors 
			    // so check to see if its id is that of a future (futures have even ids)
  		            if (target.Id % 2 == 0) {
				        if (logger.IsExitEnabled) {
					        logger.Exit("GetXIOReferable: Target was a timed out FutureImpl, ignoring message");
				        }				    
					    return null;
				    }

			    
                }
            }
            else
            {
                fail = "Target has an endpoint id=" + XIOProtobufCommonMsgUtil.hexString(endptID) + 
                    " but local endpoint id=" + XIOProtobufCommonMsgUtil.hexString(localEndpointID) + 
				    ". Local process probably restarted.";
            }
            
		    // The registry dump is logged only when trace is on. The exception is thrown
		    // regardless.
		    if (logger.IsTraceEnabled) {
			    StringBuilder buf = new StringBuilder();
			    Print(buf);
			    logger.FirstFail<String>("XIORegistry.GetXIOReferable: targetRef=" + XIORefUtility.toString(target) +
				    "; targetEndPt=" + XIOProtobufCommonMsgUtil.hexString(endptID) + "; xioRegistry=" + 
				    buf.ToString() + " - throwing exception [{0}]", fail);
		    }

            throw new InvalidXIORefException(fail, target);
	    }

        /// <summary>
        /// Gets the list of target servers for a given endpoint id from the map that contains them.
        /// </summary>
        /// <param name="id">The endpoint id to get targets for</param>
        /// <returns>A list of XIOTargetServers that represent the endpoint's hostnames and ports, null if none found</returns>
        public static IList<XIOTargetServer> getTargetServers(ByteString id)
        {
            IList<XIOTargetServer> targets = null;
            endpointToTargetsMap.TryGetValue(id, out targets);
            if (logger.IsTraceEnabled)
            {
                logger.Trace<String, IList<XIOTargetServer>>("getTargetServers: {0} {1}", 
                    XIOProtobufCommonMsgUtil.hexString(id), targets);
        }

            return targets;
        }

        /// <summary>
        /// Place the given target serve for the given endpoint id into the endpoint targets map.
        /// </summary>
        /// <param name="endpointID">The endpoint id for which the target server is a route to</param>
        /// <param name="target">The XIOTargetServer that contains the hostname and port for the endpoint</param>
        public static void PutTargetServerForEndpointID(ByteString endpointID, XIOTargetServer target)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug<String, XIOTargetServer>("PutTargetServerForEndpointID: {0}, target={1}", 
                    XIOProtobufCommonMsgUtil.hexString(endpointID), target);
            }

            IList<XIOTargetServer> existingTargets = null;
            if (!endpointToTargetsMap.TryGetValue(endpointID, out existingTargets))
            {
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("PutTargetServerForEndpointID: no known targets endpoint " 
                        + XIOProtobufCommonMsgUtil.hexString(endpointID));
                }

                existingTargets = new List<XIOTargetServer> (1);
                existingTargets.Add(target);
                endpointToTargetsMap[endpointID] = existingTargets;
                return;
            }

            if (!existingTargets.Contains(target))
            {
                if (logger.IsTraceEnabled)
                {
                    logger.Trace("PutTargetServerForEndpointID: adding target " + target 
			            + " to existing endpoint " + XIOProtobufCommonMsgUtil.hexString(endpointID)
                        + " targets " + Modify.ToString<XIOTargetServer> (existingTargets));
                }

                existingTargets.Add(target);
            }
        }

        /// <summary>
        /// Place the incoming list of endpoints into the endpoint map for the given endpoint ID.  Remove
        /// any existing list of endpoints that might have been in the data structure first.  In addition
        /// create a list of XIOTargetServers from the endpoint data and store that also.
        /// </summary>
        /// <param name="id">The endpointID to store the endpoints for</param>
        /// <param name="endpoints">A list of ObjectGrid endpoints that need to be stored</param>
        public static void PutEndpointsForEndpointID(ByteString id, IList<Endpoint> endpoints)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug<String, String>("PutEndpointsForEndpointID: {0}, endpoints={1}",
                    XIOProtobufCommonMsgUtil.hexString(id), debugEndpoints(endpoints));
            }

            IList<XIOTargetServer> targets = new List<XIOTargetServer>(endpoints.Count);
            foreach (Endpoint endpoint in endpoints)
            {
                XIOTargetServer target = new XIOTargetServer(endpoint.Host, endpoint.Port);
                targets.Add(target);
            }

            endpointToTargetsMap[id] = targets;
            endpointIDToEndpointsMap[id] = endpoints;
        }

        /// <summary>
        /// Like PutEndpointsForEndpointID, this replaces both lists with single entries. Here the
        /// target server is supplied by the caller instead of being built from the endpoint.
        /// </summary>
        public static void putEndpointsForEndpointID(ByteString id, Endpoint endpoint, XIOTargetServer target)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("putEndpointsForEndpointID: " + XIOProtobufCommonMsgUtil.hexString(id) + ", endpoint=" + endpoint 
                    + " target=" + target);
            }

            IList<XIOTargetServer> targets = new List<XIOTargetServer> (1);
            targets.Add(target);

            endpointToTargetsMap[id] = targets;
            IList<Endpoint> endpoints = new List<Endpoint> (1);
            endpoints.Add(endpoint);
            endpointIDToEndpointsMap[id] = endpoints;
        }


        /// <summary>
        /// Invalidate an endpointID.  We assume that this process was restarted and registered a new UUID while
        /// we still have a handle to it.  Since we cannot use it to talk to the process any longer, lets mark this
        /// entry as invalid so that no broadcasts are sent to it.
        /// </summary>
        /// <param name="id">The endpoint id to mark as invalid.  This method assumes that the id is valid when passed in.</param>
        public static void InvalidateEndpointID(ByteString id)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("InvalidateEndpointID: Marking " + XIOProtobufCommonMsgUtil.hexString(id) + " as invalid");
            }
            // Invalid ids are kept indefinitely. No method here clears this set.
            invalidEndpointIDs[id] = id;
        }


        /// <summary>
        /// Answers whether or not the endpoint ID provided has been detected as invalid.
        /// </summary>
        /// <param name="id">The endpoint id to check</param>
        /// <returns>True if the endpoint ID has been invalidated, false if it has not been marked as invalid</returns>
        public static Boolean IsEndpointIDInvalid(ByteString id)
        {
            return invalidEndpointIDs.ContainsKey (id);
        }

        /// <summary>
        /// Invalidate the information we have for contacting an endpoint.  When a connection breaks we need to invalidate the
        /// information we have for this endpoint.  Delete from all maps the information stored here.
        /// </summary>
        /// <param name="id">The endpoint id for which the information is to be removed.</param>
        /// <param name="version">The version of the endpoint information to remove</param>
        public static void removeEndpointInformation(ByteString id, int version)
        {
            // Information is removed only when the stored version equals the given one. A late
            // removal for an older connection therefore cannot erase information stored since
            // under a newer version. Nothing is removed for an unknown id.
            lock (epIDVersions)
            {
                int currentVersion;
                Boolean foundInformationByID = epIDVersions.TryGetValue(id, out currentVersion);

                if (foundInformationByID && currentVersion == version)
                {
                    if (logger.IsTraceEnabled)
                    {
                        logger.Trace("removeEndpointInformation: Removing information for endpoint id: "
                            + XIOProtobufCommonMsgUtil.hexString(id));
                    }

                    epIDVersions.Remove(id);
                    endpointToTargetsMap.Remove(id);
                    endpointIDToEndpointsMap.Remove(id);
                }
            }
        }

        /// <summary>
        /// Gets the list of endpoints for the given endpoint ID from the data structure that maps them.
        /// </summary>
        /// <param name="id">The endpointID to get endpoints for</param>
        /// <returns>The list of Endpoints that contain the endpoints that represent the endpoint ID or null</returns>
        public static IList<Endpoint> GetEndpointsForEndpointID(ByteString id)
        {
            IList<Endpoint> endpoints = null;
            endpointIDToEndpointsMap.TryGetValue(id, out endpoints);

            if (logger.IsTraceEnabled)
            {
                logger.Trace<String, String>("getEndpointsForEndpointID: {0} {1}",
                    XIOProtobufCommonMsgUtil.hexString (id), debugEndpoints(endpoints));
            }

            return endpoints;
        }

        /// <summary>
        /// Test the given endpoint ID to see if we have any endpoint information for it.
        /// </summary>
        /// <param name="id">The endpoint id to test</param>
        /// <returns>True if any information is known for the endpointID</returns>
        public static Boolean isEndpointIDKnown(ByteString id)
        {
            return endpointIDToEndpointsMap.ContainsKey (id);
        }

        /// <summary>
        /// Put the incoming version information in the version maps.  We need this to be able to realize
        /// when a remote process sends a new endpoint ID on a new connection
        /// because they restarted their JVMs.  When that happens we will have
        /// stale endpoints that originate on the remote side for know to use.
        /// The version conveys to us when the time has changed.
        /// </summary>
        /// <param name="id">The endpoint id to store the version for</param>
        /// <param name="version">The version for the endpoint</param>
        public static void PutVersionForEndpointID(ByteString id, int version)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug<String, int>("PutVersionForEndpointID: {0} {1}",
                    XIOProtobufCommonMsgUtil.hexString (id), version);
            }

            lock (epIDVersions)
            {
                epIDVersions[id] = version;
            }
        }

        /// <summary>
        /// Return the version we have for a given endpoint ID.  There are
        /// cases where we do not have any information.  In order to not
        /// try to invalidate entries for which we have no information,
        /// return -1.  -1 is an invalid version number that no process
        /// will assign so we can trust this as an indication that we
        /// have no information for the id.
        /// </summary>
        /// <param name="id">The endpoint id to query the version for</param>
        /// <returns>The version of the endpoint information or -1 if not known.</returns>
        public static int GetVersionForEndpointID(ByteString id)
        {
            int envVersion = -1;

            lock (epIDVersions)
            {
                if (epIDVersions.ContainsKey(id))
                {
                    envVersion = epIDVersions[id];
                }
            }

            if (logger.IsTraceEnabled)
	        {
		        logger.Trace<String, int> ("GetVersionForEndpointID: {0} {1}",
                    XIOProtobufCommonMsgUtil.hexString (id), envVersion);
	        }

            return envVersion;
        }


        /// <summary>
        /// Produces "{host:port,host:port}". The trailing comma is overwritten with the closing
        /// brace, and null or empty input gives "{}".
        /// </summary>
        private static String debugEndpoints(IList<Endpoint> data)
        {
            if (data == null || data.Count == 0)
            {
                return "{}";
            }
            StringBuilder endpointData = new StringBuilder();
            endpointData.Append('{');
            foreach (Endpoint ep in data)
            {
                endpointData.Append(ep.Host).Append(':').Append(ep.Port).Append(',');
            }
            endpointData[endpointData.Length - 1] = '}';
            return endpointData.ToString();
        }



        /// <summary>
        /// Return the localTargetServer that represents this process' hostname and port
        /// </summary>
        /// <returns>The localTargetServer</returns>
        public static XIOTargetServer GetLocalTargetServer()
        {
             return localTargetServer;
        }

        /// <summary>
        /// Debug dump of the name map, the slot table and the target servers. It is used in the
        /// failure messages of SendToTarget and GetXIOReferable.
        /// </summary>
        public static void Print(StringBuilder buf) {
            char newline = '\n';
            buf.Append ("XIORegistry");
            buf.Append (newline);

            buf.Append ("Local Server: ");
            buf.Append (localTargetServer);
            buf.Append (newline);

            buf.Append ("Name lookup registry, size:").Append(lookupMap.Count);
            buf.Append (newline);
            foreach (string key in lookupMap.Keys) {
                buf.Append ("    Name: ");
                buf.Append (key);
                buf.Append (newline);
                buf.Append ("        ");
                buf.Append (lookupMap[key]);
                buf.Append (newline);
            }
            buf.Append (newline);

            registry.print (buf);
		
            buf.Append ("Endpoint to target server, size: ").Append(endpointToTargetsMap.Count);
            buf.Append (newline);
            foreach (var entry in endpointToTargetsMap) {
                buf.Append ("    endpoint: ");
                buf.Append (XIOProtobufCommonMsgUtil.hexString (entry.Key));

                IList<XIOTargetServer> targetServers = entry.Value;
                if (targetServers == null || targetServers.Count == 0)
                {
                    buf.Append ("{}");
                } else
                {
                    buf.Append('{');
                    Boolean firstInList = true;
                    foreach (XIOTargetServer targetServer in targetServers)
                    {
                        if (!firstInList)
                        {
                            buf.Append(',');
                        } else
                        {
                            firstInList = false;
                        }
                        buf.Append(targetServer);
                    }
                    buf.Append('}');
                }
                buf.Append(newline);
            }
            buf.Append (newline);
        }

        internal static void setLocalBroadcastsFlag(bool flag)
        {
            allowLocalBroadcast = flag;
        }

        /// <summary>
        /// Everything is cleared except the local endpoint's entries. If the local id had no entry,
        /// the version becomes 0 and the lists become null.
        /// </summary>
        protected static void purgeEndpoints() {
            ByteString localEndpointID = XIORegistry.localEndpointID;
            int localEndpointVersion;
		    epIDVersions.TryGetValue(localEndpointID, out localEndpointVersion);
            epIDVersions.Clear();
            epIDVersions[localEndpointID] = localEndpointVersion;

            IList<XIOTargetServer> localOnlyTargets;
            endpointToTargetsMap.TryGetValue(localEndpointID, out localOnlyTargets);
            endpointToTargetsMap.Clear();
            endpointToTargetsMap[localEndpointID] = localOnlyTargets;
            
            IList<Endpoint> localOnlyEps;
            endpointIDToEndpointsMap.TryGetValue(localEndpointID, out localOnlyEps);
            endpointIDToEndpointsMap.Clear();
            endpointIDToEndpointsMap[localEndpointID] = localOnlyEps;
	    }


        /// <summary>
        /// Only futures whose connection is exactly conn are told. All of them receive the same
        /// MessageInfo, which is built once, on first need.
        /// </summary>
        public static void notifyPendingFuturesOfError(XIOConnectionController conn,
                System.Exception error)
        {
            MessageInfo messageInfo = null;
            foreach (XIOReferable referable in registry.getDispatchTable())
            {
            if (referable != null && XIOReferable.REFERRABLE_TYPE.FUTURE == referable.GetReferableType()) {
                    FutureImpl future = (FutureImpl)referable.GetRegistered();
                if (future.getXiocc () != null &&  (future.getXiocc()) == conn) 
                {
                        if (logger.IsDebugEnabled) {
                            logger.Debug("notifyPendingFuturesOfError: Outstanding request for dead connection: " + future.ToString());
                        }

                        if (messageInfo == null)
                        {
                            messageInfo = MessageInfoFactory.GetInstance().CreateMessageInfo(XIOExceptionConverter.ConvertExceptionToExceptionMessage(error));
                            messageInfo.setException(error);
                        }
                    future.Tell(messageInfo);
                }
            }
            }
        }
    }
}
