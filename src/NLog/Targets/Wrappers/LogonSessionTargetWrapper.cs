namespace NLog.Targets.Wrappers
{
    /// <summary>
    /// Defines available security impersonation levels.
    /// </summary>
    public enum SecurityImpersonationLevel
    {
        /// <summary>
        /// Anonymous.
        /// </summary>
        Anonymous = 0,

        /// <summary>
        /// Identification.
        /// </summary>
        Identification = 1,

        /// <summary>
        /// Impersonation.
        /// </summary>
        Impersonation = 2,

        /// <summary>
        /// Delegation.
        /// </summary>
        Delegation = 3
    }

    /// <summary>
    /// Specifies possible LogonUser logon types.
    /// </summary>
    public enum SecurityLogOnType
    {
        /// <summary>
        /// Interactive.
        /// </summary>
        Interactive = 2,

        /// <summary>
        /// Network.
        /// </summary>
        Network = 3,

        /// <summary>
        /// Batch.
        /// </summary>
        Batch = 4,

        /// <summary>
        /// Service.
        /// </summary>
        Service = 5,

        /// <summary>
        /// Clear text from network.
        /// </summary>
        NetworkClearText = 8,

        /// <summary>
        /// New credentials.
        /// </summary>
        NewCredentials = 9
    }

    /// <summary>
    /// Specifies possible LogonUser logon provider types.
    /// </summary>
    public enum LogOnProviderType
    {
        /// <summary>
        /// Default.
        /// </summary>
        Default = 0
    }
}
