using System;
using System.Collections.Generic;

using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;

using IBM.VeltaNor.Caching.Map;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Properties;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio 
{
    /// <summary>
    /// Client-side record of catalog bootstraps. Each server-address string and each domain maps to
    /// one BootstrapInfoHolder, and one holder is kept as the local default.
    /// </summary>
    internal class XIOCatalogBootstrap
    {
        private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger("Client.Xio", "XIOCatalogBootstrap");

        // A mapping of a "host1:port1,host2:port2" string to a BootstrapInfoHolder
        protected static SynchronizedHashTable<string, BootstrapInfoHolder> hostPortStringToBootstrapMap = new SynchronizedHashTable<string, BootstrapInfoHolder>();
        // A mapping of a local domain to a BootstrapInfoHolder
        protected static SynchronizedHashTable<string, BootstrapInfoHolder> domainToBootstrapMap = new SynchronizedHashTable<string, BootstrapInfoHolder>();

        // Once we bootstrap locally, we'll store it off as the default instance
        private static BootstrapInfoHolder defaultBootstrapInfo = null;
        // Some threads will request default bootstrap info close to the time client starts, before that info is created.
        private static CountDownLatch bootstrapInfoLatch = new CountDownLatch(1);

        /// <summary>
        /// Blocks until setDefaultBootstrapInfo has run. It throws only if the default that was set
        /// is null.
        /// </summary>
        public static ActorRef getLocalXIOCatalogActorWrapper()
        {
            BootstrapInfoHolder bsInfo = getDefaultBootstrapInfo(); // This will wait until the catalog info is initialized
            if (bsInfo != null)
                return bsInfo.getCatalogActorRef();
            throw new ObjectGridXIOException("The XIOCatalogActorWrapper for the local domain " 
                + " has not yet been resolved.");
        }

        /// <summary>
        /// Does not wait. It throws if no bootstrap has yet recorded this domain.
        /// </summary>
        public static ActorRef getLocalXIOCatalogActorWrapper(string domain)
        {
            BootstrapInfoHolder bsInfo = (BootstrapInfoHolder)domainToBootstrapMap[domain];
            if (bsInfo != null)
                return bsInfo.getCatalogActorRef();
            throw new ObjectGridXIOException("The XIOCatalogActorWrapper for domain " + domain 
                                             + " has not yet been resolved.");
        }

        public static BootstrapInfoHolder bootstrap(HostPortHolder hostPortHolder, ClientProperties clientProps)
        {
            return bootstrap(hostPortHolder, clientProps, false, null);
        }

        /// <summary>
        /// Keeps the address-to-info and domain-to-info maps in step. When an address moves to a
        /// new holder, the old holder's domain entry is dropped before the new entries are written.
        /// </summary>
        private static void updateLocalCache(string addr, BootstrapInfoHolder info)
        {
            if (hostPortStringToBootstrapMap.ContainsKey(addr))
            {
                // This address was already bootstrapped as a member of a different domain.  The client is now
                // joining a new domain.  Remove the old entry, and map this address (and all domains it's a
                // member of) to the new bootstrap info.
                BootstrapInfoHolder oldBootstrapInfo = (BootstrapInfoHolder)hostPortStringToBootstrapMap[addr];
                String oldDomain = oldBootstrapInfo.getDomain();
                // If the old and new holders share a domain, this removal is undone by the write
                // to domainToBootstrapMap below.
                domainToBootstrapMap.Remove(oldDomain);
            }

            String domain = info.getDomain();
            // Both maps are written with the same holder, so an address and its domain always
            // resolve to one instance.
            hostPortStringToBootstrapMap[addr] = info;
            domainToBootstrapMap[domain] = info;
        }

        /// <summary>
        /// With force set, cached entries are ignored and a new catalog round trip is always made.
        /// The result then replaces any cached entry for this address.
        /// </summary>
        public static BootstrapInfoHolder bootstrap(HostPortHolder hostPortHolder, ClientProperties clientProps, 
                                                                          bool force, XIOServiceMessageHandler xioMessageHandler)
        {
            if (LOGGER.IsEntryEnabled)
                LOGGER.Entry("bootstrap {0}", hostPortHolder);

            // A missing handler is replaced with a default one built only from the client
            // properties.
            if (xioMessageHandler == null)
                xioMessageHandler = new XIOServiceMessageHandler(null, clientProps);

            // The cache key is the holder's exact string form. "h1:p1,h2:p2" and "h2:p2,h1:p1" are
            // therefore different keys, and the overlap search below joins them.
            string addr = hostPortHolder.ToString();
            BootstrapInfoHolder bsInfo = null;

            if ( ! force ) 
            {
                if ( hostPortStringToBootstrapMap.ContainsKey(addr) )
                {
                    bsInfo = (BootstrapInfoHolder) hostPortStringToBootstrapMap[addr];
                }
                // No exact key matched. Any cached address string that shares at least one numeric
                // host:port with this one is treated as the same catalog.
                if (bsInfo == null)
                {
                    // Suppose we were trying to bootstrap h1:p1,h2:p2,nick1:2809, but we had previously cached 
                    // h1:p1,h2:p2,nick2:2809, with the same BootstrapInfoHolder.  Go through the list of addresses 
                    // that are in the hostPortStringToBootstrapMap, and see if we've added any of them 
                    // when bootstrapping for another address before.

                    string[] addressesToBootstrapWith = XioDotNetUtils.convertHostPortsToNumerics(XioDotNetUtils.splitAndTrim(addr));
                    // Iterates over a snapshot-free key view while updateLocalCache may add keys;
                    // the loop breaks right after that write.
                    ICollection<string> bootstrappedAddrs = hostPortStringToBootstrapMap.Keys;
                    foreach (string bootstrappedAddr in bootstrappedAddrs)
                    {
                        string[] bootstrappedAddresses = XioDotNetUtils.convertHostPortsToNumerics(XioDotNetUtils.splitAndTrim(bootstrappedAddr));
                        if (XioDotNetUtils.haveCommonElement(addressesToBootstrapWith, bootstrappedAddresses))
                        {
                            try
                            {
                                bsInfo = (BootstrapInfoHolder)hostPortStringToBootstrapMap[bootstrappedAddr];
                                // Caches the new address string against the existing holder, so
                                // the next call hits the exact-key path.
                                updateLocalCache(addr, bsInfo);
                                break;
                            }
                            catch (CacheKeyNotFoundException e)
                            {
                                // Another thread removed the entry between listing and reading.
                                // The search goes on with the next key.
                                LOGGER.TraceException("Method: bootstrap", e);
                            }
                        }
                    }
                }
            }

            // Reached when nothing is cached or force is set. doBootstrapMessage must run before
            // updateLocalCache, because the domain it sets is the key in domainToBootstrapMap.
            if (bsInfo == null)
            {
                // Do the lookup in the registry to get the catalog and dist registry actor names
                IList<ActorRef> xioRegistryActorWrappers = XIORegistry.GetXIORegistryActors(hostPortHolder);

                // Initialize the outgoing connection controller with the local client configs because they will be shared.
                XIOConnectionControllerFactory.Initialize(clientProps);

                // Create a ActorRef for the catalog server with transparent failover
                ActorRef loadBalancingCatalogActorWrapper = 
                    new LoadBalancingActorRef("/XIOCatalogActor", xioRegistryActorWrappers, 
                                            xioMessageHandler.getClientSecurityContext()); 

                // Create a ActorRef for the catalog registry server with transparent failover
                LoadBalancingActorRef loadBalancingCatalogRegistryActorWrapper = 
                    new LoadBalancingActorRef(xioRegistryActorWrappers);

                // Create a place to store all this stuff
                bsInfo = new BootstrapInfoHolder(loadBalancingCatalogActorWrapper, xioRegistryActorWrappers, 
                                                               loadBalancingCatalogRegistryActorWrapper);

                // Want to do the bootstrap message regardless of whether this is an initial bootstrap,
                // as it also serves the purpose of fetching the domain from the catalog.
                doBootstrapMessage(bsInfo, hostPortHolder, xioMessageHandler);

                // Store this off for later use
                updateLocalCache(addr, bsInfo);

                if (LOGGER.IsExitEnabled)
                    LOGGER.Exit("bootstrap: complete, {0}", bsInfo);

                return bsInfo;

            } // End if we currently don't have any cached bootstrap info
            else
            {
                if (LOGGER.IsExitEnabled)
                    LOGGER.Exit("bootstrap: cached, {0}", bsInfo);

                return bsInfo;
            }

        } // End method bootstrap

        // Send a bootstrap message to the catalog to learn the domain of this client.
        private static void doBootstrapMessage(BootstrapInfoHolder bsInfo, HostPortHolder hostPortHolder, 
                                               XIOServiceMessageHandler xioMessageHandler)
        {
            if (LOGGER.IsEntryEnabled)
                LOGGER.Entry("doBootstrapMessage {0}", bsInfo);

            // Blocks on the catalog reply. Its only effect on bsInfo is to set the domain.
            ActorRef outCatalogActor = bsInfo.getCatalogActorRef();

            BootStrapRequest.Builder bootstrapMessage = BootStrapRequest.CreateBuilder();
            ByteString localEndPointId = XIORegistry.GetLocalEndPointID();
            bootstrapMessage.AddRangeEndpoints(XIORegistry.GetEndpointsForEndpointID(localEndPointId));

            bootstrapMessage.EndpointId = localEndPointId;

            MessageInfo reqMsgInfo = xioMessageHandler.createMessageInfo(bootstrapMessage.Build());
            BootStrapResponse resp = null;

            Future future = outCatalogActor.Ask(reqMsgInfo);
            resp = (BootStrapResponse)xioMessageHandler.getMessage(future);
            
            string domain = resp.Domain;
            // Without this the holder would be cached under a null domain.
            bsInfo.setDomain(domain);

            if (LOGGER.IsExitEnabled)
                LOGGER.Exit("doBootstrapMessage");
        } // End method doBootstrapMessage

        // Does a lookup of the distributed xio registry from the catalog for a given name
        public static IList<ActorRef> findAllRemote(string name)
        {
            // Waits on the bootstrap latch, like every getDefaultBootstrapInfo call.
            if (getDefaultBootstrapInfo() == null)
                throw new ObjectGridXIOException("Cannot do findRemote(String name) without defaultBootstrapInfo");
            return XIORegistry.FindAllRemote(name, getDefaultBootstrapInfo().getCatalogRegistryActorRefs());
        }

        // Does a lookup of the distributed xio registry from the catalog for a given name
        public static IList<ActorRef> findAllRemote(string name, string domain)
        {
            // Unlike getDefaultBootstrapInfo, this never waits for a domain that is not yet known.
            BootstrapInfoHolder bsInfo = (BootstrapInfoHolder)domainToBootstrapMap[domain];
            if (bsInfo == null)
            {
                throw new ObjectGridXIOException("could not find bootstrap info for domain=" + domain);
            }
            return XIORegistry.FindAllRemote(name, bsInfo.getCatalogRegistryActorRefs());
        }

        public static BootstrapInfoHolder getDefaultBootstrapInfo()
        {
            // Never times out. It logs a warning every 5 seconds until setDefaultBootstrapInfo
            // counts the latch down.
            while (bootstrapInfoLatch.await(5000) == false )
            {
                LOGGER.Warn(new MessageKey("BOOTSTRAP_FAILURE_CWOBJ2412"));
            }

            // Only possible if null was passed to setDefaultBootstrapInfo.
            if (defaultBootstrapInfo == null)
            {
                throw new ObjectGridXIOException("The XIOCatalogActorWrapper for the local domain " 
                    + " has not yet been resolved.");
            }
            return defaultBootstrapInfo;
        }

        /// <summary>
        /// The first call releases all waiters. Later calls only replace the stored value, because
        /// the latch is already at zero.
        /// </summary>
        public static void setDefaultBootstrapInfo(BootstrapInfoHolder defaultBootstrapInfo)
        {
            XIOCatalogBootstrap.defaultBootstrapInfo = defaultBootstrapInfo;
            bootstrapInfoLatch.countDown();
        }

        public static BootstrapInfoHolder getBootstrapInfo(string domain)
        {
            BootstrapInfoHolder bsInfo = (BootstrapInfoHolder)domainToBootstrapMap[domain];
            if (bsInfo != null)
                return bsInfo;

            throw new ObjectGridXIOException("The bootstrap info for domain " + domain
                + " has not yet been resolved.");
        }

        public static XIORef resolve(string bindName)
        {
            if (LOGGER.IsEntryEnabled)
                LOGGER.Entry("resolve {0}",bindName);

            // Waits for the default bootstrap. Unlike doBootstrapMessage, the reply is read
            // straight from the future, not through a message handler.
            ActorRef cat = getDefaultBootstrapInfo().getCatalogActorRef();
            ResolveRequest.Builder resolveMessage = ResolveRequest.CreateBuilder();
            resolveMessage.SetBoundName(bindName);
            MessageInfo msgInfo = MessageInfoFactory.GetInstance().CreateMessageInfo(resolveMessage.Build());
            Future future = cat.Ask(msgInfo);
            BindInfoMessage resolveReply = (BindInfoMessage)future.Get().GetMessage();

            XIORef result = null;
            // Returns null when the bound name has no IOR in the reply.
            if (resolveReply.HasXioRefIor)
                result = XIOChannelUtils.resolveXIORefIOR(resolveReply.XioRefIor);

            if (LOGGER.IsExitEnabled)
                LOGGER.Exit("resolve {0}", result);

            return result;
        }
    }
}
