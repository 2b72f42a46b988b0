/*
 * Lists the document types a participant handles; StringEnumConverter makes Json.NET read and
 * write them by member name, not number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace BranoTor.Digiteal;


[JsonConverter(typeof(StringEnumConverter))]
public enum ParticipantDocumentTypesEnum
{
      INVOICE
    , CREDIT_NOTE
    , MLR
    , INVOICE_RESPONSE
    , SELF_BILLING_INVOICE
    , SELF_BILLING_CREDIT_NOTE
}
