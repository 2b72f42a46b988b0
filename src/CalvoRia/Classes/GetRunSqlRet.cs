/*
 * Pairs a typed result with an error string; the constructor sets both, and neither can change
 * after that.
 */
namespace CalvoRia.Classes;

public class GetRunSqlRet<T>
{
  public T Result { get; }
  public string Error { get; }

  public GetRunSqlRet(T result, string error)
  {
    Result = result;
    Error = error;
  }
}
