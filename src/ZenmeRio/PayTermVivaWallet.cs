/*
 * Card payment terminal on the local network, wired into the billing flow. The constructor checks
 * a date-bound hash, turns "ip[:port]" into an endpoint and applies timeout settings. It then
 * calls init, which checks the licence and makes a TCP handshake; `enabled` becomes true only when
 * every check passes. GetRetIsPaymentReady decides whether a payment line goes to the terminal,
 * and RequestDebit shows the payment dialog and packs its results into tagged text. The static
 * members supply the database columns, default OPTIONS rows and settings, and Init builds the
 * instance from those settings.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Globalization;
using System.Windows.Forms;
using System.IO.Ports;
using System.Data;
using System.Reflection;
using ZalvoVex;
using MercatorApi;
using MercatorController;
using ValreZo;

namespace ZenmeRio
{
    public class PayTermVivaWallet : PayTerm
    {
        public override string Lib => "Viva Wallet";
        public override string PiedVField => "VIVAWALLET";
        /// <summary>
        /// Only reads from and writes to the terminal's IP and port use this endpoint; it stays
        /// null when the constructor rejects the address, and every later socket call assumes it is
        /// set.
        /// </summary>
        internal static int sessionSequence = 0;
        internal IPEndPoint? remoteEP;
        /// <summary>
        /// Socket send and receive timeout in milliseconds; the default of 3000 is replaced by
        /// VIVAW_TO_S seconds times 1000 when that setting is positive.
        /// </summary>
        internal int TO_SOCKET = 3000;
        /// <summary>
        /// Customer timeout in milliseconds, taken from VIVAW_TO_C the same way, so a setting of 90
        /// gives 90000.
        /// </summary>
        internal int TO_CUSTOMER = 60000;

        public PayTermVivaWallet(string terminalIp, string sha1)
        {
            // The caller must pass the hash of "VivaWallet@" plus the raw host text, a pipe and
            // today's date as ddMMyyyy in invariant format. A hash made on an earlier day no
            // longer matches, and the constructor throws.
            if (sha1 != Api.Xsha1Internal("VivaWallet@" + terminalIp + "|" + DateTime.Today.ToString("ddMMyyyy", DateTimeFormatInfo.InvariantInfo)))
                throw new ApplicationException("Impossible to instanciate Viva Wallet with these parameters !");

            // An empty host returns before init runs, so the instance stays disabled.
            if (string.IsNullOrEmpty(terminalIp))
                return;

            string terminalPort;
            if (terminalIp.Contains(":"))
            {
                terminalPort = terminalIp.Split(':')[1].Trim();
                terminalIp = terminalIp.Split(':')[0].Trim();
            }
            else
            {
                terminalPort = "8080";
            }

            // Bad input is reported through Api.Stop instead of an exception, so the object is
            // still built but remoteEP stays null and enabled stays false.
            if (string.IsNullOrWhiteSpace(terminalIp) || !IPAddress.TryParse(terminalIp, out var tmpIpAddress))
            {
                Api.Stop("TerminalIp = " + terminalIp + " :" + Api.Iif_langue(Api.ApiLangue, " incorrect format", " ongeldig formaat", " format incorrect") + " !");
            }
            else if (string.IsNullOrWhiteSpace(terminalPort) || !int.TryParse(terminalPort, out var tmpTcpPort))
            {
                Api.Stop("TcpPort = " + terminalPort + " :" + Api.Iif_langue(Api.ApiLangue, " incorrect format", " ongeldig formaat", " format incorrect") + " !");
            }
            else
            {
                remoteEP = new IPEndPoint(tmpIpAddress, tmpTcpPort);

                // Settings of zero, empty or unparsable text keep the defaults, because only
                // values above zero replace them.
                if (Api.ValSafeInt(Globals._params["VIVAW_TO_S"]) > 0)
                    TO_SOCKET = Api.ValSafeInt(Globals._params["VIVAW_TO_S"]) * 1000;
                if (Api.ValSafeInt(Globals._params["VIVAW_TO_C"]) > 0)
                    TO_CUSTOMER = Api.ValSafeInt(Globals._params["VIVAW_TO_C"]) * 1000;

                init();
            }
        }

        private void init()
        {
            // The order matters: option, then the PIEDS_V column, then the licence, then the live
            // connection. Each failed check reports its reason and leaves the terminal disabled.
            if (!Globals.MercatorOptions.Contains("VIVAWALLET"))
            {
                Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "Option {0} not found !", "Optie {0} niet gevonden !", "Option {0} non trouvée !"), "VIVAWALLET"));
                return;
            }

            if (Globals.MercatorUi != null && !Globals.MercatorUi.PiedvContains("VIVAWALLET"))
            {
                Api.Stop("PIEDS_V : structure incorrecte / incorrecte structuur / incorrect structure :\r\n       VIVAWALLET : varchar(MAX)");
                return;
            }

            var licence = Api.StrExtract(Globals.MercatorOptions + "/", "VIVAWALLET", "/");
            if (!licence.StartsWith("+")) licence = "+" + licence;
            if (!licence.EndsWith("+")) licence += "+";

            if (!licence.Contains("+" + remoteEP!.Address + "+"))
            {
                Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "Your Mercator licence does not support the terminal {0}!", "Uw Mercator licentie ondersteunt de terminal {0} niet!", "Votre licence ne permet pas l'utilisation du terminal {0} !"), remoteEP.Address));
                return;
            }

            // A throwaway connection shows that the terminal answers. Any socket error or
            // unexpected greeting lands in the catch, which shows two messages and leaves enabled
            // false.
            try
            {
                // Create a TCP/IP socket.
                using (var senderSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    senderSocket.ReceiveTimeout = TO_SOCKET;
                    senderSocket.SendTimeout = TO_SOCKET;
                    if (!testIfTerminalIsReady(senderSocket))
                        throw new ApplicationException("Unexpected response in testIfTerminalIsReady!");

                    senderSocket.Close();
                }
            }
            catch (Exception ex)
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Viva Wallet") + "\r\n" + ex.Message);
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", "Viva Wallet"));
                return;
            }

            enabled = true;
        }

        /// <summary>
        /// Connects to remoteEP, reads at most one 1024-byte receive without sending anything, and
        /// checks that the decoded text starts with the expected greeting prefix. A receive that
        /// returns nothing within TO_SOCKET throws instead of returning false.
        /// </summary>
        internal bool testIfTerminalIsReady(Socket senderSocket)
        {
            senderSocket.Connect(remoteEP!);
            var buffer = new Byte[1024];
            var readbytes = senderSocket.Receive(buffer);
            var response = Encoding.UTF8.GetString(buffer, 0, readbytes);

            return response.StartsWith("0014|810|00|");
        }

        /// <summary>
        /// Checks the connection again at each login, but only for a terminal that init enabled. A
        /// failure here turns it off for the session, and only a new instance can turn it back on.
        /// </summary>
        public override void AfterLogin()
        {
            if (!enabled) return;
            try
            {
                // Create a TCP/IP socket.
                using (var senderSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    senderSocket.ReceiveTimeout = TO_SOCKET;
                    senderSocket.SendTimeout = TO_SOCKET;
                    if (!testIfTerminalIsReady(senderSocket))
                        throw new ApplicationException("Unexpected response in testIfTerminalIsReady!");

                    senderSocket.Close();
                }
            }
            catch (Exception ex)
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Viva Wallet") + "\r\n" + ex.Message);
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", "Viva Wallet"));
                enabled = false;
                return;
            }
        }

        public override void AfterLogoff()
        {
        }

        public override bool ChangeAmountAfterDebit(DataSet billingEngineDataSet, int i_paiem, out double new_amount)
        {
            new_amount = 0;
            return false;
        }

        /// <summary>
        /// Returns null, so this terminal adds no history rows of its own.
        /// </summary>
        public override List<PayTermHisCaiss> ChangeCmdSqlHiscaiss(DataSet billingEngineDataSet, bool doPieds2, BindingList<DataRow> pieds2)
        {
            return null!;
        }

        public override bool ChangeTypePaiemAfterDebit(DataSet billingEngineDataSet, int i_paiem, out short new_type)
        {
            new_type = 0;
            return false;
        }

        /// <summary>
        /// Returns null when the payment type has no row in PAIEM or its vivawallet flag is off,
        /// meaning the terminal doesn't handle it. For a zero or negative amount it returns a
        /// result that was never enabled, so the terminal is skipped.
        /// </summary>
        public override RetIsPaymentReadyForPayTerm GetRetIsPaymentReady(int i_paiem, double amount, object type_paiem, string id_dev_pieds, object dev, DataSet billingEngineDataSet, bool multipleCurrency, ApiLangues langue)
        {
            var res = new RetIsPaymentReadyForPayTerm();
            var drs = billingEngineDataSet.Tables["PAIEM"]!.Select("type=" + type_paiem);
            if (drs.Length == 0 || !Convert.ToBoolean(drs[0]["vivawallet"]))
                return null!;

            if (amount.CompareTo(0d, 2) <= 0)
            {
                return res;
            }

            res.Amount = amount;

            // With several currencies the line's own currency (dev) must equal ID_DEV_BAS;
            // otherwise the footer's currency must. A mismatch sets Error and stops the payment.
            if (multipleCurrency)
            {
                if (dev == null || dev.ToString() != Globals._params["ID_DEV_BAS"])
                {
                    Api.Stop(Api.Iif_langue(langue, "Incorrect currency !", "De valuta is onjuist !", "La devise est incorrecte !"));
                    res.Error = true;
                    return res;
                }
            }
            else
            {
                if (id_dev_pieds != Globals._params["ID_DEV_BAS"])
                {
                    Api.Stop(Api.Iif_langue(langue, "Incorrect currency !", "De valuta is onjuist !", "La devise est incorrecte !"));
                    res.Error = true;
                    return res;
                }
            }

            res.Enabled = true;

            return res;
        }

        public string? UniqueTxnIdFromExternal { get; set; }

        /// <summary>
        /// Returns null when disabled, for an amount out of range, or when the dialog isn't closed
        /// with OK; otherwise it returns the tagged result text. lastMode is cleared first, so even
        /// a rejected call leaves no old mode behind.
        /// </summary>
        public override string? RequestDebit(double montant, int appl_id, string mode_lib, string acode, RequestDebitStopDelegate requestDebitStopDelegate, IBillingEngine billingEngine, int i_paiem)
        {
            lastMode = "";

            if (!enabled) return null;

            Form? billingEngineForm = null;
            // BillingForm is read by reflection so the dialogs and messages can have the billing
            // window as their owner; the engine must expose that property, or the ! dereference
            // throws.
            if (billingEngine != null)
            {
                var mi = billingEngine.GetType().GetProperty("BillingForm");
                billingEngineForm = (Form)mi!.GetValue(billingEngine, null)!;
            }

            // Negative amounts are refused, and so is any amount whose absolute value exceeds the
            // fixed ceiling; zero passes this check.
            if (Math.Abs(montant).CompareTo(21474836d, 2) > 0 || montant.CompareTo(0d, 2) < 0)
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Amount is not allowed !", "Bedrag niet geldig !", "Montant non autorisé !"), billingEngineForm);
                return null;
            }

            Dictionary<string, string>? dicoRet;
            // The dialog does the exchange with the terminal and fills dicoRet; it is read before
            // the form is disposed.
            using (var frmViva = new VivaWalletForm(this, montant, billingEngineForm))
            {
                frmViva.InSelfScan = this.InSelfScan;
                frmViva.ShowDialog(billingEngineForm);
                if (frmViva.DialogResult != DialogResult.OK) return null;
                dicoRet = frmViva.dicoRet;
            }

            // The confirmation text needs the "cardTypeResp" key in dicoRet and always labels the
            // amount in EUR.
            var querystring = Api.Iif_langue(Api.ApiLangue, "SEQR transaction : OK !", "SEQR verrichting : OK !", "Transaction SEQR : OK !").Replace("SEQR", "Viva Wallet") + "\r\n" +
                dicoRet!["cardTypeResp"] + "\r\n" + Api.Transform(montant, "### ### ##0.00") + " EUR";

            // "VIVAW_STOP" matches the setting key created in PerformUpdate, so the delegate can
            // find the configured confirmation behaviour.
            if (requestDebitStopDelegate != null) requestDebitStopDelegate.Invoke(querystring, billingEngineForm!, "VIVAW_STOP");
            else Api.Stop(querystring, billingEngineForm);

            return buildResult(dicoRet);
        }

        /// <summary>
        /// Each pair becomes an element named after its key, in dictionary order: {"a":"1","b":"2"}
        /// gives "&lt;a&gt;1&lt;/a&gt;&lt;b&gt;2&lt;/b&gt;". An empty dictionary gives an empty
        /// string.
        /// </summary>
        private string? buildResult(Dictionary<string, string> dicoRet)
        {
            var sb = new StringBuilder();
            foreach (var z in dicoRet)
            {
                sb.AppendFormat("<{0}>{1}</{0}>", z.Key, z.Value);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Gives the schema rows the updater must ensure, as table, column and definition: a text
        /// column on PIEDS_V and a flag on PAIEM. The list is empty when the option isn't licensed.
        /// </summary>
        public static List<string[]> PerformUpdateAnyTable()
        {
            var liste = new List<string[]>();
            if (Globals.MercatorOptions.Contains("VIVAWALLET"))
            {
                liste.Add(new string[] { "PIEDS_V", "VIVAWALLET", "varchar(MAX) NOT NULL default ''" });
                liste.Add(new string[] { "PAIEM", "VIVAWALLET", "bit NOT NULL default 0" });
            }

            return liste;
        }
        /// <summary>
        /// Adds the per-station VIVAW_HOST setting with an empty default; Init needs this key
        /// before it builds a terminal.
        /// </summary>
        public static Dictionary<string, string> AddParamPos()
        {
            var dico = new Dictionary<string, string>();
            if (Globals.MercatorOptions.Contains("VIVAWALLET"))
            {
                dico.Add("VIVAW_HOST", "");
            }
            return dico;
        }

        public static string NomParams()
        {
            return Globals.MercatorOptions.Contains("VIVAWALLET") ? "PARAMVIVAWALLET" : "";
        }

        /// <summary>
        /// Builds one SQL batch that inserts each default setting into OPTIONS under stem
        /// PARAMVIVAWALLET only if it is missing, so running it twice is harmless. The same
        /// defaults go into _params for keys not loaded yet, so the constructor sees them in this
        /// session.
        /// </summary>
        public static string PerformUpdate()
        {
            var sb = new StringBuilder();
            if (Globals.MercatorOptions.Contains("VIVAWALLET"))
            {
                var dico = new Dictionary<string, string[]>() {
                    { "VIVAW_STOP", new []{"Stop", "Confirmation paiement", "Betalingsbevestiging", "Payment confirmation", "Zahlungsbestätigung"}}, 
                    { "VIVAW_TO_S", new []{"3", "Time-out socket TCP (sec.)", "TCP-socket time-out (sec.)", "TCP-socket time-out (sec.)", "TCP-socket Time-out (Sek.)"}},
                    { "VIVAW_TO_C", new []{"60", "Time-out client (sec.)", "Klant time-out (sec.)", "Customer time-out (sec.)", "Kunde Time-out (Sek.)"}},
                };

                foreach(var kvp in dico)
                {
                    sb.AppendFormat("if not exists(select * from OPTIONS (NOLOCK) where (type='{0}') and (stem='PARAMVIVAWALLET')) \r\n", kvp.Key);
                    sb.AppendFormat("    insert into OPTIONS (type,valeur,stem,libelle_f,libelle_n,libelle_e,libelle_d) values ('{0}','{1}','PARAMVIVAWALLET','{2}','{3}','{4}','{5}') \r\n", kvp.Key, kvp.Value[0], kvp.Value[1], kvp.Value[2], kvp.Value[3], kvp.Value[4]);

                    if (!Globals._params.ContainsKey(kvp.Key))
                        Globals._params.Add(kvp.Key, kvp.Value[0]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// When the option is absent a dummy select still returns a result set, so the caller
        /// always gets a query to run.
        /// </summary>
        public static string ReqSqlForInit()
        {
            var sb = new StringBuilder();
            if (Globals.MercatorOptions.Contains("VIVAWALLET"))
                sb.AppendLine("select type,valeur from OPTIONS (NOLOCK) where stem='PARAMVIVAWALLET'");
            else
                sb.AppendLine("select 'no_vivawallet' as no_vivawallet");
            return sb.ToString();
        }
        /// <summary>
        /// The DataTable should hold the type/valeur rows from ReqSqlForInit; each row adds or
        /// overwrites its _params entry before the constructor reads the timeouts. A null table, a
        /// missing option or a missing VIVAW_HOST gives null, meaning no terminal.
        /// </summary>
        public static PayTerm? Init(DataTable dt)
        {
            if (Globals.MercatorOptions.Contains("VIVAWALLET") && Globals._paramPos.ContainsKey("VIVAW_HOST"))
            {
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        if (!Globals._params.ContainsKey(row[0].ToString()!))
                            Globals._params.Add(row[0].ToString()!, "");
                        Globals._params[row[0].ToString()!] = row[1].ToString()!;
                    }

                    // The hash is computed here in the same way the constructor checks it, so
                    // construction through Init always passes that check on the same day.
                    return new PayTermVivaWallet(Globals._paramPos["VIVAW_HOST"], Api.Xsha1Internal("VivaWallet@" + Globals._paramPos["VIVAW_HOST"] + "|" + DateTime.Today.ToString("ddMMyyyy", DateTimeFormatInfo.InvariantInfo)));
                }
            }
            return null;
        }

        public override void ToolsMenu(IMenuElement parentMenu)
        {
            // The menu item's enabled state is fixed from `enabled` when the menu is built.
            parentMenu.Add(Api.Iif_langue(Api.ApiLangue, "Test Terminal", "Test Terminal", "Tester Terminal"), vivaWalletTestTerminal_Click, enabled);
        }

        /// <summary>
        /// Runs the same handshake as init and shows the host with "OK" or the error message,
        /// without changing `enabled`.
        /// </summary>
        private void vivaWalletTestTerminal_Click(object? sender, EventArgs e)
        {
            try
            {
                // Create a TCP/IP socket.
                using (var senderSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    senderSocket.ReceiveTimeout = TO_SOCKET;
                    senderSocket.SendTimeout = TO_SOCKET;
                    if (!testIfTerminalIsReady(senderSocket))
                        throw new ApplicationException("Unexpected response in testIfTerminalIsReady!");

                    senderSocket.Close();
                    Api.Stop(Globals._paramPos["VIVAW_HOST"] + " : OK !");
                }
            }
            catch (Exception ex)
            {
                Api.Stop(Globals._paramPos["VIVAW_HOST"] + " : " + ex.Message);
            }
        }
    }
}
