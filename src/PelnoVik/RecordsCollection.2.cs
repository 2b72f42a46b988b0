/*
 * Thin wrappers over a DataTable and a BindingList of DataRows; removals act directly on the
 * table's Rows.
 */
using System.ComponentModel;
using System.Data;
using MercatorApi;

namespace PelnoVik;
public class RecordsCollection
{
    public DataTable DataTable { get; private set; }

    public RecordsCollection(DataTable dataTable) { DataTable = dataTable; }
    public void RemoveAt(int index)
    {
        DataTable.Rows.RemoveAt(index);
    }
    public void Remove(Record record)
    {
        // Uses Record.DataRow, which may be a replacement row rather than the row the record was
        // built with.
        DataTable.Rows.Remove(record.DataRow);
    }
}
public class RecordsCollection2
{
    public BindingList<DataRow> DataRows { get; private set; }

    public RecordsCollection2(BindingList<DataRow> dataRows) { DataRows = dataRows; }
}
