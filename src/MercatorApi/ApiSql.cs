/*
 * Data functions of Api on SQL Server. The first argument names where the data is: a data folder
 * (its mercator.connection, through MercatorSqlConnection), an open MercatorSqlConnection, or a
 * plain connection string. Errors go through Zstoperror, which raises its event and, unless a
 * handler took care of it, shows the message; the functions then return null or false.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MercatorApi
{
    public static partial class Api
    {
        #region errors

        /// <summary>
        /// Raised by Zstoperror before the message is shown; a handler sets Handled to show
        /// nothing.
        /// </summary>
        public static event EventHandler<ZstoperrorEventArgs> OnZstoperror;

        public static void Zstoperror(string title, SqlCommand command, SqlException exception, string localMsg)
        {
            string exceptionMsg = exception == null ? "" : "SqlException (" + exception.Number + ") : " + exception.Message;
            string smartMsg = (string.IsNullOrEmpty(title) ? "" : title + "\r\n")
                + (string.IsNullOrEmpty(localMsg) ? "" : localMsg + "\r\n")
                + exceptionMsg
                + (command == null ? "" : "\r\n\r\n" + command.CommandText);
            SetLastError(smartMsg);
            ZstoperrorEventArgs e = new ZstoperrorEventArgs(title, localMsg, exceptionMsg, smartMsg, command, exception, false);
            OnZstoperror?.Invoke(null, e);
            if (!e.Handled)
                Stop(smartMsg);
        }

        #endregion

        #region connections

        /// <summary>
        /// The data folder of the running session.
        /// </summary>
        public static string GetServer() => MercatorController.Globals.RepData;

        /// <summary>
        /// Asks the user for a SQL server, the last one used filled in.
        /// </summary>
        public static string GetSqlServer()
        {
            return AskString(Iif_langue(ApiLangue, "SQL server :", "SQL-server :", "Serveur SQL :"), MercatorSqlConnection.LastSqlServer);
        }

        private static bool isConnectionString(string s) => s.Contains("=") && s.Contains(";");

        /// <summary>
        /// Runs work on an open connection to where: a data folder or a connection string. When
        /// no connection can be had, the error is kept in LastError and work does not run.
        /// </summary>
        private static T onConnection<T>(string where, Func<SqlConnection, string, T> work, T failed)
        {
            if (isConnectionString(where))
            {
                using (SqlConnection connection = new SqlConnection(where))
                {
                    try
                    {
                        connection.Open();
                    }
                    catch (SqlException ex)
                    {
                        Zstoperror("", null, ex, null);
                        return failed;
                    }
                    return work(connection, MercatorSqlConnection.addContextInfoReqSql());
                }
            }
            using (MercatorSqlConnection mercatorSqlConnection = new MercatorSqlConnection(where, !IsWeb))
            {
                if (mercatorSqlConnection.Connection == null)
                {
                    SetLastError(mercatorSqlConnection.LastError);
                    return failed;
                }
                return work(mercatorSqlConnection.Connection, "");
            }
        }

        private static SqlCommand prepare(SqlCommand command, SqlConnection connection, string prefix, MercatorSqlParam[] sqlParams)
        {
            command.Connection = connection;
            command.CommandText = prefix + command.CommandText;
            if (sqlParams != null)
                foreach (MercatorSqlParam sqlParam in sqlParams)
                    command.Parameters.Add(sqlParam.pSql);
            return command;
        }

        #endregion

        #region Zselect

        public static DataSet Zselect(string where, string reqSql, params MercatorSqlParam[] sqlParams) => onConnection(where, (connection, prefix) => zselect(connection, prefix + reqSql, sqlParams), null);

        public static DataSet Zselect(MercatorSqlConnection mercatorSqlConnection, string reqSql, params MercatorSqlParam[] sqlParams) => zselect(mercatorSqlConnection.Connection, reqSql, sqlParams);

        /// <summary>
        /// The rows of the query's first result as T, each column set on T's public property or
        /// field of the same name (case ignored); null when the query fails.
        /// </summary>
        public static List<T> Zselect<T>(string where, string reqSql, params MercatorSqlParam[] sqlParams) where T : new()
        {
            DataSet ds = Zselect(where, reqSql, sqlParams);
            if (ds == null || ds.Tables.Count == 0)
                return null;
            List<T> list = new List<T>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                object item = new T();
                foreach (DataColumn column in ds.Tables[0].Columns)
                {
                    if (row[column] == DBNull.Value)
                        continue;
                    const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
                    PropertyInfo property = typeof(T).GetProperty(column.ColumnName, flags);
                    FieldInfo field = property == null ? typeof(T).GetField(column.ColumnName, flags) : null;
                    Type type = property?.PropertyType ?? field?.FieldType;
                    if (type == null)
                        continue;
                    object value = Convert.ChangeType(row[column], Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
                    if (property != null) property.SetValue(item, value); else field.SetValue(item, value);
                }
                list.Add((T)item);
            }
            return list;
        }

        private static DataSet zselect(SqlConnection connection, string reqSql, MercatorSqlParam[] sqlParams)
        {
            using (SqlCommand command = prepare(new SqlCommand(reqSql), connection, "", sqlParams))
            using (SqlDataAdapter adapter = new SqlDataAdapter(command))
                return run("Zselect", command, c =>
                {
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);
                    JalreDex.CryptorEngine.decryptStringColumnsIfNecessary(ds);
                    return ds;
                }, null);
        }

        /// <summary>
        /// The first column of the first row, or null when there is no row or an error.
        /// </summary>
        public static object ZselectDirect(string where, string reqSql, params MercatorSqlParam[] sqlParams) => onConnection(where, (connection, prefix) => zselectDirect(connection, prefix + reqSql, sqlParams), null);

        private static object zselectDirect(SqlConnection connection, string reqSql, MercatorSqlParam[] sqlParams)
        {
            using (SqlCommand command = prepare(new SqlCommand(reqSql), connection, "", sqlParams))
                return run("ZselectDirect", command, c => c.ExecuteScalar(), null);
        }

        #endregion

        #region SqlExec

        public static bool SqlExec(string where, string reqSql, params MercatorSqlParam[] sqlParams)
        {
            using (SqlCommand command = new SqlCommand(reqSql))
                return SqlExec(where, command, sqlParams);
        }

        public static bool SqlExec(string where, SqlCommand command, params MercatorSqlParam[] sqlParams)
        {
            return onConnection(where, (connection, prefix) => sqlExec(prepare(command, connection, prefix, sqlParams)), false);
        }

        /// <summary>
        /// Runs command on its own connection, or on the session's data folder when it has none.
        /// </summary>
        public static bool SqlExec(SqlCommand command)
        {
            if (command.Connection == null)
                return SqlExec(GetServer(), command);
            return sqlExec(command);
        }

        private static bool sqlExec(SqlCommand command) => run("SqlExec", command, c => { c.ExecuteNonQuery(); return true; }, false);

        /// <summary>
        /// Runs work on command; a SqlException goes through Zstoperror and gives failed. The
        /// parameters are taken off the command afterwards, so that they can serve again.
        /// </summary>
        private static T run<T>(string title, SqlCommand command, Func<SqlCommand, T> work, T failed)
        {
            try
            {
                return work(command);
            }
            catch (SqlException ex)
            {
                Zstoperror(title, command, ex, null);
                return failed;
            }
            finally
            {
                command.Parameters.Clear();
            }
        }

        #endregion

        #region async

        /// <summary>
        /// Opens its own connection to the data folder given by server, tagged like the
        /// connections of MercatorSqlConnection; null with the reason in error when that fails.
        /// </summary>
        private static async Task<(SqlConnection connection, string error)> openAsync(string server)
        {
            MercatorSqlConnection mercatorSqlConnection = new MercatorSqlConnection(server, false, null, false, false, true);
            if (mercatorSqlConnection.connString == null)
                return (null, mercatorSqlConnection.LastError);
            SqlConnection connection = new SqlConnection(mercatorSqlConnection.connString);
            try
            {
                await connection.OpenAsync();
            }
            catch (SqlException ex)
            {
                connection.Dispose();
                return (null, "SqlException (" + ex.Number + ") : " + ex.Message);
            }
            mercatorSqlConnection.addContextInfo(connection);
            return (connection, null);
        }

        public static async Task<RetSqlExecAsync> SqlExecAsync(string server, SqlCommand command, params MercatorSqlParam[] sqlParams)
        {
            RetSqlExecAsync ret = new RetSqlExecAsync { Cmd = command };
            (ret.Error, ret.Exception) = await runAsync(server, command, sqlParams, async c =>
            {
                ret.AffectedRecords = await c.ExecuteNonQueryAsync();
                ret.Result = true;
            });
            return ret;
        }

        /// <summary>
        /// The first column of the first row, on its own connection; the error in the result when
        /// the connection or the query fails or the token is cancelled.
        /// </summary>
        public static async Task<RetZselectDirectAsync> ZselectDirectAsync(string server, string reqSql, MercatorSqlParam sqlParam1 = null, MercatorSqlParam sqlParam2 = null, CancellationTokenSource cancellationTokenSource = null)
        {
            SqlCommand command = new SqlCommand(reqSql);
            RetZselectDirectAsync ret = new RetZselectDirectAsync { Cmd = command };
            (ret.Error, ret.Exception) = await runAsync(server, command, new[] { sqlParam1, sqlParam2 }.Where(p => p != null).ToArray(), async c =>
            {
                object result = await c.ExecuteScalarAsync(cancellationTokenSource?.Token ?? CancellationToken.None);
                ret.Result = result == DBNull.Value ? null : result;
            });
            return ret;
        }

        /// <summary>
        /// Runs work on command over its own connection to server: the error (and the
        /// SqlException) when the connection or the work fails, or when it is cancelled.
        /// </summary>
        private static async Task<(string error, SqlException exception)> runAsync(string server, SqlCommand command, MercatorSqlParam[] sqlParams, Func<SqlCommand, Task> work)
        {
            var (connection, error) = await openAsync(server);
            if (connection == null)
                return (error, null);
            using (connection)
            {
                try
                {
                    await work(prepare(command, connection, "", sqlParams));
                    return (null, null);
                }
                catch (SqlException ex)
                {
                    return (ex.Message, ex);
                }
                catch (OperationCanceledException ex)
                {
                    return (ex.Message, null);
                }
                finally
                {
                    command.Parameters.Clear();
                }
            }
        }

        #endregion

        #region rows and SQL files

        /// <summary>
        /// Sets every column of row to the empty value of its type: "", 0, false, 1900-01-01, an
        /// empty array or Guid.Empty; other types get DBNull.
        /// </summary>
        public static void DataRowResetContent(DataRow row)
        {
            foreach (DataColumn column in row.Table.Columns)
            {
                if (column.AutoIncrement || column.ReadOnly || column.Expression != "")
                    continue;
                Type type = column.DataType;
                if (type == typeof(string))
                    row[column] = "";
                else if (type == typeof(bool))
                    row[column] = false;
                else if (type == typeof(DateTime))
                    row[column] = new DateTime(1900, 1, 1);
                else if (type == typeof(byte[]))
                    row[column] = new byte[0];
                else if (type == typeof(Guid))
                    row[column] = Guid.Empty;
                else if (type.IsPrimitive || type == typeof(decimal))
                    row[column] = Convert.ChangeType(0, type);
                else
                    row[column] = DBNull.Value;
            }
        }

        /// <summary>
        /// The content of a file kept in table FILES, or null when it is not there.
        /// </summary>
        public static byte[] SqlFileToBytes(string path)
        {
            return ZselectDirect(GetServer(), "select filecontent from FILES (NOLOCK) where (filepath=@filepath) and (filename=@filename)",
                new MercatorSqlParam("@filepath", AddBS(JustPath(path)), SqlDbType.Char),
                new MercatorSqlParam("@filename", JustFName(path), SqlDbType.Char)) as byte[];
        }

        /// <summary>
        /// Stores bytes as the file path of table FILES, replacing the row that is there.
        /// </summary>
        private static bool SqlFileFromBytes(string path, byte[] bytes)
        {
            using (SqlCommand command = new SqlCommand(ReqSqlForDirectories(path)
                .AppendLine("delete from FILES where (filepath=@filepath) and (filename=@filename)")
                .AppendLine("insert into FILES (filepath,filename,filecontent,modif) values (@filepath,@filename,@filecontent,getdate())").ToString()))
            {
                command.Parameters.AddWithValue("@filepath", AddBS(JustPath(path))).SqlDbType = SqlDbType.Char;
                command.Parameters.AddWithValue("@filename", JustFName(path)).SqlDbType = SqlDbType.Char;
                command.Parameters.AddWithValue("@filecontent", bytes).SqlDbType = SqlDbType.VarBinary;
                return SqlExec(GetServer(), command);
            }
        }

        /// <summary>
        /// The start of a batch that writes a file of table FILES: it makes the row of its
        /// directory (@filepath, empty filename) when there is none yet.
        /// </summary>
        public static StringBuilder ReqSqlForDirectories(string path)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("if not exists(select * from FILES (NOLOCK) where (filepath=@filepath) and (filename='')) insert into FILES (filepath,filename,modif) values (@filepath,'',getdate())");
            return sb;
        }

        #endregion
    }
}
