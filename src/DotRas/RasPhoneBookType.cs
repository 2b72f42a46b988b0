namespace DotRas
{
    /// <summary>
    /// Specifies the type of Remote Access Server (RAS) phone book.
    /// </summary>
    public enum RasPhoneBookType : int
    {
        /// <summary>
        /// Invalid value.  This is used for a user-specified path.
        /// </summary>
        Custom = -1,

        /// <summary>
        /// The per-user phone book.
        /// </summary>
        User = 0,

        /// <summary>
        /// The shared phone book.
        /// </summary>
        AllUsers = 1,
    }
}
