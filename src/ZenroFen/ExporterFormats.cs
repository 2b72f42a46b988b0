/*
 * Lists the formats an export can write; None is value 0, the enum default.
 */
namespace ZenroFen
{   

    public enum ExporterFormats
    {
        None,
        Excel,
        Excel2003,
        XML,
        ASCII,
        SDF
    }
}
