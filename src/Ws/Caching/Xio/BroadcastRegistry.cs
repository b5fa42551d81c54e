using System;
using System.Collections.Generic;

using Logger = IBM.Ws.Caching.Logging.ClientLogger;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Static registry of broadcast listeners keyed by name. A listener whose name is null is filed
    /// under GLOBAL.
    /// </summary>
    internal class BroadcastRegistry
    {
        private static readonly Logger logger = Logger.GetClientLogger("Client.XIO", "BroadcastRegistry");

        public const string GLOBAL = "*";

        /// <summary>
        /// Arrays stored here are never changed after they are published. Register and deregister
        /// swap in a new array instead, so dispatch can use a fetched array without holding the
        /// lock.
        /// </summary>
        private static readonly IDictionary<string, BroadcastListener[]> listeners = new Dictionary<string, BroadcastListener[]>();
        // Introduce a ReaderWriter Lock such that multiple threads can concurrently read the array.
        // Since writes to the array should happen infrequently, these could stall if there is a read in progress though.
        private static Utils.RWLock rwlock = new Utils.RWLock("BroadcastRegistry");

        internal static void dispatch(string name, MessageInfo message)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("dispatch [{0}] {1}", name, message);

            // Avoid creating lock contention on hashtable: first access it within a ReaderWriter lock which means
            // multiple threads can access it for read at a time. Later render the listeners after the lock to avoid
            // delaying writes to the array if a read operation is done.
            BroadcastListener[] visibleListeners = null;
            rwlock.startReading();
            try
            {
                listeners.TryGetValue(name, out visibleListeners);
            }
            finally
            {
                rwlock.stopReading();
            }

            // Avoid data buffers being disposed, if there is an error in dispatching to one listener.
            // Need the buffers to dispatch to other listeners.
            IBM.Ws.Caching.Utils.XsByteBuffer[] chunks = message.GetChunks();

            // With nobody to receive the message, its chunks are released here, because no
            // listener will take them.
            if (visibleListeners == null || visibleListeners.Length == 0)
            {
                XsByteBufferUtilsInternal.releaseBufferArray(chunks);

                if (logger.IsExitEnabled)
                    logger.Exit("dispatch: nobody registered for message");
                return;
            }

            BroadcastListener listener = null;

            // If there are registered listeners and there is chunked data duplicate for all but the first.
            // With the first one there won't be a need for duplicating the chunks.
            if (chunks != null)
            {
                MessageInfoImpl messageImpl = (MessageInfoImpl)message;

                // Listeners from index 1 on each get a cloned message with duplicated chunks.
                // Index 0 is handled last and gets the original message.
                for (int i = 1; i < visibleListeners.Length; i++)
                {
                    listener = visibleListeners[i];
                    MessageInfo message2 = null;

                    try
                    {
                        // The clone happens inside the try, so a failure for one listener is only
                        // traced and dispatch goes on to the rest.
                        message2 = (MessageInfo)messageImpl.Clone();

                        IBM.Ws.Caching.Utils.XsByteBuffer[] duplicateChunks = new IBM.Ws.Caching.Utils.XsByteBuffer[chunks.Length];
                        for (int j = 0; j < chunks.Length; j++)
                        {
                            duplicateChunks[j] = chunks[j].duplicate();
                        }

                        message2.SetChunks(duplicateChunks);

                        listener.onBroadcast(message2);
                    }
                    catch (Exception ex)
                    {
                        if (logger.IsTraceEnabled)
                            logger.Trace("dispatch: Error dispatching to listener: {0}, {1} {2} {3}", listener, ex.GetType(), ex.Message, message2.ToString());
                    }
                }
            }
            else
            {
                // Without chunks there is nothing to duplicate, so every listener from index 1 on
                // gets the message itself.
                for (int i = 1; i < visibleListeners.Length; i++)
                {
                    listener = visibleListeners[i];
                    try
                    {
                        listener.onBroadcast(message);
                    }
                    catch (Exception ex)
                    {
                        if (logger.IsTraceEnabled)
                            logger.Trace("dispatch: Error dispatching to listener: {0}, {1} {2} {3}", listener, ex.GetType(), ex.Message, message.ToString());
                    }
                }
            }

            // Always dispatch to at least one listener.
            try
            {
                // The original message and its buffers go last, after all the duplicates have been
                // made. A listener that disposes them can then no longer affect the others.
                listener = visibleListeners[0];
                listener.onBroadcast(message);
            }
            catch (Exception ex)
            {
                if (logger.IsTraceEnabled)
                    logger.Trace("dispatch: Error dispatching to listener, {0}, {1} {2} {3}", listener, ex.GetType(), ex.Message, message.ToString());
            }

            if (logger.IsExitEnabled)
                logger.Exit("dispatch");
        }

        internal static void register(BroadcastListener listener)
        {
            if (listener == null)
                return;

            if (logger.IsEntryEnabled)
                logger.Entry("register [{0}] {1}", listener.getName(), listener);

            string listername = listener.getName();
            if (listername == null)
                listername = BroadcastRegistry.GLOBAL;

            rwlock.startWriting();
            try
            {
                BroadcastListener[] theListeners = null;
                if (!listeners.TryGetValue(listername, out theListeners))
                {
                    // No entries for this cache listener, add one.
                    theListeners = new BroadcastListener[1] { listener };
                    // A one-element array is stored for the first listener under a name.
                    listeners[listername] = theListeners;
                }
                else
                {
                    // Create a new array with an extra element. Copy the existing array with existing elements.
                    // We are not simply adding elements to existing array as that may impact concurrent dispatch.
                    BroadcastListener[] newListeners = new BroadcastListener[(theListeners.Length + 1)];
                    Array.Copy(theListeners, 0, newListeners, 0, theListeners.Length);

                    // Add the new to the end.
                    newListeners[theListeners.Length] = listener;
                    listeners[listername] = newListeners;
                }
            }
            finally
            {
                rwlock.stopWriting();
            }

            if (logger.IsExitEnabled)
                logger.Exit("register");
        }

        internal static void deregister(BroadcastListener listener)
        {
            if (listener == null)
                return;

            if (logger.IsEntryEnabled)
                logger.Entry("deregister [{0}] {1}", listener.getName(), listener);

            string listername = listener.getName();
            if (listername == null)
                listername = BroadcastRegistry.GLOBAL;

            rwlock.startWriting();
            try
            {
                BroadcastListener[] theListeners = null;
                if (listeners.TryGetValue(listername, out theListeners))
                {
                    int index = -1;
                    for (int i = 0; i < theListeners.Length; i++)
                    {
                        // Only the first matching entry is removed. If the same listener was
                        // registered twice, one copy stays.
                        if (theListeners[i].Equals(listener))
                        {
                            index = i;
                            break;
                        }
                    }

                    if (-1 != index)
                    {
                        // The name's entry is removed once its last listener goes, so dispatch
                        // then finds no array for it.
                        if (1 == theListeners.Length)
                        {
                             // No listeners remaining; dereference
                            listeners.Remove(listername);
                        }
                        else
                        {
                            // Other listeners exist for this name; must recreate the array

                            BroadcastListener[] newListeners = new BroadcastListener[theListeners.Length - 1];

                            int inew = 0;

                            // The loop stops once the new array is full, and skips the removed
                            // index.
                            for (int i = 0; inew < newListeners.Length; i++)
                            {
                                if (i != index)
                                    newListeners[inew++] = theListeners[i];
                            }

                            listeners[listername] = newListeners;
                        }
                    }
                }
            }
            finally
            {
                rwlock.stopWriting();
            }

            if (logger.IsExitEnabled)
                logger.Exit("deregister");
        }
    }
}
