using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Google.ProtocolBuffers;
using IBM.Ws.Caching.Logging;
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Utils;
using Modify = IBM.Ws.Caching.Logging.Modify;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// LoadBalancingActorRef is an implementation of ActorRef. It serves as the
    /// foundation of network traffic re-routing. When created with an actor name,
    /// it consults the XIO registry actors and binds to the first one that holds
    /// the named actor; otherwise it binds to one of the shuffled registry actors.
    /// All calls are dispatched to the currently bound ActorRef. If no registry
    /// actor can be found that implements the desired function, an
    /// ObjectGridXIOException is thrown.
    /// </summary>
    class LoadBalancingActorRef : ActorRef, XIORegistered, Identifiable
    {
        private static readonly ClientLogger LOGGER = ClientLogger
        .GetClientLogger("Client.Xio", "LoadBalancingActorRef");

        private IList<ActorRef> _xioRegistryActors;

        private ActorRef _currentActorRef;

        /// <summary>
        /// Index into the registry list where the next FindFirst search starts. It is updated to
        /// the position of the last actor found.
        /// </summary>
        private int _currentPosition = 0;

        /// <summary>
        /// Use this ctor when you need a specific actor on any of the
        /// xioRegistryActors
        /// </summary>
        /// <param name="actorName"></param>
        /// <param name="xioRegistryActors"></param>
        public LoadBalancingActorRef(String actorName,
                               IList<ActorRef> xioRegistryActors,
                               ClientSecurityContext clientSC)
        {
            _clientSecurityContext = clientSC;
            _actorName = actorName;
            _xioRegistryActors = xioRegistryActors;
            // The named lookup runs in the constructor, so construction throws
            // ObjectGridXIOException when no registry actor has the name.
            findValidActor();
            if (LOGGER.IsDebugEnabled)
                LOGGER.Debug("LoadBalancingActorRef ctor: " + actorName
                             + "xio registry actors: "
                             + Modify.ToString(xioRegistryActors));
        }

        private String _actorName = null;

        private ClientSecurityContext _clientSecurityContext;



        /// <summary>
        /// Binds to one of the registry actors, chosen after shuffling them.
        /// </summary>
        /// <param name="xioRegistryActors"></param>
        public LoadBalancingActorRef(IList<ActorRef> xioRegistryActors)
        {
            // Shuffles the caller's list in place before binding to its first element. The list
            // must be non-empty.
            XioDotNetUtils.shuffle( xioRegistryActors );
            _xioRegistryActors = xioRegistryActors;
            _currentActorRef = _xioRegistryActors[0];
        }


        /// <summary>
        /// Look through the registry actors and find from the sequence, the first
        /// one with the named actor. Interpreted, findValidActor looks through the
        /// registry actors to find the actor whose name matches[ActorName] (if
        /// actorName != NULL). This method is synchronized.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void findValidActor()
        {
            if (_actorName != null)
            {
                findValidNamedActor();
            }
            else
            {
                findValidRegistryActor();
            }
        }


        /// <summary>
        /// Synchronized method to find a registered and named actor
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void findValidNamedActor()
        {
            // Index 0 of the result is the matching ActorRef and index 1 is its position. Null
            // means no registry actor has the name.
            Object[] ret = XIORegistry.FindFirst(
                        _actorName, _xioRegistryActors, _currentPosition, 
                        _clientSecurityContext);
            if (ret == null)
            {
                throw new ObjectGridXIOException();
            }
            _currentActorRef = (ActorRef)ret[0];
            _currentPosition = (int)ret[1];
        }


        /// <summary>
        /// Leaves the current binding unchanged. For unnamed refs the binding made in the
        /// constructor stays in use.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void findValidRegistryActor()
        {
        }




        /// <summary>
        /// Every call goes to whichever ref is bound at that moment. These dispatch methods are not
        /// synchronized with the re-binding methods.
        /// </summary>
        public Future Ask(MessageInfo message, Callback c)
        {
            if (LOGGER.IsDebugEnabled)
                LOGGER.Debug("Ask: dispatch for " + this._actorName + " to ref="
                             + this._currentActorRef);
            return _currentActorRef.Ask(message, c);
        }

        public Future Ask(MessageInfo message)
        {
            return _currentActorRef.Ask(message);
        }

        public ByteString GetEndPointId()
        {
            return _currentActorRef.GetEndPointId();
        }

        public XIORef GetID()
        {
            return _currentActorRef.GetID();
        }

        public int GetRegistryID()
        {
            return _currentActorRef.GetRegistryID();
        }

        public int GetRegistryIndex()
        {
            return _currentActorRef.GetRegistryIndex();
        }

        public void Tell(MessageInfo message, ActorRef replyto)
        {
            _currentActorRef.Tell(message, replyto);
        }

        public void Tell(MessageInfo message)
        {
            _currentActorRef.Tell(message);

        }

        public bool doesLocalAsync()
        {
        	// this is on the client, any local execution is synchronous 
            return false;
        }
    }

}
