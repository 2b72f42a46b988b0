/*
 * Argument of DoInMercatorInstanceDelegate: assembly, class and method names plus an optional
 * string Parameter.
 */
namespace CalvoRia {
    public class DoInMercatorInstanceDescriptor {
        public string Assembly { get; set; } = null;
        public string ClassName { get; set; }
        public string MethodName { get; set; }
        public string Parameter { get; set; } = null;
    }
}
