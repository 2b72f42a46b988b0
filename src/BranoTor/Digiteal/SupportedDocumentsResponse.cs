/*
 * Wraps an array of per-identifier results beside a single error string for the whole call.
 */
using Newtonsoft.Json;
using MercatorApi;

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
