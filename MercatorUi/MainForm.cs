/*
 * The main window, and the user interface that the controller reads through IMainMercatorUi: the
 * current user, the holidays, the SQL Server version and the column lists, read from the database
 * of the data folder once it is open, empty before. After the user's login it starts the payment
 * terminals the licence allows, adds their entries to the Tools menu, and logs them off and
 * disposes of them when it closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MercatorApi;
using MercatorController;
using ValreZo;
using ZenmeRio;

namespace MercatorUi
{
    public class MainForm : Form, IMainMercatorUi
    {
        private readonly string repData;
        private readonly Label statusLabel;
        private DataTable piedvColumns, ligneVColumns;
        internal readonly ToolStripMenuItem ToolsMenu;
        internal List<PayTerm> PayTerms { get; private set; } = new List<PayTerm>();

        public MainForm(string repData)
        {
            this.repData = repData;
            Text = "Mercator - " + repData;
            ClientSize = new Size(640, 400);
            statusLabel = new Label { Dock = DockStyle.Bottom, Height = 24 };
            Controls.Add(statusLabel);
            ToolsMenu = new ToolStripMenuItem(Api.Iif_langue(Api.ApiLangue, "Tools", "Extra", "Outils"));
            MenuStrip menu = new MenuStrip();
            menu.Items.Add(ToolsMenu);
            Controls.Add(menu);
            MainMenuStrip = menu;
        }

        public void Notify(string message) => statusLabel.Text = message;

        /// <summary>
        /// Opens the folder's database (its errors shown through Api.Stop) and reads what the
        /// controller asks of the user interface.
        /// </summary>
        public void OpenDatabase(string userId)
        {
            using (MercatorSqlConnection connection = new MercatorSqlConnection(repData, true))
            {
                if (connection.Connection == null)
                    return;
                Globals.DatabaseName = connection.Connection.Database;
                SqlServerMajorVersion = int.Parse(connection.Connection.ServerVersion.Split('.')[0]);
                DataSet ds = Api.Zselect(connection, "select * from USERS (NOLOCK) where id=@id; select date from HOLIDAYS (NOLOCK); select top 0 * from PIEDS_V; select top 0 * from LIGNES_V; select top 0 * from STOCK",
                    new MercatorSqlParam("@id", userId, SqlDbType.Char));
                if (ds == null)
                    return;
                CurrentUser = ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0] : null;
                Holidays = ds.Tables[1];
                piedvColumns = ds.Tables[2];
                ligneVColumns = ds.Tables[3];
                SigStockFieldsListForSelectRtrimNoBytes = string.Join(",", ds.Tables[4].ColumnsEnumerable(c => c.DataType != typeof(byte[]))
                    .Select(c => c.DataType == typeof(string) ? $"rtrim({c.ColumnName}) as {c.ColumnName}" : c.ColumnName));
                Notify(Api.Iif_langue(Api.ApiLangue, IifLangueEnum.OpeningDatabase) + " " + connection.Connection.Database);
            }
            if (CurrentUser != null)
                StartPayTerms();
        }

        private void StartPayTerms()
        {
            PayTerms = (PayTerm.InitAllPayTerm() ?? new List<PayTerm>()).Where(p => p != null).ToList();
            foreach (PayTerm payTerm in PayTerms)
            {
                payTerm.AfterLogin();
                payTerm.ToolsMenu(new MenuElement(ToolsMenu));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (PayTerm payTerm in PayTerms)
                {
                    payTerm.AfterLogoff();
                    payTerm.Dispose();
                }
                PayTerms.Clear();
            }
            base.Dispose(disposing);
        }

        public DataRow CurrentUser { get; private set; }
        public int SqlServerMajorVersion { get; private set; }
        public DataTable Holidays { get; private set; }
        public string SigStockFieldsListForSelectRtrimNoBytes { get; private set; }
        public Form StarterMainForm => this;
        /// <summary>The identity-card reader: PC/SC ("NATIVE").</summary>
        public string SmartCardName { get; set; } = "NATIVE";

        public bool PiedvContains(string s) => piedvColumns?.Columns.Contains(s) == true;
        public bool LigneVContains(string s) => ligneVColumns?.Columns.Contains(s) == true;

        /// <summary>
        /// A payment terminal's report (its values, then its rows) in a window of its own; the
        /// report layout named is the report engine's, which this host doesn't have.
        /// </summary>
        public void PayTermReport(DataTable data, Dictionary<string, object> values, string reportName)
        {
            var text = new System.Text.StringBuilder();
            foreach (var value in values)
                text.AppendLine(value.Key + ": " + value.Value);
            foreach (DataRow row in data.Rows)
                text.AppendLine(string.Join("\r\n", row.ItemArray));
            var report = new Form { Text = reportName, ClientSize = new Size(420, 480) };
            report.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9f), Text = text.ToString().Replace("\r\n", "\n").Replace("\n", "\r\n") });
            report.Show(this);
        }

        public string AskString(string message, string defaultValue) => Api.AskString(message, defaultValue);

        public string FieldsListForSelectNoMemoNoBytes(string module) => "*";
        public DataTable InfoCollationLength(string table) => null;
        public void ChangeIifLangue(ref string text_d, ref string text_e, ref string text_n, ref string text_f) { }
    }

    /// <summary>
    /// A menu entry that the payment terminals add theirs under.
    /// </summary>
    internal class MenuElement : IMenuElement
    {
        private readonly ToolStripMenuItem item;

        public MenuElement(ToolStripMenuItem item)
        {
            this.item = item;
        }

        public IMenuElement Add(string text, EventHandler clickHandler, bool enabled)
        {
            ToolStripMenuItem child = new ToolStripMenuItem(text, null, clickHandler) { Enabled = enabled };
            item.DropDownItems.Add(child);
            return new MenuElement(child);
        }

        public IMenuElement AddWithBeginGroup(string text, EventHandler clickHandler, bool enabled)
        {
            if (item.DropDownItems.Count > 0)
                item.DropDownItems.Add(new ToolStripSeparator());
            return Add(text, clickHandler, enabled);
        }

        public string Text => item.Text;

        public bool Enabled
        {
            get => item.Enabled;
            set => item.Enabled = value;
        }
    }
}
