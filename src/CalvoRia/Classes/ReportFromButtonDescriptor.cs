/*
 * Describes a report request by id and language, with name/value parameters whose values are
 * untyped objects.
 */
using MercatorApi;

namespace CalvoRia.Classes;

public class ReportFromButtonDescriptor
{
  public string ReportId { get; set; }

  public Parameter[] Parameters { get; set; }

  public ApiLangues Langue { get; set; }

  public class Parameter
  {
    public string Name { get; set; }

    public object Value { get; set; }
  }
}
