namespace IBM.Ws.Caching.Xio
{
    
	/// <summary>
    /// The ObjectGridConstants contains the definitions and serializers for the ObjectGrid.
    /// </summary>
	
	internal class ObjectGridConstants
	{
        /// <summary>
        /// The transaction timeout is given in seconds: 600 is 10 minutes.
        /// </summary>
        public const int DEFAULT_TX_TIMEOUT_VALUE = 600;
        
        // Local or remote
        public const  int LOCAL      = 0;
        /// <summary>
        /// These match MapConstants LOCAL, SERVER and CLIENT value for value.
        /// </summary>
        public const  int SERVER     = 1;
        public const  int CLIENT     = 2;
	}
}
