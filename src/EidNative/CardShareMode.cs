/*
 * Card share modes exclusive, shared and direct, numbered 1 to 3 rather than from 0.
 */
namespace EidNative
{
    enum CardShareMode
    {
        SCARD_SHARE_EXCLUSIVE = 1,
        SCARD_SHARE_SHARED = 2,
        SCARD_SHARE_DIRECT = 3
    }
}
