namespace IBM.Ws.Caching.Xio
{
	/// <summary>
    /// The ObjectMapConstants contains the definitions and serializers for the ObjectMap.
    /// </summary>
	
	internal class ObjectMapConstants
	{
        /// <summary>
        /// 0 means an entry never expires, so a TTL of zero does not mean "expire now".
        /// </summary>
        public const int TTL_FOREVER = 0;// ObjectMap.EXPIRY_TIME_INFINITY
        /// <summary>
        /// -1 means no value was given and the default applies.
        /// </summary>
        public const int USE_DEFAULT = -1; // Sessions interface
	}
}
