/*
 * Currencies that CurrencyCodeExtensions maps from their ISO 4217 numbers.
 */
namespace MelraTec.Utilities
{
    enum CurrencyCode
    {
        None = 0,
        USD = 840,
        GBP = 826,
        JPY = 392,
        EUR = 978,
    }

    /// <summary>
    /// The CRC32 checksum of the ECR message footer.
    /// </summary>
    class CRC32 : Force.Crc32.Crc32Algorithm
    {
    }
}
