using System;
using System.Security.Cryptography;
using System.Web;



namespace ZalvoVex.SqlDialogs
{
    /// <summary>
    /// Payload for Sql ServerInfo request
    /// </summary>
    public class SqlServerInfoRequest
    {
        public string Util { get; set; }
        public string Site { get; set; }
        public string Appl { get; set; }
        public Guid Guid { get; set; }
        public string Hash { get; set; }
    }

    /// <summary>
    /// Reply of SqlServer info
    /// </summary>
    public class SqlServerInfoResult
    {
        public string Result { get; set; }
        public string Error { get; set; }
    }
}
