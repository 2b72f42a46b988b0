/*
 * Defines two result shapes: DigitealDocResponse pairs an error text and raw error message with an
 * XML string, a language, a nullable Guid and five short-named values, while DigitealRet holds
 * only a message and status pair.
 */
using System;
using MercatorApi;
using Newtonsoft.Json;

namespace BranoTor.Digiteal
{
    public class DigitealDocResponse
    {
        public DigitealDocResponse()
        {
        }

        public string Error { get; set; }

        public string RawErrorMessage { get; set; }

        public string StemXml { get; set; }

        public ApiLangues Langue { get; set; }

        /// <summary>
        /// Nullable, so a response without an id leaves this null rather than holding a default
        /// Guid.
        /// </summary>
        public Guid? Guid { get; set; }

        public string K { get; set; }

        public string S { get; set; }

        public string Q { get; set; }

        public string M { get; set; }

        public double T { get; set; }
    }

    public class DigitealRet
    {
        public DigitealRet()
        {
        }

        public string message { get; set; }
        public string status { get; set; }
    }
}
