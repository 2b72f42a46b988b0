/*
 * Holds an id and value pair as two nullable strings.
 */
namespace ZenvaVia
{
    public class SingleValueExtendedProperty
    {
        public string? id { get; set; }
        public string? value { get; set; }
    }
}
