namespace DotRas
{
    /// <summary>
    /// Plain int constants rather than an enum, so any other int timeout can be passed alongside
    /// them.
    /// </summary>
    public static class RasIdleDisconnectTimeout
    {
        /// <summary>
        /// The operating system's default value will be used. 
        /// </summary>
        public const int Default = 0;

        /// <summary>
        /// Timeout is disabled.
        /// </summary>
        public const int Disabled = -1;
    }
}
