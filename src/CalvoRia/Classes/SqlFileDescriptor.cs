/*
 * Pairs a file's full path with a language value.
 */
using MercatorApi;

namespace CalvoRia.Classes;

public class SqlFileDescriptor
{
  public string FileFullName { get; set; }

  public ApiLangues Langue { get; set; }
}
