using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// For each domain you connect to, one instance of ClientClusterContext is created.
    /// This instance gets a new id and it remains unchanged throughout the connection to that domain.
    /// </summary>
    [Serializable] // internal, used by XIO.
    internal sealed class ClientDomainContextImpl : ClientClusterContextInternal, ClientClusterContext, IBM.VeltaNor.Caching.IClientConnectionContext
    {
        #region Private fields
        // This static connection counter feeds the clientConnectionId field
        private static long connections;

        /// <summary>
        /// Shared by every instance; connection messages for all domains go through this one
        /// logger.
        /// </summary>
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio.Grid", "ClientDomainContextImpl");

        /// <summary>
        /// Guards the static counter and the destroy-and-clear of objectGrids; the connected flag
        /// is guarded by locking on this instead.
        /// </summary>
        private readonly object _lockObject = new Object();

        /// <summary>
        /// The domain name
        /// </summary>
        private readonly String domainName;

        /// <summary>
        /// This map contains a mapping from objectGrid Name to ObjectGrid
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, ObjectGrid> objectGrids = new System.Collections.Generic.Dictionary<string, ObjectGrid>();

        /// <summary>
        /// Parameter value map used for client configuration overrides. Contains
        /// the value of each valid parameter.
        /// </summary>
        private readonly Hashtable _clientConfig = new Hashtable();

        /// <summary>
        /// Starts true, so a context counts as connected from construction; disconnect() only ever
        /// sets it to false.
        /// </summary>
        private volatile bool connected = true;

        /// <summary>
        /// The current ClientProperties that are used if the ObjectGrid is not known on this client.
        /// </summary>
        private IBM.Ws.Caching.Properties.ClientProperties defaultProperties;

        /// <summary>
        /// This map contains a mapping from objectGridName to ObjectGridConfiguration, 
        /// where ObjectGridConfiguration is the override configuration based on the ClientProperties
        /// </summary>
        private IDictionary<string, ObjectGridConfiguration> overrideObjectGridConfigs
            = new Dictionary<string, ObjectGridConfiguration>();

        /// <summary>
        /// The clientSecurityConfiguration for the client
        /// </summary>
        private IBM.Ws.Caching.Security.ClientSecurityConfiguration clientSecurityConfiguration;

        /// <summary>
        /// The clientSecurityContext for the client
        /// </summary>
        private ClientSecurityContext clientSecurityContext;

        /// <summary>
        /// whether this is an internal client. If this flag is true, the client does not log
        /// the connect and disconnect messages.
        /// </summary>
        private readonly bool isInternal;

        /// <summary>
        /// All the connectionNumbers issued from this class are sequential. This field is used for debugging
        /// because this ClientDomainContextImpl may be disconnected and reconnected a few times. The reconnected version has a different
        /// connectionNumber. connectionNumber represents a single instance of ClientDomainContextImpl
        /// 
        /// To debug the reconnect issue, it is very helpful to know which instance if the ClientDomainContextImpl is currently in use
        /// (disconnected), and which instance of the ClientDomainContextImpl is used to connect again. This connectionNumber does
        /// it in a very easy to use way.
        /// </summary>
        private readonly long connectionNumber;

        /// <summary>
        /// Fixed at construction and never changed, so one context always uses one transport type.
        /// </summary>
        private readonly XsTransportType transportType;
        #endregion

        /// <summary>
        /// Reads the domain name passed to the constructor; the setter is empty, so assigning does
        /// nothing.
        /// </summary>
        public string DomainName
        {
            get
            {
                return getClusterName();
            }
            private set
            {
            }
        }

        #region Constructors
        /// <summary>
        /// Creates an instance of client domain context
        /// </summary>
        /// <param name="domainName"></param>
        /// <param name="csContext"></param>
        /// <param name="overrideObjectGridConfigs"></param> 
        /// <param name="internalBool"></param>
        /// <param name="transportType"></param>
        public ClientDomainContextImpl(string domainName, ClientSecurityContext csContext, IList<object> overrideObjectGridConfigs,
            bool internalBool, XsTransportType transportType)
        {
            // The domain name is the key for the global reference count, so the same value must
            // reach both increment and decrement.
            this.domainName = domainName;
            // A null security context leaves the security configuration null too, and
            // addObjectGrid passes that null on to each grid.
            this.clientSecurityConfiguration = (csContext == null) ? null : csContext.getCsConfig();
            clientSecurityContext = csContext;
            isInternal = internalBool;
            if (overrideObjectGridConfigs != null)
            {
                foreach (ObjectGridConfiguration ogConfig in overrideObjectGridConfigs)
                {
                    this.overrideObjectGridConfigs[ogConfig.getName()] = ogConfig;
                }
            }
            lock (_lockObject)
            {
                // Pre-increment under the lock, so numbers start at 1 and no two instances share
                // one, even when built on several threads at once.
                connectionNumber = ++connections;
            }

            // Increment global domain reference counter
            ClientClusterContextRefTracker.incrementDomainRefCount(domainName);
            this.transportType = transportType;
        }

        /// <summary>
        /// Specifies the default properties used if the ObjectGrid is not known on the client.
        /// </summary>
        /// <param name="props"></param>
        public void setDefaultProperties(Ws.Caching.Properties.ClientProperties props)
        {
            defaultProperties = props;
        }
        #endregion

        #region ClientClusterContext methods
        /// <summary>
        /// Falls back to the default properties when the grid is not registered here; that may be
        /// null if setDefaultProperties was never called.
        /// </summary>
        public Properties.ClientProperties getClientProperties(string objectGridName)
        {
            ObjectGridImpl impl = (ObjectGridImpl) getObjectGrid(objectGridName);

            if (impl != null)
            {
                return impl.getClientConfig();
            }
            else
            {
                return defaultProperties;
            }
        }

        public String getClusterName()
        {
            return domainName;
        }

        public ObjectGrid getObjectGrid(String objectGridName)
        {
            ObjectGrid objectGrid;

            // TryGetValue leaves objectGrid null when the name is absent, so callers get null, not
            // an exception.
            objectGrids.TryGetValue(objectGridName, out objectGrid);
            return objectGrid;
        }
        #endregion

        #region ClientClusterContextInternal methods
        /// <summary>
        /// Same name replaces the earlier grid without destroying it; the connect message is logged
        /// again each time.
        /// </summary>
        public void addObjectGrid(ObjectGrid objectGrid)
        {
            ((ObjectGridImpl)objectGrid).setClientSecurityConfiguration(clientSecurityConfiguration);
            string objectGridName = objectGrid.getName();
            objectGrids[objectGridName] = objectGrid;
            if (!isInternal)
            {
                logger.Info(new MessageKey("CLIENT_CONNECT_CWOBJ1126"), objectGridName, domainName, connectionNumber);
            }
        }

        /// <summary>
        /// Only the first call does the work and returns true; later calls return false and leave
        /// the reference count alone.
        /// </summary>
        public bool disconnect()
        {
            bool ret = false;

            // Test-and-clear under one lock, so two concurrent callers cannot both get past here
            // and decrement the count twice.
            lock (this)
            {
                if (connected)
                {
                    ret = true;
                    connected = false;
                }
            }

            if (!ret)
            {
                return false;
            }

            // Names are collected before the grids are destroyed and cleared, so the disconnect
            // message can still list them, for example "[gridA, gridB]".
            StringBuilder objectGridNames = new StringBuilder();
            objectGridNames.Append('[');
            bool firstName = true;
            foreach (string objectGridName in objectGrids.Keys)
            {
                if (firstName)
                {
                    firstName = false;
                }
                else
                {
                    objectGridNames.Append(", ");
                }
                objectGridNames.Append(objectGridName);
            }
            objectGridNames.Append(']');

            // The finally makes the log message and the decrement happen even if a grid's destroy
            // throws; grids after the failing one are not destroyed and the map is not cleared.
            try
            {
                lock (_lockObject)
                {
                    foreach (KeyValuePair<string, ObjectGrid> entry in objectGrids)
                    {
                        entry.Value.destroy();
                    }

                    objectGrids.Clear();
                }
            }
            finally
            {
                if (!isInternal)
                {
                    logger.Info(new MessageKey("CLIENT_DISCONNECT_CWOBJ1127"), connectionNumber, domainName, objectGridNames);
                }

                // Decrement global domain reference counter
                ClientClusterContextRefTracker.decrementDomainRefCount(domainName);
            }

            return true;
        }

        /// <summary>
        /// Returns false if already disconnected or if a different instance is registered under the
        /// same name; the given grid is destroyed and the message logged in either case.
        /// </summary>
        public bool disconnect(ObjectGrid grid)
        {
            string objectGridName = grid.getName();
            bool ret = true;

            lock (this)
            {
                if (!connected)
                {
                    ret = false;
                }
                else
                {
                    ObjectGrid myGrid = null;
                    objectGrids.TryGetValue(objectGridName, out myGrid);
                    // Reference comparison, so a grid with the same name but another instance
                    // stays registered.
                    if (myGrid != null && myGrid == grid)
                    {
                        objectGrids.Remove(objectGridName);
                    }
                    else
                    {
                        //ObjectGrid for the input not matched
                        ret = false;
                    }
                }
            }

            // Formats a single name the same way as the full list, for example "[gridA]".
            String objectGridNames = "[" + objectGridName + "]";
            try
            {
                logger.Debug("disconnect(ObjectGrid=" + objectGridName + "): " + grid.getName() + "@" + grid.GetHashCode());
                ((ObjectGridExtensions) grid).destroy();
            }
            finally
            {
                if (!isInternal)
                {
                    logger.Info(new MessageKey("CLIENT_DISCONNECT_CWOBJ1127"), connectionNumber, domainName, objectGridNames);
                }
            }
            return ret;
        }

        public bool isConnected()
        {
            return connected;
        }

        public IBM.Ws.Caching.Security.ClientSecurityConfiguration getClientSecurityConfiguration()
        {
            return clientSecurityConfiguration;
        }

        public ClientSecurityContext getClientSecurityContext()
        {
            return clientSecurityContext;
        }

        public IBM.Ws.Caching.Properties.ClientProperties getDefaultProperties()
        {
            return defaultProperties;
        }

        /// <summary>
        /// Returns null when no override is set for the grid name.
        /// </summary>
        public ObjectGridConfiguration getOverrideConfigs(String gridName)
        {
            ObjectGridConfiguration ogConfig = null;
            overrideObjectGridConfigs.TryGetValue(gridName, out ogConfig);
            return ogConfig;
        }

        public void setOverrideConfigs(String gridname, ObjectGridConfiguration config)
        {
            overrideObjectGridConfigs[gridname] = config;
        }

        public override String ToString()
        {
            // Appends the dictionary object itself, not its keys.
            return base.ToString() + "[" + domainName + ":" + objectGrids + "]";
        }
        #endregion

        public XsTransportType getTransportType()
        {
            return transportType;
        }
    }
}
