using System.Data;
using CalvoRia.Classes;
using CalvoRia.Controls;
using CalvoRia.EditCustomizers;

namespace CalvoRia
{
    /// <summary>
    /// The billing document's edit page in its plainest form (the app's form engine, which builds a
    /// document's edit controls from the server's descriptions, isn't in this tree). The footer row
    /// (PIEDS_V or PIEDS_A) and the lines (LIGNES_V, LIGNES_A) are read through the server's run-SQL;
    /// each footer column gets an entry; the customizer the app is given for billing documents sees
    /// them through CommonDescriptor and is called as EditCustomizers.Extensions names the moments:
    /// init once loaded, before save (which may cancel it), after save, and on a modified close. The
    /// save writes the changed footer columns through the server in one UPDATE with parameters.
    /// </summary>
    public class EditBillingPage : BackButtonPage
    {
        /// <summary>The customizer of billing documents (the app's plug-in), or none.</summary>
        public static Func<BaseEditBillingCustomizer.ConstructorParams, BaseEditBillingCustomizer> Customizer { get; set; }

        readonly EditBillingDescriptor descriptor;
        readonly string footers;
        readonly CommonDescriptor common = new() { Controls = [], ScrollView = new ScrollView() };
        BaseEditBillingCustomizer customizer;
        DataRow footer;

        public EditBillingPage(EditBillingDescriptor descriptor)
        {
            this.descriptor = descriptor;
            footers = "PIEDS_" + descriptor.BillingTypeVA;
            common.Page = this;
            common.ActivityIndicator = descriptor.ActivityIndicator;
            Title = descriptor.BillingJournal + " " + descriptor.BillingPiece;
            Content = common.ScrollView;
            var validate = new ToolbarItemValidate();
            validate.Clicked += async (_, _) => await Validate();
            var cancel = new ToolbarItemCancel();
            cancel.Clicked += async (_, _) => await Close();
            ToolbarItems.Add(validate);
            ToolbarItems.Add(cancel);
            BackButtonPressed += async (_, _) => await Close();
        }

        /// <summary>Opens the document over the descriptor's page (EditBillingDelegate).</summary>
        public static async Task Open(EditBillingDescriptor descriptor)
        {
            var page = new EditBillingPage(descriptor);
            if (await page.load())
                await descriptor.Page.Navigation.PushAsync(page);
        }

        async Task<bool> load()
        {
            RunSqlDescriptor.Parameter[] id = [new("id", descriptor.BillingId)];
            var document = await BaseCustomPage.GetRunSqlDataSet($"select * from {footers} where id = @id; select * from LIGNES_{descriptor.BillingTypeVA} where id = @id", id);
            if (document.Error != null || document.Result.Tables[0].Rows.Count == 0)
            {
                await Dialogs.Stop(descriptor.Page, document.Error ?? descriptor.BillingId + " ?");
                return false;
            }
            footer = document.Result.Tables[0].Rows[0];
            common.Lignes = new DataTableContainer(document.Result.Tables[1]);
            var layout = new VerticalStackLayout();
            // the key names the document and its lines: it is neither edited nor saved
            foreach (DataColumn column in footer.Table.Columns.Cast<DataColumn>().Where(c => !c.ColumnName.Equals("id", StringComparison.OrdinalIgnoreCase)))
            {
                var entry = new EditEntry(column.ColumnName, footer[column]);
                var defaultValue = descriptor.DefaultValues?.FirstOrDefault(d => d.ColumnName == column.ColumnName);
                if (defaultValue != null)
                    entry.Text = defaultValue.Value;
                entry.TextChanged += (_, _) => common.IsModified = true;
                common.Controls.Add(entry);
                layout.Add(new Label { Text = column.ColumnName });
                layout.Add(entry);
            }
            common.ScrollView.Content = layout;
            if (Customizer != null)
            {
                customizer = Customizer(new BaseEditBillingCustomizer.ConstructorParams
                {
                    CommonDelegate = () => common,
                    BillingTypeVA = descriptor.BillingTypeVA.ToString(),
                    BillingId = descriptor.BillingId,
                    BillingJournal = descriptor.BillingJournal,
                    BillingPiece = descriptor.BillingPiece,
                    BillingType = descriptor.BillingType,
                    BillingTargetSequence = descriptor.BillingTargetSequence,
                });
                customizer.OnInit(new BaseEditCustomizer.InitEventArgs(false));
                await customizer.OnInitAsync(new BaseEditCustomizer.InitEventArgs(false));
            }
            common.IsModified = false;
            return true;
        }

        /// <summary>Saves the document unless the customizer cancels, then leaves as the descriptor asks.</summary>
        public async Task<bool> Validate()
        {
            if (customizer != null && (await customizer.BeforeSaveSafe(this, false)).CancelSave)
                return false;
            var changed = common.Controls.OfType<EditEntry>().Where(e => !Equals(e.Text, e.Original)).ToList();
            if (changed.Count > 0)
            {
                var parameters = changed.Select((e, i) => new RunSqlDescriptor.Parameter("p" + i, e.Text)).Append(new("id", descriptor.BillingId)).ToArray();
                string sets = string.Join(", ", changed.Select((e, i) => $"{e.Source} = @p{i}"));
                var saved = await BaseCustomPage.GetRunSqlDataSet($"update {footers} set {sets} where id = @id", parameters);
                if (saved.Error != null)
                {
                    await Dialogs.Stop(this, saved.Error);
                    return false;
                }
            }
            if (customizer != null)
                await customizer.AfterSaveSafe(this, false);
            common.IsModified = false;
            for (int i = 0; i < Math.Max(1, descriptor.PopAfterValidation); i++)
                await Navigation.PopAsync();
            return true;
        }

        async Task Close()
        {
            if (common.IsModified && customizer != null && (await customizer.CloseNoSaveSafe(this)).CancelClose)
                return;
            await Navigation.PopAsync();
        }

        /// <summary>An entry of one footer column.</summary>
        class EditEntry : Controls.Entry, IEditEntry
        {
            public readonly string Original;

            public EditEntry(string source, object value)
            {
                Source = source;
                Text = Original = value == DBNull.Value ? "" : Convert.ToString(value);
            }

            public object Value => Text;
            public int Decimals { get; set; }
            public bool AutoAddLine { get; set; }
            public object DefaultLineValue { get; set; }
            public bool PreserveValue { get; set; }
            public char QuantityChar { get; set; }
            public string SourceNextFocus { get; set; }
            public bool NoResetItem { get; set; }
            public decimal DecimalValue { get => MercatorApi.Api.ValSafeDecimal(Text); set => Text = MercatorApi.Api.Transform(value, Decimals); }
            public bool PreserveAfterTargetSigSelection => false;
            public string TagString { get; set; }
            public void PageCreated(Page page) { }
            public void ResetValue() => Text = Original;
        }

        /// <summary>The lines, as a table and as an observable list of its rows.</summary>
        class DataTableContainer : IDataTableContainer
        {
            public DataTableContainer(DataTable table)
            {
                DataTable = table;
                foreach (DataRow row in table.Rows)
                    Rows.Add(row);
            }

            public DataTable DataTable { get; }
            public ZalvoVex.PlatformMaui.RefreshableObservableCollection<DataRow> Rows { get; } = new();
            public bool IsModified { get; private set; }
            public void ClearAllRows() { DataTable.Clear(); Rows.Clear(); IsModified = true; }
            public void RemoveRowAt(int index) => RemoveRow(Rows[index]);
            public void AddRow(DataRow row) { DataTable.Rows.Add(row); Rows.Add(row); IsModified = true; }
            public void RemoveRow(DataRow row) { DataTable.Rows.Remove(row); Rows.Remove(row); IsModified = true; }
            public DataRow NewRow() => DataTable.NewRow();
            public void Refresh() => Rows.Refresh();
        }
    }
}
