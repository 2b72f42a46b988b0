/*
 * Reply to a SQL run: result as Xml text, or an Error message.
 */
namespace CalvoRia {
    public class RunSqlResult {
        public string Xml { get; set; } = null;
        public string Error { get; set; } = null;
    }
}
