/*
 * Flag set of card protocols, where zero means undefined and T0 with T1 combine to 3.
 */
using System;

namespace EidNative
{
    [Flags]
    enum CardProtocols : int
    {
        SCARD_PROTOCOL_UNDEFINED = 0x0,
        SCARD_PROTOCOL_T0 = 0x1,
        SCARD_PROTOCOL_T1 = 0x2
    }
}
