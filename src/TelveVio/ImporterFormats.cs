/*
 * Lists the formats an import can read; None is value 0, the enum default.
 */
namespace TelveVio
{
    public enum ImporterFormats
    {
        None,
        Excel,
        Excel2003,
        XML,
        Delimited
    }
}
