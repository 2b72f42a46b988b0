/*
 * Lists regimes; _undefined comes first, so the default value is _undefined.
 */
namespace PelnoVik;


public enum RegimesEnum
{
      _undefined
    , Normal
    , ImpExport
    , Exempted
    , EEC
    , Cocontractant
    , VatIncluded
}
