/*
 * Holds one payment tracing record for JSON output, in which TotDv is written with five fixed
 * decimals by DecimalConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace ZalvoVex
{
    public class PaymentTracingDescriptor
    {
        public string Id { get; set; }
        public string Journal { get; set; }
        public long Piece { get; set; }
        public DateTime Date { get; set; }

        [JsonConverter(typeof(DecimalConverter))]
        public double TotDv { get; set; }
        public string IdDev { get; set; }
    }
}
