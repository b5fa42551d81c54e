/*
 * Holds the actor references a client receives during bootstrap: a catalog load-balancing actor, a
 * list of catalog registry actors and a registry load-balancing actor. All three are fixed at
 * construction. A domain name is set separately through setDomain. The getters hand back the
 * stored references unchanged, so callers share the list that was passed in.
 */
using System.Collections;
using System.Collections.Generic;

namespace IBM.Ws.Caching.Xio
{
    internal class BootstrapInfoHolder
    {
        public LoadBalancingActorRef getRegistryLoadBalancingActor()
        {
            return _registryLoadBalancingActor;
        }

        IList<ActorRef> _catalogRegistryActorRefs;
        string _domain;
        ActorRef _catalogLoadBalancingActor;
        LoadBalancingActorRef _registryLoadBalancingActor;

        public string getDomain() { return _domain; }

        /// <summary>
        /// The domain is not a constructor argument, so getDomain returns null until setDomain is
        /// called.
        /// </summary>
        public BootstrapInfoHolder(ActorRef catalogLoadBalancingActor, IList<ActorRef> catalogRegistryActorRefs, LoadBalancingActorRef registryLoadBalancingActor)
        {
            _catalogRegistryActorRefs = catalogRegistryActorRefs;
            _catalogLoadBalancingActor = catalogLoadBalancingActor;
            _registryLoadBalancingActor = registryLoadBalancingActor;
        }

        public IList<ActorRef> getCatalogRegistryActorRefs()
        {
            return _catalogRegistryActorRefs;
        }

        public void setDomain(string domain)
        {
            this._domain = domain;
        }

        public ActorRef getCatalogActorRef() { return _catalogLoadBalancingActor; }

    }
}
