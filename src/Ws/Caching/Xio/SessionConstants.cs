namespace IBM.Ws.Caching.Xio
{	
	/// <summary>
    /// The SessionConstants contains the definitions and serializers for the Session.
    /// </summary>

	internal class SessionConstants
	{
        public const string TRANSACTION_TYPE_DEFAULT  = "DEFAULT";
        /// <summary>
        /// 0 means a transaction has no timeout at all.
        /// </summary>
        public const int TRANSACTION_NO_TIMEOUT       = 0;
        /// <summary>
        /// The isolation codes are 1, 2 and 4, not consecutive numbers, so do not use them as array
        /// indexes.
        /// </summary>
        public const int TRANSACTION_REPEATABLE_READ = 4;
        public const int TRANSACTION_READ_COMMITTED = 2;
        public const int TRANSACTION_READ_UNCOMMITTED = 1;

	}
}
