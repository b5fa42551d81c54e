namespace IBM.Ws.Caching.Transport
{
    // a collection of helper classes

    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Net.Sockets;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using System.Net.Security;
    using System.Diagnostics;
    using System.Security.Authentication;
    using IBM.Ws.Caching.Transport;
    using IBM.Ws.Caching.Logging;
    using IBM.Ws.Caching.Security;
    using IBM.Ws.Caching.Properties;

    /// <summary>
    /// Owns the SSL callback settings and the single ConnectionPool. The callback passed in is
    /// invoked by the pool each time it connects a client.
    /// </summary>
    class ConnectionFactory
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Transport", "ConnectionFactory");

        internal ClientProperties Config { get; private set; }
        private ConnectionPool Pool;

        public SSLCallback sslcb;

        internal ConnectionFactory(AsyncCallback callback, ClientProperties props)
        {
            if (props == null) throw new System.ArgumentNullException("No properties provided");
            this.Config = props;
            this.sslcb = new SSLCallback();
            // SSL settings are loaded before the pool exists, since the pool passes sslcb to every
            // client it creates.
            sslcb.LoadProperties(this.Config);
            this.Pool = new ConnectionPool(this, callback);
        }

        internal void EstablishConnection(XIOTargetServer target)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("EstablishConnection: {0}", target);
            }
            this.Pool.EstablishConnection(target);
        }

        internal TcpClientStream GetWriter(XIOTargetServer target)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("GetWriter: {0}", target);
            }
            TcpClient client = null;
            try
            {
                // If Get throws, client is still null and nothing is released here. Only a failure
                // after a client was handed out releases it back.
                this.Pool.Get(target, out client);
                return client.Stream;
            }
            catch (Exception)
            {
                if (client != null)
                {
                    client.Release();
                }
                throw;
            }
        }

        /**
        * Close all connections to a certain target
        */
        internal void Close(XIOTargetServer target)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Closing connections to {0}", target);
            }
            this.Pool.Close(target);
        }

        /**
         * Close all connections we've opened so far
         */
        internal void CloseAll()
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Closing all connections");
            }
            this.Pool.Close();
        }

        internal void Release(TcpClient client)
        {
            this.Pool.Release(client);
        }

    }


    /// <summary>
    /// A target's identity is its resolved address plus port, not the host name, so two names that
    /// resolve to the same address are equal.
    /// </summary>
    internal class XIOTargetServer : IComparable<XIOTargetServer>
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Transport", "XIOTargetServer");
        internal int transportType = 20;
        internal string Host;
        internal IPAddress Address;
        internal int Port;
        private int hashcode;
        private string debug;

        internal XIOTargetServer(string inputHost, int inputPort)
        {
            this.Host = inputHost;
            this.Port = inputPort;

            // DNS resolution happens in the constructor, so creating a target can block, and it
            // throws if the name does not resolve.
            IPAddress[] addresses = Dns.GetHostAddresses(inputHost);

            // if we determine there is more than one, it won't matter
            this.Address = Utils.XioDotNetUtils.FindUsableIP(addresses);

            this.debug = inputHost + ":" + inputPort; // used in toString

            // our hashcode is slightly different from the java IP address hashcode, but
            // this is fine because only we make use of it.
            this.hashcode = 629 + this.Address.GetHashCode();
            hashcode = hashcode * 17 + this.Port;

            if (logger.IsTraceEnabled)
                logger.Trace("Created new targetserver: " + this);
        }


        public string getHost()
        {
            return Host;
        }

        public override string ToString()
        {
            return this.debug;
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }

            if ((obj == null) || !(obj is XIOTargetServer))
            {
                return false;
            }

            XIOTargetServer other = (XIOTargetServer)obj;

            // quick check - if the hashcodes differ, they can't be equal. We always include the
            // port in the hashcode, so we also always require that it is equal
            if (this.hashcode != other.hashcode || Port != other.Port)
            {
                return false; // differ, don't have same ip/port
            }

            return Address.Equals(other.Address);
        }

        public override int GetHashCode()
        {
            return hashcode;
        }

        /// <summary>
        /// Ordering is by hash code only, not by address or port.
        /// </summary>
        public int CompareTo(XIOTargetServer other)
        {
            return (hashcode - other.hashcode);
        }
    }


   /// <summary>
   /// TransportResult implements the async result interface for data transport API
   /// <para />
   /// This object is an extended AsyncResult. The stream classes pass the
   /// internal object into the async callback. In addition CompletedSynchronously
   /// is used to determine if a callback has occurred.
   /// <para />
   /// AsyncState is overridden for the write/connect so that it returns the
   /// write/socket object
   /// </summary>
   class TransportResult : IAsyncResult       
   {
        /// <summary>
        /// NotifyCallback sets this to the connected client.
        /// </summary>
        public object AsyncState { get; internal set; }
        public WaitHandle AsyncWaitHandle { get; private set; }
        public bool CompletedSynchronously { get; internal set; }
        public bool IsCompleted { get; internal set; }

        internal TransportResult()
        {
            // This must stay a ManualResetEvent, because ConnectComplete casts a connect result's
            // wait handle to that type before setting it.
            this.AsyncWaitHandle = new ManualResetEvent(false);
            this.CompletedSynchronously = false;
            this.IsCompleted = false;
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(this.GetType().Name).Append('@').Append(this.GetHashCode());
            sb.Append(",sync=").Append(this.CompletedSynchronously);
            return sb.ToString();
        }
   }



   /// <summary>
   /// PooledClientLockEntry holds the lock objects to used enforce the multiplicity limit and handle
   /// contention writing from multiple threads.
   /// </summary>
   class PooledLockEntry
   {
      public AutoResetEvent entryLock;
      public AutoResetEvent pendingLock;
      public TcpClient[] pooledEntries;

      public PooledLockEntry(ConnectionFactory factory)
      {
         this.entryLock = new AutoResetEvent(true);
         this.pendingLock = new AutoResetEvent(true);
         // The array length is the per-target connection limit. It must be at least 1, because
         // FindClient fills slot 0 when creating the entry.
         this.pooledEntries = new TcpClient[factory.Config.XIOMultiplicityLimit];
      }
   }

   /// <summary>
   /// ConnectionPool is a singleton managed by the ConnectionFactory which holds the
   /// xio pool of socket connections
   /// </summary>
   class ConnectionPool
   {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Transport", "ConnectionPool");

        private ConnectionFactory Factory;
        private AutoResetEvent PoolLock = new AutoResetEvent(true);
        /// <summary>
        /// Connections holds the TcpClients for each target
        /// </summary>
        private Dictionary<XIOTargetServer, PooledLockEntry> Connections;
        private uint ConnectionLimit;
        private AsyncCallback ConnectCallback;

        internal ConnectionPool(ConnectionFactory creator, AsyncCallback callback)
        {
            this.Factory = creator;
            this.ConnectCallback = callback;
            this.Connections = new Dictionary<XIOTargetServer, PooledLockEntry>();
        }

      /// <summary>
      /// Callback to invoke when an async connect is complete.
      /// </summary>
        private void NotifyCallback(TcpClient client)
        {
           // The result passed to the connect callback always has CompletedSynchronously false.
           TransportResult result = new TransportResult();
           result.AsyncState = client;
           this.ConnectCallback(result);
        }

      

      /// <summary>
      /// Finds or creates a pooled client for the target and connects it if needed.
      /// </summary>
        private TcpClient FindClient(XIOTargetServer Target)
        {
            TcpClient client = null;
            bool suppressLoggingOnException = false;
            PooledLockEntry tpoe = null;
            try
            {
                // ==============================================================================
                // Remove entry from dictionary, or create and add in its place
                // ==============================================================================
                PoolLock.WaitOne();
                try
                {
                    // The dictionary lock is held only for lookup or insert. A new entry gets its
                    // first client prefilled, so the slot search below is skipped for it.
                    this.Connections.TryGetValue(Target, out tpoe);
                    if (tpoe == null)
                    {
                        tpoe = new PooledLockEntry(this.Factory);
                        client = new TcpClient(this.Factory, Target, tpoe, this.Factory.sslcb);
                        tpoe.pooledEntries[0] = client;

                        this.Connections.Add(Target, tpoe);
                    }
                }
                finally
                {
                    PoolLock.Set();
                }

                // ==============================================================================
                // Block hear until we have the lock on this record
                // ==============================================================================
                tpoe.entryLock.WaitOne();
                try
                {
                    // By falling below this will throw any remaining lock holds (for exception path),
                    // no matter where we took them out. (i.e. in the loop below, or scoped out - exception path)
                    tpoe.pendingLock.Reset();
                    TcpClient[] tpes = tpoe.pooledEntries;
                    while (client == null)
                    {
                        for (int i = 0; i < tpes.Length; i++)
                        {
                            // An empty slot, or a released slot whose socket is no longer
                            // connected, gets a fresh unconnected client.
                            if ((tpes[i] == null) || ((tpes[i].Released == true) && (tpes[i].Connected == false)))
                            {
                                client = new TcpClient(Factory, Target, tpoe, this.Factory.sslcb);
                                tpes[i] = client;
                                break;
                            }
                            else if (tpes[i].Released)
                            {
                                // A released client marked ShouldClose is closed and replaced
                                // before reuse, so errors from a previous user never carry over.
                                if (tpes[i].ShouldClose)
                                {
                                    try
                                    {
                                        tpes[i].Close();
                                    }
                                    catch (Exception e)
                                    {
                                        if (logger.IsDebugEnabled)
                                        {
                                            logger.Debug("Error closing {0}, {1} '{2}'", tpes[i], e.GetType(), e.Message);
                                        }
                                    }
                                    tpes[i] = new TcpClient(Factory, Target, tpoe, this.Factory.sslcb);
                                }
                                client = tpes[i];
                                // The slot is claimed while entryLock is held, so no other thread
                                // can take the same client.
                                client.Released = false;                   // mark this one taken
                                break; // exit loop
                            }
                        }
                        if (client == null)
                        {
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("Waiting for a connection slot");
                            }
                            // till we get pulse that sasomething has been released
                            tpoe.pendingLock.WaitOne();
                        } // else if found one do nothing
                    } // while
                }
                finally
                {
                    // entryLock is released before connecting, so a slow connect does not block
                    // other threads for the same target.
                    tpoe.entryLock.Set();
                }

                if (client.Connected == false)
                {
                    // Connect the socket
                    try
                    {
                        // ConnectComplete sets the result's wait handle. A failed asynchronous
                        // connect delivers its exception through AsyncState, which is rethrown
                        // here.
                        IAsyncResult connectResult = client.Connect(new AsyncCallback(ConnectComplete));
                        if (connectResult.CompletedSynchronously == false)
                        {
                            if (logger.IsTraceEnabled)
                            {
                                logger.Trace("Waiting for async connect completion; " + connectResult);
                            }
                            connectResult.AsyncWaitHandle.WaitOne();

                            if (connectResult.AsyncState is Exception)
                            {
                                throw ((Exception)connectResult.AsyncState);
                            }
                        }

                        // The callback fires only for clients that were actually connected in this
                        // call.
                        this.NotifyCallback(client); // call user's callback...
                    }
                    catch (Exception e)
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug("Error on connect {0} '{1}'", e.GetType(), e.Message);
                            // This avoids logging the same failure again in the outer catch.
                            suppressLoggingOnException = true;
                        }
                        client.ShouldClose = true;
                        client.Released = true;                 // if failure to connect return to pool
                        if (tpoe != null) tpoe.pendingLock.Set();
                        throw;
                    }
                }

                return client;
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled && !suppressLoggingOnException)
                {
                    logger.Debug("Error in FindMessage {0} '{1}'", e.GetType(), e.Message);
                }
                if (client != null) client.Released = true;        // if failure to connect return to pool
                if (tpoe != null) tpoe.pendingLock.Set();
                throw;
            }
        }

        /**
       * Handler for callback from connect
       */
        internal void ConnectComplete(IAsyncResult result)
        {
            if (logger.IsTraceEnabled)
            {
                logger.Trace("Connect callback invoked; " + result);
            }
            ((ManualResetEvent)result.AsyncWaitHandle).Set();
        }

        /// <summary>
        /// Find client to target passed and establish a connection.
        /// </summary>
        /// <param name="Target"></param>
        internal void EstablishConnection(XIOTargetServer Target)
        {
            // Will throw an exception if we cannot find or create a connection
            TcpClient client = null;
            try
            {
                // If FindClient throws, client stays null and nothing is released here, because
                // FindClient has already handed back its slot.
                client = FindClient(Target);
            }
            finally
            {
                if (client != null)
                {
                    client.Released = true;                 // mark this one free
                    // This is specifically called by EstablishConnection that intends to
                    // intentionally hold on to some number of connections.  To do this,
                    // we must now unlock the Pending Lock, so that others will not have to
                    // wait for release to open one up, but rather will skip the whole thing
                    // and fully create a connection, until the connection pool can be
                    // fully utilized.
                    client.connectionPoolEntryReference.pendingLock.Set();
                }
            }
        }

        /// <summary>
        /// Get client to target passed. Used by functionality that does its own release after
        /// the operation being performed is complete.
        /// </summary>
        /// <param name="Target"></param>
        /// <param name="client"></param>
        internal void Get(XIOTargetServer Target, out TcpClient client)
        {
            // Will throw an exception if we cannot find or create a connection
            client = FindClient(Target);
        }

        /// <summary>
        /// Release client back to the connection pool.
        /// </summary>
        /// <param name="client"></param>
        internal void Release(TcpClient client)
      {
            PooledLockEntry connectionEntry = null;

            try
            {
                connectionEntry = client.connectionPoolEntryReference;  // NOTE: if a null ref exception occurs here
                // this is REALLY bad - it means that a client somewhere
                // is releasing something more than once (when it shouldn't be)
                // - OR - we are giving clients ConnectionPool TcpClient connections
                // that don't know where they came from!!! (bad programmer)
                if ((client.Connected == true) && (client.ShouldClose))
                {
                    client.Close();
                }
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Error releasing: {0} '{1}'", e.GetType(), e.Message);
                }
            }
            finally
            {
                // The slot is freed and a waiter is woken even if closing failed.
                client.Released = true;
                connectionEntry.pendingLock.Set();
            }
      }

      /// <summary>
      /// Safe way to close a socket
      /// </summary>
      /// <param name="client"></param>
      private void closeClient(TcpClient client)
      {
         // Only connected clients are closed; failures are logged and not rethrown, so one bad
         // socket does not stop the others from closing.
         if ((client != null) && (client.Connected == true))
         {
            try
            {
               client.Close();
            }
            catch (Exception e)
            {
               if (logger.IsDebugEnabled)
               {
                  logger.Debug("Error closing socket {0}, {1} '{2}'", client, e.GetType(), e.Message);
               }
            }
         }
      }

      /// <summary>
      /// Close the pool of connections held for this Target
      /// </summary>
      /// <param name="Target"></param>
      internal void Close(XIOTargetServer Target)
      {
         PooledLockEntry tpoe = null;

         // wait on lock until we can get the dictionary put back
         try
         {
            this.PoolLock.WaitOne();
            if (this.Connections.TryGetValue(Target, out tpoe))
            {
               // The entry is removed under the lock but closed outside it. Later FindClient calls
               // for this target then build a new entry instead of waiting on this one.
               this.Connections.Remove(Target); // hold on to the entry till we know its closed...
            }
         }
         finally
         {
            this.PoolLock.Set();
         }

         if (tpoe == null || tpoe.pooledEntries == null)
             return;

         // Every slot is closed whether or not it is released, so clients still in use by other
         // threads also lose their connection.
         foreach (TcpClient client in tpoe.pooledEntries)
         {
            closeClient(client);
         }
      }

      /// <summary>
      /// Close all connections
      /// </summary>
      internal void Close()
      {
         Dictionary<XIOTargetServer, PooledLockEntry> tempDictionary;

         // Wait till we have the control of the pool
         try
         {
            this.PoolLock.WaitOne();
            tempDictionary = this.Connections;
            // The whole dictionary is swapped under the lock and closed outside it, so new
            // requests proceed with an empty pool meanwhile.
            this.Connections = new Dictionary<XIOTargetServer, PooledLockEntry>();
         }
         finally
         {
            this.PoolLock.Set();
         }

         if (tempDictionary == null || tempDictionary.Count == 0)
            return;

         foreach (PooledLockEntry tpoe in tempDictionary.Values)
         {
            if (tpoe.pooledEntries != null)
            {
               foreach (TcpClient client in tpoe.pooledEntries)
               {
                  closeClient(client);
               }
            }
         }
      }
   }
}
