using System;
using System.Runtime.CompilerServices;
using System.Text;

using IBM.Ws.Caching.Logging;

using IBM.Ws.Caching.Utils;
using IBM.VeltaNor.Caching;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// This is the SerializationInfoCache implementation container.
    /// </summary>
    /// 
    internal sealed class SerializationInfoCacheImpl : SerializationInfoCache
    {
        private static ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio",
                                                                "SerializationInfoCacheImpl");

        // the objectGrid instance this cache ties to; there is one ObjectGrid per APP process
        private readonly ObjectGridImpl objectGrid;

        /// <summary>
        /// The value -1 means the epoch has never been set, and every check in this class tests for
        /// it. Real epochs are a positive primary hint or a time in milliseconds, so they do not
        /// collide with it.
        /// </summary>
        private volatile AtomicLong ivGridMDEpoch = new AtomicLong(-1); 
        private readonly bool isClient;
        private readonly String ivLocalDomainName;

        private volatile bool _isInitialized = false;
        private volatile bool _isInitializing = false;

        // Builds a new cache based on ObjectGrid type being CLIENT or SERVER.
        public SerializationInfoCacheImpl(ObjectGridImpl objectGrid)
        {
            this.objectGrid = objectGrid;
            this.isClient = ObjectGridType.CLIENT == objectGrid.getObjectGridType();

            // create the domain grid name for this cache
            ivLocalDomainName = objectGrid.getDomainForOwner(ContainerStartMode.STATELESS).getDomainName(); 
        }


        public String getLocalDomainName()
        {
            return ivLocalDomainName;
        }

        // Clients and Servers can check our epoch without acquirin the write-lock
        public long getGridMDEpoch()
        {
            return ivGridMDEpoch.Get();
        }

        /// <summary>
        /// Sets the epoch once and returns it. Later calls return the stored value without touching
        /// it. The check outside the lock is a fast path, and the check inside the lock stops two
        /// racing callers from both initializing.
        /// </summary>
        public long initializeMetadataEpoch(ActivationType aType, Int64 primaryEpoch)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("initializeMetadataEpoch: entry " + aType + " " + objectGrid.ToString() + ", current epoch=" + ivGridMDEpoch +
                    ", passed in hint epoch=" + primaryEpoch);
            }

            // we first check the current epoch without acquiring a lock,
            // this reduces the possibility of a deadlock
            if (ivGridMDEpoch.Get() != -1)
            {
                return ivGridMDEpoch.Get();
            }

            // we need a lock here to control the initialization
            lock (this)
            {
                // first need to double check the base object isn't already initialized or not
                if (ivGridMDEpoch.Get() != -1)
                {
                    return ivGridMDEpoch.Get();
                }

                // This flag is cleared in the finally block, so an exception thrown below cannot
                // leave isInitializing() reporting true.
                _isInitializing = true;

                try
                {
                    long gridMDEpoch = -1;

                    objectGrid.getInternalSession(); // we own this session

                    // A client takes only a positive hint. With a hint of zero or less,
                    // gridMDEpoch stays -1, the stored value is left at -1, and the next call
                    // tries again.
                    if (isClient)
                    {
                        if (primaryEpoch > 0)
                        {
                            gridMDEpoch = primaryEpoch;
                        }
                    }
                    else if (ObjectGridType.CORE == objectGrid.getObjectGridType() ||
                                objectGrid.getMapSetConfig().getName().Equals(Constants.SYSTEM_ENTITYMANAGER_MAPSET_NAME))
                    {
                        // A server shard accepts a zero hint. Without any hint it makes its own
                        // epoch from the current time, so a server always leaves here with an
                        // epoch set.
                        if (primaryEpoch >= 0)
                        {
                            gridMDEpoch = primaryEpoch;
                        }
                        else
                        {
                            gridMDEpoch =  XioDotNetUtils.currentTimeMillis();
                        }
                    }
                    else
                    {
                        throw new GridException("Internal error: The server shard is using the " +
                            "wrong SerializationInfoCache object");
                    }

                    // This is checked again because the calls above run under this lock, and the
                    // epoch may already have been set while they ran.
                    if (ivGridMDEpoch.Get() != -1)
                    {
                        // we got another primary update so discard this one.
                        // This could happen if multiple clients are racing (or client and server startup)
                        //
                        if (gridMDEpoch != ivGridMDEpoch.Get() && logger.IsDebugEnabled)
                        {
                            logger.Debug("initializeMetadataEpoch: " + ivLocalDomainName + " " + objectGrid.ToString() + 
                                ", set concurrently. New value " + gridMDEpoch + " is discarded, using value " + 
                                ivGridMDEpoch);
                        }
                    }
                    else
                    {
                        ivGridMDEpoch.Set(gridMDEpoch);

                        // Only the client pushes the new epoch back into its ObjectGridImpl.
                        if (isClient)
                        {
                            objectGrid._setGridMDEpoch(gridMDEpoch);
                        }
                    }
                }
                finally
                {
                    _isInitializing = false;
                }


                // This flag is set even when a client ends up with the epoch still at -1.
                _isInitialized = true;
            }

            return ivGridMDEpoch.Get();
        }

        /// <summary>
        /// Moves the metadata epoch to the given one, initializing it first when it has
        /// never been set.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool reinitializeMetadataEpoch(long newEpoch)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("reinitializeMetdataEpoch" + " newEpoch=" + newEpoch + ", oldEpoch=" + ivGridMDEpoch +
                    ", number of mappings=" + 0); // We no longer have a class map
            }

            // We should never get back a negative epoch, so this should be safe to use as a
            // failure indicator.
            if (ivGridMDEpoch.Get() == -1)
            {
                // When the epoch was never set, the new value is passed as the hint. For a client,
                // a value of zero or less therefore leaves the epoch at -1. The method returns
                // true either way.
                ActivationType aType = objectGrid.getActivationType();
                initializeMetadataEpoch(aType, newEpoch);
                return true;
            }

            // move the epoch to the latest one.
            ivGridMDEpoch.Set(newEpoch);
            return true;          
        }

        public bool isInitialized()
        {
            return _isInitialized;
        }

        /// <summary>
        /// For a client, moves the epoch to the new one.
        /// This is only a client.  A server keeps the same set of mappings.
        /// 
        /// This gets called by the cache whenever the epochs don't match.
        /// </summary>
        /// 
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void dropClientMappings(long newEpoch)
        {
            // sanity check.  Only works for a client.
            if (!isClient)
                throw new GridException("Internal error cleaning the custom class descriptor cache. " +
                                                      "Expected a client cache.");

            // If the newEpoch is equal to our current epoch, just back off because if another thread
            // has moved the epoch forward, dropping the mappings will be bad.
            if (ivGridMDEpoch.Get() == newEpoch)
            {
                return;
            }

            if (logger.IsDebugEnabled)
            {
                logger.Debug("dropClientMappings newEpoch == " + newEpoch);
            }

            // just set the new epoch
            ivGridMDEpoch.Set(newEpoch);
        }

        /// <summary>
        /// Brings a client's epoch up to an incoming value. For a server cache it throws instead.
        /// </summary>
        public void recoverClientMappings(long newEpoch)
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("recoverClientMappings: " + objectGrid + ", domain {0}, epoch is: {1}",
                                ivLocalDomainName, newEpoch);
            }
            // Sanity check
            if (!isClient)
                throw new GridException("Internal error recovering the custom class descriptor cache. " +
                                                      "Expected a client cache.");

            // if epoch is -1, we've never been initialized, so we're recovering partially through
            // the initial contact.  This method will need to work with initializeMetadataEpoch, as
            // that is the natural next call in the process (to initialize with server reference data).
            lock(this)
            {
           
           // An epoch of -1 means recovery is happening during first contact. The value is stored
           // directly, and initializeMetadataEpoch will then see it as already set.
           if (ivGridMDEpoch.Get() == -1)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("recoverClientMappings: initializing. Incoming epoch=" + newEpoch + ", Continuing...");
                }

                ivGridMDEpoch.Set(newEpoch);

                return;
            }
            else if (ivGridMDEpoch.Get() == newEpoch)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("recoverClientMappings: another thread already recovered. Continuing...");
                }

                ActivationType aType = objectGrid.getActivationType();
                initializeMetadataEpoch(aType, newEpoch);

                return;
            }
            }

            // This thread will recover the epoch, as the epoch is still behind a more recent incoming epoch.
            lock (this)
            {
                if (ivGridMDEpoch.Get() == newEpoch)
                {
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("recoverClientMappings: another thread was recovering, the info object was " +
                            "removed. Continuing...");
                    }
                }
                else
                {
                    ivGridMDEpoch.Set(newEpoch);
                }
            }

            if (logger.IsDebugEnabled)
            {
                logger.Debug("recoverClientMappings: recovery completed successfully, epoch=" +
                                          ivGridMDEpoch.Get());
            }
        }

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();

            buf.Append(base.ToString());
            buf.Append(", gridMDEpoch = " + ivGridMDEpoch);
            buf.Append(", isInitialized = " + _isInitialized);
            buf.Append(", ivLocalDomainName = " + ivLocalDomainName);
            return buf.ToString();
        }

        public Object getObjectGrid()
        {
            return objectGrid;
        }

        public bool isInitializing()
        {
            return _isInitializing;
        }
    }
}
