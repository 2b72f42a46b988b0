/*
 * Returned by DoInMercatorInstanceDelegate: a Result string or an Error message.
 */
namespace CalvoRia {
    public class DoInMercatorInstanceResult {
        public string Result { get; set; } = null;
        public string Error { get; set; } = null;
    }
}
