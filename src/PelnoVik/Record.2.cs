/*
 * Wraps a DataRow. If the row is detached but still linked to a table, the first read of DataRow
 * swaps it for a new blank row of that table, with a fresh dl_id if the column exists.
 */
using System.Data;
using MercatorApi;

namespace PelnoVik;
public class Record
{
    private bool dataRowHasBeenDetached;
    public bool DataRowHasBeenDetached { get { return dataRowHasBeenDetached; } private set { dataRowHasBeenDetached = value; } }

    private DataRow dataRow;
    public DataRow DataRow
    {
        get
        {
            // The flag limits the swap to one time; the replacement from NewRow is itself detached
            // and is returned as is afterwards.
            if (!DataRowHasBeenDetached && dataRow.RowState == DataRowState.Detached && dataRow.Table != null)
            {
                bool tableHasDlId = dataRow.Table.Columns.Contains("dl_id");
                var o = dataRow.Table.NewRow();
                Api.DataRowResetContent(o);
                if (tableHasDlId) o["dl_id"] = Api.Ident();
                dataRow = o;
                DataRowHasBeenDetached = true;
            }
            return dataRow;
        }
        private set { dataRow = value; }
    }
    
    public Record(DataRow dataRow) { DataRow = dataRow; }
}
