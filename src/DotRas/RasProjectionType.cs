namespace DotRas
{
    /// <summary>
    /// Specifies the network projection protocol.  
    /// </summary>
    public enum RasProjectionType : int
    {
        /// <summary>
        /// Authentication-only request.
        /// </summary>
        Amb = 0,

        /// <summary>
        /// NetBEUI Frames.
        /// </summary>
        Nbf = (Amb + 1),

        /// <summary>
        /// NWLink IPX/SPX (NetWare).
        /// </summary>
        Ipx = (Nbf + 1),

        /// <summary>
        /// Internet Protocol.
        /// </summary>
        IP = (Ipx + 1),

        /// <summary>
        /// Compression Control Protocol.
        /// </summary>
        Ccp = (IP + 1),

        /// <summary>
        /// Link Control Protocol (LCP).
        /// </summary>
        Lcp = (Ccp + 1),

        /// <summary>
        /// Serial Line Internet Protocol.
        /// </summary>
        Slip = (Lcp + 1),
    }
}
