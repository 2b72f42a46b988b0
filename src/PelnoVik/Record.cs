/*
 * Gives typed subclasses one DataRow to read and write. If that row was detached from its table,
 * the first read swaps in a fresh, reset row of the same table.
 */
using MercatorApi;
using System.Data;

namespace PelnoVik
{
	public class Record
    {
        #region constructor

        public Record(DataRow dataRow)
        {
            this.DataRow = dataRow;
        }

        #endregion

        #region properties

        private DataRow _dataRow;
        public bool DataRowHasBeenDetached { get; private set; } = false;
        public DataRow DataRow
        {
            get
            {
                if (!this.DataRowHasBeenDetached &&
                    _dataRow.RowState == DataRowState.Detached &&
                    _dataRow.Table != null)
                {
                    var ColExist = _dataRow.Table.Columns.Contains("dl_id");
                    _dataRow = _dataRow.Table.NewRow();
                    Api.DataRowResetContent(_dataRow);
                    if (ColExist) _dataRow["dl_id"] = Api.Ident();
                    // Set once, because the row from NewRow is itself detached. Without the flag,
                    // every read would build another row and lose earlier writes.
                    this.DataRowHasBeenDetached = true;
                }
                return _dataRow;
            }

            private set => _dataRow = value;
        }

        #endregion
    }
}
