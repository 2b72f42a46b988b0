namespace DotRas
{
    /// <summary>
    /// Specifies the type of credentials to update.
    /// </summary>
    public enum RasUpdateCredential : int
    {
        /// <summary>
        /// No credentials should be updated.
        /// </summary>
        None = 0,

        /// <summary>
        /// Update the user's credentials.
        /// </summary>
        User = 1
    }
}
