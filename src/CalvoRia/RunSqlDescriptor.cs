/*
 * Carries a SQL text, named parameters with untyped values and a Langue string as one request;
 * Parameter pairs each name with its value.
 */
namespace CalvoRia
{
    public class RunSqlDescriptor
    {
        public string ReqSql { get; set; }
        public Parameter[] Parameters { get; set; }
        public string Langue { get; set; }

        public class Parameter
        {
            public Parameter()
            {

            }

            public Parameter(string name, object value)
            {
                this.Name = name;
                this.Value = value;
            }

            public string Name { get; set; }
            public object Value { get; set; }
        }
    }
}
