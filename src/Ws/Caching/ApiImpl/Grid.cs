using System;
using System.Collections.Generic;
using IBM.Ws.Caching.Xio;
using IBM.VeltaNor.Caching.Map;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Logging;
using IBM.VeltaNor.Caching.Security;
using System.Threading;
using IBM.VeltaNor.Caching;
using IBM.Ws.Caching.Properties;


namespace IBM.Ws.Caching.ApiImpl
{
    /// <summary>
    /// Grid handle for one object grid. It hands out maps, reads security and transaction timeout
    /// settings from CDcontext, and follows request retry timeout changes once the first map has
    /// been handed out.
    /// </summary>
    class Grid : ObjectGridImpl, IGrid, IDisposable
    {   
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.ApiImpl", "Grid");
        private bool _subscribedToRRTChange;
        public ClientDomainContextImpl CDcontext { get; set; }

        //This method will be called when user is creating a map for very first time. If there is an update 
        //of request retry value then this method will subscribe to the dynamic client configuration which this
        //Grid will set or update any client side property object references if present.
        //Subscription is per Grid that is only one subscription per Grid is allowed.
        private void SubscribeToRRTChange() {

        // The flag makes this run at most once per Grid, so the handler is never added twice to
        // the static rrthandler event. The check and set are not locked, so two threads asking for
        // their first map at the same moment could both get past it.
        if (_subscribedToRRTChange) {
           return;
           }
        _subscribedToRRTChange = true;

        if(logger.IsDebugEnabled){
           logger.Debug("Subscribing grid: {0} to client property file changes",Name);
           }
           // The event is static and this handler is never removed, so the Grid stays reachable
           // from ClientProperties and keeps getting updates even after Dispose.
           ClientProperties.rrthandler += new ClientProperties.RequestRetryTimeoutHandler(DynamicClientConfiguration_rrthandler);
        }

        //This method will dynamically update any client property object references stored at client domain context object.
        //because client may have defined its own client property file and want to subscribe to property changes
        private void DynamicClientConfiguration_rrthandler(IBM.Ws.Caching.Properties.ClientProperties prop) {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Event Fired and updating all client property object references with new value.");
            }

            // The property object is looked up by grid name on every event, so a new property
            // object registered for this grid under the same name gets the new value. CDcontext
            // must be set before the first map is made, or this line throws when the event fires.
            ClientProperties cp =  CDcontext.getClientProperties(Name);
            // Only RequestRetryTimeout is copied. Any other changes carried by prop are not
            // applied here.
            cp.RequestRetryTimeout = prop.RequestRetryTimeout;

            if (logger.IsDebugEnabled)
            {
                logger.Debug("Updated RequestRetryTimeout value set to CDContext object: " + cp.RequestRetryTimeout);
            }
         }

        //Data grid side enablement of Security
        public bool IsSecurityEnabled 
        {
            // The value comes from the default properties, not from the per grid override configs,
            // so it is the same for every grid on the same context.
            get { return this.CDcontext.getDefaultProperties().IsSecurityEnabled; }
        }

        //Get Transacion Timeout method.
        public TimeSpan TransactionTimeout
        {
            // Override configs store whole seconds, so the getter always returns a whole number of
            // seconds.
            get { return TimeSpan.FromSeconds(CDcontext.getOverrideConfigs(Name).getTxTimeout()); }
            set {
                // The message is built lazily by the delegate, so the string is only made when
                // debug output is on.
                logger.Debug(() => { return "switching TransactionTimeout to '{0}' for grid '{1}"; }, value, Name);
                // The cast truncates toward zero: 2.9 seconds is stored as 2, and anything under
                // one second is stored as 0. Values over int.MaxValue seconds do not fit in the
                // stored int.
                CDcontext.getOverrideConfigs(Name).setTxTimeout((int)value.TotalSeconds);
            }
        }

        public string Name { get; private set; }

        internal Grid(GridManager manager, string gridName, bool isInternal)
            : base(gridName, isInternal)
        {
            this.Name = gridName;
            this.setManager(manager);
       }        

        internal Grid(GridManager manager, String domainName, String objectGridname, int partitionId, IMapSet mapSetConfig, bool isInternal)
            : base(domainName, objectGridname, ObjectGridConstants.CLIENT, partitionId, mapSetConfig, isInternal)
        {
            this.Name = objectGridname;
            this.setManager(manager);
        }

        //
        // IGridMapAutoTx methods.
        //
        public IGridMapPessimisticAutoTx<TKey, TValue> GetGridMapPessimisticAutoTx<TKey, TValue>(string mapName, ICredentialGenerator credentialGenerator = null)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("IGridMapPessimisticAutoTx: {0}", mapName);
            }

            // Every call builds a new map wrapper. Nothing is cached per map name.
            IGridMapPessimisticAutoTx<TKey, TValue> map = new GridMapAutoTxImpl<TKey, TValue>(this, mapName, credentialGenerator);

            //Once first map creation request is made we can subscribe to the client property updates
            SubscribeToRRTChange();

            if (logger.IsExitEnabled)
            {
                logger.Exit("IGridMapPessimisticAutoTx: {0}", map);
            }
            return map;
        }

        //
        // IGridMapTx methods.
        //
        public IGridMapPessimisticTx<TKey, TValue> GetGridMapPessimisticTx<TKey, TValue>(string mapName, ICredentialGenerator credentialGenerator = null)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("GetGridMapPessimisticTx: {0}", mapName);
            }

            IGridMapPessimisticTx<TKey, TValue> map = new GridMapPessimisticTxImpl<TKey, TValue>(this, mapName, credentialGenerator);

            //Once first map creation request is made we can subscribe to the client property updates
            SubscribeToRRTChange();

            if (logger.IsExitEnabled)
            {
                logger.Exit("GetGridMapPessimisticTx: {0}", map);
            }
            return map;
        }


        //
        // IGridMapAutoTx methods.
        //
        //Obsolete method added for backward compatibility
        public IGridMapPessimisticAutoTx<TKey, TValue> GetGridMapPessimisticAutoTx<TKey, TValue>(string mapName)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("IGridMapPessimisticAutoTx: {0}", mapName);
            }

            IGridMapPessimisticAutoTx<TKey, TValue> map = new GridMapAutoTxImpl<TKey, TValue>(this, mapName, null);

            //Once first map creation request is made we can subscribe to the client property updates
            SubscribeToRRTChange();

            if (logger.IsExitEnabled)
            {
                logger.Exit("IGridMapPessimisticAutoTx: {0}", map);
            }
            return map;
        }


        //
        // IGridMapTx methods.
        //
        //Obsolete method added for backward compatibility
        public IGridMapPessimisticTx<TKey, TValue> GetGridMapPessimisticTx<TKey, TValue>(string mapName)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("GetGridMapPessimisticTx: {0}", mapName);
            }

            IGridMapPessimisticTx<TKey, TValue> map = new GridMapPessimisticTxImpl<TKey, TValue>(this, mapName, null);

            //Once first map creation request is made we can subscribe to the client property updates
            SubscribeToRRTChange();

            if (logger.IsExitEnabled)
            {
                logger.Exit("GetGridMapPessimisticTx: {0}", map);
            }
            return map;
        }

        public override IList<string> GetGridMapNames()
        {
            return getListOfMapNames();
        }

        public void Dispose()
        {
            // Dispose only calls destroy(). It does not unsubscribe from rrthandler.
            destroy();
        }
    }
}
