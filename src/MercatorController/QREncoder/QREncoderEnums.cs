/*
 * Enumerates QR data modes, whose ordinals 0–15 equal the standard 4-bit mode indicators, and the
 * four error correction levels.
 */
namespace MercatorController.QREncoder;


internal enum EncodingMode
{
      Terminator
    , Numeric
    , AlphaNumeric
    , Append
    , Byte
    , FNC1First
    , Unknown6
    , ECI
    , Kanji
    , FNC1Second
    , Unknown10
    , Unknown11
    , Unknown12
    , Unknown13
    , Unknown14
    , Unknown15
}


internal enum ErrorCorrection
{
      L
    , M
    , Q
    , H
}
