/*
 * Wraps a COM accounting component created from a ProgID and drives it by late-bound calls. The
 * constructor validates rights, registry access and the enabled parameter set, then creates the
 * object, calls Init, checks its ApiVersion against the expected number for the connector code,
 * and embeds its window in the main form. Each public method then invokes one method on the same
 * object, reads a string or boolean result and reports it through Api.Stop. A failure at any step
 * releases the object and leaves IsIntanciated false, so later calls find no worker.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;

using CalvoDex;

using Microsoft.Win32;
using System.Data.SqlClient;

using TorlevikApi;

using TorlevikController;

using System.Data;

namespace DalraLin
{
    /// <summary>
    /// Connecteur vers le module comptable
    /// </summary>
    public class LegacyAccConnector : IDisposable
    {
        /// <summary>
        /// Late-bound COM instance that every business call goes through with InvokeMember; null
        /// means construction stopped early or a call failed and released it.
        /// </summary>
        private object m_Worker = null;

        /// <summary>
        /// Indique que le composant est correctement instancié
        /// </summary>
        public bool IsIntanciated { get { return m_Worker != null; } }

        /// <summary>
        /// Connector code passed as X_COMPTA; GetExpectedApiVersion selects the expected API
        /// version from it.
        /// </summary>
        private string m_Code;
        /// <summary>
        /// Value of the dossier argument; PostIntoAccounting sends it as a third argument only when
        /// it is not null or empty.
        /// </summary>
        private string m_MomentCode;
        /// <summary>
        /// Parameter-set alias, also written to the archive row after a successful export.
        /// </summary>
        private string m_ParamAlias;

        /// <summary>
        /// Constructeur
        /// </summary>
        public LegacyAccConnector(string X_COMPTA, string mainDir,
                      string userId, string accountingParamAlias, string accountingTitle,
                      bool isOs64bits,
                      Rectangle windowsRect,
                      int dotnet_hwnd, bool hide_after_init2, string dossier, Form mainForm)
        {
            // Runs before any field is set or any check is made, so it also runs for callers that
            // are then refused.
            General.CheckInit();

            m_Code = X_COMPTA; // Sauvegarde du nom du connecteur
            m_ParamAlias = accountingParamAlias;
            m_MomentCode = dossier;

            // Non-superusers get an exception rather than a message, so the caller must catch it;
            // no worker exists at that point.
            if (!Globals.IsSuperUser)
                throw new ApplicationException("Cette fonctionnalité n'est pas disponible.");

            // Adresse des COM doit être dispo et l'installation faite précédement
            RegistryKey rkUserParametres;
            // On a 64-bit OS the key is opened through the 64-bit registry view; otherwise the
            // default view is used.
            if (isOs64bits)
                rkUserParametres = Api.RegistryOpenSubKey(Registry.LocalMachine, "SOFTWARE\\Classes",
                      false, Api.RegWow64Options.KEY_WOW64_64KEY);
            else
                rkUserParametres = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Classes");
            // The key is only tested for existence and closed at once; when it cannot be opened
            // the constructor returns with no worker created.
            if (rkUserParametres == null)
            {
                Api.Stop(Api.Iif_langue(Api.ApiLangue,
                    "Cette fonctionnalité n'est pas disponible.",
                    "Impossible d'accéder à la base de registre Windows")); return;
            }
            rkUserParametres.Close();
            rkUserParametres = null;

            DataSet dsAccParam;
            string mmreck;

            using (TorlevikSqlConnection sql =
                        new TorlevikSqlConnection(Globals.Database, true))
            {
                // Without a connection the constructor returns, leaving m_Worker null.
                if (sql.Connection == null) return;

                // mmreck is the select text followed by the connection string with every
                // "Parameters" and "{" removed; it is passed to Init as its third argument.
                mmreck = "Select * from PJ_LEGACY_ACC_MMRECK " +
                                 sql.ConnectionString.Replace("Parameters", "").Replace("{", "");
                // Drops the last character of the assembled text.
                mmreck = mmreck.Substring(0, mmreck.Length - 1);

                string sqlRequest = "Select * from PJ_LEGACY_ACC_PARAM WHERE PAR_ALIAS= @PAR_ALIAS";

                // Paramètres du connecteur
                dsAccParam = Api.Zselect(sql, sqlRequest,
                                    new TorlevikSqlParam("@PAR_ALIAS",
                                        accountingParamAlias, SqlDbType.Char));

                // A null result returns before the COM object is created.
                if (dsAccParam == null) return;
                // Only the first row of the parameter set is checked; a false PAR_ENABLE shows a
                // message naming accountingTitle and stops construction.
                if (!Convert.ToBoolean(dsAccParam.Tables[0].Rows[0]["PAR_ENABLE"]))
                {
                    Api.Stop(string.Format(Api.Iif_langue(Api.ApiLangue,
                        "Le jeu de configuration \"{0}\" n'est pas activé.",
                        "The configuration set \"{0}\" is not active.", 106),
                        accountingTitle));
                    return;
                }
            }

            try
            {
                // The type is looked up through its registered ProgID; a null type means the
                // component is not registered and construction stops with a message.
                Type objType = Type.GetTypeFromProgID("PELRORIX.PelroRixApi");
                if ((object)objType == null) { Api.Stop("Contrôle introuvable"); return; }
                m_Worker = Activator.CreateInstance(objType);
            }
            catch (Exception exx)
            {
                m_Worker = null;
                Api.Stop(Api.Iif_langue(Api.ApiLangue,
                    "Impossible de charger le module métier... ",
                    "Loading of the business component failed...") + exx.Message + (exx.InnerException != null ? " " + exx.InnerException.Message : ""));
                return;
            }

            try
            {
                // Appel de la méthode PelroRixApi.Init()
                object[] args = new object[] { mainDir,
                        Api.Iif_langue(Api.ApiLangue, "Connecteur comptable ", "Accounting connector ") + accountingTitle,
                        mmreck, userId, accountingParamAlias,
                        windowsRect.Left, windowsRect.Top, windowsRect.Width, windowsRect.Height,
                        dotnet_hwnd };
                // Arguments are positional in late binding, so the order of the ten values built
                // above must match the component's Init signature; the window rectangle goes as
                // four separate integers.
                object res = m_Worker.GetType().InvokeMember("Init", BindingFlags.InvokeMethod, null, m_Worker, args);

                // Init must return a value convertible to true; false releases the worker through
                // Dispose, which also raises Disposing.
                if (!Convert.ToBoolean(res)) { Dispose(); return; }
            }
            catch (Exception exx)
            {
                // ReleaseWorker nulls m_Worker first, so the Dispose call below only raises
                // Disposing.
                ReleaseWorker();
                Api.Stop(Api.Iif_langue(Globals.Langue,
                    "Impossible d'initialiser le module métier... ",
                    "Initialization of the business component failed...") + exx.Message + (exx.InnerException != null ? " " + exx.InnerException.Message : ""));
                Dispose();
                return;
            }

            // Récupération de la version PelroRixApi
            int apiVersion;
            string apiVersionAsString;
            try
            {
                object[] args = new object[0];
                // The reply is a '|'-separated string whose first field is parsed as an integer
                // version and whose second field is named in the outdated message; "616|name"
                // gives 616.
                object reservedRes = m_Worker.GetType().InvokeMember("PelroRixApi.ApiVersion", BindingFlags.InvokeMethod, null, m_Worker, args);
                string reservedFirstLine = reservedRes.ToString();
                string[] reserved = reservedFirstLine.Split(new char[] { '|' });
                apiVersion = int.Parse(reserved[0]);

                // With code "PAGGI" the expected value is 607 and "2.19" is shown; an unknown code
                // throws, which lands in the catch below and releases the worker.
                if (apiVersion != GetExpectedApiVersion(out apiVersionAsString))
                {
                    // The worker is released before the message, but reserved still holds the text
                    // used in it.
                    Dispose();
                    Api.Stop(
                        Api.Iif_langue(Globals.Langue,
                            "Cette version du logiciel de transfert de données comptables est obsolète... Le connecteur actuel pour ",
                            "This version of the accounting data transfer software is outdated... The current connector for ")
                            + reserved[1] + " " +
                            string.Format(Api.Iif_langue(Globals.Langue,
                            "n'est plus à jour, le connecteur actualisé est en version {0}. veuillez contacter le support technique pour mise à jour...",
                            "is outdated, the updated connector is in version {0}. Please contact the technical support for update..."),
                            apiVersionAsString));
                    return;
                }
            }
            catch (Exception exx)
            {
                ReleaseWorker();
                Api.Stop(Api.Iif_langue(Globals.Langue,
                    "Impossible de charger le module métier... ",
                    "Loading of the business component failed...") + exx.Message + (exx.InnerException != null ? " " + exx.InnerException.Message : ""));
                Dispose();
                return;
            }

            System.IntPtr HWND;
            try
            {
                object[] args = new object[0];
                object res = m_Worker.GetType().InvokeMember("CreateUI", BindingFlags.InvokeMethod, null, m_Worker, args);

                // CreateUI returns the component's window handle as a number, converted to an
                // IntPtr.
                HWND = new System.IntPtr(Convert.ToInt32(res));
                // Reparents the component window into mainForm so it is shown inside the host
                // form.
                WMdll.SetParent(HWND, mainForm.Handle);
            }
            catch (Exception exx)
            {
                ReleaseWorker();
                Api.Stop(Api.Iif_langue(Globals.Langue,
                    "Impossible de créer l' IHM... ",
                    "Error while creating the worker GUI... ") + exx.Message + (exx.InnerException != null ? " " + exx.InnerException.Message : ""));
                Dispose();
                return;
            }

            if (hide_after_init2)
            {
                try
                {
                    object[] args = new object[0];
                    // HWND is called as a method to fetch the handle again; ShowWindow with 0 then
                    // hides that window.
                    object res = m_Worker.GetType().InvokeMember("HWND", BindingFlags.InvokeMethod, null, m_Worker, args);

                    HWND = new System.IntPtr(Convert.ToInt32(res));
                    WMdll.ShowWindow(HWND, 0); // 0 pour hide
                }
                catch (Exception exx)
                {
                    ReleaseWorker();
                    Api.Stop(Api.Iif_langue(Globals.Langue,
                        "Impossible de cacher l' IHM... ",
                        "Error while hiding the worker GUI") + exx.Message + (exx.InnerException != null ? " " + exx.InnerException.Message : ""));
                    Dispose();
                }
            } //if (hide_after_init2)
        }

        /// <summary>
        /// Evènement Disposing
        /// </summary>
        public event EventHandler Disposing;

        /// <summary>
        /// Libère les ressources
        /// </summary>
        public void Dispose()
        {
            // Releases the COM reference once and clears the field, so a second Dispose skips the
            // release.
            if (m_Worker != null)
            {
                int retour = System.Runtime.InteropServices.Marshal.ReleaseComObject(m_Worker);
                m_Worker = null;
            }

            // The event fires on every Dispose call, even when no worker was held.
            if (Disposing != null)
                Disposing(this, new System.EventArgs());
        }

        /// <summary>
        /// Same release as Dispose but without raising Disposing; used in catch blocks before a
        /// message is shown.
        /// </summary>
        private void ReleaseWorker()
        {
            if (m_Worker != null)
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_Worker);
            m_Worker = null;
        }

        /// <summary>
        /// Maps the connector code to the API version number the component must report and, through
        /// Version, the version text shown to the user; any other code throws ApplicationException.
        /// </summary>
        private int GetExpectedApiVersion(out string Version)
        {
            if (m_Code == "COMMANDER")
            {
                Version = "5.21";
                return 616;
            }
            if (m_Code == "PAGGI")
            {
                Version = "2.19";
                return 607;
            }
            if (m_Code == "IMPORTEXPORT")
            {
                Version = "2.9";
                return 609;
            }

            throw new ApplicationException("APIVERSION Code unknown");
        }

        #region "PUBLIC"

        /// <summary>
        /// Shares ExportData with ExportSuppliers; the flag selects the COM method and message
        /// offsets.
        /// </summary>
        public bool ExportCustomers()
        {
            return ExportData(false);
        }

        public bool ExportSuppliers()
        {
            return ExportData(true);
        }

        /// <summary>
        /// msg is an offset into numbered messages: customers use 15 and 22, suppliers 16 and 23.
        /// </summary>
        private bool ExportData(bool isSuppliers)
        {
            int msg;
            string method;
            if (!isSuppliers)
            {
                msg = 0;
                method = "ExportCustomers";
            }
            else
            {
                msg = 1;
                method = "ExportSuppliers";
            }

            try
            {
                // Text of message 15 or 16; the component returning exactly this text counts as
                // success, like an empty string.
                string noMsg = Api.Iif_langue(Globals.Langue, 15 + msg);

                object[] args = new object[0];
                object res = m_Worker.GetType().InvokeMember(method, BindingFlags.InvokeMethod,
                                    null, m_Worker, args);

                // On success an archive entry is recorded before true is returned; a failed insert
                // returns false without a message from this method.
                if (res is string && (res.ToString() == "" || res.ToString() == noMsg))
                {
                    using (SqlCommand sqlCmd = new SqlCommand("atArchiveInsert"))
                    {
                        // Owner is "LACCT_" plus the upper-cased method name,
                        // "LACCT_EXPORTCUSTOMERS" for customers.
                        sqlCmd.Parameters.AddWithValue("@AR_OWNER",
                        "LACCT_" + method.ToUpper()).SqlDbType = System.Data.SqlDbType.Char;

                        sqlCmd.Parameters.AddWithValue("@PAR_ALIAS", this.m_ParamAlias)
                                                .SqlDbType = System.Data.SqlDbType.Char;

                        DateTime now = DateTime.Today;
                        // Date sent as text day/month/year, with day and month padded to two
                        // digits, so day 7 of month 3 begins "07/03/".
                        sqlCmd.Parameters.AddWithValue("@AR_DATE", now.Day.ToString().PadLeft(2, '0') +
                                                         "/" + now.Month.ToString().PadLeft(2, '0') +
                                                         "/" + now.Year.ToString()).SqlDbType = System.Data.SqlDbType.Char;

                        if (Api.SqlExec(Globals.Database, sqlCmd))
                        {
                            Api.Stop(Api.Iif_langue(Globals.Langue, 15 + msg));
                            return true;
                        }

                        return false;
                    }
                }

                // Any other non-empty string is an error text: it is shown, then message 22 or 23
                // is added unless it is the same text.
                if (res is string)
                {
                    if (res.ToString() != "")
                    {
                        string smiley = Api.Iif_langue(Globals.Langue, 22 + msg);
                        Api.Stop(res.ToString());
                        if (smiley != res.ToString())
                            Api.Stop(smiley); // Et on ajoute le smiley...
                        return false;
                    }
                }
            }
            catch (Exception exx)
            {
                // After an exception the worker is released, so every later call on this instance
                // fails until a new connector is built.
                ReleaseWorker();
                Api.Stop(Api.Iif_langue(Globals.Langue,
                    "Impossible d'appeler la méthode ",
                    "Error while calling the method ") + Api.Proper(method) + " : " + exx.Message + (exx.InnerException != null ? " " + exx.InnerException.Message : ""));
            }

            // Reached after a reported error, after an exception, and when the result is not a
            // string.
            return false;
        }

        /// <summary>
        /// Méthode Métier
        /// </summary>
        public void CustomerBalances()
        {
            try
            {
                object[] args = new object[0];
                object res = m_Worker.GetType().InvokeMember("CustomerBalances", BindingFlags.InvokeMethod, null, m_Worker, args);

                // Only a non-empty string result is shown; other results are ignored.
                if (res is string)
                {
                    if (res.ToString() != "")
                        Api.Stop(res.ToString());
                }
            }
            catch (Exception exx)
            {
                ReleaseWorker();
                Api.Stop(Api.Iif_langue(Globals.Langue,
                    "Impossible d'appeler la méthode ",
                    "Error while calling the method ") + "CustomerBalances : " + exx.Message + (exx.InnerException != null ? " " + exx.InnerException.Message : ""));
            }
        }

        /// <summary>
        /// Méthode Métier
        /// </summary>
        public bool CustomerStatement(string id_cli)
        {
            try
            {
                object[] args = new object[] { id_cli };

                object res = m_Worker.GetType().InvokeMember("CustomerStatement", BindingFlags.InvokeMethod, null, m_Worker, args);

                // The result must convert to a boolean; a value that cannot raises in Convert, is
                // caught, and releases the worker.
                bool resBool = Convert.ToBoolean(res);
                return resBool;
            }
            catch (Exception exx)
            {
                ReleaseWorker();
                Api.Stop(Api.Iif_langue(Globals.Langue,
                    "Impossible d'appeler la méthode ",
                    "Error while calling the method ") + "CustomerStatement : " + exx.Message + (exx.InnerException != null ? " " + exx.InnerException.Message : ""));
                return false;
            }
        }

        /// <summary>
        /// Méthode Métier
        /// </summary>
        public Dictionary<string, DataTable> GetAccountingAccountingInfos()
        {
            bool hasCursors = false;

            try
            {
                object[] args = new object[0];
                // When the component reports no cursors, null is returned and no cursor is read.
                object resp = m_Worker.GetType().InvokeMember("HasAccountingCursors", BindingFlags.InvokeMethod, null, m_Worker, args);
                hasCursors = Convert.ToBoolean(resp);

                if (!hasCursors) return null;
            }
            catch (Exception exx)
            {
                ReleaseWorker();
                Api.Stop(Api.Iif_langue(Globals.Langue,
                    "Impossible d'atteindre le dictionnaire de données comptables... ",
                    "Error while getting accounting datas...") + exx.Message + (exx.InnerException != null ? " " + exx.InnerException.Message : ""));
                return null;
            }

            // Twelve aliases in a fixed order: mmdivise, mmreck_custom1 to mmreck_custom9, mmsaye
            // and mmwsal.
            List<string> cursorAliases = new List<string>();
            cursorAliases.Add("mmdivise");
            for (int i = 1; i <= 9; i++)
            {
                cursorAliases.Add("mmreck_custom" + i.ToString());
            }
            cursorAliases.Add("mmsaye");
            cursorAliases.Add("mmwsal");

            Dictionary<string, DataTable> dataTables = new Dictionary<string, DataTable>();
            foreach (var cursorAlias in cursorAliases)
            {
                var dt = CursorToDataTable(cursorAlias);
                // CursorToDataTable renames each table to its alias, so dictionary keys are the
                // aliases and cannot repeat; aliases that yield null are skipped, and the result
                // may be empty.
                if (dt != null) dataTables.Add(dt.TableName, dt);
            }

            return dataTables;
        }

        /// <summary>
        /// Méthode Métier
        /// </summary>
        public DataTable CursorToDataTable(string alias)
        {
            string result = null;

            try
            {
                object[] args = new object[] { alias };
                // The component returns the cursor as XML text; a non-string or empty reply gives
                // null.
                object res = m_Worker.GetType().InvokeMember("CursorToDataTable", BindingFlags.InvokeMethod, null, m_Worker, args);

                if (res is string && res.ToString() != "")
                    result = res.ToString();
                else return null;
            }
            catch (Exception exx)
            {
                ReleaseWorker();
                Api.Stop(Api.Iif_langue(Globals.Langue,
                    "Impossible d'appeler la méthode ",
                    "Error while calling the method ") + "CursorToDataTable(" + alias + " : " + exx.Message + (exx.InnerException != null ? " " + exx.InnerException.Message : ""));
                return null;
            }

            DataSet dataSet = new DataSet();

            using (StringReader stringReader = new StringReader(result))
            {
                try
                {
                    // A parse failure is only reported; execution continues and the table-count
                    // check below decides the result.
                    var readResult = dataSet.ReadXml(stringReader);
                }
                catch (Exception exx)
                {
                    Api.Stop("CursorToDataTable('" + alias + " : " + exx.Message);
                }
            }

            if (dataSet == null || dataSet.Tables.Count == 0) return null;

            // Only the first table is kept and renamed to the alias so callers can key on it.
            dataSet.Tables[0].TableName = alias;
            Api.TrimEndDataTable(dataSet.Tables[0]);
            // Copy returns a table not owned by the DataSet, so the caller can add it to another
            // DataSet.
            return dataSet.Tables[0].Copy();
        }

        /// <summary>
        /// Méthode Métier
        /// </summary>
        public bool PostIntoAccounting(DateTime date1, DateTime date2)
        {
            try
            {
                object[] args;
                // The three-argument form is used only when a dossier value was given to the
                // constructor.
                if (String.IsNullOrEmpty(m_MomentCode))
                    args = new object[] { date1, date2 };
                else
                    args = new object[] { date1, date2, m_MomentCode };

                object res = m_Worker.GetType().InvokeMember("PostIntoAccounting", BindingFlags.InvokeMethod, null, m_Worker, args);

                // Message 21, taken in Api.ApiLangue, marks success together with an empty string,
                // and is shown before true is returned.
                string noMsg = Api.Iif_langue(Api.ApiLangue, 21);

                if (res is string)
                {
                    if (res.ToString() == "" || res.ToString() == noMsg)
                    {
                        Api.Stop(noMsg);
                        return true;
                    }
                }

                if (res is string)
                {
                    if (res.ToString() != "")
                    {
                        string smiley = Api.Iif_langue(Globals.Langue, 20);
                        // A reply starting with "LOGERROR" carries a log: the eight characters of
                        // that marker are cut off and the rest goes to the main form's
                        // ShowLogErrors, followed by message 20.
                        if (res.ToString().StartsWith("LOGERROR"))
                        {
                            StringBuilder sb = new StringBuilder(res.ToString().Substring(8));
                            Globals.currentFrmMain.ShowLogErrors(sb);
                            Api.Stop(smiley);
                        }
                        else
                        {
                            // Other error texts are shown, then message 20 is added unless it is
                            // the same text.
                            Api.Stop(res.ToString());
                            if (smiley != res.ToString())
                                Api.Stop(smiley); // Et on ajoute le smiley...
                        }
                        return false;
                    }
                }
            }
            catch (Exception exx)
            {
                ReleaseWorker();
                Api.Stop(Api.Iif_langue(Globals.Langue,
                    "Impossible d'appeler la méthode ",
                    "Error while calling the method ") + "PostIntoAccounting : " + exx.Message + (exx.InnerException != null ? " " + exx.InnerException.Message : ""));
            }

            // Returned after a reported error, after an exception, and when the reply is not a
            // string.
            return false;
        }

        #endregion
    }
}
