/*
 * Typed rows used by STOCK_Collection and Static, and the initialisation hook of USERS. Only the
 * columns that the callers read are typed.
 */
using System.Data;

namespace PelnoVik
{
    public class STOCK : Record
    {
        public STOCK(DataRow dataRow) : base(dataRow) { }

        public string S_ID { get => (string)DataRow["S_ID"]; set => DataRow["S_ID"] = value; }
    }

    public class CLI : Record
    {
        public CLI(DataRow dataRow) : base(dataRow) { }
    }

    public partial class USERS
    {
        partial void Init();
    }
}
