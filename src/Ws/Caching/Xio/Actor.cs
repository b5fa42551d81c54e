using System;

using IBM.VeltaNor.Caching;

using IBM.Ws.Caching;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Utils;


namespace IBM.Ws.Caching.Xio
{
    using SysComp = System.ComponentModel;
    using SysConfig = System.Configuration;
    using SysDraw = System.Drawing;
    using SysColl = System.Collections;
    using SysData = System.Data;
    using SysLink = System.Web.UI.WebControls;

    /**
     * A Actor is an Acting entity that also encapsulates itself within
     * LocalActor so that it can be {@link #Tell}ed to by internal classes.  Receiving
     * is delegated to the contained {@link Acting} object. This is also the entity that will register itself with
     * the {@link XIORegistry}.  Upon registration an {@link XIORef} is created that can then be used to look up this Actor
     * and communicate with it.
     *
     */
    internal class Actor : ActorRefImpl, LocalActor
    {
        private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger("Client.Xio", "Actor");

        protected String _name;
        protected Acting _a;
        protected XIOReferable _referable;
        protected bool _localAsync;
        
        public override bool doesLocalAsync()
        {
            return _localAsync;
        }

        /**
         * Allow for the setting of localAsync for local sends.
         * @param localAsync
         */
        public void setLocalAsync(bool localAsync)
        {
            _localAsync = localAsync;
        }

        /**
         * Constructor for a named Actor.
         * @param name
         */
        public Actor(String name)
            : base()
        {
            this._name = name;
        }

        /**
         * Default constructor for a LocalActor.
         */
        public Actor()
            : base()
        {
            /* empty body */
        }

        /**
         * Constructor for an Actor with an Acting.  An Actor is an Acting because it
         * must respond to the {@link LocalActor#Receive(MessageInfo)} because it is LocalActor.  This constructor allows
         * any entity to be wrapped in a local actor context so that it can receive {@link #Ask(MessageInfo)}s and {@link #Tell}s
         * @param acting The entity to be made into a LocalActor
         */
        public Actor(Acting acting)
            : base()
        {
            this._a = acting;
        }

        /** @return The name */
        public String GetName()
        {
            return this._name;
        }

        /**
         * Stub method. This can be used to Register in {@link XIORegistry} messages beyond
         * {@link XIORegistered}  and {@link ActorRefImpl}
         * @see ActorRefImpl
         */
        protected void Init()
        {
        }

        protected void PreRegistration()
        {
        }

        protected void PostRegistration(XIOReferable referable)
        {
        }

        protected void Shutdown()
        {
        }

        protected void StartSequence()
        {
            if (GetID() == null)
            {
                Init();
                PreRegistration();
                XIOReferable referable = XIORegistry.Register(this);
                this._referable = referable;
                PostRegistration(referable);
            }
            else
            {
                throw new AlreadyRegisteredException(_name);
            }
        }

        /**
         * Starts the Actor by registering it with the {@link XIORegistry}.
         */
        public void Start()
        {
            StartSequence();
        }

        /**
         * Stops the Actor.  This will deregister it via the {@link XIORegistry}.
         *
         */
        public void Stop()
        {
            /* if this is not registered then we can't stop it */
            if (this._id != null)
            {
                XIORegistry.DeRegister(_referable);
                Shutdown();
            }
        }

        /** @see LocalActor#Receive(MessageInfo) */
        public virtual void Receive(MessageInfo message)
        {
            if (this._a == null)
            {
                throw new GridException("Must override the receive method if this is not an Acting wrapping Actor");
            }
            try
            {
                this._a.Receive(message);
            }
            catch (ObjectGridXIOException e)
            {
                LOGGER.FirstFail("Receive: " + message.GetMessage(false).ToString() + "[" + message.GetSender().ToString() + "]; id = " + message.GetRequestID() + "; mi = " + message.ToString() + "; exception caught = " + e.ToString());
                throw;
            }
            catch (Exception t)
            {
                LOGGER.FirstFail("Receive: " + message.GetMessage(false).ToString() + "[" + message.GetSender().ToString() + "]; id = " + message.GetRequestID() + "; mi = " + message.ToString() + "; exception caught = " + t.ToString());
                throw;
            }
        }
            

        /** @see LocalActor#GetActorRef() */
        public ActorRef GetActorRef()
        {
            return this;
        }

        /** @see LocalActor#GetActing() */
        public Acting GetActing()
        {
            return this._a;
        }

        /** @see Object#ToString() */
        public override String ToString()
        {
            return base.ToString() + ",acting=" + this._a;
        }
    }
}
