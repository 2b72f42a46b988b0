using Newtonsoft.Json;
using TorlevikApi;

namespace BranoTor.Digiteal
{
    public class SupportedDocumentsResponse

    {
        public SupportedDocumentsResponse()
        {
        }

        public SupportedDocumentsRet[] SupportedDocuments { get; set; }

        public string Error { get; set; }

    }
}
