// SEQR Implémentation v1.4 (prise en compte du revendeur)
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Globalization;
using MercatorController;
using MercatorApi;
using ZalvoVex;

namespace ZenmeRio
{
    /// <summary>
    /// Payment terminal for the SEQR service. The constructor checks a hash and then registers or
    /// reuses a terminal through Connexion. GetRetIsPaymentReady accepts or rejects a payment line,
    /// RequestDebit sends the invoice and runs the customer payment or refund, and Dispose
    /// unregisters the terminal. The posClientContext built in Connexion is the identity used by
    /// every later service call.
    /// </summary>
    public class PayTermSeqr : PayTerm
    {
        /// <summary>
        /// Reseller credentials from the constructor. Connexion uses them to register a new
        /// terminal, and the session totals report uses them as an ISRV_ADMIN principal. The first
        /// Tools menu entry is enabled only when all three are non-empty.
        /// </summary>
        string sqr_user;
        string sqr_id_revendeur;
        string sqr_pass;
        /// <summary>
        /// Computed with Api.Xsha1 from Globals.eRop.ParamPosStem(). It is the lookup key for the
        /// w_payment_terminal row and the unique id sent on registration. An empty value makes
        /// Connexion return at once, leaving the terminal disabled.
        /// </summary>
        string machineId;
        /// <summary>
        /// Derived from machineId, so it is computed again on each construction. On the reuse path
        /// it becomes the terminal password, and the copy stored in the row is never read back.
        /// </summary>
        string API_KEY;
        string machineName;
        /// <summary>
        /// SEQR id linked to this terminal. It must appear as a path segment of the configured
        /// server URL, and it keys the cached image and the creator_id of the terminal row.
        /// </summary>
        string sqrId;

        /// <summary>
        /// Web service proxy created in Connexion. It is also handed to FormReceipt, and Dispose
        /// disposes it and sets it to null.
        /// </summary>
        ZalvoVex.com.seqr.extdev.ERSWSExternalClientServiceImplService poserWS;
        /// <summary>
        /// Terminal principal context built in Connexion. It stays null until registration or reuse
        /// succeeds, and Dispose skips unregistration while it is null.
        /// </summary>
        ZalvoVex.com.seqr.extdev.clientContext posClientContext;
        /// <summary>
        /// Image shown in the receipt dialog. It is loaded from w_terminal, or downloaded and then
        /// cached there.
        /// </summary>
        System.Drawing.Image urlImage;

        /// <summary>
        /// The sha1 argument must equal Api.Xsha1 of resellerUserId, seqrId and today's date stamp,
        /// joined with fixed separators. Otherwise construction throws before any global state or
        /// connection is touched.
        /// </summary>
        public PayTermSeqr(string resellerUserId, string user, string password, string terminalName, string seqrId, string sha1)
        {
            string fSha1 = sha1;
            // The invariant culture fixes the date digits, so the comparison does not depend on
            // the machine's regional settings. The stamp changes every day, so a hash computed on
            // another day fails.
            if (fSha1 != Api.Xsha1(resellerUserId + "-MercTr" + seqrId + "-MerPr" + (DateTime.Today.ToString("yyyyMMddhh", DateTimeFormatInfo.InvariantInfo))))
                throw new ApplicationException("Erreur dans la transmission des paramètres de sécurité S(PH)EQR_SHA1___");
            // Registered globally before Connexion runs, so the global refers to this instance
            // even when connection later fails and enabled stays false. Dispose clears it only
            // while it still points here.
            Globals.PayTermSeqr = this;
            sqr_user = user;
            sqr_id_revendeur = resellerUserId;
            sqr_pass = password;
            // API_KEY is derived from machineId, so the order of these two assignments matters.
            machineId = Api.Xsha1(Globals.eRop.ParamPosStem());
            API_KEY = Api.Xsha1(machineId + "_mer");
            // An empty terminal name falls back to the Windows machine name. The result is sent as
            // the terminal name on registration and stored as terminal_login.
            if(terminalName != "") 
                machineName = terminalName;
            else
                machineName = Environment.MachineName;
            sqrId = seqrId;
            // Connexion reports problems through Api.Stop and returns, so a finished constructor
            // does not mean the terminal is enabled.
            Connexion();
        }

        /// <summary>
        /// Label of this payment terminal type. ComputeLastMode uses the same prefix.
        /// </summary>
        public override string Lib
        {
            get { return "SEQR"; }
        }

        /// <summary>
        /// Sets up the service connection and terminal identity. It checks the configuration,
        /// builds the endpoint URL, loads or fetches the branding image, registers a new terminal
        /// or rebuilds the context for one stored in w_payment_terminal, and then assigns sqrId to
        /// that terminal. Only when every step succeeds is enabled set to true, which RequestDebit
        /// requires. Every failure returns early with enabled left false.
        /// </summary>
        void Connexion()
        {
            if (machineId == "")
                return;

            // The main configuration text must contain the [SEQR] section marker. The URL is read
            // from the text that follows it.
            if (!Globals.configIni.Contains("[SEQR]")) { Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "Paiement TPE : Section '[SEQR]' manquante dans le fichier de configuration '{0}'", "No payment terminal : section ''[SEQR]'' was not found in configuration file ''{0}''", "Pagamento TPE : Sezione '[SEQR]' mancante nel file di configurazione '{0}'"), "[SEQR]")); return; }
            // The piedv.inc check runs only when Globals.eRop exists. Unlike the check above, it
            // does not return, so execution continues after the message.
            if (Globals.eRop != null) { if (!Globals.eRop.PiedvContains("[SEQR]")) Api.Stop("Section [SEQR] manquante dans le fichier de configuration 'piedv.inc'_Section [SEQR] not found in configuration file 'piedv.inc'"); }

            // With no SEQR id there is nothing to register, so the terminal stays disabled without
            // any message.
            if (string.IsNullOrEmpty(sqrId))
                return;

            // Takes the text after the [SEQR] marker up to the next line break. Appending a line
            // break provides the closing delimiter even when the marker is on the last line of the
            // configuration.
            string serverURL = Api.StrExtract(Globals.configIni + "\r\n", "[SEQR]", "\r\n");
            if (!serverURL.StartsWith("https://", StringComparison.OrdinalIgnoreCase) && !serverURL.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                serverURL = "https://" + serverURL;
            if (!serverURL.EndsWith("/"))
                serverURL += "/";
            // The check matches a whole path segment, so with sqrId 42 a URL containing /420/ is
            // rejected.
            if (!serverURL.Contains("/" + sqrId + "/"))
                { Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "Erreur dans le fichier de configuration '{0}' : {1}/<ID-Terminal>/ExternalClientService est invalide, le terminal n'est pas associé à ce revendeur", "Error in the ini file '{0}' : The URL {1}/<Terminal-ID>/ExternalClientService is not valid, the terminal is not associated with this reseller","Errore nel file di configurazione '{0}': il link {1}/<erminale-ID>/ExternalClientService non è valido, il terminale non è associato a questo distributore."), "[SEQR]", serverURL.TrimEnd('/'))); return; }
            // When the [SEQR-NOURL] marker is present, the proxy keeps its default endpoint
            // instead of the configured one.
            bool noUrl = Globals.configIni.Contains("[SEQR-NOURL]");
            try
            {
                poserWS = new ZalvoVex.com.seqr.extdev.ERSWSExternalClientServiceImplService();
                if (!noUrl)
                    poserWS.Url = serverURL + "ExternalClientService";
            }
            catch (Exception ex)
            {
                Api.Stop(Api.Iif_langue(Globals.Langue, "Erreur de connexion au serveur de paiements SEQR", "Error while connecting to the SEQR payment server", "Errore nella connessione al server di pagamento SEQR") + " : " + ex.Message + (ex.InnerException == null ? "" : " : " + ex.InnerException.Message));
                return;
            }         

            // Read from DB

            String sql = "select w_payment_terminal.* from w_payment_terminal where w_payment_terminal.terminal_uniqueid = @terminal_uniqueid  and w_payment_terminal.creator_id = @creator_id order by data_kiosk_id asc; select image from w_terminal where data_kiosk_id = @creator_id and image is not null";
            string terminalId = null;
            // Runs two result sets. The first is this machine's stored terminal rows for this
            // sqrId, ordered by data_kiosk_id. The second is the cached image for the sqrId. Both
            // parameters are sent as Char.
            DataSet ds = Api.Zselect(Globals.CnDataSeqr, sql, new MercatorSqlParam("@terminal_uniqueid", machineId, SqlDbType.Char), new MercatorSqlParam("@creator_id", sqrId, SqlDbType.Char));
            if (ds != null)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Takes the first column of the first matching row as the stored terminal id.
                    // With no row, terminalId stays null and a new registration follows.
                    terminalId = ds.Tables[0].Rows[0][0].ToString().TrimEnd();
                }
            }

            if (ds != null)
            {
                if (ds.Tables[1].Rows.Count > 0)
                {
                    // The second result set only returns non-null images, so the cast to a byte
                    // array has data to read.
                    using (MemoryStream stream = new MemoryStream((byte[])ds.Tables[1].Rows[0][0]))
                    {
                        try
                        {
                            // Copying into a new Bitmap separates the image from the stream that
                            // is disposed right after. A decode error is swallowed, which leaves
                            // urlImage null so the download below is tried.
                            using (Image img = Image.FromStream(stream)) urlImage = new Bitmap(img);
                        }
                        catch{}
                    }
                }
            }

            if (urlImage == null)
            {
                // Falls back to the public SEQR page for this id, the same address the browser
                // menu entry opens. When the download returns null, the receipt dialog gets a null
                // image.
                urlImage = Image_From_Url("http://www.seqr.com/r/" + sqrId);
                if (urlImage != null) 
                {
                    // Caches the downloaded image as PNG bytes in w_terminal, so later starts read
                    // it from the database. The update result is not checked.
                    using (SqlCommand cmd = new SqlCommand("update w_terminal set image = @image where data_kiosk_id = @data_kiosk_id"))
                    {
                        cmd.Parameters.AddWithValue("@data_kiosk_id", sqrId).SqlDbType = SqlDbType.Char;
                        cmd.Parameters.AddWithValue("@image", ImageToByteArray(urlImage)).SqlDbType = SqlDbType.Image;
                        Boolean res = Api.SqlExec(Globals.CnDataSeqr, cmd);
                    }
                }
            }

            try
            {
                // No stored row means this machine has not registered for this sqrId yet. The
                // reseller admin principal registers it using machineId and API_KEY.
                if (string.IsNullOrEmpty(terminalId))
                {
                    ZalvoVex.com.seqr.extdev.clientContext ctx = new ZalvoVex.com.seqr.extdev.clientContext();
                    ctx.initiatorPrincipalId = new ZalvoVex.com.seqr.extdev.principalId();
                    ctx.initiatorPrincipalId.type = "ISRV_ADMIN";
                    ctx.initiatorPrincipalId.id = sqr_id_revendeur;
                    ctx.initiatorPrincipalId.userId = sqr_user;
                    ctx.password = sqr_pass;
                    ctx.clientRequestTimeout = 0;
                    // A timeout of 0 is sent on every context built here. The response supplies
                    // the terminalId used by the terminal context below.
                    ZalvoVex.com.seqr.extdev.erswsRegisterTerminalResponse rsp = poserWS.registerTerminal(ctx, machineId, API_KEY, machineName);
                    // Any description other than the exact text OK counts as failure. The same
                    // test is used for every service reply in this class.
                    if (rsp.resultDescription != "OK")
                    {
                        Api.Stop(Api.Iif_langue(Globals.Langue, "Erreur lors de l'enregistrement du terminal SEQR", "Error during the registration of the terminal SEQR","Errore durante la registrazione del terminale SEQR") + ": " + rsp.resultDescription);
                        return;
                    }

                    // From here on, calls are made as the terminal itself, using the id the server
                    // returned and API_KEY as the password.
                    posClientContext = new ZalvoVex.com.seqr.extdev.clientContext();
                    posClientContext.initiatorPrincipalId = new ZalvoVex.com.seqr.extdev.principalId();
                    posClientContext.initiatorPrincipalId.type = "ISRV_TERMINAL";
                    posClientContext.initiatorPrincipalId.id = rsp.terminalId;
                    posClientContext.password = API_KEY;
                    posClientContext.clientRequestTimeout = 0;

                    // Stores the new terminal so later starts take the reuse branch. The SqlExec
                    // result is ignored, so a failed insert leads to a new registration on the
                    // next start.
                    sql = "insert dbo.w_payment_terminal (terminal_uniqueid, terminal_login, terminal_password, terminal_id, creator_id) values ( @terminal_uniqueid, @terminal_login, @terminal_password, @terminal_id, @creator_id)";
                    using (SqlCommand cmd = new SqlCommand(sql))
                    {
                        cmd.Parameters.AddWithValue("@terminal_uniqueid", machineId).SqlDbType = SqlDbType.Char;
                        cmd.Parameters.AddWithValue("@terminal_login", machineName).SqlDbType = SqlDbType.Char;
                        cmd.Parameters.AddWithValue("@terminal_password", API_KEY).SqlDbType = SqlDbType.Char;
                        cmd.Parameters.AddWithValue("@terminal_id", rsp.terminalId).SqlDbType = SqlDbType.Char;
                        cmd.Parameters.AddWithValue("@creator_id", sqrId).SqlDbType = SqlDbType.Char;
                        Boolean res = Api.SqlExec(Globals.CnDataSeqr, cmd);
                    }
                }
                else
                {
                    // Reuse path: the identity is rebuilt from the stored terminal id, but the
                    // password is the API_KEY computed in the constructor, not the value stored in
                    // the row.
                    posClientContext = new ZalvoVex.com.seqr.extdev.clientContext();
                    posClientContext.initiatorPrincipalId = new ZalvoVex.com.seqr.extdev.principalId();
                    posClientContext.initiatorPrincipalId.type = "ISRV_TERMINAL";
                    posClientContext.initiatorPrincipalId.id = terminalId;
                    posClientContext.password = API_KEY;
                    posClientContext.clientRequestTimeout = 0;
                }
            }
            catch (Exception ex)
            {
                Api.Stop(Api.Iif_langue(Globals.Langue, "Erreur lors de l'enregistrement du terminal SEQR", "Error during the registration of the SEQR terminal", "Errore durante la registrazione del terminale SEQR") + ", " + ex.Message
                        + (ex.InnerException == null ? "" : Environment.NewLine + ex.InnerException.Message));
                return;
            }

            try
            {
                // Binds sqrId to the terminal context. This runs on both the new and the reuse
                // path, before the terminal is enabled.
                ZalvoVex.com.seqr.extdev.erswsResponse rspSeqr = poserWS.assignSeqrId(posClientContext, sqrId);
                if (rspSeqr.resultDescription != "OK")
                {
                    Api.Stop(Api.Iif_langue(Globals.Langue, "Erreur lors de l'enregistrement du terminal SEQR avec le SEQR ID", "Error during the registration of the terminal SEQR with its SEQR ID", "Errore durante la registrazione del terminale SEQR con il SEQR ID") + Environment.NewLine + rspSeqr.resultDescription);
                    return;
                }
            }
            catch (Exception ex)
            {
                Api.Stop(Api.Iif_langue(Globals.Langue, "Erreur lors de l'enregistrement du terminal SEQR avec le SEQR ID", "Error during the registration of the terminal SEQR with its SEQR ID", "Errore durante la registrazione del terminale SEQR con il SEQR ID").Replace(Environment.NewLine, ", " + ex.Message)
                        + (ex.InnerException == null ? "" : Environment.NewLine + ex.InnerException.Message));
                return;
            }
            // Only reached once the configuration checks, proxy creation, registration or reuse,
            // and assignSeqrId have all succeeded.
            enabled = true;
        }

        /// <summary>
        /// Encodes the image as PNG for the w_terminal image column.
        /// </summary>
        private byte[] ImageToByteArray(Image imageIn)
        {
            using (var ms = new MemoryStream())
            {
                imageIn.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Tears the terminal down in this order: base cleanup, clearing the global reference,
        /// unregistering from the service, deleting the database row, then dropping the proxy. When
        /// unregistration fails, the method returns before the row is deleted, so the next
        /// Connexion finds the row and reuses that terminal id.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Another instance may have replaced the global in the meantime. Only a reference to
            // this instance is cleared.
            if (Globals.PayTermSeqr == this)
                Globals.PayTermSeqr = null;
            // When Connexion never built a context or proxy, there is no server registration to
            // undo.
            if (posClientContext == null || poserWS == null)
                return;

            try
            {
                // Unregisters using the terminal principal, not the admin credentials.
                ZalvoVex.com.seqr.extdev.erswsResponse rsp = poserWS.unregisterTerminal(posClientContext);
                if (rsp.resultDescription != "OK")
                {
                    Api.Stop(Api.Iif_langue(Globals.Langue, "Erreur lors de la désinscription du terminal SEQR", "Error during the unregistration of the SEQR terminal", "Errore durante il disaccoppiamento del terminale SEQR") + Environment.NewLine + rsp.resultDescription);
                    return;
                }
            }
            catch (Exception ex)
            {
                Api.Stop(Api.Iif_langue(Globals.Langue, "Erreur lors de la désinscription du terminal SEQR", "Error during the unregistration of the SEQR terminal", "Errore durante il disaccoppiamento del terminale SEQR").Replace(Environment.NewLine, ", " + ex.Message)
                        + (ex.InnerException == null ? "" : Environment.NewLine + ex.InnerException.Message));
                return;
            }
            
            // The delete matches on terminal_uniqueid alone, so it removes this machine's rows for
            // every creator_id, not just for sqrId.
            using (SqlCommand cmd = new SqlCommand("delete dbo.w_payment_terminal WHERE [terminal_uniqueid] = @terminal_uniqueid"))
            {
                cmd.Parameters.AddWithValue("@terminal_uniqueid", machineId).SqlDbType = SqlDbType.Char;
                Boolean res = Api.SqlExec(Globals.CnDataSeqr, cmd);
            }

            // Clearing the context and proxy makes a second Dispose return at the null check
            // above.
            posClientContext = null;
            poserWS.Dispose();
            poserWS = null;
            enabled = false;
        }

        /// <summary>
        /// Downloads image bytes and returns a detached Bitmap copy. Network errors give null. A
        /// decode failure is not caught here and reaches the caller.
        /// </summary>
        private Image Image_From_Url(string url)
        {
            using (WebClient wc = new WebClient())
            {
                byte[] byteImage = null;
                try
                {
                    byteImage = wc.DownloadData(url);
                }
                catch { }
                if (byteImage == null){
                    return null;
                }
                    
                using (MemoryStream ms = new MemoryStream(byteImage))
                {
                    // The Bitmap copy stays valid after the memory stream is disposed.
                    using (Image img = Image.FromStream(ms))
                        return new Bitmap(img);
                }
            }
        }
      
        /// <summary>
        /// This terminal never changes the payment type after a debit. new_type is set to 0 only to
        /// satisfy the out parameter.
        /// </summary>
        public override bool ChangeTypePaiemAfterDebit(DataSet billingEngineDataSet, int i_paiem, out short new_type)
        {
            new_type = 0;
            return false;
        }

        /// <summary>
        /// Login and logoff need no action for this terminal.
        /// </summary>
        public override void AfterLogin()
        {
        }

        public override void AfterLogoff()
        {
        }

        /// <summary>
        /// Decides whether a payment line goes through SEQR. It returns null when the payment type
        /// is unknown or its label lacks SEQR, a default result for a zero amount, Error for
        /// currency or sign problems and for a refund without a code, and Enabled with Amount (and
        /// Acode for refunds) otherwise.
        /// </summary>
        public override RetIsPaymentReadyForPayTerm GetRetIsPaymentReady(int i_paiem, double amount, object type_paiem, string id_dev_pieds, object dev, DataSet billingEngineDataSet, bool multipleCurrency, ApiLangues langue)
        {
            RetIsPaymentReadyForPayTerm ret = new RetIsPaymentReadyForPayTerm();

            // type_paiem is put directly into the DataTable.Select expression, so it must format
            // as a value that matches I_PAIEM.
            DataRow[] rowsTypeP = billingEngineDataSet.Tables["TYPE_P"].Select("I_PAIEM = " + type_paiem.ToString());
            if (rowsTypeP.Length == 0)
                return null;

            // Only payment types whose label contains SEQR, compared in upper case, are handled
            // here.
            if (!rowsTypeP[0]["LIB"].ToString().ToUpper().Contains("SEQR"))
                return null;

            // Amounts are compared at two decimals, so 0.004 counts as zero and is returned
            // without being enabled.
            if (Math.Round(amount, 2) == 0)
            {
                return ret; // ret.Enabled = false, no need to pay "per contre"
            }

            ret.Amount = amount;
            // With multiple currencies, the line currency dev must match the code that
            // Globals.Dico_devises gives for the current Globals.Devise. Otherwise the document
            // currency id_dev_pieds is checked instead. A null dev is rejected.
            if (multipleCurrency)
            {
                if (dev == null || dev.ToString() != Globals.Dico_devises[Globals.Devise])
                {
                    Api.Stop(Api.Iif_langue(langue, "Impossible de régler en ", "Cannot pay in ", "Non è possibile effettuare il pagamento in "));
                    ret.Error = true;
                    return ret;
                }
            }
            else
            {
                if (id_dev_pieds != Globals.Dico_devises[Globals.Devise])
                {
                    Api.Stop(Api.Iif_langue(langue, "Impossible de régler en ", "Cannot pay in ", "Non è possibile effettuare il pagamento in "));
                    ret.Error = true;
                    return ret;
                }
            }


            // TOTAL_D of the first PIED row is the document total, used to compare signs.
            double globalAmount = Convert.ToDouble(billingEngineDataSet.Tables["PIED"].Rows[0]["TOTAL_D"]);
            // The payment and the document total must not have opposite signs. For example, amount
            // 10 with total -5 is rejected, while either value rounding to zero passes this test.
            if (Math.Round(amount, 2) > 0 && Math.Round(globalAmount, 2) < 0 || Math.Round(amount, 2) < 0 && Math.Round(globalAmount, 2) > 0)
            {
                Api.Stop(Api.Iif_langue(langue, "Remboursement impossible, il faut annuler la vente courante via SEQR pour pouvoir rembourser la vente de ", "Unable to refund, cancel the current sale via SEQR to be able to refund the sale of ","Non è possibile effettuare il rimborso. Annullare la vendita corrente attraverso SEQR per effettuare il rimborso della vendita di "));
                ret.Error = true;
                return ret;
            }

            // A negative amount is a refund. The cashier must enter the code of the original SEQR
            // transaction, and an empty answer marks the line as Error.
            if (Math.Round(amount, 2) < 0)
            {
                ret.Acode = Api.AskString(Api.Iif_langue(langue, "Entrez le code de la transaction à rembourser via SEQR", "Enter the code of the transaction to refund via SEQR","Inserire il numero della transazione da rimborsare con il codice di SEQR"), "").Trim();
                if (ret.Acode == "")
                {
                    ret.Error = true;
                    return ret;
                }
            }

            // Example: amount -12.50 with total -12.50 passes the sign test, the cashier enters a
            // code, and the result is enabled with Amount -12.50 and that Acode.
            ret.Enabled = true;
            return ret;
        }

        /// <summary>
        /// Sends an invoice to SEQR and settles it. For a negative amount it refunds the
        /// transaction named by acode right after the invoice is sent. Otherwise it shows
        /// FormReceipt while the customer pays. It returns the ComputeLastMode reference string on
        /// success and null on failure, on cancellation, or when the terminal is disabled.
        /// </summary>
        public override string RequestDebit(double montant, int appl_id, string mode_lib, string acode, RequestDebitStopDelegate requestDebitStopDelegate, IBillingEngine billingEngine, int i_paiem)
        {
            // lastMode is reset before any early return, so a disabled or failed call leaves it
            // empty.
            lastMode = "";

            if (!enabled)
                return null;

            string currency;
            if (sqr_id_revendeur == "reseller-demo" && sqr_user == "cashier@reseller.example")
                currency = "EUR";
            else
                currency = "EUR";

            // Number of currency decimals, used to round line quantities.
            int decDevise = Globals.DecDevise;

            // The billing engine's Form is read by reflection. It parents the messages and the
            // receipt dialog, and the title below reads its caption.
            System.Reflection.PropertyInfo projectProp = billingEngine.GetType().GetProperty("Form");
            Form fParent = (Form)projectProp.GetValue(billingEngine, null);

            // The invoice is debited immediately and needs no acknowledgment. The Specified flags
            // must be set for those enum values to be sent.
            ZalvoVex.com.seqr.extdev.invoice invoice = new ZalvoVex.com.seqr.extdev.invoice();
           
            invoice.paymentMode = ZalvoVex.com.seqr.extdev.paymentMode.IMMEDIATE_DEBIT;
            invoice.acknowledgmentMode = ZalvoVex.com.seqr.extdev.acknowledgmentMode.NO_ACKNOWLEDGMENT;
            invoice.acknowledgmentModeSpecified = true;

            string title = "";
            // Title is Journal-Piece-Id-i_paiem. For example, journal VEN, piece 154, id 7 and
            // payment 2 give VEN-154-7-2. With no piece number, the segment is built from the
            // caption text between 000 and a slash, with 000 and / put back around it.
            title = billingEngine.Journal + "-" + ((billingEngine.Piece != 0) ? billingEngine.Piece.ToString() : "000" + Api.StrExtract(fParent.Text, "000", "/")	+ "/") + "-" + billingEngine.Id + "-" + i_paiem;
            invoice.title = title;
            invoice.footer = invoice.title;
            invoice.paymentModeSpecified = true;

            // Credit notes get a single row with the absolute amount. Tickets, and invoices or
            // orders whose COUPON_AVOIR rounds to -1, get one row per document line. Every other
            // type gets a single Purchase row.
            enum_tb_type TYPE = (enum_tb_type)Convert.ToInt32(billingEngine.Type);
            List<ZalvoVex.com.seqr.extdev.paymentInvoiceRow> rows = new List<ZalvoVex.com.seqr.extdev.paymentInvoiceRow>();
            if (TYPE == enum_tb_type.AVOIR)
            {
                ZalvoVex.com.seqr.extdev.paymentInvoiceRow row = new ZalvoVex.com.seqr.extdev.paymentInvoiceRow();
                row.itemDescription = xFunctions.xLibTypeDoc("DOCUMENT", (Int32)enum_tb_type.AVOIR, Globals.Langue);
                row.itemTotalAmount = new ZalvoVex.com.seqr.extdev.amount();
                row.itemTotalAmount.value = Math.Abs(Convert.ToDecimal(montant));
                row.itemTotalAmount.valueSpecified = true;
                row.itemTotalAmount.currency = currency;
                rows.Add(row);
            }
            else if (TYPE == enum_tb_type.TICKET || (Math.Round(Convert.ToDouble(billingEngine.SEQUENC["COUPON_AVOIR"]), 5) == -1 && (TYPE == enum_tb_type.FACTURE || TYPE == enum_tb_type.BON_COMMANDE)))
            {
                // mult flips the sign of each line for a refund, so a negative payment on lines
                // with negative totals yields positive row values.
                Decimal mult;
                if (Math.Round(montant, 2) < 0)
                    mult = -1;
                else
                    mult = 1;

                // Sum of the raw MT_HT_D values without mult. It is compared with montant to
                // detect a gap between the rows and the paid amount.
                double temp_montant = 0;
                foreach (DataRow rowLignes in billingEngine.LIGNES.Rows)
                {
                    // Lines with an empty AFFICH value and lines whose MT_HT_D rounds to zero are
                    // left out of the invoice and out of the sum.
                    if (rowLignes["AFFICH"].ToString() == "")
                        continue;
                    if (Math.Round(Convert.ToDouble(rowLignes["MT_HT_D"]), 2) == 0)
                        continue;
                    ZalvoVex.com.seqr.extdev.paymentInvoiceRow row = new ZalvoVex.com.seqr.extdev.paymentInvoiceRow();
                    row.itemDescription = rowLignes["C_LIGNE"].ToString();
                    row.itemTotalAmount = new ZalvoVex.com.seqr.extdev.amount();
                    row.itemTotalAmount.value = mult * Convert.ToDecimal(rowLignes["MT_HT_D"]);
                    temp_montant = temp_montant + Convert.ToDouble(rowLignes["MT_HT_D"]);
                    row.itemTotalAmount.valueSpecified = true;
                    row.itemTotalAmount.currency = currency;
                    // The quantity comes from the column whose name billingEngine.VarQ gives,
                    // rounded to the currency decimals.
                    Decimal itemQty = Math.Round(Convert.ToDecimal(rowLignes[billingEngine.VarQ]), decDevise);
                    // A quantity that rounds to zero gets no quantity or unit price, which also
                    // avoids dividing by zero.
                    if (itemQty != 0)
                    {
                        row.itemQuantity = itemQty;
                        row.itemQuantitySpecified = true;
                        row.itemUnitPrice = new ZalvoVex.com.seqr.extdev.amount();
                        // The unit price is the signed row total divided by the quantity, rounded
                        // to NDecPu. For example, 10.00 over 3 with NDecPu 2 gives 3.33.
                        row.itemUnitPrice.value = Math.Round(row.itemTotalAmount.value / itemQty, billingEngine.NDecPu);
                        row.itemUnitPrice.valueSpecified = true;
                        row.itemUnitPrice.currency = currency;
                    }

                    rows.Add(row);
                }

                //diff
                if (Math.Round(temp_montant - montant, 2) != 0)
                {
                    // Balancing row for a gap of at least a cent. For example, lines of 8.00 and
                    // 2.00 against montant 10.50 add a row of 0.50. For a refund, montant -10.50
                    // against -10.00 gives -0.50, which mult turns into 0.50.
                    ZalvoVex.com.seqr.extdev.paymentInvoiceRow row = new ZalvoVex.com.seqr.extdev.paymentInvoiceRow();
                    row.itemDescription = Api.Iif_langue(Api.ApiLangue, "Écart observé entre le montant Seqr et le montant Evredex", "Deviation observed between the Seqr amount and the Evredex amount", "Deviazione osservata tra l'importo Seqr e l'importo Evredex");
                    row.itemTotalAmount = new ZalvoVex.com.seqr.extdev.amount();
                    row.itemTotalAmount.value = Convert.ToDecimal(montant - temp_montant) * mult;
                    row.itemTotalAmount.valueSpecified = true;
                    row.itemTotalAmount.currency = currency;
                    rows.Add(row);
                }
            }
            else
            {
                // Every document type not handled above gets one row with the absolute amount.
                ZalvoVex.com.seqr.extdev.paymentInvoiceRow row = new ZalvoVex.com.seqr.extdev.paymentInvoiceRow();
                row.itemDescription = Api.Iif_langue(Api.ApiLangue, "Achat", "Purchase", "Acquisto");
                row.itemTotalAmount = new ZalvoVex.com.seqr.extdev.amount();
                row.itemTotalAmount.value = Math.Abs(Convert.ToDecimal(montant));
                row.itemTotalAmount.valueSpecified = true;
                row.itemTotalAmount.currency = currency;
                rows.Add(row);
            }

            invoice.invoiceRows = rows.ToArray();

            invoice.totalAmount = new ZalvoVex.com.seqr.extdev.amount();
            // The invoice total is always the absolute amount. The refund branch below relies on
            // the sign of montant, not on the invoice.
            invoice.totalAmount.value = Math.Abs(Convert.ToDecimal(montant));
            invoice.totalAmount.valueSpecified = true;
            invoice.totalAmount.currency = currency;

            // The cashier id is the LOGIN of the current user.
            invoice.cashierId = Globals.eRop.CurrentUser["LOGIN"].ToString();

            string ret = null;
            try {
                // Exceptions from here on, including those raised by the dialog and by
                // requestDebitStopDelegate, reach the catch below and yield null.
                ZalvoVex.com.seqr.extdev.erswsSendInvoiceResponse sendInvoiceResponse = poserWS.sendInvoice(posClientContext, invoice, null);
                if (sendInvoiceResponse.resultDescription != "OK")
                {
                    Api.Stop(Api.Iif_langue(Globals.Langue, "Impossible d'envoyer la caisse à SEQR", "Unable to send the payment request to SEQR","Non è possibile inviare la cassa a SEQR") + Environment.NewLine + sendInvoiceResponse.resultDescription, fParent); 
                    return null;
                }

                // Refunds skip the receipt dialog. The invoice just sent is passed to
                // refundPayment together with the acode that the caller supplies.
                if (Math.Round(montant, 2) < 0)
                {
                    ZalvoVex.com.seqr.extdev.erswsResponse refundPaymentResponse = poserWS.refundPayment(posClientContext, acode, invoice);
                    if (refundPaymentResponse.resultDescription != "OK")
                    {
                        Api.Stop(Api.Iif_langue(Globals.Langue, "Impossible de rembourser le paiement :", "Unable to refund the payment :", "Non è possibile rimborsare il pagamento :") + Environment.NewLine + refundPaymentResponse.resultDescription); 
                        return null;
                    }
                    // The success message goes to the caller's delegate when one is given, and to
                    // Api.Stop otherwise. The debit path below does the same.
                    string s = Api.Iif_langue(Api.ApiLangue, "Financement accepté par SEQR. Retour du montant : ", "Financing accepted by SEQR. Payback amount", "Finanziamento accettato da SEQR. Rientro dell'importo: ") + Environment.NewLine + Api.Transform(montant, "0:0.00");
                    if (requestDebitStopDelegate != null)
                        requestDebitStopDelegate(s, fParent);
                    else
                        Api.Stop(s, fParent);

                    // The refund result uses the ersReference of the refund reply.
                    ret = ComputeLastMode(refundPaymentResponse.ersReference);
                    return ret;
                }

                string receiptContentString = null;
                // FormReceipt receives the proxy, the context and the invoice reply, and leaves
                // its outcome in DialogResult and PaymentStatus.
                using (FormReceipt receiptWindow = new FormReceipt(Api.Transform(montant, "0:0.00"), poserWS, posClientContext, sendInvoiceResponse, sqrId, urlImage))
                {
                    receiptWindow.ShowDialog(fParent);
                    // No means the seller cancelled in the dialog. In that case no cancelInvoice
                    // call is made here.
                    if (receiptWindow.DialogResult == DialogResult.No)
                    {
                        Api.Stop(Api.Iif_langue(Api.ApiLangue, "Paiement annulé par le vendeur", "Payment canceled by the seller", "Pagamento annullato dal venditore"), fParent);
                        return null;
                    }
                    else if (receiptWindow.DialogResult != DialogResult.OK)
                    {
                        // Any result other than OK or No cancels the invoice on the server.
                        ZalvoVex.com.seqr.extdev.erswsResponse cancelInvoiceResponse = poserWS.cancelInvoice(posClientContext, sendInvoiceResponse.invoiceReference);
                        // This exact server text means the customer paid before the cancel
                        // arrived. If the status check then reports PAID, the payment is treated
                        // as successful and the code falls through to the success message.
                        if (cancelInvoiceResponse.resultDescription == "Cannot cancel an invoice that has been already paid !")
                        {
                            // The last argument to getPaymentStatus is 1.
                            ZalvoVex.com.seqr.extdev.erswsPaymentStatusResponse checkPaymentResponse = poserWS.getPaymentStatus(posClientContext, sendInvoiceResponse.invoiceReference, 1);
                            if (checkPaymentResponse.status == ZalvoVex.com.seqr.extdev.invoiceStatus.PAID)
                            {
                                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Impossible d'annuler le paiement car il a déja été effectué et accepté par le client", "Unable to cancel the payment because it was already made and accepted by the customer", "Non è possibile annullare il pagamento perchè è stato già effettuato e accettato dal cliente"), fParent); 
                                // A late payment still gets its receipt submitted and its
                                // ersReference recorded, just like a normal success.
                                SubmitPaymentReceipt(checkPaymentResponse.ersReference, billingEngine, fParent);
                                receiptContentString = checkPaymentResponse.ersReference;
                            }
                            else
                            {
                                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Impossible d'annuler le paiement car :", "Unable to cancel the payment reason :","Non è possibile annullare il pagamento") + Environment.NewLine + cancelInvoiceResponse.resultDescription, fParent);
                                return null;
                            }
                        }
                        else if (cancelInvoiceResponse.resultDescription != "OK")
                        {
                            Api.Stop(Api.Iif_langue(Api.ApiLangue, "Impossible d'annuler le paiement car :", "Unable to cancel the payment reason :","Non è possibile annullare il pagamento") + Environment.NewLine + "Exception : " + cancelInvoiceResponse.resultDescription, fParent); 
                            return null;
                        }
                        else
                        {
                            // The cancel succeeded, so no payment exists and null is returned.
                            Api.Stop(Api.Iif_langue(Api.ApiLangue, "Paiement annulé par le vendeur", "Payment canceled by the seller", "Pagamento annullato dal venditore"), fParent); 
                            return null;
                        }
                    }
                    else
                    {
                        // Success reported by the dialog: its PaymentStatus reference is submitted
                        // with the receipt and becomes the result.
                        SubmitPaymentReceipt(receiptWindow.PaymentStatus.ersReference, billingEngine, fParent);
                        receiptContentString = receiptWindow.PaymentStatus.ersReference;
                    }
                }
                string w = Api.Iif_langue(Api.ApiLangue, "Financement accepté par SEQR. Montant débité : ", "Financing accepted by SEQR. Debited amount", "Finanziamento accettato da SEQR. Importo addebitato: ") + Environment.NewLine + Api.Transform(montant, "0:0.00");
                if (requestDebitStopDelegate != null)
                    requestDebitStopDelegate(w, fParent);
                else
                    Api.Stop(w, fParent);

                // Reached only by a dialog success or a cancel that found the invoice already
                // PAID.
                ret = ComputeLastMode(receiptContentString);
            }
            catch (Exception ex)
            {
                // Every service or dialog exception is reported here and the method returns null.
                Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "Impossible d'initialier un paiement {0}\r\nErreur provenant du service web SEQR", "Cannot initialize a payment {0}\r\nSEQR web service error", "Non è possibile inizializzare un pagamento {0}\r\nErrore proveniente dal servizio web SEQR"), "SEQR") + Environment.NewLine + ex.Message + (ex.InnerException == null ? "" : Environment.NewLine + ex.InnerException.Message));
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Submits a receipt document, typed as PDF, for a completed payment. Failures are reported
        /// to the user but not returned, so the payment counts as successful even when the receipt
        /// step fails.
        /// </summary>
        private void SubmitPaymentReceipt(string ersReference, IBillingEngine billingEngine, Form fParent)
        {
            try
            {
                ZalvoVex.com.seqr.extdev.receiptDocument receiptDocument = new ZalvoVex.com.seqr.extdev.receiptDocument();
                receiptDocument.mimeType = "application/pdf";
                receiptDocument.receiptData = Convert.FromBase64String(Api.EncodeTo64(""));
                // The receipt is tied to the payment through ersReference.
                ZalvoVex.com.seqr.extdev.erswsResponse submitPaymentReceiptResponse = poserWS.submitPaymentReceipt(posClientContext, ersReference, receiptDocument);
                if (submitPaymentReceiptResponse.resultDescription != "OK")
                {
                    Api.Stop(Api.Iif_langue(Api.ApiLangue, "Impossible de soumettre l'impression à SEQR", "Unable to submit receipt printing to SEQR","Non è possibile inviare l'impressione a SEQR") + Environment.NewLine + submitPaymentReceiptResponse.resultDescription, fParent);
                    return;
                }
            }
            catch (Exception ex)
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Impossible de soumettre l'impression à SEQR", "Unable to submit receipt printing to SEQR", "Non è possibile inviare l'impressione a SEQR") + Environment.NewLine + ex.Message + (ex.InnerException == null ? "" : Environment.NewLine + ex.InnerException.Message), fParent);
                return;
            }
        }

        /// <summary>
        /// Builds the result string SEQR + terminal id + ersReference + sqrId + reseller id. For
        /// example, terminal T1, reference R9, sqrId 42 and reseller X give SEQRT1-R9-42-X, with no
        /// dash after the prefix.
        /// </summary>
        private string ComputeLastMode(string ersReference)
        {
            return "SEQR" + posClientContext.initiatorPrincipalId.id + "-" + ersReference + "-" + sqrId + "-" + sqr_id_revendeur;
        }

        /// <summary>
        /// Adds two Tools menu entries. The session totals entry needs all three reseller
        /// credentials, and the browser entry needs a SEQR id.
        /// </summary>
        public override void ToolsMenu(IMenuElement parentMenu)
        { 
            IMenuElement subMenu = parentMenu;
            subMenu.Add(Api.Iif_langue(Api.ApiLangue, "Afficher les Totaux de session SEQR", "Show SEQR session totals","Visualizza i Totali della sessione SEQR"), new EventHandler(editResourceToolStripMenuItem_Click),
                    !string.IsNullOrEmpty(sqr_id_revendeur) && !string.IsNullOrEmpty(sqr_user) && !string.IsNullOrEmpty(sqr_pass));
            subMenu = parentMenu.Add(Api.Iif_langue(Api.ApiLangue, "Ouvrir le site SEQR dans le navigateur", "Open the SEQR site in the browser", "Aprire il sito di SEQR nel browser"), new System.EventHandler(OpenOnGooglePlayClicked), !string.IsNullOrEmpty(sqrId));
        }

        /// <summary>
        /// Builds the SEQR session totals report. As the reseller admin, it marks a transaction
        /// period, fetches the summary and per-day HTML reports for that period, extracts fields
        /// and rows from the HTML by fixed text markers, and passes them to PayTermReport with
        /// seqr.xsl.
        /// </summary>
        void editResourceToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Api.WaitWindow(Api.Iif_langue(Globals.Langue, 4));
            ZalvoVex.com.seqr.extdev.ERSWSExternalClientServiceImplService ws;
            // The connected proxy is reused when it exists. Otherwise a new proxy keeps its
            // default endpoint, because the configured URL is only applied in Connexion.
            if (poserWS != null)
                ws = poserWS;
            else
            {
                try
                {
                    ws = new ZalvoVex.com.seqr.extdev.ERSWSExternalClientServiceImplService();
                }
                catch (Exception ex)
                {
                    Api.Stop(Api.Iif_langue(Globals.Langue, "Erreur de connexion au serveur de paiements","Connection error to the payment server","Errore di connessione con il server della banca o del gestore dei paggamenti") + " " + Environment.NewLine + "Exception : " + ex.Message + (ex.InnerException == null ? "" : Environment.NewLine + ex.InnerException.Message));
                    return; 
                }
            }

            string statsDetails;
            string statsDays;
            try
            {
                ZalvoVex.com.seqr.extdev.clientContext ctx = new ZalvoVex.com.seqr.extdev.clientContext();
                ctx.initiatorPrincipalId = new ZalvoVex.com.seqr.extdev.principalId();
                ctx.initiatorPrincipalId.type = "ISRV_ADMIN";
                ctx.initiatorPrincipalId.id = sqr_id_revendeur;
                ctx.initiatorPrincipalId.userId = sqr_user;
                ctx.password = sqr_pass;
                ctx.clientRequestTimeout = 0;

                // Marking the period returns the transactionPeriodId that both reports are
                // requested for.
                ZalvoVex.com.seqr.extdev.erswsMarkTransactionPeriodResponse markTransactionPeriodResponse = ws.markTransactionPeriod(ctx, new ZalvoVex.com.seqr.extdev.parameterMap());
                if (markTransactionPeriodResponse.resultDescription != "OK")
                {
                    Api.Stop("Erreur lors du calcul des statistiques de l'interval. Message SEQR:" + markTransactionPeriodResponse.resultDescription);
                    return;
                }

                ZalvoVex.com.seqr.extdev.parameterMap paramMap = new ZalvoVex.com.seqr.extdev.parameterMap();
                paramMap.parameter = new ZalvoVex.com.seqr.extdev.parameter[] { new ZalvoVex.com.seqr.extdev.parameter() };
                paramMap.parameter[0].key = "reportingPeriodId";
                paramMap.parameter[0].value = markTransactionPeriodResponse.transactionPeriodId;

                ZalvoVex.com.seqr.extdev.erswsExecuteReportResponse statsDetailsResponse = ws.executeReport(ctx, "SellerSessionSummary", "HTML", paramMap);
                DateTime waitingStart = DateTime.Now;
                // The summary is requested again once a second while the server says it is still
                // being generated, for about 30 seconds. Any other reply, or the time running out,
                // ends the loop.
                while (statsDetailsResponse.resultDescription == "Report is being generated, please try again later" && (DateTime.Now.Subtract(waitingStart)).TotalSeconds < 30)
                {
                    System.Threading.Thread.Sleep(1000);
                    statsDetailsResponse = ws.executeReport(ctx, "SellerSessionSummary", "HTML", paramMap);
                }
                if (statsDetailsResponse.resultDescription != "OK")
                {
                    Api.Stop("Erreur lors du calcul des statistiques de l'interval. Message SEQR:" + statsDetailsResponse.resultDescription);
                    return;
                }

                statsDetails = statsDetailsResponse.report.contentString;
                // The per-day report is requested once, without the retry loop used for the
                // summary.
                ZalvoVex.com.seqr.extdev.erswsExecuteReportResponse statsByDayResponse = ws.executeReport(ctx, "SellerSessionBreakdownPerDay", "HTML", paramMap);
                if (statsByDayResponse.resultDescription != "OK")
                {
                    Api.Stop("Erreur lors du calcul des statistiques de l'interval. Message SEQR:" + statsByDayResponse.resultDescription);
                    return;
                }
                statsDays = statsByDayResponse.report.contentString;
            }
            catch (Exception ex)
            {
                Api.Stop(ex.Message + (ex.InnerException == null ? "" : Environment.NewLine + ex.InnerException.Message));
                return;
            }

            // When Globals.Dico_devises contains the key seqr-debug, both HTML strings are
            // replaced by resources embedded in the assembly, after the service calls have already
            // run.
            if (Globals.Dico_devises.ContainsKey("seqr-debug"))
            {
                // Read from DLL
                using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ZenmeRio.Resources.stats_details.htm"))
                using (StreamReader reader = new StreamReader(stream))
                    statsDetails = reader.ReadToEnd(); 
                
                using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ZenmeRio.Resources.stats_time.htm"))
                using (StreamReader reader = new StreamReader(stream))
                    statsDays = reader.ReadToEnd();
            }
            

            // The wait window is cleared only on this path. The early returns above do not reach
            // it.
            Api.WaitClear();

            Dictionary<string, object> LinkedFields = new Dictionary<string, object>();
            // Each field is cut from the summary HTML between fixed markers. A missing marker
            // gives whatever StrExtract returns for no match.
            LinkedFields.Add("session", Api.StrExtract(statsDetails, "Start Time : <b>", "&"));
            LinkedFields.Add("marchand", Api.StrExtract(statsDetails, "var get = { merchantPrincipalType : \"", "\","));
            // Count and amount go through Api.ValSafeInt and Api.ValSafeDouble rather than a
            // direct parse.
            LinkedFields.Add("ventes", Api.ValSafeInt(Api.StrExtract(statsDetails, "var initialTransactionCount = ", ";")));
            LinkedFields.Add("montant", Api.ValSafeDouble(Api.StrExtract(statsDetails, "var initialTransactionTotalAmount = ", ";")));
            DateTime d = new DateTime(1900, 1, 1);
            String[] formats = {"dd/MM/yyyy HH:mm:ss"};
            // The start time must match dd/MM/yyyy HH:mm:ss exactly. On failure, TryParseExact
            // writes DateTime.MinValue to d, replacing its 1900 starting value.
            DateTime.TryParseExact(Api.StrExtract(statsDetails, "Start Time [GMT] : <b>", "</b></font>"), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
            LinkedFields.Add("date", d);

            // Table layout passed to the report: item id, transaction id, amount and type for each
            // row of the per-day report.
            DataTable table = new DataTable("SEQR");
            DataColumn c1 = table.Columns.Add("item_uuid", typeof(string));
            DataColumn c2 = table.Columns.Add("transaction_uuid", typeof(string));
            DataColumn c3 = table.Columns.Add("amount", typeof(float));
            DataColumn c4 = table.Columns.Add("type", typeof(string));

            Int32 i = 1;
            // The index i selects the i-th table row in the HTML, starting at 1. The loop stops at
            // the first index for which StrExtract returns an empty string.
            String line = Api.StrExtract(statsDays, "<tr bgcolor=\"", "</tr>", i);
            while (line != String.Empty)
            {
                // Four cells are taken from each row: the first centered cell, the id inside the
                // fetch(...) call, the first plain td as the amount, and the full-width centered
                // cell as the type.
                table.Rows.Add(Api.StrExtract(line, "<td align=\"center\">", "</td>"),
                    Api.StrExtract(line, "<td align=\"center\"><a onclick=\"fetch(\'", "\', \'payment_tx.html\')"),
                    Api.ValSafeDouble(Api.StrExtract(line, "<td>", "</td>")),
                    Api.StrExtract(line, "<td width=\"100%\" align=\"center\">", "<"));
                i = i + 1;
                line = Api.StrExtract(statsDays, "<tr bgcolor=\"", "</tr>", i);
            }

            // The table and linked fields are rendered with the seqr.xsl stylesheet under
            // Resources.
            Globals.eRop.PayTermReport(table, LinkedFields, "Resources\\seqr.xsl");
        }

        /// <summary>
        /// Opens in the browser the same public SEQR page for sqrId that Connexion uses for the
        /// fallback image.
        /// </summary>
        void OpenOnGooglePlayClicked(System.Object sender, System.EventArgs e)
        {
            Api.WebNavigate("http://www.seqr.com/r/" + sqrId);
        }
    }
}
