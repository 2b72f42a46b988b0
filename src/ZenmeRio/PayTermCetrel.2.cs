/*
 * Connects the point-of-sale billing engine to a payment terminal through a pelrorix.Driver, as a
 * PayTerm implementation. The constructor checks a daily signature, registers the instance in
 * Globals.payTerm and runs Init. Init validates the environment, then opens and closes the driver
 * as a probe, and sets enabled only if every step succeeds. Login and logoff open and close the
 * driver's shift and set its Cashier. RequestDebit runs a Transaction dialog, builds the receipt
 * and stores the card application in lastMode, which ChangeTypePaiemAfterDebit later maps to a
 * payment type. The tools menu runs a balance report, toggles the shift and sets the terminal
 * language.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using MercatorApi;
using MercatorController;
using System.Globalization;

namespace ZenmeRio
{
    /// <summary>
    /// PayTerm for this terminal. The driver field is null whenever the terminal is unusable, and
    /// every member other than the constructor, Dispose and Init returns early when enabled is
    /// false.
    /// </summary>
    public class PayTermCetrel : PayTerm
    {
        /// <summary>
        /// The sha1 argument must equal Api.Xsha1 of termId, ecrId and today's date as yyyyMMdd,
        /// joined with "~". The invariant culture keeps the date digits the same on any locale, and
        /// because the date is part of the input, the expected value changes every day. A mismatch
        /// throws before any state is touched.
        /// </summary>
        public PayTermCetrel(string termId, string ecrId, string sha1)
        {
            if (sha1 != Api.Xsha1(termId + "~" + ecrId + "~" + DateTime.Today.ToString("yyyyMMdd", DateTimeFormatInfo.InvariantInfo)))
            {
                throw new ApplicationException("Api.Xsha1 invalide");
            }

            // The instance is registered before Init runs, so it stays registered, with enabled
            // false, even when Init rejects the environment.
            Globals.payTerm = this;

            idDevice = termId;
            id_devise = ecrId;

            Init();
        }

        /// <summary>
        /// Created in Init and released (Disconnect, Dispose, set to null) on every failure path
        /// and in Dispose.
        /// </summary>
        internal pelrorix.Driver driver = null;
        /// <summary>
        /// idDevice holds the terminal id and id_devise the ECR id, both taken from the
        /// constructor.
        /// </summary>
        string idDevice, id_devise;

        public override string Lib
        {
            get
            {
                return "Cetrel";
            }
        }

        /// <summary>
        /// The shift counts as open when the driver exists and reports an ActivationState greater
        /// than zero. A null driver reads as closed, so callers can test this before touching the
        /// driver.
        /// </summary>
        public bool IsShiftOpen
        {
            get
            {
                if (driver == null)
                {
                    return false;
                }
                else
                {
                    return driver.ActivationState > 0;
                }
            }
        }
       
        /// <summary>
        /// Validates the host environment, configures the driver and probes it with Open then
        /// Close. enabled becomes true only at the very end, so each early return leaves the
        /// integration disabled.
        /// </summary>
        void Init()
        {
            // With no terminal id, Init returns quietly: no message is shown and the driver stays
            // null.
            if (string.IsNullOrEmpty(idDevice))
            {
                return;
            }

            if (!Globals.appDirectory.Contains("Dynamic"))
            {
                Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "The code must be executed from the Mercator app.", "Le code doit être exécuté depuis l'application Mercator.", "Der Code muss von der Mercator App aus ausgeführt werden."), "Dynamic"));
                return;
            }

            if (Globals.mercatorAPIversion < 860)
            {
                Api.Stop("This function requires Api.LibVersion 8.6.0 at least");
                return;
            }

            // The linked-business check runs only when a session exists; without one it is
            // skipped.
            if (Globals.session != null)
            {
                if (!Globals.session.PiedvContains("Dynamic"))
                {
                    Api.Stop("The code must be executed from a Dynamic linked business");
                    return;
                }
            }

            // The path is normalised to start and end with "/", so that the test below matches a
            // whole path segment. For example, id 12 matches "/12/" but not "/123/".
            string path = Api.StrExtract(Globals.appDirectory + "/start.bat", "Dynamic", "/start.bat");

            if (!path.StartsWith("/"))
            {
                path = "/" + path;
            }
            if (!path.EndsWith("/"))
            {
                path = path + "/";
            }
            if (!path.Contains("/" + idDevice + "/"))
            {
                Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "The device #{0} is not active on the business", "Le dispositif n°{0} n'est pas actif sur l'application", "Das Gerät Nr. {0} ist auf dem Unternehmen nicht aktiv"), idDevice));
                return;
            }

            driver = new pelrorix.Driver();

            driver.Language = Api.Iif_langue(MercatorApi.Api.ApiLangue, "ENG", "FRA", "FRA", "GER");
            driver.Currency = "EUR";
            driver.EcrName = "MERCATOR";
            driver.EcrManufacturer = "ALSAVAN";
            // The numeric API version is divided by 100 before formatting with "0.00", so 860
            // becomes 8.6 and is then formatted with two decimals.
            driver.EcrVersion = MercatorApi.Api.Transform(Globals.mercatorAPIversion/(decimal)100, "0.00");

            driver.TerminalId = idDevice;
            driver.DeviceId = idDevice;

            driver.Async = 0;

            // ECRId is assigned only when an ECR id was given; otherwise the driver keeps its own
            // value.
            if (!string.IsNullOrEmpty(id_devise))
            {
                driver.ECRId = id_devise;
            }

            // A non-zero return code means failure. Open failed here, so only Disconnect is needed
            // before the driver is released.
            Int32 r = driver.Open();

            if (r != 0)
            {
                Api.Stop(Api.Iif_langue(MercatorApi.Api.ApiLangue, "ERROR CODE #", "ERREUR CODE n°", "FEHLERCODE Nr.").Replace(Transaction.DIRSEP, "Cetrel") + string.Format("\x0D\x0AOpen CODE:{0}\x0D\x0A", r) + driver.ExceptionMessage);
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "If the problem persists, check that the IP addresses are consistent.", "Si le problème persiste, vérifiez que les adresses IP sont cohérentes.", "Wenn das Problem weiterhin besteht, überprüfen Sie bitte, ob die IP-Adressen übereinstimmen.").Replace(Transaction.DIRSEP, "Cetrel"));
                Int32 r2 = driver.Disconnect();
                driver.Dispose();
                driver = null;

                return;
            }

            // After a successful Open, the driver must report the same TerminalId that was
            // requested. On a mismatch the driver is closed first, because Open had succeeded,
            // then disconnected and released.
            if (driver.TerminalId != idDevice)
            {
                Api.Stop(Api.Iif_langue(MercatorApi.Api.ApiLangue, "ERROR CODE #", "ERREUR CODE n°", "FEHLERCODE Nr.").Replace(Transaction.DIRSEP, "Cetrel") + string.Format("\x0D\x0AThe code must be executed from a Dynamic linked business with the device Nr. {0}", idDevice));
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "If the problem persists, check that the IP addresses are consistent.", "Si le problème persiste, vérifiez que les adresses IP sont cohérentes.", "Wenn das Problem weiterhin besteht, überprüfen Sie bitte, ob die IP-Adressen übereinstimmen.").Replace(Transaction.DIRSEP, "Cetrel"));
                Int32 r2 = driver.Close();
                Int32 r3 = driver.Disconnect();
                driver.Dispose();
                driver = null;
                return;
            }

            // The probe ends with the shift closed. AfterLogin reopens it for the logged-in user.
            r = driver.Close();

            if (r != 0)
            {
                Api.Stop(Api.Iif_langue(MercatorApi.Api.ApiLangue, "ERROR CODE #", "ERREUR CODE n°", "FEHLERCODE Nr.").Replace(Transaction.DIRSEP, "Cetrel") + string.Format("\x0D\x0AClose CODE:{0}\x0D\x0A", r) + driver.ExceptionMessage);
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "If the problem persists, check that the IP addresses are consistent.", "Si le problème persiste, vérifiez que les adresses IP sont cohérentes.", "Wenn das Problem weiterhin besteht, überprüfen Sie bitte, ob die IP-Adressen übereinstimmen.").Replace(Transaction.DIRSEP, "Cetrel"));
                Int32 r2 = driver.Disconnect();
                driver.Dispose();
                driver = null;
                return;
            }

            enabled = true;
        }

        /// <summary>
        /// Base cleanup runs first. Globals.payTerm is cleared only if it still points to this
        /// instance, so a newer registration is not undone. A failing Close is reported, but
        /// Disconnect and Dispose still run, so the driver is always released.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (Globals.payTerm == this)
                Globals.payTerm = null;

            if (driver != null)
            {
                if (IsShiftOpen)
                {
                    Int32 r = driver.Close();

                    if (r != 0)
                    {
                        Api.Stop(Api.Iif_langue(MercatorApi.Api.ApiLangue, "ERROR CODE #", "ERREUR CODE n°", "FEHLERCODE Nr.").Replace(Transaction.DIRSEP, "Cetrel") + string.Format("\x0D\x0AClose CODE:{0}\x0D\x0A", r) + driver.ExceptionMessage);
                    }
                }

                Int32 r1 = driver.Disconnect();

                driver.Dispose();
                driver = null;
            }
        }

        /// <summary>
        /// Opens the shift if needed and sets the driver's Cashier to the session user's C_USER
        /// value. If Open fails, the driver is released and enabled is set to false, which disables
        /// the integration until a new instance is created.
        /// </summary>
        public override void AfterLogin()
        {
            if (!enabled)
            {
                return;
            }

            if (IsShiftOpen)
            {
                driver.Cashier = Convert.ToInt32(Globals.session.CurrentUser["C_USER"]);
            }
            else
            {
                Int32 r = driver.Open();

                if (r != 0)
                {
                    Api.Stop(Api.Iif_langue(MercatorApi.Api.ApiLangue, "ERROR CODE #", "ERREUR CODE n°", "FEHLERCODE Nr.").Replace(Transaction.DIRSEP, "Cetrel") + string.Format("\x0D\x0AOpen CODE:{0}\x0D\x0A", r) + driver.ExceptionMessage);
                    Api.Stop(Api.Iif_langue(Api.ApiLangue, "If the problem persists, check that the IP addresses are consistent.", "Si le problème persiste, vérifiez que les adresses IP sont cohérentes.", "Wenn das Problem weiterhin besteht, überprüfen Sie bitte, ob die IP-Adressen übereinstimmen.").Replace(Transaction.DIRSEP, "Cetrel"));
                    Int32 r1 = driver.Disconnect();
                    driver.Dispose();
                    driver = null;
                    enabled = false;
                }
                else
                {
                    driver.Cashier = Convert.ToInt32(Globals.session.CurrentUser["C_USER"]);
                }
            }
        }

        /// <summary>
        /// Mirror of AfterLogin. The shift is closed if open and Cashier is reset to 0. A failing
        /// Close releases the driver and disables the integration.
        /// </summary>
        public override void AfterLogoff()
        {
            if (!enabled)
            {
                return;
            }

            if (!IsShiftOpen)
            {
                driver.Cashier = 0;
            }
            else
            {
                Int32 r = driver.Close();

                if (r != 0)
                {
                    Api.Stop(Api.Iif_langue(MercatorApi.Api.ApiLangue, "ERROR CODE #", "ERREUR CODE n°", "FEHLERCODE Nr.").Replace(Transaction.DIRSEP, "Cetrel") + string.Format("\x0D\x0AClose CODE:{0}\x0D\x0A", r) + driver.ExceptionMessage);
                    Api.Stop(Api.Iif_langue(Api.ApiLangue, "If the problem persists, check that the IP addresses are consistent.", "Si le problème persiste, vérifiez que les adresses IP sont cohérentes.", "Wenn das Problem weiterhin besteht, überprüfen Sie bitte, ob die IP-Adressen übereinstimmen.").Replace(Transaction.DIRSEP, "Cetrel"));
                    Int32 r1 = driver.Disconnect();
                    driver.Dispose();
                    driver = null;
                    enabled = false;
                }
                else
                {
                    driver.Cashier = 0;
                }
            }
        }

        /// <summary>
        /// Maps the card application from the last successful debit (lastMode) to a payment code.
        /// lastMode is matched as a prefix of a paymode lib: "lib like 'X*'", with single quotes
        /// doubled for the filter syntax. The matching row's C_TYPE_PAIEM then selects the
        /// mod_paiem row whose co_paiem becomes new_type. Example: lastMode VISA matches lib "VISA
        /// DEBIT". Any miss, including an empty lastMode, yields false and new_type 0.
        /// </summary>
        public override bool ChangeTypePaiemAfterDebit(DataSet billingEngineDataSet, int i_paiem, out short new_type)
        {
            if (!string.IsNullOrEmpty(lastMode))
            {
                if (billingEngineDataSet.Tables.Contains("paymode"))
                {
                    DataRow[] paymodeRows = billingEngineDataSet.Tables["paymode"].Select(string.Format("lib like '{0}*'", lastMode.Replace("'", "''")));

                    if (paymodeRows.Length > 0)
                    {
                        DataRow[] paiemRows = billingEngineDataSet.Tables["mod_paiem"].Select(string.Format("C_TYPE_PAIEM={0}", paymodeRows[0]["C_TYPE_PAIEM"]));

                        if (paiemRows.Length > 0)
                        {
                            new_type = Convert.ToInt16(paiemRows[0]["co_paiem"]);
                            return true;
                        }
                    }
                }
            }

            new_type = 0;
            return false;
        }

        /// <summary>
        /// Decides whether a payment line can go to the terminal. It returns null when the payment
        /// type has no mod_paiem row or that row has an empty CO_DEVISE. It returns ret with
        /// Enabled unset for a zero amount, and ret with Error set for a currency mismatch or a
        /// refund without a ticket number. Enabled is set only when every check passes.
        /// </summary>
        public override RetIsPaymentReadyForPayTerm GetRetIsPaymentReady(int i_paiem, double amount, object type_paiem, string id_dev_pieds, object dev, DataSet billingEngineDataSet, bool multipleCurrency, ApiLangues langue)
        {
            RetIsPaymentReadyForPayTerm ret = new RetIsPaymentReadyForPayTerm();

            DataRow[] paiemRows = billingEngineDataSet.Tables["mod_paiem"].Select("C_TYPE_PAIEM=" + type_paiem.ToString());

            if (paiemRows.Length == 0)
            {
                return null;
            }

            if (paiemRows[0]["CO_DEVISE"].ToString() == "")
            {
                return null;
            }

            // The amount is rounded to two decimals first, so 0.004 counts as zero.
            if (Math.Round(amount, 2) == 0)
            {
                return ret;
            }

            ret.Amount = amount;

            // With multiple currencies the line's own currency (dev) is compared, otherwise the
            // document's currency (id_dev_pieds). Either must equal DV_MONAIE_COM_REF from
            // Globals.__root__.
            if (multipleCurrency)
            {
                if (dev == null || dev.ToString() != Globals.__root__["DV_MONAIE_COM_REF"])
                {
                    Api.Stop(string.Format(Api.Iif_langue(langue, "This payment method cannot be used with a device other than the main one [{0}]", "Ce mode de paiement ne peut être utilisé avec un autre dispositif que le principal [{0}]", "Diese Zahlungsmethode kann nicht mit einem anderen Gerät als dem Hauptgerät [{0}] verwendet werden"), Globals.__root__["DV_MONAIE_COM_REF"]));
                    ret.Error = true;
                    return ret;
                }
            }
            else
            {
                if (id_dev_pieds != Globals.__root__["DV_MONAIE_COM_REF"])
                {
                    Api.Stop(string.Format(Api.Iif_langue(langue, "This payment method cannot be used with a device other than the main one [{0}]", "Ce mode de paiement ne peut être utilisé avec un autre dispositif que le principal [{0}]", "Diese Zahlungsmethode kann nicht mit einem anderen Gerät als dem Hauptgerät [{0}] verwendet werden"), Globals.__root__["DV_MONAIE_COM_REF"]));
                    ret.Error = true;
                    return ret;
                }
            }

            // A negative amount is a refund and needs the original ticket number. It is trimmed,
            // and a blank answer aborts with Error. RequestDebit's acode for a negative amount
            // must parse as an integer.
            if (Math.Round(amount,2) < 0)
            {
                ret.Acode = Api.AskString(Api.Iif_langue(langue, "Ticket number ?", "Numéro du ticket ?", "Ticketnummer"), "").Trim();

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
        /// Runs one debit or refund on the terminal and returns the receipt text, or null when
        /// disabled, when a refund's ticket number is not an integer, or when the dialog does not
        /// end with OK.
        /// </summary>
        public override string RequestDebit(double montant, int appl_id, string mode_lib, string acode, PayTerm.RequestDebitStopDelegate requestDebitStopDelegate, MercatorController.IBillingEngine billingEngine, int i_paiem)
        {
            // lastMode is cleared first, so a failed or cancelled debit leaves nothing stale for
            // ChangeTypePaiemAfterDebit.
            lastMode = "";

            if (!enabled)
            {
                return null;
            }

            Form mainForm = null;

            if (billingEngine != null)
            {
                PropertyInfo prAtom = billingEngine.GetType().GetProperty("MainForm");  // On doit faire de cette manière parce qu'en dynamic PosMainForm n'est pas reconnu
                mainForm = (Form)prAtom.GetValue(billingEngine, null);
            }

            // For refunds RefNumber carries the parsed ticket number. For debits it is cleared, so
            // a previous refund's reference is not reused.
            if (Math.Round(montant, 2) < 0)
            {
                long l;

                if (!Int64.TryParse(acode, out l))
                {
                    Api.Stop(Api.Iif_langue(Api.ApiLangue, "Ticket number must be a positive number", "Le numéro du ticket doit être un nombre positif", "Die Ticketnummer muss eine positive Zahl sein"));
                    return null;
                }

                driver.RefNumber = l.ToString();
            }
            else
            {
                driver.RefNumber = "";
            }
            
            string appName;

            // The Transaction dialog drives the actual terminal operation with this instance and
            // the amount. Only an OK result continues; the dialog is disposed either way.
            using (Transaction transaction = new Transaction(CommandsEnum.Transaction, this, montant, mainForm))
            {
                DialogResult ret = transaction.ShowDialog(mainForm);

                if (transaction.DialogResult != DialogResult.OK)
                {
                    return null;
                }
            }

            appName = null;

            // The display name prefers the C_TYPE_PAIEM of the first paymode row whose lib starts
            // with the driver's AID. A null AID is treated as empty, and driver.ApplicationName is
            // the fallback when nothing matches.
            if (billingEngine != null && billingEngine.DataSet.Tables.Contains("paymode"))
            {
                DataRow[] paymodeRows = billingEngine.DataSet.Tables["paymode"].Select(string.Format("lib like '{0}*'", (driver.AID ?? "").Replace("'", "''")));    // paymode contient les lib en ASCII, pas Unicode

                if (paymodeRows.Length > 0)
                {
                    appName = paymodeRows[0]["C_TYPE_PAIEM"].ToString();
                }
            }

            if (string.IsNullOrEmpty(appName))
            {
                appName = driver.ApplicationName;
            }

            // The confirmation message has the form "with 'NAME' 12.50 €"; the " 0.00 " pattern
            // puts spaces around the amount. It goes to the caller's delegate when one is given,
            // otherwise to Api.Stop.
            string mess = Api.Iif_langue(MercatorApi.Api.ApiLangue, "with ", "avec ", "mit ").Replace(Transaction.DIRSEP, "Cetrel") + "'" + appName + "'" +
                Api.Transform(montant, " 0.00 ") + "€";

            if (requestDebitStopDelegate != null)
            {
                requestDebitStopDelegate(mess, mainForm);
            }
            else
            {
                Api.Stop(mess, mainForm);
            }
            
            // lastMode is set only after a successful transaction. ChangeTypePaiemAfterDebit reads
            // it after the debit.
            lastMode = driver.AID;

            return ReceiptText(appName);
        }

        /// <summary>
        /// Builds a CR LF separated header of driver fields from the last transaction, framed by
        /// separator lines, followed by the driver's own ReceiptText. It is only meaningful right
        /// after a successful Transaction dialog, because every value is read from the driver at
        /// call time.
        /// </summary>
        string ReceiptText(string appName)
        {
            return 
                "\x0D\x0A" +
                "================================" +
                "\x0D\x0A" +
                "Device number : " + idDevice +
                "\x0D\x0A" +
                "Application name : " + driver.AID +
                "\x0D\x0A" +
                "Client Account  : " + appName +
                "\x0D\x0A" +
                "Ticket number : " + driver.AuthCode +
                "\x0D\x0A" +
                "Block Id : " + driver.BrandId +
                "\x0D\x0A" +
                "Clone Card  : " + driver.PrintableCardNumber +
                "\x0D\x0A" +
                "Checksum number (of the application) : " + driver.RefNumber +
                "\x0D\x0A" +
                "ECR TreatingReference : " + driver.TrxRefNum +
                "\x0D\x0A" +
                "Transaction sequencial number : " + driver.TrxSeqNum +
                "\x0D\x0A" +
                "================================" +
                "\x0D\x0A" +
                driver.ReceiptText +
                "\x0D\x0A";
        }

        /// <summary>
        /// Passed to the Transaction dialog to choose the operation: Transaction in RequestDebit,
        /// Balance in Menu1_Click.
        /// </summary>
        internal enum CommandsEnum
        {
            Transaction,
            Balance
        }

        /// <summary>
        /// Static table of terminal payment types named "paymode". Each row holds a C_TYPE_PAIEM
        /// name, a VE_PHASE_PC code, consolidation text and an optional display text; rows with
        /// fewer values leave the remaining columns null. The first row is blank, and the last row
        /// is a localized balance label with code 16.
        /// </summary>
        public static DataTable ListTypes()
        {
            DataTable tablePaimode = new System.Data.DataTable("paymode");

            tablePaimode.Columns.Add("C_TYPE_PAIEM", typeof(string));
            tablePaimode.Columns.Add("VE_PHASE_PC", typeof(string));
            tablePaimode.Columns.Add("incoherence_consolidat_module_ve", typeof(string));

            tablePaimode.Columns.Add("incoherence_display_consolidat_module_ve", typeof(string));

            tablePaimode.Rows.Add(new object[] { "" });

            tablePaimode.Rows.Add(new object[] { "N_OTHER_01", "11", "Cetrel terminal transactions only consolidates in contactless" });
            tablePaimode.Rows.Add(new object[] { "N_OTHER_02", "12", "Cetrel terminal transactions only consolidates in dedicated card (bank)" });
            tablePaimode.Rows.Add(new object[] { "N_OTHER_03", "13", "Cetrel terminal transactions only consolidates in dedicated card (other)" });
            tablePaimode.Rows.Add(new object[] { "N_OTHER_04", "14", "Cetrel terminal transactions only consolidates in Customer account (dedicated card)" });
            tablePaimode.Rows.Add(new object[] { "N_OTHER_05", "15", "Cetrel terminal transactions only consolidates cardless", "Cetrel cardless" });
            tablePaimode.Rows.Add(new object[] { "N_OTHER_06", "17", "Cetrel terminal transactions only consolidates in other card" });
            tablePaimode.Rows.Add(new object[] { "N_OTHER_07", "18", "Cetrel terminal transactions only consolidates in voucher", "Cetrel voucher" });
            tablePaimode.Rows.Add(new object[] { "N_OTHER_08", "19", "Cetrel terminal transactions only consolidates in other mode" });
            tablePaimode.Rows.Add(new object[] { Api.Iif_langue(Api.ApiLangue, "BALANCE", "SOLDE DU COMPTE CLIENT", "BILANZ"), "16" });

            return tablePaimode;
        }

        /// <summary>
        /// Every item is created with the current enabled flag. All three language entries share
        /// ChangeLang, which tells them apart by their Text.
        /// </summary>
        public override void ToolsMenu(IMenuElement parentMenu)
        {
            IMenuElement menuCetrel = parentMenu.Add(Api.Iif_langue(MercatorApi.Api.ApiLangue, "Cetrel Payment Terminal", "Cetrel terminal de paiement", "Cetrel Zahlungsterminal"), new EventHandler(Menu1_Click), enabled);
            IMenuElement menuParam = parentMenu.Add(Api.Iif_langue(MercatorApi.Api.ApiLangue, "Parameters", "Paramètres", "Einstellungen"), null, enabled);
            IMenuElement menuInitParam = menuParam.Add("Init", new EventHandler(ChangeShiftState), enabled);
            IMenuElement menuLang = menuParam.AddWithBeginGroup("FRA", new EventHandler(ChangeLang), enabled);
            IMenuElement menuLang2 = menuParam.Add("GBR", new EventHandler(ChangeLang), enabled);
            IMenuElement menuLang3 = menuParam.Add("GER", new EventHandler(ChangeLang), enabled);
        }

        /// <summary>
        /// Runs the terminal balance. An open shift is closed first and reopened afterwards; if
        /// that Close fails, the balance is not run. The receipt is captured only on an OK result
        /// and printed through PayTermReport with BalanceFooter.xsl. The report gets device, ECR
        /// id, cashier and balance time as named values, and the receipt as the single LINE1 row.
        /// </summary>
        void Menu1_Click(object sender, EventArgs e)
        {
            if (!enabled)
            {
                return;
            }

            string receipt = null;

            bool reopenShift = IsShiftOpen;

            if (reopenShift)
            {
                Int32 r = driver.Close();

                if (r != 0)
                {
                    Api.Stop(Api.Iif_langue(MercatorApi.Api.ApiLangue, "ERROR CODE #", "ERREUR CODE n°", "FEHLERCODE Nr.").Replace(Transaction.DIRSEP, "Cetrel") + string.Format("\x0D\x0AClose CODE:{0}\x0D\x0A", r) + driver.ExceptionMessage);
                    return;
                }
            }

            using (Transaction transaction = new Transaction(CommandsEnum.Balance, this, 0, null))
            {
                DialogResult ret = transaction.ShowDialog();

                if (transaction.DialogResult == DialogResult.OK)
                {
                    receipt = driver.ReceiptText;
                }
            }

            if (reopenShift)
            {
                Int32 r = driver.Open();

                if (r != 0)
                {
                    Api.Stop(Api.Iif_langue(MercatorApi.Api.ApiLangue, "ERROR CODE #", "ERREUR CODE n°", "FEHLERCODE Nr.").Replace(Transaction.DIRSEP, "Cetrel") + string.Format("\x0D\x0AOpen CODE:{0}\x0D\x0A", r) + driver.ExceptionMessage);
                }
            }

            if (!string.IsNullOrEmpty(receipt))
            {
                Dictionary<string, object> ph = new Dictionary<string, object>();

                ph.Add("DEVICE_NUMBER", idDevice);
                ph.Add("SERIAL_NUMBER", id_devise);
                ph.Add("CASHIER", Convert.ToInt32(Globals.session.CurrentUser["C_USER"]));
                ph.Add("BALANCE_TIME",driver.BalanceTime);

                DataTable contents = new System.Data.DataTable("BalanceFooterContent"); // Ne pas transaduire, balise reconnue en XML

                contents.Columns.Add("LINE1", typeof(string));

                contents.Rows.Add(new object[] { receipt });

                Globals.session.PayTermReport(contents, ph, "BalanceFooter.xsl");
            }
        }

        /// <summary>
        /// Menu toggle for the shift, after a confirmation. Success sets Cashier just as AfterLogin
        /// and AfterLogoff do; a failing Open or Close only reports the code and leaves the driver
        /// in place.
        /// </summary>
        void ChangeShiftState(object sender, EventArgs e)
        {
            if (!enabled)
            {
                return;
            }

            if (IsShiftOpen)
            {
                if (Api.Answer("Do you confirm you want to Close the Shift?"))
                {
                    Int32 r = driver.Close();

                    if (r != 0)
                    {
                        Api.Stop(Api.Iif_langue(MercatorApi.Api.ApiLangue, "ERROR CODE #", "ERREUR CODE n°", "FEHLERCODE Nr.").Replace(Transaction.DIRSEP, "Cetrel") + string.Format("\x0D\x0AClose CODE:{0}\x0D\x0A", r) + driver.ExceptionMessage);
                        return;
                    }

                    Api.Stop("Api.Success");
                    driver.Cashier = 0;
                }
            }
            else
            {
                if (Api.Answer("Do you confirm you want to Open the Shift?"))
                {
                    Int32 r = driver.Open();

                    if (r != 0)
                    {
                        Api.Stop(Api.Iif_langue(MercatorApi.Api.ApiLangue, "ERROR CODE #", "ERREUR CODE n°", "FEHLERCODE Nr.").Replace(Transaction.DIRSEP, "Cetrel") + string.Format("\x0D\x0AOpen CODE:{0}\x0D\x0A", r) + driver.ExceptionMessage);
                        return;
                    }

                    Api.Stop("Api.Success");
                    driver.Cashier = Convert.ToInt32(Globals.session.CurrentUser["C_USER"]);
                }
            }
        }

        /// <summary>
        /// The menu item's Text is read by reflection, so any sender type with a Text property
        /// works. FRA, GBR and GER map to 1, 2 and 3, and the code is sent with DeviceControl(2,
        /// code). Any other text stops without calling the driver.
        /// </summary>
        void ChangeLang(object sender, EventArgs e)
        {
            if (!enabled)
            {
                return;
            }

            PropertyInfo prText = sender.GetType().GetProperty("Text");  
            string lang = prText.GetValue(sender, null).ToString();
            int l;

            if (lang == "FRA")
                l = 1;
            else if (lang == "GBR")
                l = 2;
            else if (lang == "GER")
                l = 3;
            else
            {
                Api.Stop("Internal tk.Driver error");
                return;
            }

            Int32 r = driver.DeviceControl(2, l);

            if (r != 0)
            {
                Api.Stop(Api.Iif_langue(MercatorApi.Api.ApiLangue, "ERROR CODE #", "ERREUR CODE n°", "FEHLERCODE Nr.").Replace(Transaction.DIRSEP, "Cetrel") + string.Format("\x0D\x0ADeviceControl CODE:{0}\x0D\x0A", r) + driver.ExceptionMessage);
                return;
            }

            Api.Stop("Api.Success");
        }
    }
}
