using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using TorlevikApi;
using TorlevikCtrl;
using TorlevikTicket;

namespace ZenmeRio
{
    /// <summary>
    /// Base class for a pay term
    /// </summary>
    public abstract class PayTerm : IDisposable
    {
        public abstract string Lib { get; }

        #region Enabled & CurrentMode

        protected bool enabled = false;
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        protected string lastMode = "";
        public string LastMode { get { return lastMode; } }

        #endregion

        /// <summary>
        /// Check if the payment is ready
        /// modifies in particular the type_paiem
        /// </summary>
        public abstract RetIsPaymentReadyForPayTerm GetRetIsPaymentReady(int i_paiem, double amount, object type_paiem, string id_dev_pieds, object dev, DataSet billingEngineDataSet, bool multipleCurrency, ApiLangues langue);

        /// <summary>
        /// Debiting
        /// </summary>
        /// <returns></returns>
        public abstract string RequestDebit(double montant, int appl_id, string mode_lib, string acode, RequestDebitStopDelegate requestDebitStopDelegate, TorlevikController.IBillingEngine billingEngine, int i_paiem);

        /// <summary>
        /// change type paiement after debit
        /// </summary>
        public abstract bool ChangeTypePaiemAfterDebit(DataSet billingEngineDataSet, int i_paiem, out short new_type);


        /// <summary>
        /// Init something in the tools menu
        /// </summary>
        /// <param name="parentMenu"></param>
        public abstract void ToolsMenu(IMenuElement parentMenu);


        /// <summary>
        /// This is called after a successful login in real mode or local mode
        /// </summary>
        public abstract void AfterLogin();
        public abstract void AfterLogoff();


        /// <summary>
        /// Called when the application is terminated
        /// </summary>
        public virtual void Dispose()
        {
            // default implementation does nothing
        }


        #region Pied helpers

        /// <summary>
        /// list of modes that go in a distinctive pay_term_xxx
        /// </summary>
        private static List<string> allPayTerms = new List<string>(new string[] { "pay_term_esso", "pay_term_ammur", "pay_term_tcu" });
        public static List<string> AllPayTerms { get { return allPayTerms; } }


        /// <summary>
        /// set modes that are not set to 0. By default they are to empty string by _pied_debut
        /// This is to allow the addition of new paterm in the db
        /// </summary>
        /// <param name="PIEDS"></param>
        public static void SetPiedToZeros(DataRow PIEDS)
        {
            foreach (string i in allPayTerms)
            {
                if (PIEDS.Table.Columns.Contains(i))
                {
                    if (PIEDS[i].ToString() == "") PIEDS[i] = "0";
                }
            }
        }


        /// <summary>
        /// set modes that are not readonly to empty. By default they are to 0 by _pied_fin
        /// </summary>
        /// <param name="PIEDS"></param>
        public static void SetPiedToEmpty(DataRow PIEDS)
        {
            foreach (string i in allPayTerms)
            {
                if (PIEDS.Table.Columns.Contains(i))
                {
                    if (!PIEDS.Table.Columns[i].ReadOnly)
                        PIEDS[i] = "";
                }
            }
        }


        #endregion
    }
}
