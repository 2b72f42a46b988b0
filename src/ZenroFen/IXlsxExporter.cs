using System.Data;

namespace ZenroFen
{
    /// <summary>
    /// Interfata pentru exportul in xlsx
    /// </summary>
    public interface IXlsxExporter
    {
        bool Export(DataTable dt, string fileName, string sha1);
        bool Export(DataSet ds, string fileName, string sha1);
    }
}
