/*
 * Plain result holder: a list of record descriptors (id, lib, warning) plus XML text, error text
 * and an identifier for an external application, with no logic of its own.
 */
using System.Collections.Generic; 

namespace CalvoRia.Classes
{
    public class TargetSigResult
    {
        public List<RecordDescriptor> Result { get; set; }

        public string Xml { get; set; }

        public string Error { get; set; }

        public string UniqueIdForExtApp { get; set; }

        public TargetSigResult()
        {
        }

        public class RecordDescriptor
        {

            public string Id { get; set; }

            public string Lib { get; set; }

            public string Warning { get; set; }

        }
    }
}
