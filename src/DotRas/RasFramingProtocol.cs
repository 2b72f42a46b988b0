using System;

namespace DotRas
{
    /// <summary>
    /// Specifies the framing protocol to be negotiated for the Remote Access Server (RAS) connection.
    /// </summary>
    public enum RasFramingProtocol : int
    {
        /// <summary>
        /// No protocol.
        /// </summary>
        None = 0,

        /// <summary>
        /// Point-to-Point (PPP).
        /// </summary>
        Ppp = 1,

        /// <summary>
        /// Serial Line Internet Protocol (SLIP).
        /// </summary>
        Slip = 2,

        /// <summary>
        /// Used by Microsoft Windows NT 3.1 servers; obsolete with the release of Microsoft® RAS for Windows NT version 3.5. This member is no longer supported.
        /// </summary>
        [Obsolete("This member is no longer supported.", false)]
        Ras = 4,
    }
}
