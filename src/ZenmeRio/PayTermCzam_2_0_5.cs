/*
 * Defines the CZAM payment-terminal part of PayTermCzam: the list of payment types, the status
 * events that can replace the default wait window, the terminal test, and the readiness check run
 * before a card payment. TestTerminal opens the serial port through TorlevikPos.Pos, sends the
 * logon frame from GetLogonTransactionOutput through ExecuteTransaction, parses the reply with
 * ListResults, then stops the port again. Every failure path shows a message, sets enabled to
 * false and returns false, so enabled reflects the outcome of the last test. GetRetIsPaymentReady
 * maps a billing payment type to a row of the ListTypes table through its code column.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Collections.Generic;
using TorlevikApi;
using TorlevikController;
using TorlevikPos;
using System.ComponentModel;
using System.Data;
using System.IO.Ports;

namespace ZenmeRio
{
    public partial class PayTermCzam : PayTerm
    {
        public partial class eIdContent
        {
            /// <summary>
            /// Raw byte content held by the partial eIdContent class.
            /// </summary>
            internal byte[] buffer;
        }

        /// <summary>
        /// Read-only result pair: Result and Message only expose the internal fields, which code in
        /// the same assembly sets.
        /// </summary>
        internal class RetCzamResult
        {
            internal bool result;
            internal string message;

            public bool Result
            {
                get { return result; }
            }

            public string Message
            {
                get { return message; }
            }
        }

        /// <summary>
        /// Builds the typepai table that GetRetIsPaymentReady queries by code; the signature column
        /// is true only for T04 to T07.
        /// </summary>
        public static DataTable ListTypes(bool isGescomAruba)
        {
            // The default keeps T09 to T13 in the list; only a VERSION read from Globals.cis below
            // this threshold removes them, and isGescomAruba skips that read.
            int version = 107011;
            if (!isGescomAruba && Globals.cis != null)
                version = Globals.cis.EvalInt("VERSION");

            DataTable table = new DataTable("typepai");
            table.Columns.Add("description", typeof(string));
            table.Columns.Add("code", typeof(string));
            table.Columns.Add("signature", typeof(bool));
            // The first row is blank, giving an empty choice at the top of the list.
            table.Rows.Add(new object[] { "", "", false });
            table.Rows.Add(new object[] { "Type 1", "T01", false });
            table.Rows.Add(new object[] { "Type 2", "T02", false });
            table.Rows.Add(new object[] { "Type 3", "T03", false });
            table.Rows.Add(new object[] { "Type 4", "T04", true });
            table.Rows.Add(new object[] { "Type 5", "T05", true });
            table.Rows.Add(new object[] { "Type 6", "T06", true });
            table.Rows.Add(new object[] { "Type 7", "T07", true });
            table.Rows.Add(new object[] { "Type 8", "T08", false });
            if (version >= 107011)
            {
                table.Rows.Add(new object[] { "Type 9", "T09", false });
                table.Rows.Add(new object[] { "Type 10", "T10", false });
                table.Rows.Add(new object[] { "Type 11", "T11", false });
                table.Rows.Add(new object[] { "Type 12", "T12", false });
                table.Rows.Add(new object[] { "Type 13", "T13", false });
            }
            // The catch-all T99 row always comes last, with a label in the current language.
            table.Rows.Add(new object[] { Api.Iif_langue(Api.ApiLangue, "Autre", "Other", "Autre"), "T99", false });
            return table;
        }

        [Description("To replace CzamStatusCreate command")]
        [Browsable(true), Category("Torlevik")]
        public event CzamStatusCreateEventHandler CzamStatusCreateEvent
        {
            // The event's add and remove go to a private delegate field, which
            // onCzamStatusCreateEvent invokes.
            add { c3dca49052af21dd296de5909736666c5 += value; }
            remove { c3dca49052af21dd296de5909736666c5 -= value; }
        }
        /// <summary>
        /// Subscribers are called first; if any sets Handled the default wait window is skipped,
        /// and without subscribers Api.WaitWindow always shows "title - text".
        /// </summary>
        private void onCzamStatusCreateEvent(string title, string text)
        {
            if (c3dca49052af21dd296de5909736666c5 != null)
            {
                CzamStatusCreateEventArgs e = new CzamStatusCreateEventArgs(title, text);
                c3dca49052af21dd296de5909736666c5(this, e);
                if (e.Handled) return;
            }
            TorlevikApi.Api.WaitWindow(title + @" - " + text);
        }

        [Description("To replace CzamStatusDestroy command")]
        [Browsable(true), Category("Torlevik")]
        public event CzamStatusDestroyEventHandler CzamStatusDestroyEvent
        {
            add { c9def133e6ed13e7935e802a41aceafb2 += value; }
            remove { c9def133e6ed13e7935e802a41aceafb2 -= value; }
        }
        /// <summary>
        /// Same pattern as onCzamStatusCreateEvent: a handler that sets Handled suppresses the
        /// default Api.WaitClear.
        /// </summary>
        private void onCzamStatusDestroyEvent()
        {
            if (c9def133e6ed13e7935e802a41aceafb2 != null)
            {
                CzamStatusDestroyEventArgs e = new CzamStatusDestroyEventArgs();
                c9def133e6ed13e7935e802a41aceafb2(this, e);
                if (e.Handled) return;
            }
            Api.WaitClear();
        }

        private void tsb_start_Click(object sender, EventArgs e)
        {
            // The result is discarded; TestTerminal reports through Api.Stop messages and the
            // enabled field.
            bool b = TestTerminal();
        }

        public bool TestTerminal()
        {
            // A port name starting with USBController is refused at once.
            if (cd02bb55c5400613274d7e0a101d1fbdf.StartsWith("USBController"))
            {
                Api.Stop("Pour CZAM terminal USDController plus disponible");
                this.enabled = false;
                return false;
            }

            string czam_posid;
            if (Globals.cic != null)
                czam_posid = Globals.cic["CZAM_POSID"];

            string czam_origid;
            if (Globals.cic != null)
                czam_origid = Globals.cic["CZAM_ORIGID"];

            // The license hash is sent to the terminal in the Init identification string and later
            // in the PUT_E_ID request; with no Globals.cil it falls back to Api.Xsha1 over an
            // empty string.
            string lsha1;
            if (Globals.cil != null)
                lsha1 = Globals.cil.GetSha1Licence();
            else
                lsha1 = Api.Xsha1("");

            // The prefix test ignores case, so "serialport..." also passes.
            if (!cd02bb55c5400613274d7e0a101d1fbdf.ToUpper().StartsWith("SERIALPORT"))
            {
                Api.Stop("Seul le port serie est supporté, ");
                this.enabled = false;
                return false;
            }

            if (!TorlevikPos.Pos.Init(this.cd02bb55c5400613274d7e0a101d1fbdf, "EX255 TORLEVIK " + c2ac8a32c452795cafe8977cde0d18e46 + lsha1))
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Impossible de creer le port [De base]", "Impossible to create the port [From the base]", "Impossible de créer le port [De base]") + this.cd02bb55c5400613274d7e0a101d1fbdf + ":");
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Interruption de la connection", "Connection has been interupted", "Interruption de la connection"));
                this.enabled = false;
                return false;
            }
            // After a failed Start the port created by Init is stopped before returning.
            if (!TorlevikPos.Pos.Start(this.cd02bb55c5400613274d7e0a101d1fbdf, UseManagedSerialPort))
            {
                TorlevikPos.Pos.Stop();
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Impossible d'ouvrir le port [De base]", "Impossible to open the port [From the base]", "Impossible d'ouvrir le port [De base]") + this.cd02bb55c5400613274d7e0a101d1fbdf + ":");
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Interruption de la connection", "Connection has been interupted", "Interruption de la connection"));
                this.enabled = false;
                return false;
            }

            // buffer is passed by ref, so after ExecuteTransaction it holds whatever that call
            // left in it, and that is what ListResults parses.
            byte[] buffer = GetLogonTransactionOutput().ToArray();
            // The status window opened here is closed on both the failure and the success path.
            onCzamStatusCreateEvent(Api.Iif_langue(Api.ApiLangue, "Commande en cours", "Ongoing command", "Commande en cours"), "Attente du terminal externe pour le test");
            if (!ExecuteTransaction(ref buffer, false, true))
            {
                onCzamStatusDestroyEvent();
                TorlevikPos.Pos.Stop();
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Connection avec le terminal impossible", "Connection to the terminal impossible", "Connexion au terminal impossible"));
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Interruption de la connection", "Connection has been interupted", "Interruption de la connection"));
                this.enabled = false;
                return false;
            }
            onCzamStatusDestroyEvent();

            this.enabled = true;
			
            DataTable resultats = ListResults(buffer, true);
            
            if( cd02bb55c5400613274d7e0a101d1fbdf.Contains("USBController") )
            {
                string posId = GetResult("POSID", resultats);
                // An 8-character POSID drops its first two characters, e.g. "12345678" becomes
                // "345678".
                if (posId.Length == 8)
                {
                    posId = posId.Substring(2);
                    // Placeholders: {0} language, {1} Pos.GetPosId(), {2} the shortened terminal
                    // id, {3} the license hash; doubled braces are literal JSON braces.
                    const string AIL = "{0}\"PUT_E_ID\",{{\"ECR_NUMBER\":\"01\",\"POS_ID\":\"{1}\",\"URLS\":[\"SH:{2}:{3}\"],\"POS_MESSAGE\":\"\",\"PROGRESS_ADVICE\":1}}";
                    string buffer_sndto;
                    buffer_sndto = string.Format(AIL, Api.ApiLangue, TorlevikPos.Pos.GetPosId(), posId, lsha1);
                    string ansPut;
                    try
                    {
                        TorlevikPos.Pos.portBase.Send(TorlevikPos.Pos.formatDataWrite("PUT_E_ID", buffer_sndto, null));
                        byte[] bqout = new byte[1024];
                        // A single Receive of at most 1024 bytes is decoded with Encoding.Default.
                        int ld = TorlevikPos.Pos.portBase.Receive(bqout);
                        ansPut = Encoding.Default.GetString(bqout, 0, ld);
                    }
                    catch (Exception ex)
                    {
                        // portBase is cleared before Pos.Stop so the failed socket is not reused.
                        TorlevikPos.Pos.portBase = null;
                        Pos.Stop();
                        Api.Stop("In update sndTo Failed : " + ex.Message);
                        Api.Stop(Api.Iif_langue(Api.ApiLangue, "Interruption de la connection", "Connection has been interupted", "Interruption de la connection"));
                        this.enabled = false;
                        return false;
                    }

                    TorlevikPos.Pos.RetXmlResult retPutEId = TorlevikPos.Pos.evalResult(ansPut);
                    if (retPutEId == null)
                    {
                        Pos.Stop();
                        Api.Stop(Api.Iif_langue(Api.ApiLangue, "Interruption de la connection", "Connection has been interupted", "Interruption de la connection"));
                        this.enabled = false;
                        return false;
                    }
                    // Only a reply whose result echoes the command name PUT_E_ID counts as
                    // success.
                    if (retPutEId.result != "PUT_E_ID")
                    {
                        Pos.Stop();
                        Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "Le terminal CZAM avec Id {0} n'a pas fourni un e-Id valide pour Torlevik", "The CZAM terminal with id {0} didn't provides a valid e-Id for Torlevik", "Le terminal CZAM avec Id {0} n'a pas fourni un e-Id valide pour Torlevik"), posId));
                        Api.Stop(Api.Iif_langue(Api.ApiLangue, "Interruption de la connection", "Connection has been interupted", "Interruption de la connection"));
                        this.enabled = false;
                        return false;

                    }
                }
            }

            // The port is closed after a successful test too; each later use must open it again.
            TorlevikPos.Pos.Stop();
            return true;
        }

        /// <summary>
        /// Returns null when the payment type has no paiem_int row or an entertainement code
        /// shorter than 2 characters. Otherwise returns ret with CzamType set, Enabled only after
        /// every check passes, and Error set when the user was warned.
        /// </summary>
        public override RetIsPaymentReadyForPayTerm GetRetIsPaymentReady(int i_paiem, double amount, object type_paiem, string id_dev_pieds, object dev, DataSet billingEngineDataSet, bool multipleCurrency, ApiLangues langue)
        {
            RetIsPaymentReadyForPayTerm ret = new RetIsPaymentReadyForPayTerm();

            DataRow[] rows = billingEngineDataSet.Tables["paiem_int"].Select("type_paiem=" + type_paiem.ToString());
            if (rows.Length == 0)
                return null;

            if ((rows[0]["entertainement"]).ToString().Length < 2)
                return null;

            ret.CzamType = (rows[0]["entertainement"]).ToString();

            DataRow[] crows = billingEngineDataSet.Tables["typepai"].Select(string.Format("code={0}", rows[0]["entertainement"]));
            if (crows.Length == 0)
                return ret;

            bool sign = Convert.ToBoolean(crows[0]["signature"]);
            ret.CzamLib = crows[0]["description"].ToString();

            // Amounts are rounded to cents first, so 0.004 counts as zero. Non-signature types
            // stop on zero or negative amounts; signature types stop only on zero, so a negative
            // amount goes on to the code prompt below.
            if (!sign && Math.Round(amount, 2) <= 0)
                return ret;
            if ( sign && Math.Round(amount, 2) == 0)
                return ret;

            ret.Amount = amount;
            // The bound applies to the absolute value: both 200000 and -200000 are refused.
            if (Math.Abs(ret.Amount) > 167772)
            {
                Api.Stop(string.Format(Api.Iif_langue(langue, "le montant pour le moyen de paiement {0} doit etre inferieure a 167772", "the amount of payment mean {0} should be less than 167772", "Le montant pour le moyen de paiement {0} doit etre inférieur à 167772"), i_paiem));
                ret.Error = true;
                return ret;
            }
            
            if (multipleCurrency)
            {
                // With multiple currencies the line currency dev must equal the MONNAIE_TORLEVIK
                // setting; otherwise id_dev_pieds is compared, and null fails both tests.
                if (dev == null || dev.ToString() != Globals.cic["MONNAIE_TORLEVIK"])
                {
                    Api.Stop(Api.Iif_langue(langue, "Paiement par carte autorise uniquement en Euro.", "Card payment allowed only in Euro.", "Paiement par carte autorisé uniquement en Euro."));
                    ret.Error = true;
                    return ret;
                }
            }
            else
            {
                if (id_dev_pieds != Globals.cic["MONNAIE_TORLEVIK"])
                {
                    Api.Stop(Api.Iif_langue(langue, "Paiement par carte autorise uniquement en Euro.", "Card payment allowed only in Euro.", "Paiement par carte autorisé uniquement en Euro."));
                    ret.Error = true;
                    return ret;
                }
            }

            // A negative amount on a signature type needs an authorisation code; an empty or
            // whitespace-only answer sets Error.
            if (sign && Math.Round(amount, 2) <= 0)
            {
                ret.Acode = Api.AskString("Autorisation code :", "Demande d'un code d'autorisation").TrimEnd();
                if (ret.Acode == "")
                {
                    ret.Error = true;
                    return ret;
                }
            }

            ret.Enabled = true;
            return ret;
        }


        /// <summary>
        /// Builds the logon frame: two fixed bytes, 'V', 'C', three flag bytes, three zero bytes,
        /// and from ce01076ced053270be34199ed503ad767 13 onward one more byte.
        /// </summary>
        private List<byte> GetLogonTransactionOutput()
        {

            List<byte> buffer;

            buffer = new List<byte>();
            buffer.Add((byte)1);
            buffer.Add((byte)7);
            buffer.Add((byte)(86)); // trcode : 'V'
            buffer.Add((byte)(67)); // curcode : 'C'
            string sbuffer;
            sbuffer = "0"; //saleflags 
            string eidflags;
            if (ce01076ced053270be34199ed503ad767 >= 13)
                eidflags = "0000001";
            else
                eidflags = "0";
            // Each space-separated token is parsed in base 2: at 13 or more "00000001 00000000
            // 00000000" gives bytes 1, 0, 0; below that "00 00000000 00000000" gives 0, 0, 0.
            sbuffer = sbuffer + eidflags + " 00000000 00000000"; // trainingflags
            foreach (string s in sbuffer.Split(' '))
                buffer.Add(Convert.ToByte(s.TrimEnd(), 2));
            buffer.Add((byte)0);
            buffer.Add((byte)0);
            buffer.Add((byte)0);
            // Version 13 transactionICAID
            if (ce01076ced053270be34199ed503ad767 >= 13)
                buffer.Add((byte)19); // 0x13
            return buffer;
        }
    }
}
