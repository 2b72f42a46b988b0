namespace TelveVio
{
    /// <summary>
    /// Interfata pentru importul din xlsx
    /// </summary>
    public interface IXlsxImporter
    {
        ImporterResults ImportToDataTable(string fileName, int numWorksheet, string sha1);
    }
}
