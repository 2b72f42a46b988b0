/*
 * Holds a Guid identifier and a DateTime timestamp, both settable so a deserializer can fill them.
 */
using System;
using Newtonsoft.Json;


namespace BranoTor.Digiteal
{
    public class CreatePeppolInvoiceResponse
    {
        public CreatePeppolInvoiceResponse()
        {
        }

        public Guid Id { get; set; }
        public DateTime Moment { get; set; }
    }
}
