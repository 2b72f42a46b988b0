/*
 * Declares delegates taking a DataRow or DataTable and returning a string or nothing.
 */
using System.Data;


namespace SyteRia.Delegates;


public delegate string DelegateStringDataRow(DataRow dr);

public delegate void DelegateVoidDataRow(DataRow dr);

public delegate void DelegateVoidDataTable(DataTable dt);
