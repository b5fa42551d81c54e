/*
 * Presents a session's transaction through the IGridTransaction interface. Begin, commit,
 * rollback, timeout and isolation all go to the wrapped Session. Flush goes to the wrapped object
 * map, and only while the session reports an active transaction. The timeout and isolation
 * properties convert between the interface's types and the session's integer values.
 */
namespace IBM.Ws.Caching.ApiImpl
{
    using System;
    using IBM.Ws.Caching.Xio;
    using IBM.VeltaNor.Caching;

    internal class GridTransactionImpl : IGridTransaction
    {
        /// <summary>
        /// Every transaction state query and change goes through this session, so nothing is cached
        /// here.
        /// </summary>
        private Session _gridSession;
        /// <summary>
        /// Used only by Flush.
        /// </summary>
        private ObjectMapImpl _objectMap;

        private static readonly Ws.Caching.Logging.ClientLogger LOGGER =
            IBM.Ws.Caching.Logging.ClientLogger.GetClientLogger("Client.ApiImpl", "GridTransactionImpl");

        #region IGridTransaction Members
    
        public bool Active 
        {
            get 
            { 
                // Read live from the session on every access. Assigning this property has no
                // effect.
                return _gridSession.isTransactionActive();
            }
            private set
            {
                
            }
            
        }

        public bool MarkedRollbackOnly 
        {
            get
            {
                return _gridSession.isMarkedRollbackOnly(); ;
            }
        }


        public void MarkRollbackOnly(Exception error)
        {
            _gridSession.markRollbackOnly(error);
        }

        public TimeSpan TransactionTimeout
        {
            get
            {
                // The session stores whole seconds, so the value read back is rounded down. For
                // example, setting 1.5 seconds stores 1, and the getter then returns 1 second.
                return TimeSpan.FromSeconds((double)_gridSession.getTransactionTimeout());
            }
            set
            {
                _gridSession.setTransactionTimeout((int)value.TotalSeconds);

                // Only callers outside the IBM.VeltaNor.Caching assembly mark the timeout as
                // externally set, so internal defaults don't count as user choices.
                if (!System.Reflection.Assembly.GetCallingAssembly().GetName().Name.Equals("IBM.VeltaNor.Caching"))
                {
                    if (LOGGER.IsDebugEnabled)
		            LOGGER.Debug("TransactionTimeout set: {0} Set by non-BRALATO assembly '{1}'", value, System.Reflection.Assembly.GetCallingAssembly().GetName());

                    // Tells the session that the application, not a library default, chose this
                    // timeout.
                    _gridSession.indicateTransactionTimeoutWasSetByExternalApplication();
                }
            }
        }


        public TxnIsolationLevel TransactionIsolationLevel
        {
            get
            {
                // The session's integer is compared with each level's GetHashCode. An integer that
                // matches none of the three levels is reported as NotSet.
                int level = _gridSession.getTransactionIsolation();
                if (TxnIsolationLevel.ReadCommitted.GetHashCode() == level)
                {
                    return TxnIsolationLevel.ReadCommitted;
                }
                if (TxnIsolationLevel.ReadUncommitted.GetHashCode() == level)
                {
                    return TxnIsolationLevel.ReadUncommitted;
                }
                if (TxnIsolationLevel.RepeatableRead.GetHashCode() == level)
                {
                    return TxnIsolationLevel.RepeatableRead;
                }
                return TxnIsolationLevel.NotSet;
            }
            set
            {
                if (value == TxnIsolationLevel.NotSet)
                {
                    // NotSet is stored as its own hash code, while the other levels below are
                    // stored as the fixed codes 1, 2 and 4.
                    _gridSession.setTransactionIsolation(TxnIsolationLevel.NotSet.GetHashCode());
                }
                else if (value == TxnIsolationLevel.ReadUncommitted)
                {
                    _gridSession.setTransactionIsolation(1);
                }
                else if (value == TxnIsolationLevel.ReadCommitted)
                {
                    _gridSession.setTransactionIsolation(2);
                }
                else if (value == TxnIsolationLevel.RepeatableRead)
                {
                    _gridSession.setTransactionIsolation(4);
                }
                else
                {
                    // Reached only by a value outside the four named levels, such as an enum value
                    // cast from an unlisted integer.
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Both arguments are stored as given. Every member later dereferences the session, and
        /// Flush also uses the map.
        /// </summary>
        public GridTransactionImpl(Session session, ObjectMapImpl objectMap)
        {
            this._gridSession = session;
            this._objectMap = objectMap;
        }

        #endregion

        #region Methods

        public virtual void Begin()
        {
            _gridSession.begin();
        }

        public virtual void Commit()
        {
            _gridSession.commit();
        }

        public void Flush()
        {
            // Without an active transaction, Flush throws NoActiveTransactionException and does
            // not touch the map.
            if (!Active)
            {
                throw new NoActiveTransactionException();
            }
            _objectMap.flush();
        }

        public virtual void Rollback()
        {
            _gridSession.rollback();
        }

        #endregion

    }
}
