/*
 * Drives a cash-recycling machine through an FccOperator client inside the PayTerm framework. At
 * startup, PerformUpdate and PerformUpdateAnyTable supply option SQL and column definitions, and
 * the rows returned by ReqSqlForInit's query go to Init, which fills Globals._params and creates
 * the instance when GLORYSERV is configured. The constructor connects, polls status until the
 * machine is ready or gives up, and sets its clock. RequestDebit, RequestDeposit and
 * RequestCollect show modal forms that work through this instance, then turn the denominations
 * reported into tables, an amount and a tagged summary. Any communication failure clears
 * fccOperator and enabled, which turns later debits off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using PelnoVik;
using MercatorController;
using System.Data;
using System.Reflection;
using System.Threading;
using System.Text;
using Glory.Cash.WebInterface.FcclLib.SmartOffice120;
using MercatorApi;
using static MercatorApi.Api;
using ValreZo;
using MercatorAdditionalDevices;
using System.Runtime.CompilerServices;

namespace ZenmeRio
{
    /// <summary>
    /// Holds one connection per configured server address; every request it sends carries an Id and
    /// a SeqNo built by the helpers below.
    /// </summary>
    public class PayTermGlory : PayTerm
    {
        /// <summary>
        /// Set by init, and set back to null whenever a call fails or Dispose runs; it is exposed
        /// read-only through MercatorDorleTorService.
        /// </summary>
        internal FccOperator fccOperator;       

        public override string Lib => "Glory";
        public string GloryServ { get; internal set; }
        public FccOperator MercatorDorleTorService => fccOperator;
        /// <summary>
        /// Per-instance counter appended by GetSequenceNumber; it starts at 0, only grows and is
        /// not reset when the day changes.
        /// </summary>
        private int seqNumber = 0;
        /// <summary>
        /// Lets the status loop issue at most one automatic Reset; a second unusual status code
        /// disables the terminal instead.
        /// </summary>
        private bool alreadyResetInInit = false;
        /// <summary>
        /// With an empty gloryServ, init returns at once and fccOperator stays null.
        /// </summary>
        public PayTermGlory(string gloryServ)
        {
            GloryServ = gloryServ;
            init();
        }
        /// <summary>
        /// Custom Id for each call
        /// </summary>
        private string RequestId
        {
            get
            {
                // Resolution is one second, so two requests built within the same second get the
                // same twelve-digit value.
                return DateTime.Now.ToString("yyMMddHHmmss");
            }
        }
        /// <summary>
        /// Uses the current culture's default date-time text, so the format depends on the
        /// machine's regional settings.
        /// </summary>
        public string GetId()
        {
            return DateTime.Now.ToString();
        }
        /// <summary>
        /// Builds today's yyyyMMdd followed by the counter padded with zeros, e.g. counter 12 gives
        /// the date then 0012, and increments the counter afterwards so the next request gets a new
        /// value.
        /// </summary>
        public string GetSequenceNumber()
        {
            string aa = DateTime.Today.ToString("yyyyMMdd");
            aa += seqNumber.ToString("000#");

            seqNumber++;
            return aa;
        }
        #region Init and Dispose

        /// <summary>
        /// Checks run in order: no server, a missing GLORY option or a version below 1010 (shown to
        /// the user as 10.1) all end init before any connection is made.
        /// </summary>
        private void init()
        {
            if (string.IsNullOrEmpty(GloryServ)) return;

            if (!Globals.MercatorOptions.Contains("GLORY"))
            {
                Stop(string.Format(Iif_langue(ApiLangue, "Option {0} not found !", "Optie {0} niet gevonden !", "Option {0} non trouvée !"), "GLORY"));
                return;
            }
            if (Globals._mercatorVersion < 1010)
            {
                Stop("GLORY : min. vers. = 10.1 !");
                return;
            }
            // These flags are set as soon as the checks pass, before the connection is attempted,
            // and a later failure does not clear them.
            readyForLocalComputer = true;
            readyForBankDeposit = true;
            #region Fccl Service & Operator
            try
            {
                fccOperator = new FccOperator(GloryServ);
                // GLORY_TO is in seconds while both timeouts take milliseconds, e.g. the default
                // 30 becomes 30000; without the key no timeout is set here.
                if (Globals._params?.ContainsKey("GLORY_TO") ?? false)
                {
                    fccOperator.SetChangeTimeout(Api.ValSafeInt(Globals._params["GLORY_TO"]) * 1000);
                    fccOperator.SetTimeout(Api.ValSafeInt(Globals._params["GLORY_TO"]) * 1000);
                }
            }
            catch (Exception e)
            {
                // Shows the exception and any inner message, then returns before the status poll
                // and clock update.
                Stop(Iif_langue(Globals.Langue, "Connection to the GLORY server:", "Verbinding met de GLORY server:", "Connexion au serveur GLORY :") + " " + e.Message + (e.InnerException != null ? "\r\n" + e.InnerException.Message : ""));
                return;
            }
            // GetStatus is async void and is not awaited, so AdjustTime can be sent before the
            // status loop has finished.
            GetStatus();
            AdjustTime();
            #endregion
        }

        /// <summary>
        /// Sends a status request with Option 0 and hands the awaited response to
        /// GetStatusCompletedEventHandler, which may call back here to poll again.
        /// </summary>
        private async void GetStatus()
        {
            try
            {
                StatusRequest request = new();
                request.Id = GetId();
                request.SeqNo = GetSequenceNumber();
                request.Option = 0;
                StatusResponse response = await fccOperator.GetStatusAsync(request);
                GetStatusCompletedEventHandler(response);
            }
            catch
            {
                Stop(Iif_langue(ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Glory"));
                Stop(Iif_langue(ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", "Glory"));
                enabled = false;
                if (fccOperator != null) fccOperator = null;
            }
            return;
        }

        /// <summary>
        /// Decides from the status code: 1 enables the terminal, 0 and 8 retry after a one-second
        /// pause, any other code triggers one Reset followed by a new poll, and a second unusual
        /// code or any non-zero result disables everything.
        /// </summary>
        private void GetStatusCompletedEventHandler(StatusResponse response)
        {
            // A negative result shows its error text first and then also reaches the final else
            // branch, so the user sees this box and then the two Stop messages.
            if (response.result < 0)
            {
                MessageBox.Show("GetStatusCompletedEventHandler Error.\nMsg=" + response.ErrorMessage);
            }

            if (response.result == 0)
            {
                if (response.Status.Code == 1)
                {
                    enabled = true;
                    return;
                }
                else if (response.Status.Code == 0 || response.Status.Code == 8)
                {
                    // Polling repeats for as long as the code stays 0 or 8, each round waiting one
                    // second first.
                    Thread.Sleep(1000);
                    GetStatus();
                    return;
                }
                else
                {
                    if (!alreadyResetInInit)
                    {
                        //must reset 
                        ResetRequest request = new ResetRequest();
                        request.Id = "Initial Reset";
                        request.SeqNo = GetSequenceNumber();

                        // The one-second wait comes before the reset and the reset's response is
                        // not examined; the poll that follows decides the outcome.
                        Thread.Sleep(1000);

                        fccOperator.Reset(request);
                        // Set before polling again so that, if the code after the reset is still
                        // unusual, the else branch disables the terminal instead of resetting
                        // again.
                        alreadyResetInInit = true;
                        GetStatus();
                    }
                    else
                    {
                        Stop(Iif_langue(ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Glory"));
                        Stop(Iif_langue(ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", "Glory"));
                        enabled = false;
                        // With enabled false, RequestDebit returns null at once from here on.
                        fccOperator = null;
                    }
                }
            }
            else
            {
                Stop(Iif_langue(ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Glory"));
                Stop(Iif_langue(ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", "Glory"));
                enabled = false;
                fccOperator = null;
            }
        }

        #endregion Init and Dispose
        /// <summary>
        /// Calls the base dispose first, then drops the operator reference; nothing is called on
        /// the operator itself.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (fccOperator != null) fccOperator = null;
        }

        /// <summary>
        /// Sends the local clock to the machine, using RequestId for both Id and SeqNo, so this
        /// sequence number has a different format from the others; the response is not inspected
        /// and only an exception disables the terminal.
        /// </summary>
        public void AdjustTime()
        {
            try
            {
                AdjustTimeRequest request = new AdjustTimeRequest();
                request.Id = RequestId;
                request.SeqNo = request.Id;
                request.Time = new Time { hour = DateTime.Now.Hour, minute = DateTime.Now.Minute, second = DateTime.Now.Second };
                request.Date = new Date { day = DateTime.Now.Day, month = DateTime.Now.Month, year = DateTime.Now.Year };
                var response = fccOperator.AdjustTime(request);
            }
            catch
            {
                Stop(Iif_langue(ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Glory"));
                Stop(Iif_langue(ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", "Glory"));
                enabled = false;
                if (fccOperator != null) fccOperator = null;
            }
        }
        /// <summary>
        /// Asks the machine for a collect with RequireVerification 1 and cash type 5; a non-zero
        /// result only shows an error, while an exception disables the terminal.
        /// </summary>
        public async void Verify()
        {
            try
            {
                CollectRequest collectRequest = new CollectRequest();
                collectRequest.Id = GetId();
                collectRequest.SeqNo = GetSequenceNumber();
                collectRequest.Option = 0;
                collectRequest.RequireVerification = 1;

                collectRequest.Cash = new Cash();
                collectRequest.Cash.type = 5;

                CollectResponse collectResponse = await fccOperator.CollectAsync(collectRequest);
                // Only the French text includes the machine's error message.
                if (collectResponse.result != 0) Stop(Iif_langue(Globals.Langue, "Error during verification operation!", "Fout tijdens verificatie!", "Erreur durant la vérification !\r\n" + collectResponse.ErrorMessage));
            }
            catch
            {
                Stop(Iif_langue(ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Glory"));
                Stop(Iif_langue(ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", "Glory"));
                enabled = false;
                if (fccOperator != null) fccOperator = null;
                return;
            }
        }

        /// <summary>
        /// Manual reset from the tools menu; it reuses the Id text of the automatic reset, waits
        /// one second, and does not poll status afterwards.
        /// </summary>
        public void Reset()
        {
            try
            {
                var request = new ResetRequest { Id = "Initial Reset", SeqNo = GetSequenceNumber() };

                Thread.Sleep(1000);
                fccOperator.Reset(request);
            }
            catch
            {
                Stop(Iif_langue(ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Glory"));
                Stop(Iif_langue(ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", "Glory"));
                enabled = false;
                if (fccOperator != null) fccOperator = null;
                return;
            }
        }
        /// <summary>
        /// Shows the deposit form modally and converts what the machine reports into an amount and
        /// denomination list; returns null on cancel or when the form closes without a
        /// replenishment response.
        /// </summary>
        public RetPayTermCashDepositRemitting RequestDeposit(Form form)
        {
            using (GloryFormDeposit f = new GloryFormDeposit(this, ""))
            {
                f.ShowDialog(form);
                if (f.DialogResult == DialogResult.Cancel)
                {
                    Stop(Iif_langue(Globals.Langue, "Impossible to send the payment!", "Onmogelijk de betaling te sturen!", "Impossible d'envoyer le paiement !"), form);
                    return null;
                }
                if (f.EndReplenishmentFromEntranceResponse != null)
                {
                    // Only the first Cash entry is read; its denominations become lib/count rows
                    // that DecodeGloryCoupure sums.
                    DataTable dtDeposit = decodeDenomination(f.EndReplenishmentFromEntranceResponse.Cash[0].Denomination);

                    return DecodeGloryCoupure(dtDeposit);
                }
            }
            return null;
        }
        /// <summary>
        /// The dialog result is not checked; the outcome depends only on whether the form filled
        /// cashUnitsList.
        /// </summary>
        public RetPayTermCashDepositRemitting RequestCollect(Form form)
        {
            using (GloryFormCollect f = new GloryFormCollect(this, ""))
            {
                var res = f.ShowDialog(form);
                if (f.cashUnitsList != null)
                {
                    // Same layout as decodeDenomination, with total as the computed column
                    // lib*count.
                    DataTable dtCollect = new DataTable();
                    dtCollect.Columns.Add("lib", typeof(double));
                    dtCollect.Columns.Add("count", typeof(int));
                    dtCollect.Columns.Add("total", typeof(double), "lib*count");

                    foreach (CashUnits c in f.cashUnitsList)
                    {
                        foreach (Glory.Cash.WebInterface.FcclLib.SmartOffice120.CashUnit d in c.CashUnit)
                        {
                            // Only these unit numbers are counted; every other cash unit is
                            // skipped.
                            if ((d.unitno == 4056 || d.unitno == 4057 || d.unitno == 4058 || d.unitno == 4059 || d.unitno == 4060 || d.unitno == 4084 || d.unitno == 4165) == false) continue;

                            DenominationList ds = d.Denomination;
                            foreach (Denomination h in ds)
                            {
                                if (h != null && h.Piece > 0)
                                {
                                    DataRow row = dtCollect.NewRow();
                                    // fv is divided by 100 and rounded to two decimals, e.g. an fv
                                    // of 250 gives a lib of 2.5; null entries and pieces at or
                                    // below zero are left out.
                                    row["lib"] = Math.Round(System.Convert.ToDouble(h.fv) / 100, 2);
                                    row["count"] = h.Piece;
                                    dtCollect.Rows.Add(row);
                                }
                            }
                        }
                    }
                    return DecodeGloryCoupure(dtCollect);
                }
            }

            return null;
        }

        /// <summary>
        /// Sends Option 1 and blocks on the task's Result; a failed task throws there and lands in
        /// the catch, which disables the terminal, while a non-zero result only shows an error.
        /// </summary>
        public void UnlockUnit()
        {
            try
            {
                UnLockUnitRequest request = new UnLockUnitRequest();
                request.Id = GetId();
                request.SeqNo = GetSequenceNumber();
                request.Option = 1;
                var c = fccOperator.UnLockUnitAsync(request);
                if (c.Result.result != 0) Stop(Iif_langue(Globals.Langue, "Error during unlock unit operation!", "Fout tijdens ontsluiten apparaat!", "Erreur durant le déverrouillage de l'unité !\r\n" + c.Result.ErrorMessage));
            }
            catch
            {
                Stop(Iif_langue(ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Glory"));
                Stop(Iif_langue(ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", "Glory"));
                enabled = false;
                if (fccOperator != null) fccOperator = null;
                return;
            }
        }
        /// <summary>
        /// Mirror of UnlockUnit with a LockUnitRequest: same Option value, blocking wait and error
        /// handling.
        /// </summary>
        public void LockUnit()
        {
            try
            {
                LockUnitRequest request = new LockUnitRequest();
                request.Id = GetId();
                request.SeqNo = GetSequenceNumber();
                request.Option = 1;
                var c = fccOperator.LockUnitAsync(request);
                if (c.Result.result != 0) Stop(Iif_langue(Globals.Langue, "Error during lock unit operation!", "Fout tijdens slot apparaat!", "Erreur durant le verouillage de l'unité !\r\n" + c.Result.ErrorMessage));
            }
            catch
            {
                Stop(Iif_langue(ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Glory"));
                Stop(Iif_langue(ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", "Glory"));
                enabled = false;
                if (fccOperator != null) fccOperator = null;
                return;
            }
        }
        /// <summary>
        /// Each row with a non-zero count adds one line element holding value and count, and the
        /// amount sums lib*count, e.g. rows 5×3 and 0.5×4 give two lines and an amount of 17.
        /// </summary>
        internal RetPayTermCashDepositRemitting DecodeGloryCoupure(DataTable dt)
        {
            var coupure = new System.Text.StringBuilder();
            double amount = 0;
            foreach (DataRow dr in dt.Rows)
            {
                // CompareTo(0, 0) comes from the project's extensions; rows it reports as equal to
                // zero are skipped.
                if (Convert.ToDouble(dr["count"]).CompareTo(0, 0) != 0)
                {
                    coupure.AppendFormat("<line><c>{0}</c><v>{1}</v></line>", dr["lib"], dr["count"]);
                    amount += (Convert.ToDouble(dr["lib"]) * Convert.ToDouble(dr["count"]));
                }
            }
            RetPayTermCashDepositRemitting res = new RetPayTermCashDepositRemitting();
            res.Amount = amount;
            res.Coupure = coupure.ToString();

            return res;
        }
        /// <summary>
        /// No action is taken on login or logoff for this terminal.
        /// </summary>
        public override void AfterLogin()
        {
        }
        public override void AfterLogoff()
        {
        }
        /// <summary>
        /// Reads the Result stored for payment i_paiem from PIEDS_V when a CLI table exists,
        /// otherwise from PIEDS_A; when it equals "10", the new amount is AmountTotal from PIEDS_V
        /// divided by 100, e.g. 2350 gives 23.5.
        /// </summary>
        public override bool ChangeAmountAfterDebit(DataSet billingEngineDataSet, int i_paiem, out double new_amount)
        {
            string result = xFunctions.xGlory(billingEngineDataSet.Tables["PIEDS_" + (billingEngineDataSet.Tables.Contains("CLI") ? "V" : "A")].Rows[0], "Result", i_paiem);
            if (result == "10")
            {
                new_amount = System.Convert.ToDouble(xFunctions.xGlory(billingEngineDataSet.Tables["PIEDS_V"].Rows[0], "AmountTotal", i_paiem)) / 100;
                return true;
            }
            new_amount = 0;
            return false;
        }
        /// <summary>
        /// Returns null; no cash history rows are produced here.
        /// </summary>
        public override List<PayTermHisCaiss> ChangeCmdSqlHiscaiss(DataSet billingEngineDataSet, bool doPieds2, BindingList<DataRow> pieds2)
        {
            return null;
        }
        /// <summary>
        /// The payment type is never changed after a debit by this terminal.
        /// </summary>
        public override bool ChangeTypePaiemAfterDebit(DataSet billingEngineDataSet, int i_paiem, out short new_type)
        {
            new_type = 0;
            return false;
        }
        /// <summary>
        /// Returns null when the payment type is not found or its label lacks GLORY; otherwise it
        /// returns a result whose Error or Enabled flag says whether the debit can go ahead.
        /// </summary>
        public override RetIsPaymentReadyForPayTerm GetRetIsPaymentReady(int i_paiem, double amount, object type_paiem, string id_dev_pieds, object dev, DataSet billingEngineDataSet, bool multipleCurrency, ApiLangues langue)
        {
            RetIsPaymentReadyForPayTerm res = new RetIsPaymentReadyForPayTerm();

            DataRow[] rs;
            if (billingEngineDataSet != null)
                rs = billingEngineDataSet.Tables["PAIEM"].Select("type=" + type_paiem.ToString());
            else
            {
                // Without a dataset, the label is read from the paiem table in the requested
                // language's column, with the type forced to an integer before it goes into the
                // SQL; a failed query sets Error.
                DataSet ds_rs = Api.Zselect(MercatorController.Globals.RepData, string.Format("select type,libelle_{0} as libelle from paiem where type = " + Api.ValSafeInt(type_paiem.ToString()).ToString(), langue.ToString()));
                if (ds_rs == null) { res.Error = true; return res; }
                rs = ds_rs.Tables[0].Select();
            }


            if (rs.Length == 0) return null;

            var libelle = rs[0]["libelle"].ToString().ToUpper();
            if (!libelle.Contains("GLORY")) return null;
            // A zero amount, after rounding to two decimals, returns the result with Amount and
            // Enabled left unset.
            if (Math.Round(amount, 2) == 0) return res;

            res.Amount = amount;

            // With multiple currencies the payment's own currency is checked, otherwise the
            // document's currency; either must equal the ID_DEV_BAS parameter.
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
        /// <summary>
        /// Returns null when disabled, when the amount is out of range or when the user cancels
        /// without a successful change response; otherwise it returns the machine's response
        /// serialized by buildResult.
        /// </summary>
        public override string RequestDebit(double montant, int appl_id, string mode_lib, string acode, RequestDebitStopDelegate requestDebitStopDelegate, IBillingEngine billingEngine, int i_paiem)
        {
            lastMode = "";
            if (!enabled) return null;

            var n_dec_q = Globals.N_DEC_Q;
            System.Windows.Forms.Form form = null;
            if (billingEngine != null)
            {
                // BillingForm is read by reflection so that the form can own the dialog and
                // messages; with no engine, form stays null.
                var bfi = billingEngine.GetType().GetProperty("BillingForm");
                form = (System.Windows.Forms.Form)bfi.GetValue(billingEngine, null);
            }

            // 21474836.47 is Int32.MaxValue in hundredths; larger absolute amounts are refused
            // before any dialog opens.
            if (Math.Abs(montant).CompareTo(21474836.47, 2) > 0)
            {
                Stop(Iif_langue(ApiLangue, "Amount is not allowed !", "Bedrag niet geldig !", "Montant non autorisé !"), form);
                return null;
            }

            ChangeResponse response;
            bool errorChange = false;
            using (GloryForm f = new GloryForm(CommandsEnum.Transaction, this, billingEngine?.Id, montant, form))
            {
                f.InSelfScan = InSelfScan;
                f.ShowDialog(form);
                // Cancel alone does not abort: a cancel with an OK change response counts as a
                // completed payment, and a cancel the form flags as errorChange goes on to the
                // manual change warning.
                if (f.DialogResult == DialogResult.Cancel && (f.ChangeResponse?.result ?? -1) != (int)Glory.Cash.WebInterface.FcclLib.SmartOffice120.ResultCode.OK)
                {
                    if (f.errorChange) errorChange = true;
                    else
                    {
                        Stop(Iif_langue(Globals.Langue, "Impossible to send the payment!", "Onmogelijk de betaling te sturen!", "Impossible d'envoyer le paiement !"), form);
                        return null;
                    }
                }
                response = f.ChangeResponse;
            }
            DataSet dsDetail = new DataSet("Detailcash");
            // Cash[0] holds what was inserted and Cash[1] what was given back; they are stored as
            // tables Entree and Rendu.
            var dtEntre = decodeDenomination(response.Cash[0].Denomination);
            dtEntre.TableName = "Entree";
            dsDetail.Tables.Add(dtEntre);

            var dtRenou = decodeDenomination(response.Cash[1].Denomination);
            dtRenou.TableName = "Rendu";
            dsDetail.Tables.Add(dtRenou);

            // The change to hand back is net cash kept minus the price, e.g. 50 inserted, 20
            // returned and a price of 25 leave 5 to give by hand.
            if (errorChange)
            {
                var amount = amountTotal(dsDetail);
                Stop(string.Format(Iif_langue(ApiLangue, "CAUTION: Glory cannot make change on this amount. So, you must manually give back an amount of {0} EUR", "OPGELET: Glory mag geen wisselgeld op dit bedrag teruggeven. Dus moet u manueel een bedrag van {0} EUR teruggeven.", "ATTENTION : Glory ne peut rendre la monnaie sur le montant reçu. Vous devez donc rendre manuellement un montant de {0} EUR."), Api.Transform(amount - montant, "### ### ##0.00")), form);
            }
            else
            {
                string msgStop = Api.Iif_langue(ApiLangue, "SEQR transaction : OK !", "SEQR verrichting : OK !", "Transaction SEQR : OK !").Replace("SEQR", "Glory") + "\r\n" + Api.Transform(montant, "### ### ##0.00") + " EUR";
                // The delegate receives the GLORY_STOP key along with the message; without a
                // delegate a plain Stop is shown.
                if (requestDebitStopDelegate != null) requestDebitStopDelegate(msgStop, form, "GLORY_STOP");
                else Stop(msgStop, form);
            }
            return buildResult(response, dsDetail);
        }

        private double amountTotal(DataSet dsDetail)
        {
            double amount = 0;
            if (dsDetail.Tables["Entree"].Rows.Count > 0) amount += System.Convert.ToDouble(dsDetail.Tables["Entree"].Compute("Sum(total)", ""));
            if (dsDetail.Tables["Rendu"].Rows.Count > 0) amount -= Convert.ToDouble(dsDetail.Tables["Rendu"].Compute("Sum(total)", ""));

            return amount;

        }
        /// <summary>
        /// Builds the tag string stored for the payment; AmountTotal is net cash in hundredths,
        /// e.g. 30 becomes 3000, which ChangeAmountAfterDebit divides back by 100, and Detail
        /// embeds both denomination tables as XML.
        /// </summary>
        private string buildResult(ChangeResponse result, DataSet dsDetail)
        {
            string str =
                       $"<Id>{result.Id}</Id>" +
                       $"<SeqNo>{result.SeqNo}</SeqNo>" +
                       $"<User>{result.User}</User>" +
                       $"<Amount>{result.Amount}</Amount>" +
                       $"<AmountTotal>{Math.Round(amountTotal(dsDetail) * 100).ToString()}</AmountTotal>" +
                       $"<Result>{result.result}</Result>" +
                       $"<Detail>{Api.DataSetToXmlString(dsDetail)}</Detail>";

            return str;
        }

        /// <summary>
        /// Used for debits and deposits: one row per denomination with a positive piece count, lib
        /// being fv divided by 100; a null list gives an empty table with the same columns.
        /// </summary>
        internal DataTable decodeDenomination(DenominationList denominations)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("lib", typeof(double));
            dt.Columns.Add("count", typeof(int));
            dt.Columns.Add("total", typeof(double), "lib*count");

            if (denominations != null)
            {
                foreach (Denomination b in denominations)
                {
                    if (b != null && System.Convert.ToInt32(b.Piece) > 0)
                    {
                        DataRow row = dt.NewRow();
                        row["lib"] = Math.Round(System.Convert.ToDouble(b.fv) / 100, 2);
                        row["count"] = System.Convert.ToInt32(b.Piece);
                        dt.Rows.Add(row);
                    }
                }
            }
            return dt;
        }


        /// <summary>
        /// Lists columns to add as table, column and SQL type; PIEDS_A gets the column only in the
        /// MFACT and MFD applications.
        /// </summary>
        public static List<String[]> PerformUpdateAnyTable()
        {
            var res = new List<String[]>();
            if (Globals.MercatorOptions.Contains("GLORY"))
            {
                res.Add(new string[] { "PIEDS_V", "GLORY", "varchar(MAX) NOT NULL default ''" });
                if (Globals._mercatorAppl == "MFACT" || Globals._mercatorAppl == "MFD")
                    res.Add(new string[] { "PIEDS_A", "GLORY", "varchar(MAX) NOT NULL default ''" });
            }
            return res;
        }
        /// <summary>
        /// POS-level settings with their defaults; GLORYSERV must exist for Init to create the
        /// terminal, and GLORYVERS is offered only from version 11.0, which gloryCi10X reads.
        /// </summary>
        public static Dictionary<string, string> AddParamPos()
        {
            Dictionary<string, string> listParam = new Dictionary<string, string>();

            if (Globals.MercatorOptions.Contains("GLORY"))
            {
                listParam.Add("GLORYSERV", "");
                listParam.Add("GLORYPOWI", "55561");
                listParam.Add("GLORYIPWI", "");
                if (Globals._mercatorVersion2 >= new Version("11.0"))
                    listParam.Add("GLORYVERS", "");
            }
            return listParam;
        }

        /// <summary>
        /// Names the option group that ReqSqlForInit and PerformUpdate use; empty when the option
        /// is off.
        /// </summary>
        public static String NomParams() => Globals.MercatorOptions.Contains("GLORY") ? "PARAMGLORY" : "";
        /// <summary>
        /// Returns SQL that inserts each option under stem PARAMGLORY only when missing, so
        /// rerunning keeps values already set; the defaults also go into Globals._params at once,
        /// so GLORY_TO is available before the options are read back.
        /// </summary>
        public static String PerformUpdate()
        {
            StringBuilder str = new StringBuilder();
            if (Globals.MercatorOptions.Contains("GLORY"))
            {
                Dictionary<string, String[]> dicParams = new Dictionary<string, String[]>
                {
                    { "GLORY_STOP", new String[] { "Stop", "Confirmation paiement", "Betalingsbevestiging", "Payment confirmation", "Zahlungsbestätigung" } },
                    { "GLORY_TO", new String[] { "30", "Time-out (sec.)", "Time-out (sec.)", "Time-out (sec.)","Time-out (Sek.)"  } }
                };

                foreach (var d in dicParams)
                {
                    str.AppendFormat($"if not exists(select * from OPTIONS (NOLOCK) where (type='{d.Key}') and (stem='PARAMGLORY')) \r\n");
                    str.AppendFormat($"    insert into OPTIONS (type,valeur,stem,libelle_f,libelle_n,libelle_e,libelle_d) values ('{d.Key}','{d.Value[0]}','PARAMGLORY','{d.Value[1]}','{d.Value[2]}','{d.Value[3]}','{d.Value[4]}') \r\n");
                    if (!Globals._params.ContainsKey(d.Key)) Globals._params.Add(d.Key, d.Value[0]);
                }
            }
            return str.ToString();
        }

        /// <summary>
        /// Its result is the table passed to Init; the dummy select keeps the query valid when the
        /// option is off.
        /// </summary>
        public static string ReqSqlForInit()
        {
            StringBuilder str = new StringBuilder();
            if (Globals.MercatorOptions.Contains("GLORY"))
                str.AppendLine("select type,valeur from OPTIONS (NOLOCK) where stem='PARAMGLORY'");
            else
                str.AppendLine("select 'no_glory' as no_glory");
            return str.ToString();
        }

        /// <summary>
        /// Copies each row's first column as key and second as value into Globals._params,
        /// overwriting earlier values, then builds the terminal only when GLORYSERV exists in
        /// _paramPos; otherwise it returns null.
        /// </summary>
        public static PayTerm Init(DataTable dt)
        {
            if (Globals.MercatorOptions.Contains("GLORY"))
            {
                if (dt.Rows.Count == 0) dt = null;

                if (dt != null)
                {

                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!Globals._params.ContainsKey(dr[0].ToString()))
                            Globals._params.Add(dr[0].ToString(), "");
                        Globals._params[dr[0].ToString()] = dr[1].ToString();
                    }
                }
                if (Globals._paramPos.ContainsKey("GLORYSERV"))
                {
                    return new PayTermGlory(Globals._paramPos["GLORYSERV"]);
                }
            }
            return null;
        }

        /// <summary>
        /// True only from version 11.0 and only when GLORYVERS is exactly CI-10X.
        /// </summary>
        internal static bool gloryCi10X => Globals._mercatorVersion2 >= new Version("11.0") && Globals._paramPos.ContainsKey("GLORYVERS") && Globals._paramPos["GLORYVERS"] == "CI-10X";

        /// <summary>
        /// Adds five menu entries whose handlers each forward to the matching manual operation.
        /// </summary>
        public override void ToolsMenu(IMenuElement parentMenu)
        {
            parentMenu.Add(Iif_langue(ApiLangue, "Reset", "Reset", "Réinitialiser"), GloryReset_Click, true);
            parentMenu.Add(Iif_langue(ApiLangue, "Date/Time Update", "Datum/Tijd Update", "Mise à Jour Date/Heure"), GloryResetTime_Click, true);
            parentMenu.Add(Iif_langue(ApiLangue, "Unlock unit", "Ontsluiten apparaat", "Déverrouiller l'unité"), GloryUnlockUnit_Click, true);
            parentMenu.Add(Iif_langue(ApiLangue, "Lock unit", "Slot apparaat", "Verrouiller l'unité"), GloryLockUnit_Click, true);
            parentMenu.Add(Iif_langue(ApiLangue, "Verify", "Verifiëren", "Vérifier"), GloryVerify_Click, true);
        }

        private void GloryReset_Click(object sender, EventArgs e)
        {
            Reset();
        }
        private void GloryResetTime_Click(object sender, EventArgs e)
        {
            AdjustTime();
        }
        private void GloryUnlockUnit_Click(object sender, EventArgs e)
        {
            UnlockUnit();
        }
        private void GloryLockUnit_Click(object sender, EventArgs e)
        {
            LockUnit();
        }
        private void GloryVerify_Click(object sender, EventArgs e)
        {
            Verify();
        }

        /// <summary>
        /// Passed to GloryForm by RequestDebit to select the transaction flow.
        /// </summary>
        internal enum CommandsEnum
        {
            Transaction = 0,
        }
    }

    /// <summary>
    /// Holds one face value text and its piece count.
    /// </summary>
    public class CollectClass
    {
        public string Fv;
        public int Piece;
    }

}
