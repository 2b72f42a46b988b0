/*
 * Wraps a DataTable for subclasses to enumerate, and removes rows either by index or by a record's
 * DataRow.
 */
using System.Data;

namespace PelnoVik
{
    public class RecordsCollection

    {
        public RecordsCollection(DataTable dataTable) => DataTable = dataTable;

        public DataTable DataTable { get; private set; }

        public void RemoveAt(int index) => DataTable.Rows.RemoveAt(index);
        public void Remove(Record record) => DataTable.Rows.Remove(record.DataRow);
    }
}
