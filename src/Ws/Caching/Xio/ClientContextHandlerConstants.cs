namespace IBM.Ws.Caching.Xio
{	
	/// <summary>
    /// The ClientContextHandlerConstants contains the definitions and serializers for the ClientContextHandler.
    /// </summary>

	internal class ClientContextHandlerConstants
	{
		/// <summary>
		/// These strings are indexed by tag value: TAG_ROUTING (0) gives "ROUTING(0)", so the order
		/// must follow the tag numbers.
		/// </summary>
		public static readonly string[] TAG_DEBUG_STRINGS = { "ROUTING(0)", "SECURITY(1)" };

		public const short TAG_ROUTING = 0;
		public const short TAG_SECURITY = 1;
	}
}
