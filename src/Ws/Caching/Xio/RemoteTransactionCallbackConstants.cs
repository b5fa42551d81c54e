namespace IBM.Ws.Caching.Xio
{
	
	/// <summary>
    /// The RemoteTransactionCallbackConstants contains the definitions and serializers for the RemoteTransactionCallback.
    /// </summary>
	
	internal class RemoteTransactionCallbackConstants
	{
		/// <summary>
		/// Each entry's position equals the TCB code it names, so TCB_Flush (1) gives "
		/// TCB_Flush(1)". Adding a code means adding its string at the same index.
		/// </summary>
		public static readonly string[] requestModes = { " TCB_Commit(0)", " TCB_Flush(1)", " TCB_MAP_Flush(2)", " TCB_Rollback(3)" };
		public const int TCB_Commit = 0;
		public const int TCB_Flush = 1;
		public const int TCB_MAP_Flush = 2;
		public const int TCB_Rollback = 3;
	}
}
