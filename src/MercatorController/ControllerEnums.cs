/*
 * Declares controller enums for day filters, country codes, linear barcode types and account
 * types; TypeAccountEnum starts at 1, so its default value 0 has no name.
 */
namespace MercatorController;


public enum DaysEnum
{
      All
    , WeekOnly
    , WeekEndOnly
    , WorkingDays
}


public enum EecCountryEnum
{
      BE
    , BG
    , CZ
    , DK
    , DE
    , EE
    , EL
    , ES
    , FR
    , HR
    , IE
    , IT
    , CY
    , LV
    , LT
    , LU
    , HU
    , MT
    , NL
    , AT
    , PL
    , PT
    , RO
    , SI
    , SK
    , FI
    , SE
    , UK
}


public enum LinearBarcodeEnum
{
      Code39
    , Code128
    , EAN13
    , EAN8
    , Interleaved2of5
}


public enum TypeAccountEnum
{
      G = 1
    , C = 2
    , F = 3
}
