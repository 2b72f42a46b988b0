/*
 * Holds a BindingList of DataRows, set once in the constructor and exposed read-only.
 */
using System.ComponentModel;
using System.Data;

namespace PelnoVik
{
	public class RecordsCollection2
	{
        public RecordsCollection2(BindingList<DataRow> dataRows) => DataRows = dataRows;

        public BindingList<DataRow> DataRows { get; private set; }
    }
}
