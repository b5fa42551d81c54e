namespace IBM.Ws.Caching.Xio
{	
	/// <summary>
    /// The MapConstants contains the definitions and serializers for the MapConfiguration.
    /// </summary>
	internal class MapConstants
	{
        /// <summary>
        /// The lock timeout is given in seconds.
        /// </summary>
        public const int DEFAULT_LOCK_TIMEOUT      = 15;
        /// <summary>
        /// Both bucket counts are prime: 10007 and 4007.
        /// </summary>
        public const int DEFAULT_NUMBER_OF_BUCKETS = 10007;
        public const int DEFAULT_NUMBER_OF_LOCK_BUCKETS = 4007;
		   
        // For eviction trigger plugin which may or may not have properties
        public const string EVICTIONTRIGGER_MEMORY_USAGE_THRESHOLD   = "MEMORY_USAGE_THRESHOLD";

        // the shard that this map group is running in. A shard can be either a the primary or one of its replicas.
        // LOCAL means it's not replicated under any replication strategy               
        public const int LOCAL  = 0;
        /// <summary>
        /// The same 0/1/2 meaning is used for ObjectGrid LOCAL, SERVER and CLIENT, so the two sets
        /// must stay in step.
        /// </summary>
        public const int SERVER = 1;
        public const int CLIENT = 2;

	}
}
