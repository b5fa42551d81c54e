using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Transport;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Creates and caches XIO connection controllers for target servers.
    /// Each distinct client configuration gets its own factory.
    /// </summary>
    internal class XIOConnectionControllerFactory
    {
        // the default factory with default client properties
        private static XIOConnectionControllerFactory defaultFactory;

        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Transport", 
            "XIOConnectionControllerFactory");

        // uniqueue factories for custom client properties
        // each configuration gets a new factory, so clients with the same configuration share the factory
        private static readonly object FactoryLock = new Object();
        private static System.Collections.Generic.IDictionary<Properties.ClientProperties, XIOConnectionControllerFactory> uniqueFactories
            = new System.Collections.Generic.Dictionary<Properties.ClientProperties, XIOConnectionControllerFactory>();

        /// <summary>
        /// This must be invoked once before any other methods.
        /// </summary>
        public static void Initialize(Properties.ClientProperties props)
        {
            // All factory creation and the dictionary swap in Shutdown happen under this lock, so
            // a given properties object maps to one factory even when several clients initialize
            // at once.
            lock (FactoryLock)
            {
                if (defaultFactory == null) // no more contention
                {
                    // The first call fixes the default factory and the byte buffer manager setup;
                    // later calls with other properties only add entries and never replace the
                    // default.
                    defaultFactory = new XIOConnectionControllerFactory(props);

                    Utils.XsByteBufferManager.Initialize(props);
                    // Registering the default under its own properties lets a later SSL lookup
                    // with equal properties reuse it instead of building a second factory.
                    uniqueFactories[props] = defaultFactory;
                }
                else if (!uniqueFactories.ContainsKey(props))
                {
                    // unique set of properties we don't know about yet
                    uniqueFactories[props] = new XIOConnectionControllerFactory(props);
                }
                //else: nothing to do: config already known
            }
        }

        /// <summary>
        /// Shuts down this XIO connection controller factory and all of its associated controllers.
        /// </summary>
        public static void Shutdown()
        {
            lock (FactoryLock)
            {
                // Every factory, the default included, is closed before the dictionary is
                // replaced, so no controller survives a shutdown.
                foreach (XIOConnectionControllerFactory ccf in uniqueFactories.Values)
                {
                    ccf.Close();
                }
                // A fresh dictionary and a null default return the class to its pre-Initialize
                // state; GetConnectionController must not be called again until Initialize runs.
                uniqueFactories = 
                    new System.Collections.Generic.Dictionary<Properties.ClientProperties, XIOConnectionControllerFactory>();
                defaultFactory = null;
            }
        }

        /// <summary>
        /// Return a connection controller for a target address.
        /// </summary>
        /// <param name="target">the target XIO server</param>
        public static XIOConnectionController GetConnectionController(XIOTargetServer target, 
            XIOSSLConfig sslConfig)
        {
            if (logger.IsEntryEnabled)
                logger.Entry("Accessing controller for {0}, {1}", target, sslConfig);

            XIOConnectionControllerFactory controllerFactory;
            if (sslConfig == null)
            { // normal case
                // The default factory is read without the lock, so this path relies on Initialize
                // having completed first; otherwise controllerFactory is null here.
                controllerFactory = defaultFactory;
            }
            else
            { // custom ssl configuration
                // There could be quite a few custom configs, don't load that part of the cache
                // unless custom configurations are requested.
                Properties.ClientProperties props = sslConfig.getProperties();
                lock (FactoryLock)
                {
                    // Getting from and putting to a dictionary are not safe for multiple 
                    // threads when accessing at the same time.
                    if (!uniqueFactories.TryGetValue(props, out controllerFactory))
                    {
                        // Factories for custom SSL properties are created lazily, so a
                        // configuration nobody asks for never opens a connection factory.
                        controllerFactory = new XIOConnectionControllerFactory(props);
                        uniqueFactories[props] = controllerFactory;
                    }
                }
            }

            // getController does its own locking on the per-factory map, so FactoryLock is not
            // held during connection setup.
            XIOConnectionController controller = controllerFactory.getController(target);

            if (logger.IsExitEnabled)
                logger.Exit("Returning {0}", controller);
            return controller;
        }


        //
        // Non-static ConnectionFactory members below
        //

        IDictionary<XIOTargetServer, XIOConnectionController> map;
        ConnectionFactory factory;

        private XIOConnectionControllerFactory(Properties.ClientProperties props) {
            // The connection factory reports completed connects through ConnectCallback, which
            // looks up the controller in map.
            factory = new ConnectionFactory(ConnectCallback, props);
            map = new System.Collections.Generic.Dictionary<XIOTargetServer, XIOConnectionController>();
            if (logger.IsDebugEnabled)
                logger.Debug("Initializing new XIO connection controller factory");

            //this needs to be called at startup
            XIOMessageTypes.getMessageTypeForID(0);
        }

        /// <summary>
        /// Stop receiving messages.
        /// Useful when shutting down.
        /// </summary>
        private void Close()
        {
            if (logger.IsDebugEnabled)
                logger.Debug("Stopping XIO connection controller factory");
            
            factory.CloseAll();
            lock (map)
            {
                map.Clear();
            }
        }

        public void ConnectCallback(IAsyncResult result)
        {
            TcpClient tcpClient = (TcpClient)result.AsyncState;
            if (logger.IsTraceEnabled) logger.Trace("Connect-callback invoked for {0}", tcpClient);

            XIOConnectionController cc;
            // The callback only starts a controller that is still registered; after Close clears
            // the map a late connect is ignored.
            bool found;
            lock (map)
            {
                found = map.TryGetValue(tcpClient.RemoteEndPoint, out cc);
            }
            if (found)
            {
                cc.Start(tcpClient);
            }
        }

        /// <summary>
        /// Get an XIO connection controller to a target server.
        /// Will initiate a connection.
        /// </summary>
        private XIOConnectionController getController(Transport.XIOTargetServer target)
        {
            XIOConnectionController cc;
            // Double-checked lookup: the first read holds the monitor only briefly for known targets, and
            // the second read under the monitor keeps two threads from creating two controllers
            // for one target.
            bool found;
            lock (map)
            {
                found = map.TryGetValue(target, out cc);
            }
            if (!found)
            {
				System.Collections.Generic.IDictionary<Transport.XIOTargetServer, XIOConnectionController> syncMap = map;
                System.Threading.Monitor.Enter(syncMap);
                try
                {
                    if (!map.TryGetValue(target, out cc))
                    {
                        cc = new XIOConnectionController(factory, target);
                        // The controller is stored before probing and connecting so the connect
                        // callback can find it by endpoint.
                        map[target] = cc;

                        // add properties from probing
                        probeTarget(target);

                        // Probing must come first because it sets target.transportType, which
                        // EstablishConnection is expected to use.
                        factory.EstablishConnection(target);
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(syncMap);
                }
            }
            return cc;
        }

        /// <summary>
        ///  Determines the transport type to use for the target.
        /// </summary>
        private void probeTarget(XIOTargetServer target)
        {
            Properties.ClientProperties clientProps = factory.Config;

            // if security is off, then we can skip checking SSL because the target shouldn't
            // have SSL either
            if (! clientProps.IsSecurityEnabled) 
                target.transportType = 20;
            else if (21 != clientProps.TransportType)
                target.transportType = clientProps.TransportType;
            else
            {
                DetermineTransport.ProbeInfo probeInfo = 
                    new DetermineTransport.ProbeInfo(
                          target.Host, target.Port, clientProps);
                // checkSSL contacts the target and records the result in probeInfo, which is then
                // copied onto the target.
                DetermineTransport.checkSSL(probeInfo);
                target.transportType = probeInfo.TransportType;
            }
        }


        public override String ToString()
        {
            StringBuilder sb = new StringBuilder(32);
            sb.Append(GetType().Name).Append('@').Append(GetHashCode());
            return sb.ToString();
        }
    }
}
