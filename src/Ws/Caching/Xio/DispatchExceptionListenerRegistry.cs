/*
 * Keeps one static table from actor references to lists of exception listeners, and hands each
 * incoming exception message to the listeners registered for that message's target actor. The
 * static constructor creates one instance and registers it with XIORegistry so that it can receive
 * messages. Callers add listeners with registerListener and remove them either for one actor or
 * across every actor with the deregisterListener overloads. The register, deregister and dispatch
 * methods are all marked Synchronized, so they run one at a time under the class type lock.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    internal class DispatchExceptionListenerRegistry : Actor
    {
        public const string ACTOR_NAME = "DispatchExceptionListenerRegistry";


        private static readonly IBM.Ws.Caching.Logging.ClientLogger LOGGER =
            IBM.Ws.Caching.Logging.ClientLogger.GetClientLogger("Client.Xio", DispatchExceptionListenerRegistry.ACTOR_NAME);



        /// <summary>
        /// Maps each actor reference to its listeners in registration order; a list is dropped from
        /// the table once deregistration leaves it empty.
        /// </summary>
        static IBM.Ws.Caching.Utils.SynchronizedHashTable<com.ibm.ws.xs.xio.protobuf.XIORef, System.Collections.Generic.IList<DispatchExceptionListener>> xioRef2Listeners
                      = new IBM.Ws.Caching.Utils.SynchronizedHashTable<com.ibm.ws.xs.xio.protobuf.XIORef, System.Collections.Generic.IList<DispatchExceptionListener>>();


        private DispatchExceptionListenerRegistry() :
            base(ACTOR_NAME)
        {
        }

        static DispatchExceptionListenerRegistry dlrActor = null;
        /// <summary>
        /// A DuplicateNameException from Register means an actor with this name is already
        /// registered, so it is ignored and dlrActor keeps the new, unregistered instance.
        /// </summary>
        static DispatchExceptionListenerRegistry()
        {
            try
            {
                dlrActor = new DispatchExceptionListenerRegistry();
                XIORegistry.Register(dlrActor);
            }
            catch (DuplicateNameException)
            {
                // its already registered
            } // try              
        }
        /// <summary>
        /// Empty on purpose: calling any static member runs the static constructor first, so this
        /// forces the registration.
        /// </summary>
        public static void initialize() { }

        /// <summary>
        /// The cast throws InvalidCastException if mi is not a MessageInfoImpl; messages that are
        /// not ExceptionMessage instances are only logged and dropped.
        /// </summary>
        public override void Receive(MessageInfo mi)
        {
            MessageInfoImpl mii = (MessageInfoImpl)mi;
            com.ibm.ws.xs.xio.protobuf.ExceptionMessage em =
            mii.GetMessage(false) as com.ibm.ws.xs.xio.protobuf.ExceptionMessage;

            if (em != null)
            {
                // Without a target actor there is no key to look up listeners by, so the message
                // is only logged.
                if (em.HasTargetActor)
                {
                    
                    if (LOGGER.IsDebugEnabled)
                        LOGGER.Debug("receive: dispatching exception to listeners.  type =" + em.ExceptionType + ", message=" + em.ExceptionMessage_ + ", em=" + em);

                    dispatchExceptionEncountered(em.TargetActor,em);
                }
                else
                {
                    if (LOGGER.IsDebugEnabled)
                        LOGGER.Debug("receive: No target actor for ExceptionMessage: type=" + em.ExceptionType + ", message=" + em.ExceptionMessage_ + ", em=" + em);
                }
            }
            else
            {

                if (LOGGER.IsDebugEnabled)
                    LOGGER.Debug("receive: ignoring message " + mii);
            }

        }

        // -----------------------------------------------------------
        /// <summary>
        /// Registers the listener for exceptions dispatched to the actor
        /// </summary>
        /// <param name="del">the listener</param>
        /// <param name="actorRef">the actor reference</param>
        /// <exception cref="ArgumentException"> if listener or actor reference are null</exception>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void registerListener(DispatchExceptionListener del, com.ibm.ws.xs.xio.protobuf.XIORef actorRef)
        {
            if (LOGGER.IsEntryEnabled)
                LOGGER.Entry("registerListener: listener=" + del + "; actorRef=" + XIORefUtility.toString(actorRef));



            // Both arguments are checked before the table is touched because null cannot serve as
            // a key or be dispatched to.
            if (del == null || actorRef == null)
            {
                throw new ArgumentException("Invalid argument(s), listener=" + del + " ref=" + XIORefUtility.toString(actorRef));
            }

            try
            {
                IList<DispatchExceptionListener> l = null;

                xioRef2Listeners.TryGetValue(actorRef, out l);

                // Duplicates are not checked, so registering the same listener twice for one actor
                // makes it receive each exception twice.
                if (l == null)
                {
                    l = new List<DispatchExceptionListener>();
                    l.Add(del);
                    xioRef2Listeners.Add(actorRef, l);
                }
                else
                {
                    l.Add(del);
                }
            }
            catch (Exception ex)
            {
                LOGGER.FirstFail("DispatchExceptionListenerRegistry.registerListener: Error registering listener (" + del + "); e=" + ex + "; actorRef=" + XIORefUtility.toString(actorRef) + "; xioRef2Listeners=" + IBM.Ws.Caching.Logging.Modify.ToString(xioRef2Listeners));
            }
            if (LOGGER.IsExitEnabled)
                LOGGER.Exit("registerListener");

        }


        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool deregisterListener(DispatchExceptionListener del, com.ibm.ws.xs.xio.protobuf.XIORef actorRef)
        {
            if (LOGGER.IsEntryEnabled)
                LOGGER.Entry("deregisterListener: " + del + "; actorRef=" + XIORefUtility.toString(actorRef));

            if (del == null || actorRef == null)
            {
                throw new ArgumentException("Invalid argument(s), listener=" + del + " ref=" + XIORefUtility.toString(actorRef));
            }

            // Stays false unless the actor's whole entry is removed: with listeners A and B on one
            // ref, removing A returns false and then removing B returns true.
            bool removed = false;

            try
            {
                IList<DispatchExceptionListener> l = null;

                xioRef2Listeners.TryGetValue(actorRef, out l);

                if (l != null)
                {

                    // List.Remove drops only the first matching occurrence, so a listener
                    // registered twice needs two calls.
                    l.Remove(del);

                    if (l.Count < 1)
                    {
                        object tempDel = xioRef2Listeners.Remove(actorRef);
                        if (tempDel != null)
                            removed = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LOGGER.FirstFail("DispatchExceptionListenerRegistry.deregisterListener: Error deregistering listener (" + del + "); e=" + ex + "; actorRef=" + XIORefUtility.toString(actorRef) + "; xioRef2Listeners=" + IBM.Ws.Caching.Logging.Modify.ToString(xioRef2Listeners));
            }

            if (LOGGER.IsExitEnabled)
                LOGGER.Exit("deregisterListener: " + removed);

            return removed;
        }



        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void deregisterListener(DispatchExceptionListener del)
        {
            if (LOGGER.IsEntryEnabled)
                LOGGER.Entry("deregisterListener: " + del);

            if (del == null)
                throw new ArgumentException("Listener is null");

            try
            {
                // Emptied keys are gathered first and removed after the loop so the table is not
                // changed while it is being enumerated.
                IList<com.ibm.ws.xs.xio.protobuf.XIORef> removedActorRefs = new List<com.ibm.ws.xs.xio.protobuf.XIORef>();

                foreach (KeyValuePair<com.ibm.ws.xs.xio.protobuf.XIORef, IList<DispatchExceptionListener>> kvp in xioRef2Listeners)
                {
                    IList<DispatchExceptionListener> l = kvp.Value;
                    if (l != null)
                    {
                        // As in the other overload, only one occurrence per actor's list is
                        // removed.
                        l.Remove(del);

                        if (l.Count < 1)
                        {
                            removedActorRefs.Add(kvp.Key);
                        }
                    }
                }

                foreach (com.ibm.ws.xs.xio.protobuf.XIORef ref1 in removedActorRefs)
                    xioRef2Listeners.Remove(ref1);

            }
            catch (Exception ex)
            {
                LOGGER.FirstFail("DispatchExceptionListenerRegistry.deregisterListener: Error deregistering (" + del + "); xioRef2Listeners=" + IBM.Ws.Caching.Logging.Modify.ToString(xioRef2Listeners) + "; e=" + ex);

            }

            if (LOGGER.IsExitEnabled)
                LOGGER.Exit("deregisterListener");

        }


        /// <summary>
        /// Called from Receive for each exception message that names a target actor; an actor with
        /// no listeners is a no-op with count 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        static void dispatchExceptionEncountered(com.ibm.ws.xs.xio.protobuf.XIORef actorRef, com.ibm.ws.xs.xio.protobuf.ExceptionMessage exception)
        {
            if (LOGGER.IsEntryEnabled)
                LOGGER.Entry("dispatchExceptionEncountered: actorRef=" + XIORefUtility.toString(actorRef) + "; exception= " + exception);

            int count = 0;

            DispatchExceptionListener[] list = null;
            IList<DispatchExceptionListener> l = null;

            xioRef2Listeners.TryGetValue(actorRef, out l);

            if (l != null)
            {
                // The list is copied to an array under its own lock so that listeners are called
                // on a snapshot rather than the live list.
                lock (l)
                {
                    list = new DispatchExceptionListener[l.Count];
                    l.CopyTo(list, 0);
                }

                foreach (DispatchExceptionListener del in list)
                {
                    if (LOGGER.IsDebugEnabled)
                        LOGGER.Debug("dispatchExceptionEncountered: dispatching to " + del);

                    // No catch here, so an exception from one listener stops the remaining
                    // listeners and propagates to Receive.
                    del.dispatchException(actorRef, exception);
                    // Counts only listeners that returned normally and is used just for the exit
                    // log.
                    count++;
                }
            }

            if (LOGGER.IsExitEnabled)
                LOGGER.Exit("dispatchExceptionEncountered: dispatched to " + count + " listeners");
        }

    }// class DispatchExceptionListenerRegistry
}
