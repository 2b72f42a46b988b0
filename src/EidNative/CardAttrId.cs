/*
 * Names the smart-card attribute identifier for the card's ATR string.
 */
namespace EidNative
{
    enum CardAttrId
    {
        SCARD_ATTR_ATR_STRING = 0x090303
    }
}
