/*
 * Groups strings for module, source, key, user and an extra where clause, plus a second query with
 * its named parameters and default values as string pairs.
 */
using System;
using System.Collections.Generic;

namespace CalvoRia.Classes;

public class TargetSigDescriptor
{
  public string Module { get; set; }

  public string Source { get; set; }

  public string Key { get; set; }

  public string IdUser { get; set; }

  public string ComplWhere { get; set; }

  public string ReqSql2 { get; set; }

  public Dictionary<string, object> Params2 { get; set; }

  public Tuple<string, string>[] DefaultValues { get; set; }
}
