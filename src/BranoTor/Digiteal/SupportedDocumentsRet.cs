/*
 * One identifier's result: the document type strings listed for it, or its own error text.
 */
using Newtonsoft.Json;

namespace BranoTor.Digiteal
{
    public class SupportedDocumentsRet
    {
        public SupportedDocumentsRet()
        {
        }

        public string[] documentTypes { get; set; }

        public string peppolIdentifier { get; set; }
        public string Error { get; set; }
    }
}
