namespace IBM.Ws.Caching.Xio
{	
	/// <summary>
    /// The KeyTypeConstants contains the definitions and serializers for the keyType.
    /// </summary>
	
	internal class KeyTypeConstants
	{
		/// <summary>
		/// 0 means keys are kept in native form; 1 means they are kept as bytes.
		/// </summary>
		public const int NATIVE = 0;
		public const int BYTES  = 1;
	}
}
