namespace NLog.Targets
{
    /// <summary>
    /// Authentication mode for SMTP server.
    /// </summary>
    public enum SmtpAuthenticationMode
    {
        /// <summary>
        /// No authentication.
        /// </summary>
        None,

        /// <summary>
        /// Basic - username and password.
        /// </summary>
        Basic,

        /// <summary>
        /// Ntlm - authenticate with currently logged on user.
        /// </summary>
        Ntlm
    }
}
