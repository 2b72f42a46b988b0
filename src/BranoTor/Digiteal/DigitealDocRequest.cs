/*
 * Groups the inputs for one document call: a sandbox flag, a language, sender and receiver
 * strings, and the document content as a string with its file name.
 */
using MercatorApi;
using Newtonsoft.Json;

namespace BranoTor.Digiteal
{
    public class DigitealDocRequest
    {
        public DigitealDocRequest()
        { }

        public bool SandBoxMode { get; set; }

        public ApiLangues Langue { get; set; }

        public string Sender { get; set; }

        public string Receiver { get; set; }

        public string Document { get; set; }

        public string FileName { get; set; }
    }
}
