namespace DotRas
{
    /// <summary>
    /// Specifies that Remote Access Server (RAS) phone book entry type to create.
    /// </summary>
    public enum RasEntryType : int
    {
        /// <summary>
        /// No connection type defined (Reserved).
        /// </summary>
        None = 0,

        /// <summary>
        /// Network connection via Remote Access Service (RAS).
        /// </summary>
        Phone = 1,

        /// <summary>
        /// A network connection via Virtual Private Network (VPN).
        /// </summary>
        Vpn = 2,

        /// <summary>
        /// Direct connection (serial or parallel cable).
        /// </summary>
        Direct = 3,

        /// <summary>
        /// Network connection via the Internet.
        /// </summary>
        Internet = 4,
    }
}
