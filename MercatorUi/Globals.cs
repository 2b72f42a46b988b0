/*
 * The classes of the host that the libraries look up by name in the assembly that called
 * General.InitController, with the members they read.
 */
namespace MercatorUi
{
    public static class Globals
    {
        public static int DEC_DEV_B_PU => 2;

        public static string DatabaseName { get; internal set; } = "";

        public static bool IsMercatorSelfScan => false;
    }

    public static class Dialogs
    {
        /// <summary>
        /// Asks which worksheet of a workbook to import: its index, or -1 when cancelled.
        /// </summary>
        public static int AskWorksheet(string[] names)
        {
            using (var form = new System.Windows.Forms.Form { Text = "Excel", FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen, ClientSize = new System.Drawing.Size(300, 240) })
            {
                var list = new System.Windows.Forms.ListBox { Location = new System.Drawing.Point(12, 12), Size = new System.Drawing.Size(276, 180) };
                list.Items.AddRange(names);
                list.SelectedIndex = names.Length > 0 ? 0 : -1;
                var ok = new System.Windows.Forms.Button { Text = "OK", DialogResult = System.Windows.Forms.DialogResult.OK, Location = new System.Drawing.Point(132, 204) };
                var cancel = new System.Windows.Forms.Button { Text = MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, MercatorApi.IifLangueEnum.Cancel), DialogResult = System.Windows.Forms.DialogResult.Cancel, Location = new System.Drawing.Point(213, 204) };
                list.DoubleClick += (s, e) => form.DialogResult = System.Windows.Forms.DialogResult.OK;
                form.Controls.AddRange(new System.Windows.Forms.Control[] { list, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog(MercatorApi.Api.iw) == System.Windows.Forms.DialogResult.OK ? list.SelectedIndex : -1;
            }
        }
    }

    namespace Reporting
    {
        public static class ReportingStatic
        {
            /// <summary>
            /// The report engine of the host; none is started here.
            /// </summary>
            public static object Reporting { get; set; }
        }
    }
}
