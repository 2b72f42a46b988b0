/*
 * Returns file bytes with their extension, or an error text that starts as null.
 */
namespace CalvoRia.Classes;

public class SqlFileResult
{
  public byte[] FileContent { get; set; }

  public string FileExtension { get; set; }

  public string Error { get; set; } = null;
}
