/*
 * Lists the card dispositions leave, reset, unpower and eject, valued 0 to 3 in declaration order.
 */
namespace EidNative
{
    enum CardDisposition
    {
        SCARD_LEAVE_CARD,
        SCARD_RESET_CARD,
        SCARD_UNPOWER_CARD,
        SCARD_EJECT_CARD
    }
}
