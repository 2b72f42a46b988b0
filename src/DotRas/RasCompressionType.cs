namespace DotRas
{
    /// <summary>
    /// Specifies the type of compression supported by an <see cref="RasEntry"/>.
    /// </summary>
    public enum RasCompressionType : int
    {
        /// <summary>
        /// No compression is used.
        /// </summary>
        None = 0,

        /// <summary>
        /// Stac compression is used.
        /// </summary>
        Stac = 5,

        /// <summary>
        /// Standard MPPC compression is used.
        /// </summary>
        Mppc = 6
    }
}
