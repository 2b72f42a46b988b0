/*
 * Declares the JSON-bound properties of a received Peppol message: change type, execution
 * timestamp, integrator VAT, the raw file bytes and the recipient identifier. ParentId, a public
 * field with no attribute, names the temporary XML file that CreateXmlFile writes.
 */
using System;
using P = MercatorController;
using MercatorApi;
using Newtonsoft.Json;
using System.Data.SqlClient;

namespace BranoTor
{
    public partial class ReceivedDoc
    {
        [JsonProperty(PropertyName = "changeType")]
        public string ChangeType { get; set; }
        [JsonProperty(PropertyName = "executionTimestamp")]
        public DateTime ExecutionTimestamp { get; set; }
        [JsonProperty(PropertyName = "integratorVAT")]
        public string IntegratorVAT { get; set; }
        [JsonProperty(PropertyName = "peppolFileContent")]
        public byte[] PeppolFileContent { get; set; }
        [JsonProperty(PropertyName = "recipientPeppolIdentifier")]
        public string RecipientPeppolIdentifier { get; set; }
        public Guid ParentId;
    }
}
