/*
 * Drives a card payment terminal through a pelrorix.Driver for the point-of-sale. The static methods
 * prepare the setup: PerformUpdateAnyTable adds the columns, AddParamPos and PerformUpdate supply
 * the per-POS and shared parameters, and ReqSqlForInit gives the query whose rows Init loads
 * before it builds an instance. The constructor checks a daily hash and the licence options, then
 * tests the link by opening and closing the driver once, and only then sets enabled. Login and
 * logoff open and close the terminal shift. RequestDebit runs a payment or refund through
 * CetrelForm and stores the card AID in lastMode, which ChangeTypePaiemAfterDebit reads. Any
 * connection failure in init or at login disposes the driver and sets it to null.
 */
using MercatorApi;
using ValreZo;
using ZenmeRio;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using static ZenmeRio.PayTermCetrel;

namespace ZenmeRio;

public class PayTermCetrel : PayTerm
{
    /// <summary>
    /// The command handed to CetrelForm: RequestDebit uses Transaction and the shop closing uses
    /// Balance.
    /// </summary>
    internal enum CommandsEnum
    {
        Transaction,
        Balance
    }

    /// <summary>
    /// The terminal id and the ECR id are set once by the constructor. The terminal id also goes
    /// into the licence check, the driver settings, every debit result and the closing report.
    /// </summary>
    private string _termId;

    private string _ecrId;

    /// <summary>
    /// Stays null until init has configured it and a test Open and Close have both succeeded. It
    /// goes back to null after any later connection failure and after Dispose. It is internal, so
    /// other types in the assembly can reach it.
    /// </summary>
    internal pelrorix.Driver driver;

    public override string Lib => "Cetrel";

    /// <summary>
    /// Reports false whenever the driver is null, so callers can test the shift without a separate
    /// null check. Any ActivationState above zero counts as an open shift.
    /// </summary>
    public bool IsShiftOpen
    {
        get
        {
            if (driver == null)
            {
                return false;
            }

            return driver.ActivationState > 0;
        }
    }

    /// <summary>
    /// The sha1 argument must equal the hash of termId, "Cetrel$", ecrId, "|" and today's date as
    /// ddMMyyyy in the invariant culture. Init computes this same value, so a hash built on any
    /// other day is rejected with an ApplicationException before any field is set.
    /// </summary>
    public PayTermCetrel(string termId, string ecrId, string sha1)
    {
        if (sha1 != Api.Xsha1Internal(termId + "Cetrel$" + ecrId + "|" + DateTime.Today.ToString("ddMMyyyy", global::System.Globalization.DateTimeFormatInfo.InvariantInfo))) throw new ApplicationException("Impossible to instanciate Cetrel with these parameters !");
        _termId = termId;
        _ecrId = ecrId;
        init();
    }

    /// <summary>
    /// Each check that fails stops before the driver is created, so enabled stays false. An empty
    /// terminal id skips every check and leaves the instance inactive.
    /// </summary>
    private void init()
    {
        if (string.IsNullOrEmpty(_termId))
        {
            return;
        }

        if (!MercatorController.Globals.MercatorOptions.Contains("CETREL"))
        {
            Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "Option {0} not found !", "Optie {0} niet gevonden !", "Option {0} non trouvée !"), "CETREL"));
        }
        else
        {
            // The PIEDS_V table must already have the CETREL column that PerformUpdateAnyTable
            // declares. This check runs only when a UI object exists.
            if (MercatorController.Globals.MercatorUi != null && !MercatorController.Globals.MercatorUi.PiedvContains("CETREL"))
            {
                Api.Stop("PIEDS_V : structure incorrecte / incorrecte structuur / incorrect structure :\r\n       CETREL : Memo - varchar(MAX)");
                return;
            }

            // The text after "CETREL" in the options is a list of licensed terminal ids separated
            // by "+". A "/" is appended so the extraction still has an end marker when CETREL
            // comes last in the options.
            string text = Api.StrExtract(MercatorController.Globals.MercatorOptions + "/", "CETREL", "/");
            // Both ends are padded with "+" so that only a whole id matches. For example,
            // "111+222" becomes "+111+222+": terminal "222" is found as "+222+", while "22" is
            // not.
            if (!text.StartsWith("+"))
            {
                text = "+" + text;
            }

            if (!text.EndsWith("+"))
            {
                text += "+";
            }

            if (!text.Contains("+" + _termId + "+"))
            {
                Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue, "Your Mercator licence does not support the terminal {0}!", "Uw Mercator licentie ondersteunt de terminal {0} niet!", "Votre licence ne permet pas l'utilisation du terminal {0} !"), _termId));
                return;
            }

            // This is set once the licence checks pass, even if the connection test below then
            // fails.
            readyForLocalComputer = true;
            driver = new pelrorix.Driver();
            driver.Language = Api.Iif_langue(Api.ApiLangue, "de", "en", "en", "fr");
            driver.Currency = "EUR";
            driver.EcrName = "MERCATOR";
            driver.EcrManufacturer = "ZENMEVEX sàrl";
            // The version is divided by 100 before formatting, so a stored value of 1050 becomes
            // 10.5.
            driver.EcrVersion = Api.Transform((decimal)MercatorController.Globals._mercatorVersion / 100m, "#0.0");
            driver.TerminalId = _termId;
            driver.DeviceId = _termId;
            driver.Async = 0;
            if (!string.IsNullOrEmpty(_ecrId))
            {
                driver.ECRId = _ecrId;
            }

            // This Open is only a connection test. A non-zero result is an error code, which is
            // shown with the driver's exception message before the driver is released.
            int num = driver.Open();
            if (num != 0)
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Cetrel") + string.Format(" (open = {0})\r\n", num) + driver.ExceptionMessage);
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", "Cetrel"));
                driver.Disconnect();
                driver.Dispose();
                driver = null;
            }
            else if (driver.TerminalId != _termId)
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Cetrel") + $" (terminal {_termId} not found)");
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", "Cetrel"));
                driver.Close();
                driver.Disconnect();
                driver.Dispose();
                driver = null;
            }
            else
            {
                // The test shift is closed right away, so the real shift opens only at AfterLogin.
                // The enabled flag is set only when this Close also succeeds.
                num = driver.Close();
                if (num != 0)
                {
                    Api.Stop(Api.Iif_langue(Api.ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Cetrel") + string.Format(" (close = {0})\r\n", num) + driver.ExceptionMessage);
                    Api.Stop(Api.Iif_langue(Api.ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", "Cetrel"));
                    driver.Disconnect();
                    driver.Dispose();
                    driver = null;
                }
                else
                {
                    enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// The base disposal runs first. An open shift is then closed, and the driver is disconnected
    /// and released even when that Close fails.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        if (driver != null)
        {
            if (IsShiftOpen)
            {
                int num = driver.Close();
                if (num != 0)
                {
                    Api.Stop(Api.Iif_langue(Api.ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Cetrel") + string.Format(" (close = {0})\r\n", num) + driver.ExceptionMessage);
                }
            }

            driver.Disconnect();
            driver.Dispose();
            driver = null;
        }
    }

    /// <summary>
    /// If a shift is already open, only the cashier is updated. Otherwise a failed Open disables
    /// the terminal for the rest of the session: the driver is set to null and enabled is cleared.
    /// </summary>
    public override void AfterLogin()
    {
        if (!enabled)
        {
            return;
        }

        if (IsShiftOpen)
        {
            // The cashier number comes from the cashierid column of the logged-in user.
            driver.Cashier = Convert.ToInt32(MercatorController.Globals.MercatorUi.CurrentUser["cashierid"]);
            return;
        }

        int num = driver.Open();
        if (num != 0)
        {
            Api.Stop(Api.Iif_langue(Api.ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Cetrel") + string.Format(" (open = {0})\r\n", num) + driver.ExceptionMessage);
            Api.Stop(Api.Iif_langue(Api.ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", "Cetrel"));
            driver.Disconnect();
            driver.Dispose();
            driver = null;
            enabled = false;
        }
        else
        {
            driver.Cashier = Convert.ToInt32(MercatorController.Globals.MercatorUi.CurrentUser["cashierid"]);
        }
    }

    /// <summary>
    /// Mirrors AfterLogin. With no shift open, only the cashier is reset to 0. A failed Close
    /// disables the terminal in the same way a failed Open does at login.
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
            return;
        }

        int num = driver.Close();
        if (num != 0)
        {
            Api.Stop(Api.Iif_langue(Api.ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Cetrel") + string.Format(" (close = {0})\r\n", num) + driver.ExceptionMessage);
            Api.Stop(Api.Iif_langue(Api.ApiLangue, "CZAM functions will be disabled !", "CZAM funktie zullen onbeschikbaar zijn !", "Les fonctions CZAM seront indisponibles !").Replace("CZAM", "Cetrel"));
            driver.Disconnect();
            driver.Dispose();
            driver = null;
            enabled = false;
        }
        else
        {
            driver.Cashier = 0;
        }
    }

    /// <summary>
    /// The debited amount is never adjusted: new_amount is always 0 and the result is false.
    /// </summary>
    public override bool ChangeAmountAfterDebit(DataSet billingEngineDataSet, int i_paiem, out double new_amount)
    {
        new_amount = 0.0;
        return false;
    }

    /// <summary>
    /// Returns null, so this terminal supplies no rows of its own.
    /// </summary>
    public override List<PayTermHisCaiss> ChangeCmdSqlHiscaiss(DataSet billingEngineDataSet, bool doPieds2, global::System.ComponentModel.BindingList<DataRow> pieds2)
    {
        return null;
    }

    /// <summary>
    /// Maps the AID of the last successful debit to a payment type. The AID is looked up in any of
    /// the three aid columns of CETREL_TYPES, then that row's Description is matched against the
    /// cetrel column of PAIEM. For example, an AID found in the MASTERCARD row selects the first
    /// PAIEM row whose cetrel is "MASTERCARD". The result is false with type 0 when lastMode is
    /// empty, the table is absent, or either lookup finds nothing.
    /// </summary>
    public override bool ChangeTypePaiemAfterDebit(DataSet billingEngineDataSet, int i_paiem, out short new_type)
    {
        if (!string.IsNullOrEmpty(lastMode) && billingEngineDataSet.Tables.Contains("CETREL_TYPES"))
        {
            DataRow[] array = billingEngineDataSet.Tables["CETREL_TYPES"].Select($"(aid1='{lastMode}') or (aid2='{lastMode}') or (aid3='{lastMode}')");
            if (array.Length != 0)
            {
                DataRow[] array2 = billingEngineDataSet.Tables["PAIEM"].Select($"cetrel='{array[0]["Description"]}'");
                if (array2.Length != 0)
                {
                    new_type = Convert.ToInt16(array2[0]["type"]);
                    return true;
                }
            }
        }

        new_type = 0;
        return false;
    }

    /// <summary>
    /// A null result means this payment type is not handled by the terminal: either the type is
    /// unknown in PAIEM or its cetrel column is empty. A result that is not null but has Enabled
    /// false and no Error means there is nothing to charge.
    /// </summary>
    public override RetIsPaymentReadyForPayTerm GetRetIsPaymentReady(int i_paiem, double amount, object type_paiem, string id_dev_pieds, object dev, DataSet billingEngineDataSet, bool multipleCurrency, ApiLangues langue)
    {
        RetIsPaymentReadyForPayTerm retIsPaymentReadyForPayTerm = new RetIsPaymentReadyForPayTerm();
        DataRow[] array = billingEngineDataSet.Tables["PAIEM"].Select("type=" + type_paiem);
        if (array.Length == 0)
        {
            return null;
        }

        if (array[0]["cetrel"].ToString() == "")
        {
            return null;
        }

        // The amount is rounded to cents first, so 0.004 counts as zero, and the result comes back
        // without the amount being set.
        if (Math.Round(amount, 2) == 0.0)
        {
            return retIsPaymentReadyForPayTerm;
        }

        retIsPaymentReadyForPayTerm.Amount = amount;
        // Only the base currency is accepted. With multiple currencies the payment's own currency
        // is checked; otherwise the document's currency is checked.
        if (multipleCurrency)
        {
            if (dev == null || dev.ToString() != MercatorController.Globals._params["ID_DEV_BAS"])
            {
                Api.Stop(Api.Iif_langue(langue, "Incorrect currency !", "De valuta is onjuist !", "La devise est incorrecte !"));
                retIsPaymentReadyForPayTerm.Error = true;
                return retIsPaymentReadyForPayTerm;
            }
        }
        else if (id_dev_pieds != MercatorController.Globals._params["ID_DEV_BAS"])
        {
            Api.Stop(Api.Iif_langue(langue, "Incorrect currency !", "De valuta is onjuist !", "La devise est incorrecte !"));
            retIsPaymentReadyForPayTerm.Error = true;
            return retIsPaymentReadyForPayTerm;
        }

        // A negative amount is a refund and needs the reference of the original transaction.
        // RequestDebit then requires that reference to parse as a whole number. An empty answer
        // marks the result as an error.
        if (Math.Round(amount, 2) < 0.0)
        {
            retIsPaymentReadyForPayTerm.Acode = Api.AskString(Api.Iif_langue(langue, "Transaction reference?", "Transactie referentie?", "Référence transaction ?"), "").Trim();
            if (retIsPaymentReadyForPayTerm.Acode == "")
            {
                retIsPaymentReadyForPayTerm.Error = true;
                return retIsPaymentReadyForPayTerm;
            }
        }

        retIsPaymentReadyForPayTerm.Enabled = true;
        return retIsPaymentReadyForPayTerm;
    }

    /// <summary>
    /// Returns null when the terminal is disabled, the amount is refused, the refund reference is
    /// invalid or the dialog is not confirmed with OK. On success it returns buildResult's string.
    /// lastMode is cleared on entry so that only a completed debit leaves an AID for
    /// ChangeTypePaiemAfterDebit.
    /// </summary>
    public override string RequestDebit(double montant, int appl_id, string mode_lib, string acode, RequestDebitStopDelegate requestDebitStopDelegate, MercatorController.IBillingEngine billingEngine, int i_paiem)
    {
        lastMode = "";
        if (!enabled)
        {
            return null;
        }

        Form form = null;
        if (billingEngine != null)
        {
            // The billing form, read by reflection from the BillingForm property, becomes the
            // owner of the messages and the dialog. Without a billing engine they have no owner.
            PropertyInfo property = billingEngine.GetType().GetProperty("BillingForm");
            form = (Form)property.GetValue(billingEngine, null);
        }

        // Amounts whose absolute value is above this bound are refused before the terminal is
        // contacted.
        if (Math.Abs(montant).CompareTo(21474836.0, 2) > 0)
        {
            Api.Stop(Api.Iif_langue(Api.ApiLangue, "Amount is not allowed !", "Bedrag niet geldig !", "Montant non autorisé !"), form);
            return null;
        }

        if (Math.Round(montant, 2) < 0.0)
        {
            // The reference is parsed and written back in canonical form, so "00123" is sent as
            // "123". A payment clears RefNumber so that no reference from an earlier refund is
            // reused.
            if (!long.TryParse(acode, out var result))
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Incorrect transaction reference!", "Transactie referentie is ongeldig!", "Référence transaction incorrecte !"), form);
                return null;
            }

            driver.RefNumber = result.ToString();
        }
        else
        {
            driver.RefNumber = "";
        }

        // The dialog carries out the terminal exchange. Only DialogResult.OK counts as an approved
        // transaction, and the driver's fields are read only after that.
        using (CetrelForm cetrelForm = new CetrelForm(CommandsEnum.Transaction, this, montant, form))
        {
            cetrelForm.InSelfScan = InSelfScan;
            cetrelForm.ShowDialog(form);
            if (cetrelForm.DialogResult != DialogResult.OK)
            {
                return null;
            }
        }

        string text = null;
        // The card name shown and returned is the CETREL_TYPES description matching the AID. When
        // the table is missing or no row matches, the terminal's ApplicationName is used instead.
        if (billingEngine != null && billingEngine.DataSet.Tables.Contains("CETREL_TYPES"))
        {
            DataRow[] array = billingEngine.DataSet.Tables["CETREL_TYPES"].Select($"(aid1='{driver.AID}') or (aid2='{driver.AID}') or (aid3='{driver.AID}')");
            if (array.Length != 0)
            {
                text = array[0]["Description"].ToString();
            }
        }

        if (string.IsNullOrEmpty(text))
        {
            text = driver.ApplicationName;
        }

        // The shared confirmation text has its placeholder terminal name replaced and is followed
        // by the card name and the amount in EUR.
        string text2 = Api.Iif_langue(Api.ApiLangue, "SEQR transaction : OK !", "SEQR verrichting : OK !", "Transaction SEQR : OK !").Replace("SEQR", "Cetrel") + "\r\n" + text + "\r\n" + Api.Transform(montant, "### ### ##0.00") + " EUR";
        if (requestDebitStopDelegate != null)
        {
            // When a delegate is given, it receives the message together with the CTREL_STOP
            // option key that PerformUpdate creates.
            requestDebitStopDelegate(text2, form, "CTREL_STOP");
        }
        else
        {
            Api.Stop(text2, form);
        }

        lastMode = driver.AID;
        return buildResult(text);
    }

    /// <summary>
    /// Builds a flat sequence of tagged values read from the driver after the transaction, with the
    /// terminal id taken from the field and the card name from the caller. The values are inserted
    /// as they are, with no escaping.
    /// </summary>
    private string buildResult(string applicationName)
    {
        return $"<TerminalId>{_termId}</TerminalId><AID>{driver.AID}</AID><ApplicationName>{applicationName}</ApplicationName><AuthCode>{driver.AuthCode}</AuthCode><BrandId>{driver.BrandId.ToString()}</BrandId><PrintableCardNumber>{driver.PrintableCardNumber}</PrintableCardNumber><RefNumber>{driver.RefNumber}</RefNumber><TrxRefNum>{driver.TrxRefNum}</TrxRefNum><TrxSeqNum>{driver.TrxSeqNum}</TrxSeqNum><ReceiptText>{driver.ReceiptText}</ReceiptText>";
    }

    /// <summary>
    /// Each row maps a description to up to three AIDs, and RequestDebit and
    /// ChangeTypePaiemAfterDebit search all three columns. The first row has an empty description
    /// and no AIDs. The last row's description follows the interface language.
    /// </summary>
    public static DataTable ListTypes()
    {
        DataTable dataTable = new DataTable("CETREL_TYPES");
        dataTable.Columns.Add("Description", typeof(string));
        dataTable.Columns.Add("aid1", typeof(string));
        dataTable.Columns.Add("aid2", typeof(string));
        dataTable.Columns.Add("aid3", typeof(string));
        dataTable.Rows.Add("");
        dataTable.Rows.Add("VISA", "A0000000031010", "A0000001570030");
        dataTable.Rows.Add("MASTERCARD", "A0000000041010", "A0000001570020");
        dataTable.Rows.Add("MAESTRO", "A0000000043060", "A0000001570021");
        dataTable.Rows.Add("JCB", "A0000000651010", "A0000001570040");
        dataTable.Rows.Add("POSTCARD", "A0000001110101", "A0000001570050", "A0000001570051");
        dataTable.Rows.Add("AMEX", "A000000025010104", "A0000001570010", "A000000025010801");
        dataTable.Rows.Add("DINERS", "A0000001884443", "A0000001574443", "A0000001570060");
        dataTable.Rows.Add("VISA ELECTRON", "A0000000032010", "A0000001570031");
        dataTable.Rows.Add("VPAY", "A0000000032020", "A0000001574452");
        dataTable.Rows.Add("BCMC", "A0000001761010", "D056000666111010");
        dataTable.Rows.Add("CUP", "A000000157446004");
        dataTable.Rows.Add("GIFT CARD", "A000000157010A");
        dataTable.Rows.Add("PAYCONIQ", "A00000015744E0");
        dataTable.Rows.Add("EDENRED", "A0000004360100");
        dataTable.Rows.Add(Api.Iif_langue(Api.ApiLangue, "All Cards", "Alle Kaarten", "Toutes Cartes"), "A0000000000000");
        return dataTable;
    }

    /// <summary>
    /// Each entry gives a table, a column and that column's SQL definition. The list is empty when
    /// the CETREL option is absent.
    /// </summary>
    public static List<string[]> PerformUpdateAnyTable()
    {
        List<string[]> list = new List<string[]>();
        if (MercatorController.Globals.MercatorOptions.Contains("CETREL"))
        {
            list.Add(new string[3] { "PIEDS_V", "CETREL", "varchar(MAX) NOT NULL default ''" });
            list.Add(new string[3] { "PAIEM", "CETREL", "char(20) NOT NULL default ''" });
        }

        return list;
    }

    /// <summary>
    /// These are the per-POS parameters, empty by default. Init builds an instance only when both
    /// keys exist.
    /// </summary>
    public static Dictionary<string, string> AddParamPos()
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        if (MercatorController.Globals.MercatorOptions.Contains("CETREL"))
        {
            dictionary.Add("CTREL_TID", "");
            dictionary.Add("CTREL_ECID", "");
        }

        return dictionary;
    }

    /// <summary>
    /// This stem groups the shared parameters in the OPTIONS table. Both PerformUpdate and
    /// ReqSqlForInit use it.
    /// </summary>
    public static string NomParams()
    {
        if (MercatorController.Globals.MercatorOptions.Contains("CETREL"))
        {
            return "PARAMCETREL";
        }

        return "";
    }

    /// <summary>
    /// Generates SQL that inserts each default parameter into OPTIONS only when it is missing, with
    /// its default value and labels in the order f, n, e, d. The key is also added to the in-memory
    /// parameters, so it is available before the SQL runs.
    /// </summary>
    public static string PerformUpdate()
    {
        StringBuilder stringBuilder = new StringBuilder();
        if (MercatorController.Globals.MercatorOptions.Contains("CETREL"))
        {
            foreach (KeyValuePair<string, string[]> item in new Dictionary<string, string[]>
                     {
                         {
                             "CTREL_STOP",
                             new string[5] { "Stop", "Confirmation paiement", "Betalingsbevestiging", "Payment confirmation", "Zahlungsbestätigung" }
                         }
                     })
            {
                stringBuilder.AppendFormat("if not exists(select * from OPTIONS (NOLOCK) where (type='{0}') and (stem='PARAMCETREL')) \r\n", item.Key);
                stringBuilder.AppendFormat("    insert into OPTIONS (type,valeur,stem,libelle_f,libelle_n,libelle_e,libelle_d) values ('{0}','{1}','PARAMCETREL','{2}','{3}','{4}','{5}') \r\n", item.Key, item.Value[0], item.Value[1], item.Value[2], item.Value[3], item.Value[4]);
                if (!MercatorController.Globals._params.ContainsKey(item.Key))
                {
                    MercatorController.Globals._params.Add(item.Key, item.Value[0]);
                }
            }
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Without the option, the query is a one-column placeholder select. Init ignores its result
    /// because Init checks the option again.
    /// </summary>
    public static string ReqSqlForInit()
    {
        StringBuilder stringBuilder = new StringBuilder();
        if (MercatorController.Globals.MercatorOptions.Contains("CETREL"))
        {
            stringBuilder.AppendLine("select type,valeur from OPTIONS (NOLOCK) where stem='PARAMCETREL'");
        }
        else
        {
            stringBuilder.AppendLine("select 'no_cetrel' as no_cetrel");
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Column 0 of each row is the parameter name and column 1 its value. Each value overwrites any
    /// value already loaded. Init returns null when the option, either per-POS key or the table is
    /// missing.
    /// </summary>
    public static PayTerm Init(DataTable dt)
    {
        if (MercatorController.Globals.MercatorOptions.Contains("CETREL") && MercatorController.Globals._paramPos.ContainsKey("CTREL_TID") && MercatorController.Globals._paramPos.ContainsKey("CTREL_ECID") && dt != null)
        {
            foreach (DataRow row in dt.Rows)
            {
                if (!MercatorController.Globals._params.ContainsKey(row[0].ToString()))
                {
                    MercatorController.Globals._params.Add(row[0].ToString(), "");
                }

                MercatorController.Globals._params[row[0].ToString()] = row[1].ToString();
            }

            // The hash is computed with today's date just before the constructor recomputes it, so
            // the constructor's check is satisfied when both run on the same day.
            return new PayTermCetrel(MercatorController.Globals._paramPos["CTREL_TID"], MercatorController.Globals._paramPos["CTREL_ECID"], Api.Xsha1Internal(MercatorController.Globals._paramPos["CTREL_TID"] + "Cetrel$" + MercatorController.Globals._paramPos["CTREL_ECID"] + "|" + DateTime.Today.ToString("ddMMyyyy", global::System.Globalization.DateTimeFormatInfo.InvariantInfo)));
        }

        return null;
    }

    /// <summary>
    /// Every item is enabled only while the terminal is enabled. The three device setup items share
    /// one handler, which tells them apart by their text, so these labels must stay identical to
    /// the strings compared in cetrelDeviceSetup_Click.
    /// </summary>
    public override void ToolsMenu(IMenuElement parentMenu)
    {
        parentMenu.Add(Api.Iif_langue(Api.ApiLangue, "Shop Closing", "Shop Afsluiting", "Clôture Magasin"), cetrelClosing_Click, enabled);
        IMenuElement menuElement = parentMenu.Add(Api.Iif_langue(Api.ApiLangue, "Advanced Tools", "Geavanceerde Tools", "Outils Avancés"), null, enabled);
        menuElement.Add("Open/Close Shift", cetrelOpenCloseShift_Click, enabled);
        menuElement.AddWithBeginGroup("Device Setup Configure", cetrelDeviceSetup_Click, enabled);
        menuElement.Add("Device Setup Initialize", cetrelDeviceSetup_Click, enabled);
        menuElement.Add("Device Setup Configure and Initialize", cetrelDeviceSetup_Click, enabled);
    }

    /// <summary>
    /// The balance dialog always runs with the shift closed. An open shift is closed first and
    /// reopened afterwards, even when the balance fails or is cancelled. If that Close fails, no
    /// balance is run.
    /// </summary>
    private void cetrelClosing_Click(object sender, EventArgs e)
    {
        if (!enabled)
        {
            return;
        }

        string text = null;
        bool isShiftOpen = IsShiftOpen;
        if (isShiftOpen)
        {
            int num = driver.Close();
            if (num != 0)
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Cetrel") + string.Format(" (close = {0})\r\n", num) + driver.ExceptionMessage);
                return;
            }
        }

        using (CetrelForm cetrelForm = new CetrelForm(CommandsEnum.Balance, this, 0.0, null))
        {
            cetrelForm.ShowDialog();
            if (cetrelForm.DialogResult == DialogResult.OK)
            {
                // The receipt text is read only after OK. When it stays empty, no report is
                // produced.
                text = driver.ReceiptText;
            }
        }

        if (isShiftOpen)
        {
            int num = driver.Open();
            if (num != 0)
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Cetrel") + string.Format(" (open = {0})\r\n", num) + driver.ExceptionMessage);
            }
        }

        if (!string.IsNullOrEmpty(text))
        {
            // Besides the receipt, the report gets the terminal and ECR ids, the current cashier
            // and the driver's BalanceTime. The receipt is passed as a one-row CetrelData table.
            Dictionary<string, object> toAdd = new Dictionary<string, object>
            {
                {
                    "TerminalId",
                    _termId
                },
                {
                    "EcrId",
                    _ecrId
                },
                {
                    "CashierId",
                    Convert.ToInt32(MercatorController.Globals.MercatorUi.CurrentUser["cashierid"])
                },
                {
                    "GeneratedAt",
                    driver.BalanceTime
                }
            };
            DataTable dataTable = new DataTable("CetrelData");
            dataTable.Columns.Add("ReceiptText", typeof(string));
            dataTable.Rows.Add(text);
            MercatorController.Globals.MercatorUi.PayTermReport(dataTable, toAdd, "CetrelReport.repx");
        }
    }

    /// <summary>
    /// Unlike AfterLogin and AfterLogoff, a failure here only shows the error and leaves the driver
    /// enabled. A successful Close resets the cashier to 0, and a successful Open sets it to the
    /// current user's cashier.
    /// </summary>
    private void cetrelOpenCloseShift_Click(object sender, EventArgs e)
    {
        if (!enabled)
        {
            return;
        }

        if (IsShiftOpen)
        {
            if (Api.Answer("The shift is open. Do you want to close it ?"))
            {
                int num = driver.Close();
                if (num != 0)
                {
                    Api.Stop(Api.Iif_langue(Api.ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Cetrel") + string.Format(" (close = {0})\r\n", num) + driver.ExceptionMessage);
                }
                else
                {
                    Api.Stop("OK !");
                    driver.Cashier = 0;
                }
            }
        }
        else if (Api.Answer("The shift is closed. Do you want to open it ?"))
        {
            int num = driver.Open();
            if (num != 0)
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Cetrel") + string.Format(" (open = {0})\r\n", num) + driver.ExceptionMessage);
            }
            else
            {
                Api.Stop("OK !");
                driver.Cashier = Convert.ToInt32(MercatorController.Globals.MercatorUi.CurrentUser["cashierid"]);
            }
        }
    }

    /// <summary>
    /// The menu item's Text is read by reflection, so the sender must have a Text property.
    /// "Configure", "Initialize" and both together map to action types 1, 2 and 3, which
    /// DeviceControl receives with 2 as its first argument. Any other text stops with "Unknown
    /// command!".
    /// </summary>
    private void cetrelDeviceSetup_Click(object sender, EventArgs e)
    {
        if (!enabled)
        {
            return;
        }

        PropertyInfo property = sender.GetType().GetProperty("Text");
        string text = property.GetValue(sender, null).ToString();
        int actionType;
        if (text == "Device Setup Configure")
        {
            actionType = 1;
        }
        else if (text == "Device Setup Initialize")
        {
            actionType = 2;
        }
        else
        {
            if (!(text == "Device Setup Configure and Initialize"))
            {
                Api.Stop("Unknown command!");
                return;
            }

            actionType = 3;
        }

        int num = driver.DeviceControl(2, actionType);
        if (num != 0)
        {
            Api.Stop(Api.Iif_langue(Api.ApiLangue, "No communication with CZAM terminal !", "Geen communicatie met CZAM terminal !", "Pas de communication avec le terminal CZAM !").Replace("CZAM", "Cetrel") + $" (DeviceControl = {num})\r\n" + driver.ExceptionMessage);
        }
        else
        {
            Api.Stop("OK !");
        }
    }
}
