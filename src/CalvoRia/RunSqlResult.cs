/*
 * Pairs an Xml result string with an Error string.
 */
namespace CalvoRia
{
    public class RunSqlResult
    {
        public string Xml { get; set; }
        public string Error { get; set; }
    }
}
