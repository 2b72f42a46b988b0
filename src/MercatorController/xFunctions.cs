/*
 * Lookups and web-service calls that the libraries share: one value read from a table by key, and
 * a request object posted as JSON whose JSON reply is read back as T. A failed call returns null
 * and leaves its reason in xCallWebServiceLastError.
 */
using System.Data;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MercatorApi;

namespace MercatorController
{
    public static class xFunctions
    {
        public static string xCallWebServiceLastError { get; private set; }

#if NETFRAMEWORK
        /// <summary>
        /// The returnField of the first row of table whose keyField equals keyValue, or "" when no
        /// row matches.
        /// </summary>
        public static string xLookUpString(string table, string keyField, string keyValue, string returnField)
        {
            object value = Api.ZselectDirect(Globals.RepData, $"select {returnField} from {table} (NOLOCK) where {keyField}=@value", new MercatorSqlParam("@value", keyValue, SqlDbType.VarChar));
            return value == null || value is System.DBNull ? "" : value.ToString();
        }
#endif

        /// <summary>
        /// The column of the first row of a table already read that matches filter (a DataTable
        /// Select expression), or "" when none does or there is no table.
        /// </summary>
        public static string xLookupLocalString(DataTable table, string filter, string column)
        {
            DataRow[] rows = table?.Select(filter);
            return rows == null || rows.Length == 0 ? "" : rows[0][column].ToString();
        }

        /// <summary>
        /// What the payment terminal answered for payment slot i of a document: the host keeps
        /// each slot's answer (RequestDebit's result) in the terminal's PIEDS_V column as
        /// &lt;Paiem{i}&gt;answer&lt;/Paiem{i}&gt;. "" when the slot has none.
        /// </summary>
        private static string payTermSlot(DataRow pieds, string column, int i) =>
            pieds.Table.Columns.Contains(column) ? Api.StrExtract(pieds[column].ToString(), $"<Paiem{i}>", $"</Paiem{i}>") : "";

        /// <summary>The gift card's answer for payment slot i.</summary>
        public static string xBonCadeau(DataRow pieds, int i) => payTermSlot(pieds, "BONCADEAU", i);

        /// <summary>One element (IdBon, Solde, Consomme) of the gift card's answer for slot i.</summary>
        public static string xBonCadeau(DataRow pieds, string tag, int i) => Api.StrExtract(xBonCadeau(pieds, i), $"<{tag}>", $"</{tag}>");

        /// <summary>The Value of the item tagged tag in the Caisse-AP reply frame (JSON) of slot i.</summary>
        public static string xCaisseAp(DataRow pieds, string tag, int i)
        {
            string frame = payTermSlot(pieds, "CONCERT", i);
            if (frame == "") return "";
            foreach (Newtonsoft.Json.Linq.JToken item in Newtonsoft.Json.Linq.JArray.Parse(frame))
                if ((string)item["Tag"] == tag) return (string)item["Value"];
            return "";
        }

        /// <summary>One element (Result, AmountTotal ...) of the cash machine's answer for slot i.</summary>
        public static string xGlory(DataRow pieds, string tag, int i) => Api.StrExtract(payTermSlot(pieds, "GLORY", i), $"<{tag}>", $"</{tag}>");

#if NETFRAMEWORK
        /// <summary>
        /// Is vatNo a VAT number: a country code and 2 to 13 letters or digits, for Belgium 10
        /// digits whose last two are 97 less the first eight modulo 97? Spaces, points and dashes
        /// don't count; with clean, vatNo is given back without them, in capitals. A refused
        /// number is shown when showError.
        /// </summary>
        public static bool xCheckVatNo(ref string vatNo, bool showError, bool clean)
        {
            string cleaned = Regex.Replace(vatNo ?? "", @"[\s.\-]", "").ToUpperInvariant();
            bool ok = Regex.IsMatch(cleaned, "^[A-Z]{2}[0-9A-Z]{2,13}$");
            if (ok && cleaned.StartsWith("BE"))
                ok = Regex.IsMatch(cleaned, "^BE[01][0-9]{9}$") && 97 - long.Parse(cleaned.Substring(2, 8)) % 97 == long.Parse(cleaned.Substring(10));
            if (!ok && showError)
                Api.Stop(Api.Iif_langue(Globals.Langue, "Invalid VAT number :", "Ongeldig btw-nummer :", "Numéro de TVA invalide :") + " " + vatNo);
            if (ok && clean)
                vatNo = cleaned;
            return ok;
        }
#endif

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
