/*
 * Result of a document-type request: a top-level Error plus separate add and delete result arrays,
 * each entry pairing a document type with a PeppolId and its own Error.
 */
namespace BranoTor.Digiteal
{
  public class DigitealDocumentTypesResponse
  {
    public string Error { get; set; }
    public DigitealDocumentTypesResponse2 [] ResultsAdd { get; set; }
    public DigitealDocumentTypesResponse2 [] ResultsDelete { get; set; }

    public class DigitealDocumentTypesResponse2
    {
      public ParticipantDocumentTypesEnum DocumentType { get; set; }
      public string PeppolId { get; set; }
      public string Error { get; set; }
    }
  }


}
