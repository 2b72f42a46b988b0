/*
 * Lookups and web-service calls that the libraries share: one value read from a table by key, and
 * a request object posted as JSON whose JSON reply is read back as T. A failed call returns null
 * and leaves its reason in xCallWebServiceLastError.
 */
using System.Data;
using System.Threading.Tasks;
using MercatorApi;

namespace MercatorController
{
    public static class xFunctions
    {
        public static string xCallWebServiceLastError { get; private set; }

        /// <summary>
        /// The returnField of the first row of table whose keyField equals keyValue, or "" when no
        /// row matches.
        /// </summary>
        public static string xLookUpString(string table, string keyField, string keyValue, string returnField)
        {
            object value = Api.ZselectDirect(Globals.RepData, $"select {returnField} from {table} (NOLOCK) where {keyField}=@value", new MercatorSqlParam("@value", keyValue, SqlDbType.VarChar));
            return value == null || value is System.DBNull ? "" : value.ToString();
        }

        /// <summary>
        /// The column of the first row of a table already read that matches filter (a DataTable
        /// Select expression), or "" when none does or there is no table.
        /// </summary>
        public static string xLookupLocalString(DataTable table, string filter, string column)
        {
            DataRow[] rows = table?.Select(filter);
            return rows == null || rows.Length == 0 ? "" : rows[0][column].ToString();
        }

        public static async Task<T> xCallWebService<T>(string url, object request, int timeOutSec = 30) where T : class
        {
            using (DalsaTia.HttpClient client = DalsaTia.HttpClient.Create(url))
            {
                client.ContentType = "application/json";
                client.Accept = "application/json";
                client.Timeout = timeOutSec * 1000;
                var (result, error) = await client.PostDataAsync<T>(Api.JsonConvertSerializeObject(request));
                xCallWebServiceLastError = error ?? (result == null ? "Empty answer from " + url : null);
                return error == null ? result : null;
            }
        }

        public static T xCallWebServiceSync<T>(string url, object request, int timeOutSec = 30) where T : class
        {
            return Task.Run(() => xCallWebService<T>(url, request, timeOutSec)).GetAwaiter().GetResult();
        }
    }
}
