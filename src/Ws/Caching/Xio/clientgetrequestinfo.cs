/*
 * Immutable set of get-request options, fixed in the constructor and exposed as readonly fields.
 * Three shared presets differ only in their no-lock-on-remote and auto-commit flags.
 */
namespace IBM.Ws.Caching.Xio	
{
    using IBM.Ws.Caching;   
	using IBM.Ws.Caching.Xio;

	/// <summary>
	/// This class is used to store get request
	/// information.  
    /// </summary>
    internal sealed class ClientGetRequestInfo 
	{
		public readonly bool ivNoLockOnRemote;
		public readonly int ivLockTimeoutOverride;
		public readonly bool ivAutoCommit;
		public readonly int ivLockIsolationLevel;
		public readonly byte ivLockMode;
		
		/// <summary>
		/// Default client get request info objects
		/// </summary>
        public static readonly ClientGetRequestInfo defaultImplicitGetAutoCommit =
			new ClientGetRequestInfo(true, -1, true, -1, 0);

		/// <summary>
		/// Every preset passes -1 for the timeout override and the isolation level, and 0 for the
		/// lock mode.
		/// </summary>
		public static readonly ClientGetRequestInfo defaultAutoCommit =
			new ClientGetRequestInfo(false, -1, true, -1, 0);
		
		public static readonly ClientGetRequestInfo defaultImplicitGetNonAutoCommit =
			new ClientGetRequestInfo(true, -1, false, -1, 0);
		
		/// <summary>
		/// The arguments map one-to-one, in order, onto the readonly fields.
		/// </summary>
		public ClientGetRequestInfo(
			bool noLockOnRemote, 
			int lockTimeout,
			bool autoCommit,
			int lockIsolationLevel, 
			byte lockMode) 
		{
			ivNoLockOnRemote = noLockOnRemote;
			ivLockTimeoutOverride = lockTimeout;
			ivAutoCommit = autoCommit;
			ivLockIsolationLevel = lockIsolationLevel;
			ivLockMode = lockMode;
		}
	}
}
