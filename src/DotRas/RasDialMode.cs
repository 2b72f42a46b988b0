namespace DotRas
{
    /// <summary>
    /// Specifies the behavior that should be taken when dialing the current <see cref="RasPhoneBook"/> entry.
    /// </summary>
    public enum RasDialMode : int
    {
        /// <summary>
        /// The current Internet autodial address is not attempted.
        /// </summary>
        None = 0,

        /// <summary>
        /// If the phone book entry has multiple phone numbers listed, they are all tried in a sequential order.
        /// </summary>
        DialAll = 1,

        /// <summary>
        /// If the phone book entry has multiple phone numbers listed, only the ones that failed are tried. If the connection is broken, all the phone numbers are redialed.
        /// </summary>
        DialAsNeeded = 2

    }
}
