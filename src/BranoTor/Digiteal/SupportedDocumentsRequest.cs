/*
 * Carries an array of identifier strings and a language setting for a lookup request.
 */
using MercatorApi;
using Newtonsoft.Json;

namespace BranoTor.Digiteal
{
    public class SupportedDocumentsRequest
    {
        public SupportedDocumentsRequest()
        {
        }

        public string[] PeppolIds { get; set; }

        public ApiLangues Langue { get; set; }
    }
}
