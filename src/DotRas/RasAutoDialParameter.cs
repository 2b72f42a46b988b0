namespace DotRas
{
    /// <summary>
    /// Specifies the automatic dial parameters for a Remote Access Server (RAS) connection.
    /// </summary>
    public enum RasAutoDialParameter : int
    {
        /// <summary>
        /// Disable Dial UI
        /// </summary>
        DisableConnectionQuery = 0,

        /// <summary>
        /// Disable Auto Dial at logoff
        /// </summary>
        LogOnSessionDisable,

        /// <summary>
        /// Limits number of addresses held in DADL cache
        /// </summary>
        SavedAddressesLimit,

        /// <summary>
        /// Time-out period before DADL sessions of failed connections times out
        /// </summary>
        FailedConnectionTimeout,

        /// <summary>
        /// Period within which DADL connection query times out
        /// </summary>
        ConnectionQueryTimeout
    }
}
