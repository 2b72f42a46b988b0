/*
 * Lets a sale be paid with a gift card: RequestDebit asks the cashier for the card id, checks its
 * balance and expiry in the sales database and returns a tagged fragment with the id, balance and
 * amount used, and the BONCADEAU footer column holds such fragments for the document's payments.
 * After the debit, ChangeAmountAfterDebit caps the amount at what is still open and rewrites the
 * fragment, and ChangeCmdSqlHiscaiss lists the card ids to record or cancel in hiscaiss. The
 * static members create the column and the PARAMBONCADEAU options and build the instance from
 * them, only when sales lines have an IDBONCADPAYTERM column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MercatorApi;
using MercatorController;
using static Ionic.Zip.ExtractExistingFileAction;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.ToolTip;
using System.Reflection;
using System.Linq.Expressions;
using static ValreZo.ValreZoClass;
using static MercatorController.Globals;

namespace ZenmeRio
{
    // Plugin Template : ZenmeRio (variables in #...#)
    // Documentation technique : Section 19
    // Lib BonCadeau  : Bon cadeau
    // PiedVField         : BONCADEAU
    // NomPaiement clé    : bon_cadeau
    public class PayTermBonCadeau : PayTerm
    {
        /// <summary>
        /// GetRetIsPaymentReady also uses this label, uppercased, to recognise the payment type by
        /// its PAIEM label.
        /// </summary>
        public override string Lib
        {
            get { return Api.Iif_langue(Api.ApiLangue, "Gift card", "Cadeaubon", "Bon cadeau"); }
        }
        public override string PiedVField
        {
            get
            {
                return "BONCADEAU";  // must be in piedv !
            }
        }

        public PayTermBonCadeau()
        {
            init();
        }

        /// <summary>
        /// If sales lines carry IDBONCADPAYTERM but the footer lacks BONCADEAU, the cashier is
        /// stopped with the expected column definition and enabled is not set; in every other case,
        /// including a null MercatorUi, the payterm is enabled.
        /// </summary>
        private void init()
        {
            if (Globals.MercatorUi != null && Globals.MercatorUi.LigneVContains("IDBONCADPAYTERM"))
            {
                if (!Globals.MercatorUi.PiedvContains(PiedVField))
                {
                    Api.Stop("PIEDS_V : structure incorrecte / incorrecte structuur / incorrect structure :\r\n       " + PiedVField + " : varchar(MAX)");
                    return;
                }
            }

            readyForLocalComputer = true;
            enabled = true;
        }

        // Cleanup any resources being used
        public override void Dispose()
        {
            // Clearing enabled makes later RequestDebit calls return null.
            base.Dispose();

            enabled = false;
        }

        // callback functions
        // -----------------

        // Evênements de login et logout pour mise à jour éventuelle de windows tels que RFID, nombre de cartes en mémoire, etc . . .


        public override void AfterLogin()
        {
        }
        public override void AfterLogoff()
        {
        }

        /// <summary>
        /// Uses PIEDS_V when a CLI table exists, else PIEDS_A. With a stored balance for slot
        /// i_paiem, the amount becomes the smaller of that balance and the net total minus payments
        /// 1 to i_paiem-1: balance 50, net 80 and earlier payments 40 give 40. The slot's fragment
        /// is then rewritten with the same id, that balance and this amount; without a balance
        /// new_amount stays 0. True is always returned.
        /// </summary>
        public override bool ChangeAmountAfterDebit(DataSet? billingEngineDataSet, int i_paiem, out double new_amount)
        {
            // Here you can change the new_amount and the amount attribute

            new_amount = 0;

            var piedv = billingEngineDataSet!.Tables["PIEDS_" + (billingEngineDataSet!.Tables.Contains("CLI") ? "V" : "A")].Rows[0];
            var idBon = xFunctions.xBonCadeau(piedv, "Solde", i_paiem);
            if (!string.IsNullOrEmpty(idBon))
            {
                double solde = Convert.ToDouble(idBon);
                var sum = 0.0;

                for (int i = 1; i < i_paiem; i++)
                {
                    sum += Convert.ToDouble(piedv[$"tot_paiem{i}"]);
                }

                new_amount = Math.Min(solde, Convert.ToDouble(piedv["net_dv"]) - sum);

                var paiem = xFunctions.xBonCadeau(piedv, i_paiem); // get actual payterm info
                var newPaiem = buildResult(new ResponseBonCadeau() { IdBon = Api.StrExtract(paiem, "<IdBon>", "</IdBon>"), Solde = solde, Consomme = new_amount });

                // String.Replace changes every exact occurrence of the old fragment text returned
                // for this slot.
                piedv[PiedVField] = piedv[PiedVField].ToString().Replace(paiem, newPaiem);
            }


            return true; // true = modify fields
        }

        public override List<PayTermHisCaiss> ChangeCmdSqlHiscaiss(DataSet? billingEngineDataSet, bool doPieds2, System.ComponentModel.BindingList<DataRow> pieds2)
        {
            // Empty when the footer has no BONCADEAU column. For each slot 1 to 10 with a card id,
            // adds an entry on IDBONCADPAYTERM with the slot number: with doPieds2, cancelling
            // entries for the cards in pieds2[0], then non-cancelling entries for the cards in the
            // current footer.
            var lst = new List<PayTermHisCaiss>();

            if (!billingEngineDataSet!.Tables["PIEDS_" + (billingEngineDataSet!.Tables.Contains("CLI") ? "V" : "A")].Columns.Contains(this.PiedVField))
                return lst;

            if (doPieds2) // only used for CREDIT local lookup
            {         // pieds2[0]                  : current pieds_v data from hiscaiss (including PiedvField)
                for (int i = 1; i <= 10; i++) // always remove all paiements
                {
                    var idBon = xFunctions.xBonCadeau(pieds2[0], "IdBon", i);
                    if (string.IsNullOrWhiteSpace(idBon)) continue;

                    lst.Add(new PayTermHisCaiss() { Cancel = true, NomCol = "IDBONCADPAYTERM", TypePaiem = i, ValCol = idBon }); // previously saved paiements are cancelled

                }
            }
            for (int i = 1; i <= 10; i++)
            {
                var idBon = xFunctions.xBonCadeau(billingEngineDataSet!.Tables["PIEDS_" + (billingEngineDataSet!.Tables.Contains("CLI") ? "V" : "A")].Rows[0], "IdBon", i);
                if (string.IsNullOrWhiteSpace(idBon)) continue;

                lst.Add(new PayTermHisCaiss() { Cancel = false, NomCol = "IDBONCADPAYTERM", TypePaiem = i, ValCol = idBon }); // new paiements are saved (for a legacy payterm just New is saved, no update)
            }


            return lst;
        }


        // if not implemented or returns false, type_paiem not changed 
        public override bool ChangeTypePaiemAfterDebit(DataSet? billingEngineDataSet, int i_paiem, out short new_type)
        {
            // Here you can change the new_type and the type attribute

            new_type = 0;

            return false;
        }

        // return null if no need to debit by EFT
        // return receipt if ok and receipt was added in running pieds_v
        // return empty string if nok and transaction should be stopped
        public override string RequestDebit(double montant, int appl_id, string mode_lib, string acode, RequestDebitStopDelegate requestDebitStopDelegate, MercatorController.IBillingEngine? billingEngine, int i_paiem)
        {
            // Every refusal below shows a message and returns null.
            lastMode = "";

            if (!enabled)
                return null;

            var form = (Form?)null;

            if (billingEngine != null)
            {
                // BillingForm is read by reflection so messages are shown over the billing window.
                var prop = billingEngine.GetType().GetProperty("BillingForm");
                form = (Form)prop.GetValue(billingEngine, null);
            }

            if (Math.Abs(montant).CompareTo(21474836.0, Globals.DecEuro) > 0)
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Amount is not allowed!", "Bedrag niet geldig!", "Montant non autorisé !"), form);
                return null;
            }

            var bonCadeau = Globals.MercatorUi.AskString(Api.Iif_langue(Api.ApiLangue, "Gift card?", "Cadeaubon?", "Bon cadeau ?"), "");
            if (string.IsNullOrWhiteSpace(bonCadeau))
                return null;

            // Only trailing spaces are removed; leading spaces stay part of the id.
            bonCadeau = bonCadeau.TrimEnd(); // string comparison : tested string must be possibly right padded with spaces -> char(x)!

            // A card whose id tag already appears in the footer is refused, so one document cannot
            // take the same card twice.
            if (billingEngine.PIEDS[PiedVField].ToString().Contains("<IdBon>" + bonCadeau + "</IdBon>"))
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Gift card already present in the document!", "Cadeaubon al aanwezig in document!", "Bon cadeau déjà présent dans le document !"), form);
                return null;
            }

            // The card id is passed as a Char parameter; an empty result means the card is
            // unknown.
            var data = Api.Zselect<ResponseBonCadeau>(Globals.RepData!, ReqSqlSoldeBonCadeau(true), new MercatorSqlParam("@id_bon", bonCadeau, SqlDbType.Char), new MercatorSqlParam("@date", billingEngine.PIEDS["date"]));
            if (data?.Count > 0)
            {
                // A card counts as empty when its balance is zero or less at Globals.DecEuro
                // decimals or, where sales lines have DATEBONCADEAUPAYTERM, when its latest
                // validity date is before the document date. Otherwise the fragment carries the id
                // and balance with Consomme 0, which ChangeAmountAfterDebit fills in later.
                if (data[0].Solde.CompareTo(0, Globals.DecEuro) <= 0 || (Globals.MercatorUi.LigneVContains("DATEBONCADEAUPAYTERM") && data[0].DateMaxBon < Convert.ToDateTime(billingEngine.PIEDS["date"])))
                    Api.Stop(Api.Iif_langue(Api.ApiLangue, "Empty gift card !", "Cadeaubon is leeg!", "Bon cadeau vide !"), form);
                else
                    return buildResult(data[0]);
            }
            else
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue, "Gift card not found!", "Cadeaubon niet gevonden!", "Bon cadeau introuvable !"), form);
            }
            return null;

        }

        private string buildResult(ResponseBonCadeau bonCadeau)
        {
            // Numbers use the current culture, so 12.5 may be written as 12,5;
            // ChangeAmountAfterDebit reads the id back with Api.StrExtract.
            var result = $"<IdBon>{bonCadeau.IdBon}</IdBon>" +
                         $"<Solde>{bonCadeau.Solde}</Solde>" +
                         $"<Consomme>{bonCadeau.Consomme}</Consomme>";
            return result;
        }

        // Is called for each pieds_v and must return not enabled is payterm is not used -> Enabled = false 

        public override RetIsPaymentReadyForPayTerm GetRetIsPaymentReady(int i_paiem, double amount, object type_paiem, string id_dev_pieds, object dev, System.Data.DataSet billingEngineDataSet, bool multipleCurrency, ApiLangues langue)
        {
            // Returns null, leaving the type to another payterm, when no PAIEM row matches the
            // type or its label doesn't contain Lib; without a dataset the label comes from
            // querying paiem in the given language, and a non-numeric type or failed query gives
            // Error.
            var ret = new RetIsPaymentReadyForPayTerm();

            DataRow[] dr;
            if (billingEngineDataSet != null)
            {
                dr = billingEngineDataSet.Tables["PAIEM"].Select("type=" + type_paiem.ToString());
            }
            else
            {
                if (!int.TryParse(type_paiem.ToString(), out var typePaiemValue))
                {
                    ret.Error = true;
                    return ret;
                }
                DataSet ds = Api.Zselect(Globals.RepData, string.Format("select type,libelle_{0} as libelle from paiem where type = " + typePaiemValue.ToString(), langue.ToString()));
                if (ds == null)
                {
                    ret.Error = true;
                    return ret;
                }
                dr = ds.Tables[0].Select();
            }
            if (dr.Length == 0)
                return null;

            if (!dr[0]["libelle"].ToString().ToUpper().Contains(Lib.ToUpper()))
                return null;    // not the corresponding lib -> this payterm isnt the one used

            // A zero amount, rounded to two decimals, returns without setting Amount or Enabled.
            if (Math.Round(amount, 2) == 0)
                return ret;


            ret.Amount = amount;

            // The payment currency (dev with multiple currencies, else the document currency) must
            // equal the ID_DEV_BAS parameter, or the cashier is stopped and Error is set.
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

            ret.Enabled = true;


            return ret;

        }

        // static methods !
        // ----------------
        // needed for update manager
        public static List<string[]> PerformUpdateAnyTable()
        {
            // From version 10.10, with IDBONCADPAYTERM on sales lines, asks for the BONCADEAU
            // column that init checks; each entry is table, column and definition.
            var str = new List<string[]>();

            if (Globals._mercatorVersion2 >= new Version("10.10"))
            {
                if (Globals.MercatorUi.LigneVContains("IDBONCADPAYTERM"))
                {
                    str.Add(new[] { "PIEDS_V", "BONCADEAU", "varchar(MAX) NOT NULL default ''" });
                }
            }

            return str;
        }

        // to add param lines to posparam plugins !
        public static Dictionary<string, string> AddParamPos()
        {
            return new Dictionary<string, string>();
        }
        public static string NomParams()
        {
            //  il est strictement interdit de rajouter des paramètres d’un autre type que le(s) seul(s) gérés par Mercator 

            return (Globals._mercatorVersion2 >= new Version("10.10") && Globals.MercatorUi.LigneVContains("IDBONCADPAYTERM")) ? "PARAMBONCADEAU" : "";

        }
        public static string PerformUpdate()
        {
            // Builds a SQL script inserting each missing PARAMBONCADEAU option once; each array
            // holds the default value, then the labels for libelle_f, libelle_n, libelle_e and
            // libelle_d. Defaults also go into Globals._params for keys not yet there.
            var sb = new StringBuilder();
            // new setup !
            if (Globals._mercatorVersion2 >= new Version("10.10"))
            {
                if (Globals.MercatorUi.LigneVContains("IDBONCADPAYTERM"))
                {

                    var dic = new Dictionary<string, string[]>()
                    {
                        { "BCPAY_STOP", new[]{ "Stop", "Confirmation paiement",    "Betalingsbevestiging", "Payment confirmation",   "Zahlungsbestätigung" } },
                        { "PRINT_BC", new[]{ "NO", "Impression bon cadeau",     "Cadeaubon afdrukking", "Gift card print-out",    "Geschenkkarte drucken" } },
                        { "BC_BACK", new[]  { "NON", "Sauvegarde bon cadeau",     "Bewaren van cadeaubon", "Save gift card",        "Geschenkkarten speichern" } },
                        { "BC_GENID", new[] { "AUTO", "Génération de l'identifiant du bon cadeau",   "Genereren van cadeaubon-ID", "Generation of the gift card identifier","Generierung der Geschenkkartenkennung" } },
                        { "BC_VALID", new[] { "0",  "Nombre de jours de validité du bon cadeau",   "Aantal dagen geldigheid van de cadeaubon", "Number of days of validity of the gift voucher","Anzahl der Gültigkeitstage der Geschenkkart" } },

                    };

                    foreach (var x in dic)
                    {

                        sb.AppendFormat("if not exists(select * from OPTIONS (NOLOCK) where (type='{0}') and (stem='PARAMBONCADEAU')) \r\n", x.Key);
                        sb.AppendFormat("    insert into OPTIONS (type,valeur,stem,libelle_f,libelle_n,libelle_e,libelle_d) values ('{0}','{1}','PARAMBONCADEAU','{2}','{3}','{4}','{5}') \r\n",
                                                x.Key,
                                                Api.UnquoteSql(x.Value[0]), Api.UnquoteSql(x.Value[1]), Api.UnquoteSql(x.Value[2]), Api.UnquoteSql(x.Value[3]), Api.UnquoteSql(x.Value[4])
                                                );

                        // With a null _params, ContainsKey yields null, which is not equal to
                        // false, so nothing is added.
                        if (Globals._params?.ContainsKey(x.Key) == false)
                            Globals._params.Add(x.Key, x.Value[0]);

                    }
                }

            }
            return sb.ToString();
        }

        public static string ReqSqlForInit()
        {
            // Older versions get a one-row placeholder query instead of the options.
            var sb = new StringBuilder();
            if (Globals._mercatorVersion2 >= new Version("10.10"))
                sb.AppendLine(@"select type,valeur from OPTIONS (NOLOCK) where stem='PARAMBONCADEAU'");
            else
                sb.AppendLine(@"select 'no_boncadeau' as no_boncadeau");

            return sb.ToString();
        }

        public static PayTerm Init(System.Data.DataTable dt)
        {
            // An empty option table returns null, as a missing IDBONCADPAYTERM column does, so no
            // payterm is created. Otherwise each row's first column is a key and its second the
            // value, overwriting any default.
            if (Globals.MercatorUi.LigneVContains("IDBONCADPAYTERM"))
            {
                if (dt.Rows.Count == 0) // eventually table options deleted -> put empty paramaters
                    dt = null;

                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!Globals._params.ContainsKey(dr[0].ToString()))
                            Globals._params.Add(dr[0].ToString(), "");

                        Globals._params[dr[0].ToString()] = dr[1].ToString();
                    }

                    var des = new PayTermBonCadeau();
                    return des;       // init PayTerm for each EFT plugin
                }
            }
            return null;
        }

        // functions needed for the plugin
        // ----------------------

        public static string ReqSqlSoldeBonCadeau(bool withDate)
        {

            // Balance is the net total of sale lines carrying the card id minus the solde already
            // booked for it in hiscaiss, rounded to Globals.DEC_DEV_B_PU decimals: lines of 100
            // and 30 booked give 70. With withDate and the date column on sales lines, DateMaxBon
            // is the latest validity date on those lines.
            return $@"select IdBon, round(sum(solde),{Globals.DEC_DEV_B_PU}) as Solde{(withDate && Globals.MercatorUi.LigneVContains("DATEBONCADEAUPAYTERM")? " ,(select max(dateboncadeaupayterm) from lignes_v where idboncadpayterm=@id_bon) as DateMaxBon":"")} from (select idboncadpayterm as idbon, sum(tot_net_ti) as Solde from lignes_v where idboncadpayterm=@id_bon group by idboncadpayterm union select idboncadpayterm as idbon,-sum(solde) from hiscaiss where idboncadpayterm=@id_bon group by idboncadpayterm)t group by idbon";
        }

        public override void ToolsMenu(IMenuElement parentMenu) { }
    }

    /// <summary>
    /// Holds one row of the balance query; Consomme is not a query column and holds the amount used
    /// once ChangeAmountAfterDebit sets it.
    /// </summary>
    public class ResponseBonCadeau
    {
        public string IdBon { get; set; }
        public double Solde { get; set; }
        public double Consomme { get; set; }
        public DateTime DateMaxBon { get; set; }
        public ResponseBonCadeau()
        {
        }
    }
}
