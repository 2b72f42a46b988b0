/*
 * Result holders that pair a payload (a success flag, DataSet, single object, typed lists or an
 * affected-record count) with an Error string; the SQL-backed ones also keep the SqlCommand and
 * SqlException involved. Setters are internal, so only code in this assembly fills them and other
 * callers can only read. Their Zstoperror methods pass the stored command and exception on to
 * Api.Zstoperror, and ZstoperrorEventArgs carries the same details plus a Handled flag.
 */
using System.Data.SqlClient;
#pragma warning disable CA1416
using System;
using System.Collections.Generic;
using System.Data;



namespace MercatorApi;

#region Result Types

#region RetSqlExec
public class RetSqlExecAsync
{
public bool Result { get; internal set; }
public string Error { get; internal set; }
public SqlCommand Cmd { get; internal set; }
public SqlException Exception { get; internal set; }
public int AffectedRecords { get; internal set; }

/// <summary>
/// Cmd and Exception are whatever the filling code set; if it never set them they are still null
/// when passed on.
/// </summary>
public void Zstoperror(string title = "", string localMsg = null) => Api.Zstoperror(title, Cmd, Exception, localMsg);
}
#endregion

#region RetZselect
public class RetZselectAsync
{
public DataSet Result { get; internal set; }
public string Error { get; internal set; }
public SqlCommand Cmd { get; internal set; }
public SqlException Exception { get; internal set; }

public void Zstoperror(string title = "", string localMsg = null) => Api.Zstoperror(title, Cmd, Exception, localMsg);
}
#endregion

#region RetZselectDirect
public class RetZselectDirectAsync
{
/// <summary>
/// Result is typed as object, so callers must cast the single returned value themselves.
/// </summary>
public object Result { get; internal set; }
public string Error { get; internal set; }
public SqlCommand Cmd { get; internal set; }
public SqlException Exception { get; internal set; }

public void Zstoperror(string title = "", string localMsg = null) => Api.Zstoperror(title, Cmd, Exception, localMsg);
}
#endregion

#region RetConnectToMercator
public class RetConnectToMercatorAsync
{
public bool Result { get; internal set; }
public string Error { get; internal set; }
}
#endregion

#region BulkDataTable
public class BulkDataTableAsync
{
public bool Result { get; internal set; }
public string Error { get; internal set; }
}
#endregion

#region RetZselecType
public class RetZselecTypeAsync<T>
{
public List<T> Result { get; internal set; }
public string Error { get; internal set; }
}

public class RetZselecTypeAsync<T1, T2>
{
public Api.TypedResult<T1, T2> Result { get; internal set; }
public string Error { get; internal set; }
}

public class RetZselecTypeAsync<T1, T2, T3>
{
public Api.TypedResult<T1, T2, T3> Result { get; internal set; }
public string Error { get; internal set; }
}
#endregion

public class ZstoperrorEventArgs : EventArgs
{
public string Title { get; private set; }
public string LocalMsg { get; private set; }
public string ExceptionMsg { get; private set; }
public string SmartMsg { get; private set; }
public SqlCommand Command { get; private set; }
public SqlException Exception { get; private set; }
/// <summary>
/// Handled is the only property with a public setter, so an event handler can flip it while every
/// other detail stays fixed after construction.
/// </summary>
public bool Handled { get; set; }

public ZstoperrorEventArgs(string title, string localMsg, string exceptionMsg, string smartMsg, SqlCommand command, SqlException exception, bool handled)
{
    Title = title;
    LocalMsg = localMsg;
    ExceptionMsg = exceptionMsg;
    SmartMsg = smartMsg;
    Command = command;
    Exception = exception;
    Handled = handled;
}
}
#endregion
