using System;

namespace DotRas
{
    /// <summary>
    /// Specifies the type of authentication protocol to negotiate, if the <see cref="RasLcpAuthenticationType"/> specifies that the authentication protocol requires additional data.
    /// </summary>
    public enum RasLcpAuthenticationDataType : int
    {
        /// <summary>
        /// No authentication is specified.
        /// </summary>
        None = 0,

        /// <summary>
        /// MD5 Challenge Handshake Authentication Protocol (MD5 CHAP).
        /// </summary>
        MD5Chap = 0x5,

        /// <summary>
        /// Microsoft's CHAP.
        /// </summary>
        MSChap = 0x80,

        /// <summary>
        /// Version 2 of Microsoft's CHAP.
        /// </summary>
        MSChap2 = 0x81
    }
}
