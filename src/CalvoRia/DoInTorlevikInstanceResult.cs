namespace CalvoRia {
    public class DoInTorlevikInstanceResult {
        public string Result { get; set; } = null;
        public string Error { get; set; } = null;
    }
}
