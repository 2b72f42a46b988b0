/*
 * Request carrying a SQL text, a language, the custom-page flag and optional named parameters,
 * each Parameter pairing a name with an untyped value.
 */
namespace CalvoRia {
public class RunSqlDescriptor {
		public class Parameter {
			public string Name { get; set; }
			public object Value { get; set; }

			public Parameter() {
			}

			public Parameter(string name, object value) {
				Name = name;
				Value = value;
			}
		}

        public string ReqSql { get; set; }
        public string Langue { get; set; }
        public bool FromCustomPage { get; set; }
        public Parameter[] Parameters { get; set; } = null;
    }
}
