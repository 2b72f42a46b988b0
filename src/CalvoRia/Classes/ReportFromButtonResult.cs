/*
 * Returns PDF bytes with a title, or an error text that starts as null.
 */
namespace CalvoRia.Classes;

public class ReportFromButtonResult
{
  public byte[] DocumPdfContent { get; set; }

  public string DocumPdfTitle { get; set; }

  public string Error { get; set; } = null;
}
