/*
 * Exposes application-wide services: field-list and collation lookups, the current user row, the
 * holiday table, the SQL Server major version, a text prompt and a report call. ChangeIifLangue
 * takes four strings by ref, so it can rewrite each in place, and StarterMainForm ties callers to
 * Windows Forms.
 */
using System.Data;


namespace MercatorController;

/// <summary>
/// Main user interface for the Mercator application.
/// </summary>
public interface IMainMercatorUi
{
    public bool PiedvContains(string s);
    public bool LigneVContains(string s);
    public string FieldsListForSelectNoMemoNoBytes(string module);
    public DataRow CurrentUser { get; }
    public int SqlServerMajorVersion { get; }
    DataTable Holidays { get; }
    public DataTable InfoCollationLength(string table);
    public void ChangeIifLangue(ref string text_d, ref string text_e, ref string text_n, ref string text_f);
    public string SigStockFieldsListForSelectRtrimNoBytes { get; }
    public System.Windows.Forms.Form StarterMainForm { get; }
    public string SmartCardName { get; }
    public string AskString(string message, string defaultValue);
    public void PayTermReport(DataTable data, System.Collections.Generic.Dictionary<string, object> values, string reportName);
}
