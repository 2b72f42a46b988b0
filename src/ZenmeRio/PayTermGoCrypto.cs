/*
 * Wraps a cryptocurrency payment provider as a PayTerm for the billing engine. The static helpers
 * run first: PerformUpdateAnyTable and PerformUpdate emit the schema column and the option rows,
 * ReqSqlForInit reads those options back, and Init copies them into Globals._params and builds the
 * instance. The constructor checks a hash tied to the current day and calls init, which reads the
 * timeouts and sets enabled. At run time pair trades a terminal code for client credentials, and
 * getAuthentification turns those credentials into a cached bearer token that UnPair uses when
 * Dispose releases the pairing; AfterLogin pairs. RequestDebit opens GoCryptoForm, which sends the
 * payment and waits for its status. GetRetIsPaymentReady decides whether a payment line belongs to
 * this terminal and can go ahead.
 */
using MercatorApi;
using MercatorController;
using ValreZo;
using DalsaTia;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ZenmeRio
{
    public class PayTermGoCrypto : PayTerm
    {
        /// <summary>
        /// Body posted to cashier/pair/; otp carries the code typed by the cashier, while flow_type
        /// and name are fixed values set by pair.
        /// </summary>
        public class PairRequest
        {
            public string flow_type { get; set; }
            public string name { get; set; }
            public string otp { get; set; }
        }

        /// <summary>
        /// Reply to pairing; only client_id and client_secret are kept, as the credentials for
        /// every later token request.
        /// </summary>
        public class PairResponse
        {
            public string cashier_id { get; set; }
            public string cashier_name { get; set; }
            public string client_id { get; set; }
            public string client_secret { get; set; }
        }

        /// <summary>
        /// Client-credentials token request, built by getAuthentification from the credentials
        /// stored by pair.
        /// </summary>
        public class AuthRequest
        {
            public string grant_type { get; set; }
            public string client_id { get; set; }
            public string client_secret { get; set; }
        }

        public class AuthResponse
        {
            public string access_token { get; set; }
            public string token_type { get; set; }
            private int _expires_in;
            public int expires_in
            {
                get => _expires_in;
                set
                {
                    _expires_in = value;
                    // expires_on is set each time expires_in is assigned and lands 20 seconds
                    // short of the server's lifetime, so the token is renewed before it lapses;
                    // for example, expires_in 3600 gives an expiry 3580 seconds after the setter
                    // ran.
                    expires_on = DateTime.Now.AddSeconds(value - 20);
                }
            }
            /// <summary>
            /// getAuthentification compares this with DateTime.Now to decide whether the cached
            /// token can be reused.
            /// </summary>
            internal DateTime expires_on;
        }

        public class PaiementRequest
        {
            public int amount { get; set; }
            public int tip_amount { get; set; }
            public string currency { get; set; }
            public int discount { get; set; }
            public string payment_methode { get; set; }
            public string payment_reference { get; set; }
            public bool print_slip { get; set; }
            public PaiementRequest.shop_item[] shop_Items { get; set; }

            public class shop_item
            {
                public string name { get; set; }
                public int price { get; set; }
                public string quantity { get; set; }
                public decimal unit { get; set; }
                public int discount { get; set; }
                public int tax { get; set; }
            }
        }

        public class PaiementResponse
        {
            public string transaction_id { get; set; }
        }

        public class AbordCancelPaiementRequest
        {
            public string transaction_id { get; set; }
        }

        internal enum HttpWebRequestMethodEnum
        {
            GET,
            POST,
            DELETE
        }

        public enum statusEnum
        {
            IN_PROGRESS,
            SUCCESS,
            DECLINED,
            UNDERPAID,
            TERMINATED,
            EXPIRED,
            FAILED
        }

        public class StatutPaiementResponse
        {
            public statusEnum status { get; set; }
        }

        /// <summary>
        /// Credentials from the last successful pair; UnPair does nothing while either one is
        /// blank.
        /// </summary>
        private string clientId;
        private string secretId;
        /// <summary>
        /// Cached token; it is replaced only when a new token is obtained successfully.
        /// </summary>
        private AuthResponse authentification;
        /// <summary>
        /// Terminal code: Init supplies it from the GOCRYPTOPT POS parameter, pair overwrites it
        /// with the code the cashier types, and Dispose clears it.
        /// </summary>
        private string opt;
        static readonly string baseUrl = "https://proxy.gocrypto.com/";

        public override string Lib { get => "GoCrypto"; }

        /// <summary>
        /// Name of the PIEDS_V column that init requires and PerformUpdateAnyTable creates.
        /// </summary>
        public override string PiedVField => "GOCRYPTO";

        /// <summary>
        /// HTTP timeout in seconds, read from GC3_TO. A value of -1 leaves the HttpClient timeout
        /// unchanged; any other value is multiplied by 1000, so 5 becomes 5000.
        /// </summary>
        internal int _timeOutUrl = -1;
        /// <summary>
        /// Payment wait in seconds, read from GC4_TO; GoCryptoForm uses it as the lifetime of its
        /// cancellation token.
        /// </summary>
        internal int _timeOutPayment;

        public PayTermGoCrypto(string opt, string sha1)
        {
            // The caller must pass the hash of opt, a fixed salt and today's date written as day,
            // month and year digits. Init computes exactly this, so a hash made on another day
            // fails and the constructor throws before init runs.
            if (sha1 != Api.Xsha1Internal(opt + "<INSTANCE_SALT>" + DateTime.Today.ToString("ddMMyyyy", DateTimeFormatInfo.InvariantInfo)))
                throw new ApplicationException("Impossible to instanciate Digicash with these parameters !");
            this.opt = opt;
            init();
        }

        private void init()
        {
            // Without the GOCRYPTO option, or without the PIEDS_V column when a UI exists, init
            // stops after a message and never sets enabled, so RequestDebit later returns null.
            if (!Globals.MercatorOptions.Contains("GOCRYPTO"))
            {
                Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "Option {0} not found !", "Optie {0} niet gevonden !", "Option {0} non trouvée !"), "GOCRYPTO"));
                return;
            }

            if (Globals.MercatorUi != null)
            {
                if (!Globals.MercatorUi.PiedvContains(PiedVField))
                {
                    Api.Stop("PIEDS_V : structure incorrecte / incorrecte structuur / incorrect structure :\r\n       " + PiedVField + " : varchar(MAX)");
                    return;
                }
            }

            // Both values come from Globals._params, which Init fills from the OPTIONS table and
            // PerformUpdate seeds with defaults of 30 and 5.
            _timeOutPayment = Api.ConvertToInt32(Globals._params["GC4_TO"]);
            _timeOutUrl = Api.ConvertToInt32(Globals._params["GC3_TO"]);

            readyForLocalComputer = true;
            enabled = true;
        }

        public override void Dispose()
        {
            // Unpairing comes first because it still needs the stored credentials and a token.
            UnPair();
            base.Dispose();
            enabled = false;
            opt = null;
        }

        public void pair()
        {
            // The typed code replaces opt and is sent as otp. Non-blank text in s or an empty
            // reply sets enabled to false and leaves the previous credentials as they were.
            string code = Api.AskString("Code terminal ?", "");
            opt = code;
            string url = baseUrl + "cashier/pair/";
            HttpClient req = HttpClient.Create(url);
            PairRequest body = new PairRequest()
            {
                flow_type = "CLASSIC",
                name = "Test",
                otp = opt
            };
            string s = "";
            if (_timeOutUrl != -1)
                req.Timeout = _timeOutUrl * 1000;
            req.ContentType = "application/json";
            var repon = req.PostData<PairResponse>(Api.JsonConvertSerializeObject(body), System.Text.Encoding.UTF8, out s);
            if (!string.IsNullOrWhiteSpace(s))
            {
                enabled = false;
                return;
            }
            if (repon == null)
            {
                enabled = false; return;
            }
            // These credentials feed getAuthentification and UnPair.
            clientId = repon.client_id;
            secretId = repon.client_secret;

        }

        public void UnPair()
        {
            // Nothing to release when pair never succeeded.
            if (string.IsNullOrWhiteSpace(clientId) || string.IsNullOrWhiteSpace(secretId)) return;
            string url = baseUrl + "cashier/unpair/";
            HttpClient req = HttpClient.Create(url);
            // The token request can itself disable the terminal and return null; in that case no
            // unpair call is made.
            var auth = getAuthentification();
            if (auth == null) return;
            // The header value is the token type, a space, then the access token.
            req.Headers.Add("authorization", auth.token_type + " " + auth.access_token);
            string s = "";
            if (_timeOutUrl != -1)
                req.Timeout = _timeOutUrl * 1000;
            req.ContentType = "application/json";

            Object repon = req.PostData<object>("", System.Text.Encoding.UTF8, out s);
            if (!string.IsNullOrWhiteSpace(s))
            {
                Api.Stop(s);
            }

        }

        public AuthResponse getAuthentification()
        {
            // A missing token compares as DateTime.MinValue, so the first call always requests
            // one; after that the cached token is returned until expires_on passes.
            if ((authentification != null ? authentification.expires_on : DateTime.MinValue) > DateTime.Now)
                return authentification;
            string url = baseUrl + "auth/token/";
            HttpClient req = HttpClient.Create(url);
            AuthRequest body = new AuthRequest()
            {
                grant_type = "client_credentials",
                client_id = clientId,
                client_secret = secretId
            };
            string s = "";
            if (_timeOutUrl != -1)
                req.Timeout = _timeOutUrl * 1000;
            req.ContentType = "application/json";
            // A failed request disables the terminal and returns null, but the old token stays in
            // authentification.
            AuthResponse repon = req.PostData<AuthResponse>(Api.JsonConvertSerializeObject(body), System.Text.Encoding.UTF8, out s);
            if (!string.IsNullOrWhiteSpace(s))
            {
                enabled = false; return null;
            }

            if (repon == null)
            {
                enabled = false; return null;
            }
            authentification = repon; return authentification;
        }

        /// <summary>
        /// The cashier pairs the till with the terminal code once logged in; Dispose unpairs it.
        /// </summary>
        public override void AfterLogin()
        {
            if (enabled)
                pair();
        }

        /// <summary>
        /// One call of the payment API with the bearer token, its body sent as JSON; the error is
        /// null on success.
        /// </summary>
        internal async System.Threading.Tasks.Task<(T Result, string Error)> requestAsync<T>(string path, HttpWebRequestMethodEnum method, object body = null)
        {
            AuthResponse auth = getAuthentification();
            if (auth == null)
                return (default(T), Api.Iif_langue(Api.ApiLangue, "GoCrypto authentication failed!", "GoCrypto-authenticatie mislukt!", "Echec de l'authentification GoCrypto !"));
            HttpClient req = HttpClient.Create(baseUrl + path);
            req.Headers.Add("authorization", auth.token_type + " " + auth.access_token);
            if (_timeOutUrl != -1)
                req.Timeout = _timeOutUrl * 1000;
            req.ContentType = "application/json";
            if (method == HttpWebRequestMethodEnum.GET)
                return await req.GetDataAsync<T>();
            if (method == HttpWebRequestMethodEnum.POST)
                return await req.PostDataAsync<T>(Api.JsonConvertSerializeObject(body), System.Text.Encoding.UTF8);
            return await req.DeleteDataAsync<T>(Api.JsonConvertSerializeObject(body), System.Text.Encoding.UTF8);
        }

        public override void AfterLogoff()
        {
        }

        public override bool ChangeAmountAfterDebit(DataSet billingEngineDataSet, int i_paiem, out double new_amount)
        {
            new_amount = 0;
            return false;
        }

        public override List<PayTermHisCaiss> ChangeCmdSqlHiscaiss(DataSet billingEngineDataSet, bool doPieds2, BindingList<DataRow> pieds2)
        {
            return null;
        }

        public override bool ChangeTypePaiemAfterDebit(DataSet billingEngineDataSet, int i_paiem, out short new_type)
        {
            new_type = 0;
            return false;
        }

        public override string RequestDebit(double montant, int appl_id, string mode_lib, string acode, RequestDebitStopDelegate requestDebitStopDelegate, IBillingEngine billingEngine, int i_paiem)
        {
            // lastMode is reset before any check, so it is empty even when the method returns
            // early.
            lastMode = "";

            if (!enabled)
                return null;

            Form billingForm = null;
            // The billing form is read by reflection from the engine's BillingForm property and
            // passed to Api.Stop with the message; it stays null when there is no engine.
            if (billingEngine != null)
            {
                var pinfo = billingEngine.GetType().GetProperty("BillingForm");
                billingForm = (Form)pinfo.GetValue(billingEngine, null);
            }

            // The absolute value is compared, so a refund of -30000000 is refused just like a
            // debit of 30000000. The limit 21474836.47 is Int32.MaxValue divided by 100, and the
            // comparison is done by the ValreZoClass helper with Globals.DecEuro.
            if (ValreZoClass.CompareTo(Math.Abs(montant), 21474836.47, Globals.DecEuro) > 0)
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Amount is not allowed!", "Bedrag niet geldig!", "Montant non autorisé !"), billingForm);
                return null;
            }

            using (GoCryptoForm form = new GoCryptoForm(this, montant, billingForm))
            {
                form.InSelfScan = InSelfScan;
                form.ShowDialog(billingForm);

                // No means the request failed or the payment did not succeed; form.ret then holds
                // the reason. Cancel closes silently.
                if (form.DialogResult == DialogResult.No)
                    Api.Stop(Api.Iif_langue(Globals.Langue, "Impossible to send the payment!", "Onmogelijk de betaling te sturen!", "Impossible d'envoyer le paiement !") + "\r\n" + form.ret, billingForm);
                if (form.DialogResult != DialogResult.OK)
                    return null;

                string s = Api.Iif_langue(Api.ApiLangue, "GoCrypto transaction : OK !", "GoCrypto verrichting : OK !", "Transaction GoCrypto : OK !")
                        + "\r\n" + Api.Transform(montant, "### ### ##0.00") + " EUR";
                if (requestDebitStopDelegate != null) requestDebitStopDelegate(s, billingForm, "GCPAY_STOP"); else Api.Stop(s, billingForm);
                return form.ret;
            }
        }

        private string buildResult(ResponseBonCadeau bonCadeau)
        {
            string result = $"<IdBon>{bonCadeau.IdBon}</IdBon>" +
                $"<Solde>{bonCadeau.Solde}</Solde>" +
                $"<Consomme>{bonCadeau.Consomme}</Consomme>";
            return result;
        }

        /// <summary>
        /// Returns null when the payment type is not this terminal's, a result with Error set when
        /// a check fails, and a result with Enabled set when the payment may go ahead.
        /// </summary>
        public override RetIsPaymentReadyForPayTerm GetRetIsPaymentReady(int i_paiem, double amount, object type_paiem, string id_dev_pieds, object dev, DataSet billingEngineDataSet, bool multipleCurrency, ApiLangues langue)
        {
            RetIsPaymentReadyForPayTerm ret = new RetIsPaymentReadyForPayTerm();
            DataRow[] rowCol;
            // The type's label comes from the engine's PAIEM table when a dataset is given.
            // Otherwise it comes from a query that aliases libelle_ plus the language as libelle,
            // and a failed query sets Error.
            if (billingEngineDataSet != null)
                rowCol = billingEngineDataSet.Tables["PAIEM"].Select("type=" + type_paiem.ToString());
            else
            {
                DataSet ds = Api.Zselect(Globals.RepData, $"select type,libelle_{langue.ToString()} as libelle from paiem where type = {Api.ConvertToInt32(type_paiem.ToString())}");
                if (ds == null)
                {
                    ret.Error = true;
                    return ret;
                }
                rowCol = ds.Tables[0].Select();
            }
            // A type belongs to this terminal when its label contains the Lib text in any letter
            // case; otherwise the result is null.
            if (rowCol.Length == 0)
                return null;
            else if (!rowCol[0]["libelle"].ToString().ToUpper().Contains(Lib.ToUpper()))
                return null;

            // An amount that rounds to zero at two decimals, such as 0.004, returns a result with
            // neither Enabled nor Error set and with Amount left unset.
            if (Math.Round(amount, 2) == 0)
                return ret;

            ret.Amount = amount;
            // With multiple currencies, the line's own currency dev must equal ID_DEV_BAS;
            // otherwise the footer currency id_dev_pieds is checked instead. The currency is
            // checked before the sign of the amount.
            if (multipleCurrency)
            {
                if (dev == null || dev.ToString() != Globals._params["ID_DEV_BAS"])
                {
                    Api.Stop(Api.Iif_langue(langue, "Incorrect currency !", "De valuta is onjuist !", "La devise est incorrecte !"));
                    ret.Error = true;
                    return ret;
                }
            }
            else if (id_dev_pieds != Globals._params["ID_DEV_BAS"])
            {
                Api.Stop(Api.Iif_langue(langue, "Incorrect currency !", "De valuta is onjuist !", "La devise est incorrecte !"));
                ret.Error = true;
                return ret;
            }
            // Negative amounts are refused at two decimals, so -0.01 sets Error.
            if (amount.CompareTo(0.0, 2) < 0)
            {
                Api.Stop(Api.Iif_langue(langue, "Amount is not allowed!", "Bedrag niet geldig!", "Montant non autorisé !"));
                ret.Error = true;
                return ret;
            }
            ret.Enabled = true;
            return ret;
        }

        /// <summary>
        /// Each entry is a table, a column and a column definition; the column is listed only while
        /// the GOCRYPTO option is active, which matches the check in init.
        /// </summary>
        public static List<string[]> PerformUpdateAnyTable()
        {
            List<string[]> listStr = new List<string[]>();
            if (Globals.MercatorOptions.Contains("GOCRYPTO"))
                listStr.Add(new string[] { "PIEDS_V", "GOCRYPTO", "varchar(MAX) NOT NULL default ''" });
            return listStr;
        }

        /// <summary>
        /// Declares the GOCRYPTOPT POS parameter with an empty default; Init builds the terminal
        /// only when this key exists and passes its value as opt.
        /// </summary>
        public static Dictionary<string, string> AddParamPos()
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            if (Globals.MercatorOptions.Contains("GOCRYPTO"))
            {
                param.Add("GOCRYPTOPT", "");
            }
            return param;
        }

        /// <summary>
        /// Option stem used for this terminal's settings; it is empty before version 11.0 or
        /// without the option.
        /// </summary>
        public static string NomParams()
        {
            return Globals._mercatorVersion2 >= new Version("11.0")
                         && Globals.MercatorOptions.Contains("GOCRYPTO")
                         ? "PARAMGOCRYPTO" : "";
        }

        /// <summary>
        /// Builds SQL that inserts each setting under stem PARAMGOCRYPTO only if it is absent, so
        /// running it again changes nothing.
        /// </summary>
        public static string PerformUpdate()
        {
            StringBuilder sb = new StringBuilder();
            if (Globals._mercatorVersion2 >= new Version("11.0") && Globals.MercatorOptions.Contains("GOCRYPTO"))
            {
                Dictionary<string, string[]> lstOptions = new Dictionary<string, string[]>();
                // Each array holds the default value first, then four labels written to libelle_f,
                // libelle_n, libelle_e and libelle_d in that order.
                lstOptions.Add("GCPAY_STOP", new string[] { "Stop",
                    "Confirmation paiement", "Betalingsbevestiging", "Payment confirmation", "Zahlungsbestätigung" });
                lstOptions.Add("GC4_TO", new string[] { "30",
                    "Time-out payeur (sec.)", "Betaler time-out (sec.)", "Payer time-out (sec.)", "Payer time-out (Sek.)" });
                lstOptions.Add("GC3_TO", new string[] { "5",
                    "Time-out internet (sec.)", "Internet time-out (sec.)", "Internet time-out (sec.)", "Internet time-out (Sek.)" });

                foreach (KeyValuePair<string, string[]> opt in lstOptions)
                {
                    sb.AppendFormat("if not exists(select * from OPTIONS (NOLOCK) where (type='{0}') and (stem='PARAMGOCRYPTO')) \r\n", opt.Key);
                    sb.AppendFormat("    insert into OPTIONS (type,valeur,stem,libelle_f,libelle_n,libelle_e,libelle_d) values ('{0}','{1}','PARAMGOCRYPTO','{2}','{3}','{4}','{5}') \r\n",
                        opt.Key, Api.UnquoteSql(opt.Value[0]), Api.UnquoteSql(opt.Value[1]), Api.UnquoteSql(opt.Value[2]), Api.UnquoteSql(opt.Value[3]), Api.UnquoteSql(opt.Value[4]));
                    // The defaults also go into Globals._params right away, so init can read
                    // GC4_TO and GC3_TO before the rows are read back. When _params is null the
                    // comparison with false fails and nothing is added.
                    if (Globals._params?.ContainsKey(opt.Key) == false)
                        Globals._params.Add(opt.Key, opt.Value[0]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Before version 11.0 a one-column query with no settings is returned instead.
        /// </summary>
        public static string ReqSqlForInit()
        {
            StringBuilder sbReqSqlForInit = new StringBuilder();
            if (Globals._mercatorVersion2 >= new Version("11.0"))
                sbReqSqlForInit.AppendLine("select type,valeur from OPTIONS (NOLOCK) where stem='PARAMGOCRYPTO'");
            else
                sbReqSqlForInit.AppendLine("select 'no_gocrypto' as no_gocrypto");
            return sbReqSqlForInit.ToString();
        }

        public static PayTerm Init(DataTable dt)
        {
            if (Globals._mercatorVersion2 >= new Version("11.0") && Globals.MercatorOptions.Contains("GOCRYPTO"))
            {
                // Each row is a type and a valeur. An empty table is skipped, and existing keys
                // are overwritten, so stored values win over the defaults from PerformUpdate.
                if (dt.Rows.Count == 0)
                    dt = null;
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!Globals._params.ContainsKey(dr[0].ToString()))
                            Globals._params.Add(dr[0].ToString(), "");
                        Globals._params[dr[0].ToString()] = dr[1].ToString();
                    }
                }
                // The hash is computed here with the same salt and date format the constructor
                // checks, so construction succeeds on the same day. Without GOCRYPTOPT, before
                // version 11.0, or without the option, Init returns null.
                if (Globals._paramPos.ContainsKey("GOCRYPTOPT"))
                {
                    string OPT = Globals._paramPos["GOCRYPTOPT"];
                    return new PayTermGoCrypto(OPT, Api.Xsha1Internal(
                        Globals._paramPos["GOCRYPTOPT"] + "<INSTANCE_SALT>" + DateTime.Today.ToString("ddMMyyyy", DateTimeFormatInfo.InvariantInfo)));
                }
            }
            return null;
        }

        public override void ToolsMenu(IMenuElement parentMenu)
        {
        }
    }
}
