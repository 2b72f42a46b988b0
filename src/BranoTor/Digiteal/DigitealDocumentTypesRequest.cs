/*
 * Plain data for a document-type request: three string settings, a sandbox flag, a language,
 * participant document types to add and to remove, and string restrictions.
 */
namespace BranoTor.Digiteal
{
  public class DigitealDocumentTypesRequest
  {
    public string Util { get; set; }
    public string Site { get; set; }
    public string Appl { get; set; }
    public bool SandBoxMode { get; set; }
    public MercatorApi.ApiLangues Langue { get; set; }

    public ParticipantDocumentTypesEnum [] TypesToAdd { get; set; }
    public ParticipantDocumentTypesEnum [] TypesToRemove { get; set; }
    public string [] Restrictions { get; set; }
  }
}
