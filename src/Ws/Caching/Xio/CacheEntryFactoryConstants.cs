namespace IBM.Ws.Caching.Xio
{	
	/// <summary>
    /// The CacheEntryFactoryConstants contains the definitions and serializers for the CacheEntryFactory.
    /// </summary>

	internal class CacheEntryFactoryConstants
	{
		/// <summary>
		/// Each flag is a separate bit, so flags are combined with OR. For example,
		/// storeAsByteArrays | clientNearCache = 0x21.
		/// </summary>
		public const int storeAsByteArrays = 0x01;
		public const int isShadowable = 0x02;
		public const int ttlEvictorEnabled = 0x04;
		public const int evictorEnabled = 0x08;
		public const int principalsEnabled = 0x10;
		public const int clientNearCache= 0x20;
	}
}
