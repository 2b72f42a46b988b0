/*
 * Maps ISO 4217 numeric currency codes to CurrencyCode values and those values to a display sign.
 */
namespace MelraTec.Utilities
{
    static class CurrencyCodeExtensions
    {
        /// <summary>
        /// Only the codes 840, 826, 392 and 978 are recognised; every other number, like 0, gives
        /// CurrencyCode.None.
        /// </summary>
        public static CurrencyCode Create(ushort code)
        {
            switch (code)
            {
                case 0: { return CurrencyCode.None; }
                case 840: { return CurrencyCode.USD; }
                case 826: { return CurrencyCode.GBP; }
                case 392: { return CurrencyCode.JPY; }
                case 978: { return CurrencyCode.EUR; }
                default: { return CurrencyCode.None; }
            }
        }
        /// <summary>
        /// None and any unlisted value give an empty string, so callers can add the result to text
        /// without a null check.
        /// </summary>
        public static string ToCurrencySign(this CurrencyCode currencyCode)
        {
            switch (currencyCode)
            {
                case CurrencyCode.None: { return ""; }
                case CurrencyCode.JPY: { return "¥"; }
                case CurrencyCode.GBP: { return "£"; }
                case CurrencyCode.USD: { return "$"; }
                case CurrencyCode.EUR: { return "€"; }
                default: { return ""; }
            }
        }

    }
}
