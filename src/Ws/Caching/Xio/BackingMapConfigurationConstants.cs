namespace IBM.Ws.Caching.Xio
{	
	/// <summary>
    /// The BackingMapConfigurationConstants contains the definitions and serializers for the BackingMapConfiguration.
    /// </summary>
	internal class BackingMapConfigurationConstants
	{
        /// <summary>
        /// Copy-mode codes sit in 31..36, lock strategies in 50..52 and TTL evictor types in
        /// 60..62. The ranges do not overlap, so a code alone shows which setting it belongs to.
        /// </summary>
        public const int COPY_ON_READ_AND_COMMIT   = 31;// com.ibm.veltanor.objectgrid.plugins.ValueCopyMode.COPY_ON_READ_AND_COMMIT
        public const int COPY_ON_READ              = 32;// com.ibm.veltanor.objectgrid.plugins.ValueCopyMode.COPY_ON_READ
        public const int COPY_ON_WRITE             = 33;// com.ibm.veltanor.objectgrid.plugins.ValueCopyMode.COPY_ON_WRITE
        public const int NO_COPY                   = 34;// com.ibm.veltanor.objectgrid.plugins.ValueCopyMode.NO_COPY
        /// <summary>
        /// The two COPY_TO_BYTES codes are used only in local mode, so they need no matching remote
        /// value.
        /// </summary>
        public const int COPY_TO_BYTES			   = 35;// Local only
        public const int COPY_TO_BYTES_RAW		   = 36;// Local only

        public const int LOCK_STRATEGY_NONE        = 50;// com.ibm.veltanor.objectgrid.LockStrategy.NONE
        public const int LOCK_STRATEGY_OPTIMISTIC  = 51;// com.ibm.veltanor.objectgrid.LockStrategy.OPTIMISTIC
        public const int LOCK_STRATEGY_PESSIMISTIC = 52;// com.ibm.veltanor.objectgrid.LockStrategy.PESSIMISTIC

        /// <summary>
        /// These TTL codes are the wire values; local mode uses a separate set of constants
        /// instead.
        /// </summary>
        public const int TTL_EVICTOR_NONE          = 60; // ObjectGrid constants
        public const int TTL_EVICTOR_CREATION_TIME = 61; // For local mode, use CACHE_EVICT_TTL_... constants.
        public const int TTL_EVICTOR_LAST_ACCESS_TIME = 62; // For local mode, use CACHE_EVICT_TTL_... constants.

        //Constant value for near cache using ENABLE_INVALIDATION configuration.
        public const bool NEARCACHEINVALIDATIONENABLED_DEFAULT = false;

        //Constant value for near cache synchronization configuration.
        public const bool NEARCACHELASTACCESSTTLSYNCENABLED_DEFAULT = false;

        //Constant value for near cache setting.
        public const bool NEARCACHEENABLED_DEFAULT = true;
                
	}
}
