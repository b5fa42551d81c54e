namespace IBM.Ws.Caching.Xio
{	
	/// <summary>
    /// The SystemMapConstants contains the definitions and serializers for the system map.
    /// </summary>
	
	internal class SystemMapConstants
	{
        /// <summary>
        /// The index of the value part is 0 and that of the key part is 1.
        /// </summary>
        public const int VALUE = 0;
        public const int KEY   = 1;
	}
}
