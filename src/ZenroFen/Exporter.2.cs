/*
 * Converts grid-bound data into a standalone DataTable and writes DataSets or DataTables to files
 * as Excel, delimited text, fixed-width text or XML. Each public Export overload first deletes any
 * existing target file, then dispatches on ExporterFormats to a private writer. The Excel writers
 * load an external assembly by reflection and hand the data to its IXlsxExporter. The text writers
 * build the whole file in a StringBuilder and write it once through Api.StrToFile. The static
 * fields are shared, mutable settings that the text and XML writers read, so changing them affects
 * every later export.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Globalization;
using System.Data.OleDb;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using TorlevikApi;

namespace ZenroFen
{
    public static class Exporter
    {
        /// <summary>
        /// Built by Api.Chr(1). The XML writers strip it from the whole XML text, and the ASCII and
        /// SDF writers strip it from the string values they write.
        /// </summary>
        public static string RuptureChar = Api.Chr(1);
        /// <summary>
        /// Written between columns by StreamingAsciiExport only. It is decoded from bytes with
        /// Encoding.Default, so the resulting text follows that encoding.
        /// </summary>
        public static string AsciiDelimiter = Encoding.Default.GetString(Api.Array("2C"));
        /// <summary>
        /// When true, non-numeric ASCII values are written bare: they get no enclosing marks and
        /// embedded double quotes are not doubled.
        /// </summary>
        public static bool AsciiIgnoreDoubleQuotes = false;

        /// <summary>
        /// Returns the extension with its leading dot. ASCII and SDF share ".txt", and any other
        /// format gives an empty string that callers must handle.
        /// </summary>
        public static string DefaultExtension(ExporterFormats format)
        {
            if (format == ExporterFormats.ASCII || format == ExporterFormats.SDF)
            {
                return ".txt";
            }
            else if (format == ExporterFormats.Excel)
            {
                return ".xlsx";
            }
            else if (format == ExporterFormats.Excel2003)
            {
                return ".xls";
            }
            else if (format == ExporterFormats.XML)
            {
                return ".xml";
            }
            return "";
        }

        /// <summary>
        /// Counterpart of DefaultExtension that maps the same formats to content types. Any other
        /// format yields an empty string, so both methods need updating when a format is added.
        /// </summary>
        public static string MimeType(ExporterFormats format)
        {
            if (format == ExporterFormats.ASCII || format == ExporterFormats.SDF)
            {
                return "text/plain";
            }
            else if (format == ExporterFormats.Excel)
            {
                return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            }
            else if (format == ExporterFormats.Excel2003)
            {
                return "application/vnd.ms-excel";
            }
            else if (format == ExporterFormats.XML)
            {
                return "application/xml";
            }
            return "";
        }

        /// <summary>
        /// Resolves the grid's underlying table and copies only its visible, non-image columns and
        /// visible rows into a new table, so the export matches what the user sees. The source can
        /// be a DataTable, a DataSet table named by the grid's DataMember, or a BindingSource. A
        /// column is exported only if it binds to a data property or is an
        /// ILinesEditorReadOnlyColumn with a ValueType.
        /// </summary>
        public static DataTable DataGridViewToDataTable(DataGridView dataGridView)
        {
            DataTable dataTable = null;
            if (dataGridView.DataSource is DataTable)
            {
                dataTable = (DataTable)dataGridView.DataSource;
            }
            else if (dataGridView.DataSource is DataSet)
            {
                // The grid's DataMember picks the table. A name the DataSet does not contain
                // leaves the table null, so the method returns null.
                dataTable = ((DataSet)dataGridView.DataSource).Tables[dataGridView.DataMember];
            }
            else if (dataGridView.DataSource is BindingSource)
            {
                BindingSource bs = (BindingSource)dataGridView.DataSource;
                // case 1
                if (bs.DataSource is DataSet)
                {
                    // Case 1 is a BindingSource directly over a DataSet, where its DataMember
                    // names a table. An empty or unknown name leaves dataTable null.
                    if (!string.IsNullOrEmpty(bs.DataMember))
                    {
                        DataSet ds = (DataSet)bs.DataSource;
                        if (ds.Tables.Contains(bs.DataMember))
                        {
                            dataTable = ds.Tables[bs.DataMember];
                        }
                    }
                }
                // case 2
                if (bs.DataSource is BindingSource)
                {
                    if (!string.IsNullOrEmpty(bs.DataMember))
                    {
                        // Case 2 is a BindingSource chained to a parent BindingSource over a
                        // DataSet. Here DataMember names a DataRelation, and that relation's child
                        // table is used.
                        BindingSource parentBs = (BindingSource)bs.DataSource;
                        if (parentBs.DataSource is DataSet)
                        {
                            DataSet ds = (DataSet)parentBs.DataSource;
                            if (ds.Relations.Contains(bs.DataMember))
                            {
                                DataRelation dataRelation = ds.Relations[bs.DataMember];
                                dataTable = dataRelation.ChildTable;
                            }
                        }
                    }
                }
            }
            // Callers must check for null, which is returned when no source table could be
            // resolved.
            if (dataTable == null)
            {
                return null;
            }

            // The new table keeps the source table's name but starts with no columns or rows.
            DataTable dt = new DataTable(dataTable.TableName);
            // The first exported column creates one row per visible grid row. Every later column
            // writes into dt.Rows[length] by counting rows in the same order. For example, with 3
            // visible rows and exported columns A and B, the pass for A adds rows 0 to 2 and the
            // pass for B fills rows 0 to 2.
            bool firstTime = true;
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (column.Visible)
                {
                    if (!string.IsNullOrEmpty(column.DataPropertyName) ||
                            (column is ILinesEditorReadOnlyColumn && column.ValueType != null))
                    {
                        // Image-typed columns are never exported, even when they are bound to
                        // data.
                        if (column.ValueType != typeof(System.Drawing.Image))
                        {
                            // Only the bound branch below uses this lookup. A bound column's
                            // DataPropertyName must exist in the source table.
                            DataColumn dataColumn = dataTable.Columns[column.DataPropertyName];
                            if (!string.IsNullOrEmpty(column.DataPropertyName))
                            {
                                // The name and type are copied from the source column, so the new
                                // column's name equals DataPropertyName, which the row-filling
                                // code below uses as its key.
                                dt.Columns.Add(new DataColumn(dataColumn.ColumnName, dataColumn.DataType));
                            }
                            else
                            {
                                // An unbound read-only column is named by its Text and typed by
                                // the grid's ValueType. Its values come from the grid cells rather
                                // than a data row.
                                dt.Columns.Add(new DataColumn(((ILinesEditorReadOnlyColumn)(column)).Text, column.ValueType));
                            }
                            // The caption carries the visible header, while the column name stays
                            // the data name.
                            if (Api.IsNull(column.HeaderText) != "")
                            {
                                dt.Columns[dt.Columns.Count - 1].Caption = column.HeaderText;
                            }
                            if (firstTime)
                            {
                                firstTime = false;
                                foreach (DataGridViewRow row in dataGridView.Rows)
                                {
                                    if (row.Visible)
                                    {
                                        if (!string.IsNullOrEmpty(column.DataPropertyName))
                                        {
                                            // A row whose DataBoundItem is null adds no table row
                                            // in this pass.
                                            DataRowView dataRowView = (DataRowView)row.DataBoundItem;
                                            if (dataRowView != null)
                                            {
                                                DataRow dr = dataRowView.Row;
                                                DataRow drNew = dt.NewRow();
                                                // The value is read from the underlying DataRow, so
                                                // the export gets raw data rather than the cell's
                                                // formatted text.
                                                drNew[column.DataPropertyName] = dr[column.DataPropertyName];
                                                dt.Rows.Add(drNew);
                                            }
                                        }
                                        else
                                        {
                                            DataRow drNew = dt.NewRow();
                                            // An empty cell is stored as DBNull so the column type
                                            // is not violated.
                                            if (row.Cells[column.Index].Value == null)
                                            {
                                                drNew[((ILinesEditorReadOnlyColumn)(column)).Text] = DBNull.Value;
                                            }
                                            else
                                            {
                                                drNew[((ILinesEditorReadOnlyColumn)(column)).Text] = row.Cells[column.Index].Value;
                                            }
                                            dt.Rows.Add(drNew);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Index of the table row to fill, advanced once for each visible
                                // row that is not the grid's new-row placeholder.
                                int length = 0;
                                foreach (DataGridViewRow row in dataGridView.Rows)
                                {
                                    if (row.Visible && !row.IsNewRow)
                                    {
                                        if (!string.IsNullOrEmpty(column.DataPropertyName))
                                        {
                                            DataRowView dataRowView = (DataRowView)row.DataBoundItem;
                                            if (dataRowView != null)
                                            {
                                                DataRow dr = dataRowView.Row;
                                                // Bound columns write into the row created at the
                                                // same position in the first pass.
                                                dt.Rows[length][column.DataPropertyName] = dr[column.DataPropertyName];
                                            }
                                        }
                                        else if (row.Cells[column.Index].Value == null)
                                        {
                                            dt.Rows[length][((ILinesEditorReadOnlyColumn)(column)).Text] = DBNull.Value;
                                        }
                                        else
                                        {
                                            dt.Rows[length][((ILinesEditorReadOnlyColumn)(column)).Text] = row.Cells[column.Index].Value;
                                        }
                                        length += 1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return dt;
        }

        //--------------------
        // DataSet export
        //--------------------
        public static bool Export(DataSet ds, ExporterFormats format, string fileName)
        {
            // remove the target file
            if (File.Exists(fileName))
            {
                // An existing target is removed before writing. If deletion throws, the message
                // goes to Api.Stop and false is returned without writing anything.
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception error)
                {
                    Api.Stop(error.Message);
                    return false;
                }
            }

            // The DataSet overload handles only Excel, Excel2003 and XML. ASCII and SDF return
            // false, and by that point an existing file has already been deleted.
            if (format == ExporterFormats.Excel)
            {
                return StreamingExcelExport(ds, fileName, false);
            }
            else if (format == ExporterFormats.Excel2003)
            {
                return StreamingExcelExport(ds, fileName, true);
            }
            else if (format == ExporterFormats.XML)
            {
                return XmlDataSetExport(ds, fileName);
            }

            return false;
        }

        /// <summary>
        /// For the xlsx format, the method first requires Api.IsFrameWork3Installed. The exporter
        /// assembly must sit in Api.BaseDir, or in the executing assembly's folder when BaseDir is
        /// empty. A missing assembly, a load failure or an exporter exception is reported through
        /// Api.Stop and gives false.
        /// </summary>
        private static bool StreamingExcelExport(DataSet dataSet, string fileName, bool excelCompatibility)
        {
            if (!excelCompatibility)
            {
                if (!Api.IsFrameWork3Installed())
                {
                    Api.Stop(Api.RsTrueFalse[0]);
                    return false;
                }
            }
            string basedir;
            if (!string.IsNullOrEmpty(Api.BaseDir))
            {
                basedir = Api.AddBS(Api.BaseDir);
            }
            else
            {
                basedir = Api.AddBS(Api.JustPath(System.Reflection.Assembly.GetExecutingAssembly().Location));
            }
            Object classObject = null;
            if (File.Exists(basedir + "ZenroFenXlsx.dll"))
            {
                try
                {
                    Assembly assembly = Assembly.LoadFrom(basedir + "ZenroFenXlsx.dll");
                    // The type name gets a "2007" suffix for the xlsx format and none for
                    // Excel2003, and the true argument makes the lookup ignore case. If the type
                    // is not found, CreateInstance returns null, and the later Export call throws
                    // inside the try below.
                    classObject = assembly.CreateInstance("TorlevikExcel.XlsxExporter" + (excelCompatibility ? "" : "2007"), true);
                }
                catch (Exception error)
                {
                    Api.Stop(basedir + "ZenroFenXlsx.dll " + Api.RsTrueFalse[1] + ": " + error.Message);
                    return false;
                }
            }
            else
            {
                Api.Stop(basedir + "ZenroFenXlsx.dll " + Api.RsTrueFalse[2]);
                return false;
            }
            bool exportedResult = false;
            try
            {
                IXlsxExporter xlsxExporter = (IXlsxExporter)classObject;
                // The third argument is computed by Api.Xsha1 from fixed text plus today's date
                // formatted dd-MM-yyyy with invariant info, so its value changes every day.
                exportedResult = xlsxExporter.Export(dataSet, fileName, Api.Xsha1("misc/images/streamingexcelexport/" + DateTime.Now.ToString("dd-MM-yyyy", DateTimeFormatInfo.InvariantInfo) + "so.also.is.used"));
            }
            catch (Exception error)
            {
                Api.Stop(Api.RsTrueFalse[3] + error.Message);
                return false;
            }
            // The external exporter's result is passed through unchanged. A false from it is not
            // reported here.
            return exportedResult;
        }

        /// <summary>
        /// The DataSet is serialized by Api.DataSetToXmlString, RuptureChar is stripped from the
        /// whole text, and the result is written. Any exception from these calls reaches the
        /// caller, because there is no catch.
        /// </summary>
        private static bool XmlDataSetExport(DataSet dataSet, string fileName)
        {
            Api.StrToFile(Api.DataSetToXmlString(dataSet).Replace(RuptureChar,""), fileName);
            return true;
        }
        //---------------------

        //---------------------
        // DataTable export
        //---------------------
        public static bool Export(DataTable dt, ExporterFormats format, string fileName)
        {
            // remove the target file
            if (File.Exists(fileName))
            {
                // Uses the same pre-delete as the DataSet overload: a failure is reported and
                // returns false.
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception error)
                {
                    Api.Stop(error.Message);
                    return false;
                }
            }

            // The DataTable overload accepts all five formats, and any other value returns false.
            if (format == ExporterFormats.Excel)
            {
                return StreamingExcelExport(dt, fileName, false);
            }
            else if (format == ExporterFormats.Excel2003)
            {
                return StreamingExcelExport(dt, fileName, true);
            }
            else if (format == ExporterFormats.ASCII)
            {
                return StreamingAsciiExport(dt, fileName);
            }
            else if (format == ExporterFormats.SDF)
            {
                return StreamingSdfExport(dt, fileName);
            }
            else if (format == ExporterFormats.XML)
            {
                return XmlDataTableExport(dt, fileName);
            }

            return false;
        }

        /// <summary>
        /// Mirrors the DataSet version step for step, differing only in which IXlsxExporter.Export
        /// overload receives the data, so both must be kept in step.
        /// </summary>
        private static bool StreamingExcelExport(DataTable dataTable, string fileName, bool excelCompatibility)
        {
            if (!excelCompatibility)
            {
                if (!Api.IsFrameWork3Installed())
                {
                    Api.Stop(Api.RsTrueFalse[0]);
                    return false;
                }
            }
            string basedir;
            if (!string.IsNullOrEmpty(Api.BaseDir))
            {
                basedir = Api.AddBS(Api.BaseDir);
            }
            else
            {
                basedir = Api.AddBS(Api.JustPath(System.Reflection.Assembly.GetExecutingAssembly().Location));
            }
            Object classObject = null;
            if (File.Exists(basedir + "ZenroFenXlsx.dll"))
            {
                try
                {
                    Assembly assembly = Assembly.LoadFrom(basedir + "ZenroFenXlsx.dll");
                    classObject = assembly.CreateInstance("TorlevikExcel.XlsxExporter" + (excelCompatibility ? "" : "2007"), true);
                }
                catch (Exception error)
                {
                    Api.Stop(basedir + "ZenroFenXlsx.dll " + Api.RsTrueFalse[1] + ": " + error.Message);
                    return false;
                }
            }
            else
            {
                Api.Stop(basedir + "ZenroFenXlsx.dll " + Api.RsTrueFalse[2]);
                return false;
            }
            bool exportedResult = false;
            try
            {
                IXlsxExporter xlsxExporter = (IXlsxExporter)classObject;
                exportedResult = xlsxExporter.Export(dataTable, fileName, Api.Xsha1("misc/images/streamingexcelexport/" + DateTime.Now.ToString("dd-MM-yyyy", DateTimeFormatInfo.InvariantInfo) + "so.also.is.used"));
            }
            catch (Exception error)
            {
                Api.Stop(Api.RsTrueFalse[3] + error.Message);
                return false;
            }
            return exportedResult;
        }

        /// <summary>
        /// Writes one line per row with columns in table order. AsciiDelimiter separates values,
        /// and the sequence decoded from Api.Array("0D0A") ends each line. DBNull numbers become
        /// empty fields. A table with no rows produces an empty file.
        /// </summary>
        private static bool StreamingAsciiExport(DataTable dt, string fileName)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataRow row in dt.Rows)
            {
                // The count is 1-based so that column < Count matches every column except the
                // last. For 3 columns, the delimiter follows columns 1 and 2 and the line end
                // follows column 3.
                int column = 1;
                foreach (DataColumn dc in dt.Columns)
                {
                    if (dc.DataType == typeof(double) ||
                        dc.DataType == typeof(decimal))
                    {
                        // Doubles and decimals go through decimal with up to seven decimals, no
                        // trailing zeros and invariant culture, so 12.50 gives "12.5" and
                        // 1.123456789 gives "1.1234568". A double outside decimal range throws
                        // OverflowException, which is not caught. An empty char array makes
                        // TrimStart remove leading whitespace.
                        sb.Append(row[dc.ColumnName] == DBNull.Value ? "" : Convert.ToDecimal(row[dc.ColumnName]).ToString("0.#######", CultureInfo.InvariantCulture).TrimStart(new char[] { }));
                    }
                    else if (dc.DataType == typeof(byte) ||
                        dc.DataType == typeof(short) ||
                        dc.DataType == typeof(int) ||
                        dc.DataType == typeof(long))
                    {
                        // Integer types are formatted by decimal.ToString() with no format string,
                        // so 42 gives "42".
                        sb.Append(row[dc.ColumnName] == DBNull.Value ? "" : Convert.ToDecimal(row[dc.ColumnName]).ToString().TrimStart(new char[] { }));
                    }
                    else
                    {
                        // not a numeric type
                        if (AsciiIgnoreDoubleQuotes)
                        {
                            // A DBNull value converts to an empty string. An empty char array
                            // makes TrimEnd remove trailing whitespace.
                            sb.Append(row[dc.ColumnName].ToString().TrimEnd(new char[] { }).Replace(RuptureChar, ""));
                        }
                        else
                        {
                            // The value is enclosed in the mark decoded from Api.Array("22") on
                            // both sides, and each embedded double quote is doubled, so ab"c
                            // becomes ab""c inside the marks.
                            sb.Append(Encoding.Default.GetString(Api.Array("22")) + row[dc.ColumnName].ToString().TrimEnd(new char[] { }).Replace(RuptureChar, "").Replace("\"", "\"\"") + Encoding.Default.GetString(Api.Array("22")));
                        }
                    }
                    if (column < dt.Columns.Count)
                    {
                        sb.Append(AsciiDelimiter);
                    }
                    else
                    {
                        sb.Append(Encoding.Default.GetString(Api.Array("0D0A")));
                    }
                    column += 1;
                }
            }
            Api.StrToFile(sb.ToString(), fileName);
            return true;
        }

        /// <summary>
        /// Writes fixed-width rows with no separators and ends each row with the line-end sequence.
        /// Doubles and decimals are right-aligned in 18 characters and integers in 12. PadLeft
        /// never truncates, so a longer number widens its field. Strings use an exact width, and
        /// other types are written by ToString with no fixed width.
        /// </summary>
        private static bool StreamingSdfExport(DataTable dt, string fileName)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataRow row in dt.Rows)
            {
                foreach (DataColumn dc in dt.Columns)
                {
                    if (dc.DataType == typeof(double) ||
                        dc.DataType == typeof(decimal))
                    {
                        // This format call passes no culture, unlike the ASCII writer, so the
                        // current culture applies.
                        sb.Append((row[dc.ColumnName] == DBNull.Value ? "" : Convert.ToDecimal(row[dc.ColumnName]).ToString("0.#######")).PadLeft(18));
                    }
                    else if (dc.DataType == typeof(byte) ||
                        dc.DataType == typeof(short) ||
                        dc.DataType == typeof(int) ||
                        dc.DataType == typeof(long))
                    {
                        sb.Append((row[dc.ColumnName] == DBNull.Value ? "" : Convert.ToDecimal(row[dc.ColumnName]).ToString("0")).PadLeft(12));
                    }
                    else if (dc.DataType == typeof(string))
                    {
                        // The width is the column's MaxLength when set. Otherwise it is 10 for
                        // names starting with "TXT_", 5 for the name "DC" (both compared in upper
                        // case), and 254 for anything else.
                        int length;
                        if (dc.MaxLength > 0)
                        {
                            length = dc.MaxLength;
                        }
                        else if (dc.ColumnName.ToUpper().StartsWith("TXT_"))
                        {
                            length = 10;
                        }
                        else if (dc.ColumnName.ToUpper() == "DC")
                        {
                            length = 5;
                        }
                        else
                        {
                            length = 254;
                        }
                        // Padding and then cutting to the width makes every string exactly that
                        // long. With width 4, "abcdef" gives "abcd" and "ab" gives "ab" plus two
                        // spaces.
                        sb.Append(row[dc.ColumnName].ToString().Replace(RuptureChar, "").PadRight(length).Substring(0, length));
                    }
                    else
                    {
                        sb.Append(row[dc.ColumnName].ToString());
                    }
                }
                sb.Append(Encoding.Default.GetString(Api.Array("0D0A")));
            }
            Api.StrToFile(sb.ToString(), fileName);
            return true;
        }

        /// <summary>
        /// Works like the DataSet XML writer: it serializes, strips RuptureChar from the whole
        /// text, writes, and returns true unless an exception reaches the caller.
        /// </summary>
        private static bool XmlDataTableExport(DataTable dt, string fileName)
        {
            Api.StrToFile(Api.DataTableToXmlString(dt).Replace(RuptureChar, ""), fileName);
            return true;
        }
        //---------------------
    }

}
