namespace DotRas
{
    /// <summary>
    /// Specifies the authentication protocol to negotiate for Link Control Protocol (LCP) with a <see cref="RasEntry"/>.
    /// </summary>
    public enum RasLcpAuthenticationType : int
    {
        /// <summary>
        /// No authentication is specified.
        /// </summary>
        None = 0,

        /// <summary>
        /// Use Password Authentication Protocol (Pap).
        /// </summary>
        Pap = 49187,

        /// <summary>
        /// Use Secured Password Authentication Protocol (Spap).
        /// </summary>
        Spap = 49191,

        /// <summary>
        /// Use Challenge Handshake Authentication Protocol (Chap).
        /// </summary>
        Chap = 49699,

        /// <summary>
        /// Use Extensible Authentication Protocol (EAP).
        /// </summary>
        Eap = 49703
    }
}
