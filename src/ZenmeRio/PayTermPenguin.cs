/*
 * Takes card payments by sending the amount to the operator's phone as a push notification, then
 * waiting on the database for the phone's answer. The static members run first: they supply the
 * schema column, the parameter keys and the SQL that create and load the PARAMPENGUINPAYTERM
 * options, and Init builds the terminal from the loaded rows. GetRetIsPaymentReady decides whether
 * a payment line belongs to this terminal. RequestDebit opens PenguinForm, which sends the
 * notification and polls PENGUIN_PAYMENTS by a per-form Guid until a result arrives or the
 * time-out passes. The text the form leaves in ret becomes the debit result.
 */
using MercatorApi;
using MercatorController;
using ValreZo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZenmeRio
{
    public class PayTermPenguin : PayTerm
    {
        /// <summary>
        /// Only SumUp is a real provider; _none marks a terminal that init leaves disabled.
        /// </summary>
        public enum TerminalEnum { _none, SumUp }

        internal string _playerId = null;
        internal TerminalEnum _terminalEnum = TerminalEnum._none;
        /// <summary>
        /// Seconds; used both as the SQL polling limit and as the CancellationTokenSource delay in
        /// PenguinForm.
        /// </summary>
        internal int _timeOutPayment; // 20 sec min


        public override string Lib { get { return "CalvoRia"; } }
        public override string PiedVField { get { return "penguinpayterm"; } }

        public PayTermPenguin(string playerId, string terminalEnum, string timeOutPayment, string sha1)
        {
            // Recomputes a SHA-1 over the first 16 characters of playerId, a fixed marker, the
            // provider name and today's date (ddMMyyyy, invariant culture), and refuses
            // construction on any mismatch. Init builds the same string, so the two expressions
            // must stay identical, and a value computed on one day fails the next.
            if (sha1 != Api.Xsha1Internal(Api.LeftInternal(playerId, 16) + "PgN$" + terminalEnum + "|" + DateTime.Today.ToString("ddMMyyyy", DateTimeFormatInfo.InvariantInfo)))
                throw new ApplicationException("Impossible to instanciate CalvoRia payment terminal with these parameters !");


            _playerId = playerId;
            // Enum.TryParse also accepts "_none" or a numeric string, and both can leave the
            // terminal disabled.
            if (Enum.TryParse(terminalEnum, out TerminalEnum _terminal)) _terminalEnum = _terminal; // else reste _none
            // For example a setting of 5 gives 20, while the default 120 written by PerformUpdate
            // stays 120.
            _timeOutPayment = Api.Max(Api.ValSafeInt(timeOutPayment), 20); // au moins 20 (on prend aussi en compte le time-out au niveau de CalvoRia)
            init();
        }


        /// <summary>
        /// Enables the terminal only when every check passes; any early return leaves enabled
        /// false, so RequestDebit then returns null at once.
        /// </summary>
        private void init()
        {
            if (string.IsNullOrEmpty(_playerId) || _terminalEnum == TerminalEnum._none) return;

            if (Globals.MercatorUi != null)
            {
                if (!Globals.MercatorUi.PiedvContains("PENGUINPAYTERM"))
                    { Api.Stop("PIEDS_V : structure incorrecte / incorrecte structuur / incorrect structure :\r\n       PENGUINPAYTERM : varchar(MAX)"); return; }
            }

            // The extracted segment is treated as a plus-separated list of player ids. Wrapping it
            // in plus signs makes the test an exact match on a whole entry: "A1+B2" becomes
            // "+A1+B2+", which matches "+B2+" but not "+B+".
            string x = Api.StrExtract(MercatorController.Globals.MercatorOptions + "/", "PENGUINPAYTERM", "/");
            if (!x.StartsWith("+")) x = "+" + x;
            if (!x.EndsWith("+")) x += "+";
            if (!x.Contains("+" + _playerId + "+"))
            {
                Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "Your Mercator licence does not support the SeqrId {0}!", "Uw Mercator licentie ondersteunt de SeqrId {0} niet!", "Votre licence ne permet pas l'utilisation du SeqrId {0} !").Replace("SeqrId", "PlayerId"), _playerId));
                return;
            }

            readyForLocalComputer = true;
            enabled = true;
        }


        public override void Dispose()
        {
            base.Dispose();
            // Cleared after the base dispose, so a disposed terminal refuses further debits.
            enabled = false;
        }


        public override bool ChangeAmountAfterDebit(DataSet billingEngineDataSet, int i_paiem, out double new_amount) { new_amount = 0; return false; }


        /// <summary>
        /// Returns null when the payment type is missing or its libelle lacks "PENGUIN", meaning
        /// this terminal does not handle the line. It returns a non-null result with Enabled false
        /// for other refusals.
        /// </summary>
        public override RetIsPaymentReadyForPayTerm GetRetIsPaymentReady(int i_paiem, double amount, object type_paiem, string id_dev_pieds, object dev, DataSet billingEngineDataSet, bool multipleCurrency, ApiLangues langue)
        {
            RetIsPaymentReadyForPayTerm ret = new RetIsPaymentReadyForPayTerm();

            DataRow[] rows = billingEngineDataSet.Tables["PAIEM"].Select("type=" + type_paiem.ToString());
            if (rows.Length == 0) return null;
            if (!rows[0]["libelle"].ToString().ToUpper().Contains("PENGUIN")) return null;
            // An amount of zero or less, compared at two decimals, gives a result with Enabled and
            // Error both false, so nothing is sent and no message is shown.
            if (amount.CompareTo(0, 2) <= 0) return ret;

            ret.Amount = amount;

            // With several currencies the line's own currency (dev) must equal the base currency
            // ID_DEV_BAS; otherwise the document currency id_dev_pieds is checked instead.
            if (multipleCurrency)
            {
                if (dev == null || dev.ToString() != Globals._params["ID_DEV_BAS"])
                {
                    Api.Stop(Api.Iif_langue(langue, "Incorrect currency !", "De valuta is onjuist !", "La devise est incorrecte !"));
                    ret.Error = true;
                    return ret;
                }
            }
            else
            {
                if (id_dev_pieds != Globals._params["ID_DEV_BAS"])
                {
                    Api.Stop(Api.Iif_langue(langue, "Incorrect currency !", "De valuta is onjuist !", "La devise est incorrecte !"));
                    ret.Error = true;
                    return ret;
                }
            }

            ret.Enabled = true;

            return ret;
        }


        public override bool ChangeTypePaiemAfterDebit(DataSet billingEngineDataSet, int i_paiem, out short new_type) { new_type = 0; return false; }
        public override void AfterLogin() { }
        public override void AfterLogoff() { }
        public override List<PayTermHisCaiss> ChangeCmdSqlHiscaiss(DataSet billingEngineDataSet, bool doPieds2, BindingList<DataRow> pieds2) { return null; }


        /// <summary>
        /// Returns the terminal's result text on success and null on refusal, failure or cancel.
        /// The caller reads lastMode, which is reset here, after the call.
        /// </summary>
        public override string RequestDebit(double montant, int appl_id, string mode_lib, string acode, RequestDebitStopDelegate requestDebitStopDelegate, IBillingEngine billingEngine, int i_paiem)
        {
            lastMode = "";
            if (!enabled) return null;

            Form billingForm = null;
            if (billingEngine != null)
            {
                // The billing form is found by reflection and used only as the owner of the dialog
                // and its messages; it stays null when no engine is given.
                var property = billingEngine.GetType().GetProperty("BillingForm");
                billingForm = (Form)property.GetValue(billingEngine);
            }
            // Accepts only amounts from 1 to 21,474,836 inclusive, compared at two decimals.
            if ((montant.CompareTo(2.1474836E7, 2) > 0) || (montant.CompareTo(1, 2) < 0)) { Api.Stop(Api.Iif_langue(Api.ApiLangue, "Amount is not allowed !", "Bedrag niet geldig !", "Montant non autorisé !"), billingForm); return null; }

            using (PenguinForm form = new PenguinForm(this, montant, billingForm))
            {
                form.InSelfScan = InSelfScan;
                form.ShowDialog(billingForm);

                // No means the notification or the result failed; form.ret then holds the reason,
                // which is shown after the generic message. Cancel closes silently.
                if (form.DialogResult == DialogResult.No) Api.Stop(Api.Iif_langue(Globals.Langue, "Impossible to send the payment!", "Onmogelijk de betaling te sturen!", "Impossible d'envoyer le paiement !") + "\r\n" + form.ret, billingForm);


                if (form.DialogResult != DialogResult.OK) return null;

                string s = Api.Iif_langue(Api.ApiLangue, "SEQR transaction : OK !", "SEQR verrichting : OK !", "Transaction SEQR : OK !").Replace("SEQR", _terminalEnum.ToString())
                        + "\r\n" + Api.Transform(montant, "### ### ##0.00") + " EUR";
                // The confirmation goes through the caller's delegate under the PGPAY_STOP key
                // when one is given, so that parameter can control it.
                if (requestDebitStopDelegate != null) requestDebitStopDelegate(s, billingForm, "PGPAY_STOP"); else Api.Stop(s, billingForm);

                // This is the text the phone wrote to PENGUIN_PAYMENTS, which starts with
                // "<TerminalName>".
                return form.ret;
            }
        }


        /// <summary>
        /// Each entry is {table, column, DDL}; this terminal only needs the PIEDS_V column that
        /// init checks for.
        /// </summary>
        public static List<string[]> PerformUpdateAnyTable() // retourne les tables à modifier ou à supprimer
        {
            List<string[]> ret = new List<string[]>();
            if (Globals.MercatorOptions.Contains("PENGUINPAYTERM"))
            {
                // string[0] : table
                // string[1] : colonne
                // string[2] : Ddl :
                // - pour drop, retourner string.Empty            Ex. ("PIEDS_V", "_mercator3", string.Empty)
                // - pour add / alter, retourner                  Ex. ("HISREG", "_cadeaux", "VARCHAR(32) NOT NULL default ''")
                ret.Add(new string[] { "PIEDS_V", "PENGUINPAYTERM", "varchar(MAX) NOT NULL default ''" });
            }
            return ret;
        }


        /// <summary>
        /// The PGPAY_PLID point-of-sale parameter is the player id that Init later reads to decide
        /// whether to build a terminal.
        /// </summary>
        public static Dictionary<string, string> AddParamPos() // delegateParamsPos
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();
            if (Globals.MercatorOptions.Contains("PENGUINPAYTERM"))
            {
                // nouvelle clé   -   valeur par défaut
                ret.Add("PGPAY_PLID", "");
            }
            return ret;
        }


        public static string NomParams()
        {
            return (Globals.MercatorOptions.Contains("PENGUINPAYTERM")) ? "PARAMPENGUINPAYTERM" : "";
        }


        /// <summary>
        /// Each insert runs only when that key is missing, so running the script again never
        /// overwrites values already set.
        /// </summary>
        public static string PerformUpdate() // retourne contenu SQL
        {
            StringBuilder ret = new StringBuilder();

            if (Globals.MercatorOptions.Contains("PENGUINPAYTERM"))
            {
                Dictionary<string, string[]> paramsDefault = new Dictionary<string, string[]>();
                paramsDefault.Add("PGPAY_STOP", new string[] { "Stop", "Confirmation paiement", "Betalingsbevestiging", "Payment confirmation", "Zahlungsbestätigung" });
                paramsDefault.Add("PGPAY_PROV", new string[] { "SumUp", "Penguin PayTerm provider", "Penguin PayTerm provider", "Penguin PayTerm provider", "Penguin PayTerm provider" });
                paramsDefault.Add("PGPAY_TO", new string[] { "120", "Penguin PayTerm time-out (sec.)", "Penguin PayTerm time-out (sec.)", "Penguin PayTerm  time-out (sec.)", "Penguin PayTerm  time-out (sek.)" });

                foreach (var p in paramsDefault)
                {
                    ret.AppendFormat("if not exists(select * from OPTIONS (NOLOCK) where (type='{0}') and (stem='PARAMPENGUINPAYTERM')) \r\n", p.Key);
                    ret.AppendFormat("    insert into OPTIONS (type,valeur,stem,libelle_f,libelle_n,libelle_e,libelle_d) values ('{0}','{1}','PARAMPENGUINPAYTERM','{2}','{3}','{4}','{5}') \r\n", p.Key, p.Value[0], p.Value[1], p.Value[2], p.Value[3], p.Value[4]);
                    // Seeds the in-memory parameters with the defaults at once, so they are
                    // available without a reload.
                    if (!Globals._params.ContainsKey(p.Key)) Globals._params.Add(p.Key, p.Value[0]);
                }
            }
            return ret.ToString(); // OBLIGATOIREMENT dans la meme transaction que la creation
        }


        /// <summary>
        /// The selected type/valeur pairs are the two columns Init copies into Globals._params.
        /// Without the option, a one-row dummy select is issued instead.
        /// </summary>
        public static string ReqSqlForInit()
        {
            StringBuilder ret = new StringBuilder();
            if (Globals.MercatorOptions.Contains("PENGUINPAYTERM"))
                ret.AppendLine("select type,valeur from OPTIONS (NOLOCK) where stem='PARAMPENGUINPAYTERM'");
            else
                ret.AppendLine("select 'no_calvoriapayterm' as no_calvoriapayterm");
            return ret.ToString();
        }


        /// <summary>
        /// Builds a terminal only on version 1040 or later, with the option present and a non-empty
        /// PGPAY_PLID. Otherwise it returns null and no Penguin terminal exists.
        /// </summary>
        public static PayTerm Init(DataTable dt)
        {
            if ((Globals._mercatorVersion >= 1040) && (Globals.MercatorOptions.Contains("PENGUINPAYTERM")))
            {
                if (dt.Rows.Count == 0) dt = null;
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // Database values override the defaults that PerformUpdate may already
                        // have put in Globals._params.
                        if (!Globals._params.ContainsKey(row[0].ToString())) Globals._params.Add(row[0].ToString(), "");
                        Globals._params[row[0].ToString()] = row[1].ToString();
                    }
                }
                if (Globals._paramPos.ContainsKey("PGPAY_PLID") && (Globals._paramPos["PGPAY_PLID"] != ""))
                {
                    string pgpay_prov = xFunctions.xLookupLocalString(dt, "type='PGPAY_PROV'", "valeur");
                    string pgpay_to = xFunctions.xLookupLocalString(dt, "type='PGPAY_TO'", "valeur");

                    // The hash is built here with the same expression the constructor checks, so a
                    // terminal made through Init always passes that check on the same day.
                    return new PayTermPenguin(Globals._paramPos["PGPAY_PLID"],
                        pgpay_prov,
                        pgpay_to,
                        Api.Xsha1Internal(Api.LeftInternal(Globals._paramPos["PGPAY_PLID"], 16) + "PgN$" + pgpay_prov + "|" + DateTime.Today.ToString("ddMMyyyy", DateTimeFormatInfo.InvariantInfo)));
                }
            }
            return null;
        }

        public override void ToolsMenu(IMenuElement parentMenu)
		{
			// The menu entry is enabled only when a player id was configured.
			parentMenu.Add(Api.Iif_langue(Api.ApiLangue, "Test Notification", "Test Notificatie", "Notification de Test"), TestNotif_Click, !string.IsNullOrEmpty(_playerId));
		}

        private async void TestNotif_Click(object sender, EventArgs e)
        {
            Dictionary<string, object> dicoParams = new Dictionary<string, object>() { { "title", Api.Iif_langue(Api.ApiLangue, "Test Notification", "Test Notificatie", "Notification de Test") }, { "action", "TestNotif" } };
            string[] onlyThisUser = new string[] { _playerId };
            // Uses Guid.Empty as the id and ResultMode.Stop, so this test is never tied to a
            // PENGUIN_PAYMENTS row.
            await CalvoRia.NotificationClient.SendAsync("Test : " + DateTime.Now.ToString(), System.Guid.Empty.ToString(), dicoParams, onlyThisUser, CalvoRia.NotificationClient.ResultMode.Stop);
        }
    }


    /// <summary>
    /// Modal dialog that owns one payment attempt. Its DialogResult is OK when a result starting
    /// with "&lt;TerminalName&gt;" arrives, No on any failure, and Cancel when the user cancels.
    /// </summary>
    class PenguinForm : PayTermBaseModalForm
    {
        PayTermPenguin _payTermPenguin;
        double _montant;
        Form _billingForm;
        CancellationTokenSource cancellationTokenSource = null;
        MercatorSqlConnection conn;
        /// <summary>
        /// Holds either the terminal's result text or an error message; RequestDebit reads it after
        /// the dialog closes.
        /// </summary>
        internal string ret;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labelAmount;
        private System.Windows.Forms.Label labelResult1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelResult3;
        private System.Windows.Forms.Label labelResult2;
        private System.Windows.Forms.Label labelResult5;
        private System.Windows.Forms.Label labelResult4;
        /// <summary>
        /// A new id per form instance. It is sent to the phone as "id" and used as the key in
        /// PENGUIN_PAYMENTS, so only the answer to this payment is picked up.
        /// </summary>
        Guid guid = new Guid(Api.NewId());

        public PenguinForm(PayTermPenguin payTermPenguin, double montant, Form billingForm)
        {
            _payTermPenguin = payTermPenguin;
            _montant = montant;
            _billingForm = billingForm;

            InitializeComponent();

            buttonCancel.Text = Api.Iif_langue(Globals.Langue, 1);

            labelAmount.Text = Api.Transform(montant, "### ### ##0.00") + " EUR";
            labelResult1.Text = "";
            labelResult2.Text = "";
            labelResult3.Text = "";
            labelResult4.Text = "";
            labelResult5.Text = "";

            // The Disposed handler is what stops the waiting SQL command once RequestDebit's using
            // block disposes the form.
            Disposed += PenguinForm_Disposed;
        }

        private void PenguinForm_Disposed(object sender, EventArgs e)
        {
            // Runs on a pool thread, so the UI thread does not wait while the running command is
            // cancelled and the connection is closed.
            Task.Run(() =>
           {
               cancellationTokenSource?.Cancel();
               cancellationTokenSource?.Dispose();
               cancellationTokenSource = null;
               conn?.Dispose();
           });
        }

        private void PenguinForm_Load(object sender, EventArgs e)
        {
            // A one-shot 250 ms timer starts the work after the form is shown; the timer disables
            // and disposes itself on the first tick, so the body runs once.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 250;
            timer.Tick += async (ss, ee) =>
            {
                timer.Enabled = false;
                timer.Dispose();

                display(Api.Iif_langue(Globals.Langue, "Sending notification", "Notificatie verzenden", "Envoi notification"));
                // SendAsync returning 0 is treated as failure; ret and DialogResult No are set
                // here.
                int ret0 = await sendNotif();
                if (ret0 == 0)
                {
                    ret = Api.Iif_langue(Globals.Langue, "Failed to send the notification!", "Kan Notificatie niet verzenden!", "Echec lors de l'envoi de la notification !");
                    DialogResult = DialogResult.No;
                    return;
                }

                conn = new MercatorSqlConnection(Globals.RepData, false);
                if (conn.Connection == null)
                {
                    ret = conn.LastError;
                    DialogResult = DialogResult.No;
                    return;
                }

                // The token lives twice the SQL loop's own limit of _timeOutPayment seconds, so the
                // loop's own ending is reached first.
                cancellationTokenSource = new CancellationTokenSource(new TimeSpan(0, 0, _payTermPenguin._timeOutPayment * 2));

                display(Api.Iif_langue(Globals.Langue, "Waiting for result", "Wachtend resultaat", "Attente résultat"));

                listenSql();
            };
            timer.Enabled = true;
        }


        private async Task<int> sendNotif()
        {
            Dictionary<string, object> dicoParams = new Dictionary<string, object>() {
                { "title", string.Format(Api.Iif_langue(Globals.Langue, "{0} Payment", "{0} Betaling", "Paiement {0}"),_payTermPenguin._terminalEnum) },
                { "action", "PayTerm" + _payTermPenguin._terminalEnum.ToString() },
                { "tot", _montant.ToString("#####0.00").Replace(",",".") },
                { "moment", DateTime.Now.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo) },
                { "id", guid }
            };
            string[] onlyThisUser = new string[] { _payTermPenguin._playerId };
            return await CalvoRia.NotificationClient.SendAsync(string.Format(Api.Iif_langue(Globals.Langue, "{0} Payment", "{0} Betaling", "Paiement {0}"), _payTermPenguin._terminalEnum) + " | " + _montant.ToString("### ##0.00") + "€ | " + System.DateTime.Now.ToString(), System.Guid.Empty.ToString(), dicoParams, onlyThisUser, CalvoRia.NotificationClient.ResultMode.none);
        }

        internal async void listenSql()
        {
            string reqSql = ("\r\n" +
                "                declare @result varchar(MAX), @t0 datetime\r\n" +
                "                set @t0 = getdate()\r\n" +
                "                while DATEDIFF(second, @t0, getdate()) <= @timeOutPayment\r\n" +
                "                begin\r\n" +
                "                    select @result=result from PENGUIN_PAYMENTS where id=@id\r\n" +
                "                    if @result is not null\r\n" +
                "\t                begin\r\n" +
                "\t\t                delete from PENGUIN_PAYMENTS where id=@id\r\n" +
                "\t\t                select @result as result\r\n" +
                "\t\t                return\r\n" +
                "\t                end\r\n" +
                "                    WAITFOR DELAY '00:00:00.100'\r\n" +
                "                end  ").UnIndent(4);

            using (var cmd = new SqlCommand(reqSql, conn.Connection))
            {
                // No client time-out is set here: the wait is bounded by the SQL loop and by
                // cancellationTokenSource.
                cmd.CommandTimeout = 0; // infini
                cmd.Parameters.AddWithValue("@timeOutPayment", _payTermPenguin._timeOutPayment);
                cmd.Parameters.AddWithValue("@id", guid);

                try
                {
                    using (SqlDataReader reader = await cmd.ExecuteReaderAsync(cancellationTokenSource.Token))
                    {
                        // Once the reader is open, the token is no longer needed. Clearing the
                        // field makes the Disposed handler skip it.
                        cancellationTokenSource.Dispose();
                        cancellationTokenSource = null;

                        if (reader.HasRows)
                        {
                            reader.Read();
                            object ox = reader.GetValue(0);
                            if (ox != null)
                            {
                                ret = ox.ToString();
                                // Only a result starting with "<TerminalName>" counts as a
                                // successful payment; any other text is passed back as the failure
                                // reason.
                                DialogResult = (ret.StartsWith("<TerminalName>")) ? DialogResult.OK : DialogResult.No;
                            }
                            else
                            {
                                ret = Api.Iif_langue(Api.ApiLangue, "No answer from the CZAM terminal ! (1)", "Geen antwoord van de CZAM terminal ! (1)", "Pas de réponse du terminal CZAM ! (1)").Replace("CZAM", _payTermPenguin._terminalEnum.ToString());
                                DialogResult = DialogResult.No;
                            }
                            return;
                        }
                    }
                }
                catch (SqlException ex)
                {
                    // Cancellation by the token, the connection closing or server errors all end
                    // here. The message becomes the reason shown by RequestDebit.
                    ret = ex.Message;
                    DialogResult = DialogResult.No;
                    return;
                }
                catch (Exception ex)
                {
                    ret = ex.Message;
                    DialogResult = DialogResult.No;
                    return;
                }
            }

            // Reached when the batch returned no rows, meaning the loop timed out without a
            // result.
            ret = Api.Iif_langue(Api.ApiLangue, "No answer from the CZAM terminal ! (2)", "Geen antwoord van de CZAM terminal ! (2)", "Pas de réponse du terminal CZAM ! (2)").Replace("CZAM", _payTermPenguin._terminalEnum.ToString());
            DialogResult = DialogResult.No;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            display(Api.Iif_langue(Api.ApiLangue, 1));
            // Setting DialogResult closes the modal dialog; the pending SQL wait is cancelled
            // later, when the form is disposed.
            DialogResult = DialogResult.Cancel;
        }

        internal void display(string s)
        {
            if (this.InvokeRequired)
            {
                try { this.Invoke(new Ingenico.ActivityForm.NewMessageDelegate(display), s); } catch { }
            }
            else
            {
                if (labelResult1.Text == "") labelResult1.Text = s;
                else if (labelResult2.Text == "") labelResult2.Text = s;
                else if (labelResult3.Text == "") labelResult3.Text = s;
                else if (labelResult4.Text == "") labelResult4.Text = s;
                else if (labelResult5.Text == "") labelResult5.Text = s;
                else
                {
                    labelResult1.Text = labelResult2.Text;
                    labelResult2.Text = labelResult3.Text;
                    labelResult3.Text = labelResult4.Text;
                    labelResult4.Text = labelResult5.Text;
                    labelResult5.Text = s;
                }
            }
        }
        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Lays out a borderless 356×257 dialog: a logo, the amount in bold, five status lines and
        /// a Cancel button, with Load wired to PenguinForm_Load.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PenguinForm));
            panel1 = new System.Windows.Forms.Panel();
            labelResult5 = new System.Windows.Forms.Label();
            labelResult4 = new System.Windows.Forms.Label();
            labelResult3 = new System.Windows.Forms.Label();
            labelResult2 = new System.Windows.Forms.Label();
            labelAmount = new System.Windows.Forms.Label();
            labelResult1 = new System.Windows.Forms.Label();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            buttonCancel = new System.Windows.Forms.Button();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel1.Controls.Add(labelResult5);
            panel1.Controls.Add(labelResult4);
            panel1.Controls.Add(labelResult3);
            panel1.Controls.Add(labelResult2);
            panel1.Controls.Add(labelAmount);
            panel1.Controls.Add(labelResult1);
            panel1.Controls.Add(pictureBox1);
            panel1.Controls.Add(buttonCancel);
            panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(356, 257);
            panel1.TabIndex = 8;
            // 
            // labelResult5
            // 
            labelResult5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            labelResult5.Location = new System.Drawing.Point(-1, 185);
            labelResult5.Name = "labelResult5";
            labelResult5.Size = new System.Drawing.Size(356, 17);
            labelResult5.TabIndex = 15;
            labelResult5.Text = "labelResult5";
            labelResult5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelResult4
            // 
            labelResult4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            labelResult4.Location = new System.Drawing.Point(-1, 165);
            labelResult4.Name = "labelResult4";
            labelResult4.Size = new System.Drawing.Size(356, 17);
            labelResult4.TabIndex = 14;
            labelResult4.Text = "labelResult4";
            labelResult4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelResult3
            // 
            labelResult3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            labelResult3.Location = new System.Drawing.Point(-1, 145);
            labelResult3.Name = "labelResult3";
            labelResult3.Size = new System.Drawing.Size(356, 17);
            labelResult3.TabIndex = 13;
            labelResult3.Text = "labelResult3";
            labelResult3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelResult2
            // 
            labelResult2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            labelResult2.Location = new System.Drawing.Point(-1, 125);
            labelResult2.Name = "labelResult2";
            labelResult2.Size = new System.Drawing.Size(356, 17);
            labelResult2.TabIndex = 12;
            labelResult2.Text = "labelResult2";
            labelResult2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelAmount
            // 
            labelAmount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            labelAmount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            labelAmount.Location = new System.Drawing.Point(-1, 73);
            labelAmount.Name = "labelAmount";
            labelAmount.Size = new System.Drawing.Size(356, 23);
            labelAmount.TabIndex = 11;
            labelAmount.Text = "labelAmount";
            labelAmount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelResult1
            // 
            labelResult1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            labelResult1.Location = new System.Drawing.Point(-1, 105);
            labelResult1.Name = "labelResult1";
            labelResult1.Size = new System.Drawing.Size(356, 17);
            labelResult1.TabIndex = 10;
            labelResult1.Text = "labelResult1";
            labelResult1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBox1
            // 
            pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            pictureBox1.Image = (System.Drawing.Image)resources.GetObject("pictureBox1.Image");
            pictureBox1.Location = new System.Drawing.Point(65, 11);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(225, 61);
            pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox1.TabIndex = 9;
            pictureBox1.TabStop = false;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            buttonCancel.Location = new System.Drawing.Point(139, 221);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 8;
            buttonCancel.Text = "Annuler";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // PenguinForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(356, 257);
            Controls.Add(panel1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PenguinForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "PenguinForm";
            Load += PenguinForm_Load;
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
        }
    }
}
