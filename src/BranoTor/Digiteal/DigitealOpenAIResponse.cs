/*
 * Result holder carrying an Error string and response HTML.
 */
namespace BranoTor.Digiteal
{
  public class DigitealOpenAIResponse
  {
    public string Error { get; set; }
    public string ResponseHtml { get; set; }
  }
}
