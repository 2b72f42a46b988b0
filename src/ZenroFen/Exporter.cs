/*
 * Exports data to files: Export first deletes any existing file at the target path, then picks a
 * writer by ExporterFormats. Excel output is built through ExcelHelper; text and XML go through
 * Api.StrToFile using the shared Encoding. DataGridViewToDataTable copies what a grid currently
 * shows into a new DataTable that can be passed to Export. The public static fields are
 * process-wide settings read by every export: RuptureChar is removed from text, and the delimiter,
 * the quoting switch and the encoding shape text output. Failures while deleting the file or
 * saving Excel are reported through Api.Stop and returned as false.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Globalization;
using System.Text;
using GemBox.Spreadsheet;
using MercatorApi;
using MercatorController;

namespace ZenroFen
{
    public static class Exporter
    {
        /// <summary>
        /// This value is removed from string values in every output format; it comes from
        /// Api.ChrInternal(1).
        /// </summary>
        public static string RuptureChar = Api.ChrInternal(1);
        /// <summary>
        /// ASCII export places this between fields, never after the last field of a line.
        /// </summary>
        public static string AsciiDelimiter = ",";
        /// <summary>
        /// When true, ASCII export writes text fields without surrounding double quotes.
        /// </summary>
        public static bool AsciiIgnoreDoubleQuotes = false;
        /// <summary>
        /// Code page 1252 encoding is used for every text file written here, so changing it
        /// affects all later exports. XML files are written in UTF-8, which needs no declaration.
        /// </summary>
        public static Encoding Encoding = Encoding.GetEncoding(1252);

        /// <summary>
        /// ASCII and SDF share the txt extension; an unknown format gives an empty string, as
        /// MimeType does.
        /// </summary>
        public static string DefaultExtension(ExporterFormats format)
        {
            if (format == ExporterFormats.ASCII || format == ExporterFormats.SDF)
                return "txt";
            else if (format == ExporterFormats.Excel)
                return "xlsx";
            else if (format == ExporterFormats.Excel2003)
                return "xls";
            else if (format == ExporterFormats.XML)
                return "xml";
            else
                return "";
        }

        /// <summary>
        /// Uses the same format branches as DefaultExtension, so each extension pairs with its MIME
        /// type.
        /// </summary>
        public static string MimeType(ExporterFormats format)
        {
            if (format == ExporterFormats.ASCII || format == ExporterFormats.SDF)
                return "text/plain";
            else if (format == ExporterFormats.Excel)
                return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            else if (format == ExporterFormats.Excel2003)
                return "application/vnd.ms-excel";
            else if (format == ExporterFormats.XML)
                return "application/xml";
            else
                return "";
        }

        /// <summary>
        /// Builds a detached table of what the grid shows, meaning its visible rows and exported
        /// columns in grid column order. It first resolves the bound table behind DataSource, then
        /// copies values one column at a time, and returns null when no table can be resolved.
        /// </summary>
        public static DataTable DataGridViewToDataTable(DataGridView dataGridView)
        {
            DataTable dt = null;
            if (dataGridView.DataSource is DataTable)
            {
                dt = (DataTable)dataGridView.DataSource;
            }
            else
                if (dataGridView.DataSource is DataSet)
            {
                // With a DataSet source, DataMember names the table; the name indexer gives null
                // when no table has that name, and the method then returns null.
                dt = ((DataSet)dataGridView.DataSource).Tables[dataGridView.DataMember];
            }
            else
                    if (dataGridView.DataSource is BindingSource)
            {
                BindingSource bindsource = (BindingSource)dataGridView.DataSource;
                // A BindingSource over a DataSet resolves to the table named by its DataMember,
                // but only when that table exists.
                if (bindsource.DataSource is DataSet && !string.IsNullOrEmpty(bindsource.DataMember))
                {
                    DataSet ds = (DataSet)bindsource.DataSource;
                    if (ds.Tables.Contains(bindsource.DataMember))
                        dt = ds.Tables[bindsource.DataMember];
                }
                else
                    if (bindsource.DataSource is BindingSource && !string.IsNullOrEmpty(bindsource.DataMember))
                {
                    // In a master-detail chain the inner BindingSource holds the DataSet and the
                    // outer DataMember names a DataRelation, so the relation's child table is
                    // used. The rows still come from the grid, which means only the detail rows
                    // shown are exported.
                    BindingSource bindsource2 = (BindingSource)bindsource.DataSource;
                    if (bindsource2.DataSource is DataSet)
                    {
                        DataSet ds = (DataSet)bindsource2.DataSource;
                        if (ds.Relations.Contains(bindsource.DataMember))
                        {
                            DataRelation relation = ds.Relations[bindsource.DataMember];
                            dt = relation.ChildTable;
                        }
                    }
                }
            }

            if (dt == null)
                return null;
            else
            {
                // The new table keeps the source name, which later becomes the worksheet or XML
                // table name.
                DataTable dtColumns = new DataTable(dt.TableName);
                // init stays true until the first exported column. That column creates one row per
                // visible grid row, and every later column fills those rows by position.
                bool init = true;
                foreach (DataGridViewColumn dataGridViewColumn in dataGridView.Columns)
                {
                    // A column is exported when it is visible and holds no images, and when it is
                    // either the matchingmark column, bound through DataPropertyName, or an
                    // ILinesEditorReadOnlyColumn with a ValueType; all other columns are skipped.
                    if (dataGridViewColumn.Visible
                        && (dataGridViewColumn.Name == "matchingmark" || !string.IsNullOrEmpty(dataGridViewColumn.DataPropertyName) || dataGridViewColumn is ILinesEditorReadOnlyColumn && dataGridViewColumn.ValueType != null)
                        && dataGridViewColumn.ValueType != typeof(System.Drawing.Image))
                    {
                        var dataColumn = dt.Columns[dataGridViewColumn.DataPropertyName];
                        // matchingmark becomes a string column because it takes the cell's display
                        // text. Bound columns keep the source column's name and type, and
                        // read-only editor columns are named by their Text and typed by ValueType.
                        // Two grid columns that resolve to the same name make Columns.Add throw.
                        if (dataGridViewColumn.Name == "matchingmark")
                            dtColumns.Columns.Add(new DataColumn("matchingmark", typeof(string)));
                        else if (!string.IsNullOrEmpty(dataGridViewColumn.DataPropertyName))
                            dtColumns.Columns.Add(new DataColumn(dataColumn.ColumnName, dataColumn.DataType));
                        else
                            dtColumns.Columns.Add(new DataColumn(((ILinesEditorReadOnlyColumn)dataGridViewColumn).Text, dataGridViewColumn.ValueType));
                        // The caption carries the grid header text, and ExcelHelper later writes
                        // it over the header cell when it differs from the column name.
                        if (Api.IsNull(dataGridViewColumn.HeaderText) != "")
                            dtColumns.Columns[dtColumns.Columns.Count - 1].Caption = dataGridViewColumn.HeaderText;
                        if (init)
                        {
                            init = false;
                            // Only visible grid rows are copied, both here and in the fill loop
                            // below.
                            foreach (DataGridViewRow dataGridViewRow in dataGridView.Rows)
                            {
                                if (dataGridViewRow.Visible)
                                {
                                    if (dataGridViewColumn.Name == "matchingmark")
                                    {
                                        var dataRow = dtColumns.NewRow();
                                        // matchingmark takes FormattedValue, the display text,
                                        // rather than the stored value; a null display becomes
                                        // DBNull.
                                        if (dataGridViewRow.Cells[dataGridViewColumn.Index].FormattedValue == null)
                                            dataRow["matchingmark"] = DBNull.Value;
                                        else
                                            dataRow["matchingmark"] = dataGridViewRow.Cells[dataGridViewColumn.Index].FormattedValue;
                                        dtColumns.Rows.Add(dataRow);
                                    }
                                    else
                                        if (!string.IsNullOrEmpty(dataGridViewColumn.DataPropertyName))
                                    {
                                        // A bound value is read from the underlying DataRow rather
                                        // than the cell, so it keeps the source type without
                                        // display formatting. A grid row with no DataBoundItem
                                        // adds no row.
                                        DataRowView drv = (DataRowView)dataGridViewRow.DataBoundItem;
                                        if (drv != null)
                                        {
                                            var dataRow = drv.Row;
                                            var dataRow2 = dtColumns.NewRow();
                                            dataRow2[dataGridViewColumn.DataPropertyName] = dataRow[dataGridViewColumn.DataPropertyName];
                                            dtColumns.Rows.Add(dataRow2);
                                        }
                                    }
                                    else
                                    {
                                        // A read-only editor column takes the raw cell Value and
                                        // stores it under the column's Text name.
                                        var dataRow = dtColumns.NewRow();
                                        if (dataGridViewRow.Cells[dataGridViewColumn.Index].Value == null)
                                            dataRow[((ILinesEditorReadOnlyColumn)dataGridViewColumn).Text] = DBNull.Value;
                                        else
                                            dataRow[((ILinesEditorReadOnlyColumn)dataGridViewColumn).Text] = dataGridViewRow.Cells[dataGridViewColumn.Index].Value;
                                        dtColumns.Rows.Add(dataRow);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // i counts visible grid rows only and addresses the rows created by
                            // the first column, in the same order.
                            int i = 0;
                            foreach (DataGridViewRow dataGridViewRow in dataGridView.Rows)
                            {
                                if (dataGridViewRow.Visible && i < dtColumns.Rows.Count)
                                {
                                    if (dataGridViewColumn.Name == "matchingmark")
                                    {
                                        if (dataGridViewRow.Cells[dataGridViewColumn.Index].FormattedValue == null)
                                            dtColumns.Rows[i]["matchingmark"] = DBNull.Value;
                                        else
                                            dtColumns.Rows[i]["matchingmark"] = dataGridViewRow.Cells[dataGridViewColumn.Index].FormattedValue;
                                    }
                                    else
                                        if (!string.IsNullOrEmpty(dataGridViewColumn.DataPropertyName))
                                    {
                                        DataRowView drv = (DataRowView)dataGridViewRow.DataBoundItem;
                                        if (drv != null)
                                        {
                                            var dataRow = drv.Row;
                                            dtColumns.Rows[i][dataGridViewColumn.DataPropertyName] = dataRow[dataGridViewColumn.DataPropertyName];
                                        }
                                    }
                                    else
                                    {
                                        if (dataGridViewRow.Cells[dataGridViewColumn.Index].Value == null)
                                            dtColumns.Rows[i][((ILinesEditorReadOnlyColumn)dataGridViewColumn).Text] = DBNull.Value;
                                        else
                                            dtColumns.Rows[i][((ILinesEditorReadOnlyColumn)dataGridViewColumn).Text] = dataGridViewRow.Cells[dataGridViewColumn.Index].Value;
                                    }
                                    i++;
                                }
                            }
                        }
                    }
                }
                // The column is renamed only after all rows are filled, because the code above
                // addresses it as matchingmark; the new name depends on Globals.Langue.
                if (dtColumns.Columns.Contains("matchingmark"))
                    dtColumns.Columns["matchingmark"].ColumnName = Api.Iif_langue(Globals.Langue, "Matching", "Afpunting", "Lettrage");

                return dtColumns;
            }
        }

        /// <summary>
        /// The text formats write only ds.Tables[0]. An unknown format returns false after the old
        /// file has already been deleted.
        /// </summary>
        public static bool Export(DataSet ds, ExporterFormats format, string fileName)
        {
            // The existing file is deleted first, so the Excel writers' existence check can only
            // see the new file; if the file cannot be deleted, the export stops with a message and
            // returns false.
            if (File.Exists(fileName))
            {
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

            if (format == ExporterFormats.Excel)
                return ExportExcel(ds, fileName, false);
            else if (format == ExporterFormats.Excel2003)
                return ExportExcel(ds, fileName, true);
            else if (format == ExporterFormats.XML)
                return ExportXml(ds, fileName);
            else if (format == ExporterFormats.ASCII)
                return ExportAscii(ds.Tables[0], fileName);
            else if (format == ExporterFormats.SDF)
                return ExportSdf(ds.Tables[0], fileName);
            else
                return false;
        }

        /// <summary>
        /// isV2003 selects the .xls writer instead of .xlsx. Success means the file exists after
        /// saving; any exception, including one from building the workbook, is shown through
        /// Api.Stop and gives false.
        /// </summary>
        static bool ExportExcel(DataSet ds, string fileName, bool isV2003)
        {
            ExcelHelper export = new ExcelHelper();
            try
            {
                ExcelFile file = export.DataSetToExcelFile(ds);
                if (isV2003)
                    file.SaveXls(fileName);
                else
                    file.SaveXlsx(fileName);
                return File.Exists(fileName);
            }
            catch (Exception error)
            {
                Api.Stop("MercatorXlsx.Export : " + error.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true once Api.StrToFile returns, without checking the file as the Excel path
        /// does.
        /// </summary>
        static bool ExportXml(DataSet ds, string fileName)
        {
            Api.StrToFile(Api.DataSetToXmlString(ds).Replace(RuptureChar, ""), fileName, Encoding.UTF8);
            return true;
        }

        /// <summary>
        /// Follows the same delete-then-dispatch flow as the DataSet overload, handing the single
        /// table to every writer.
        /// </summary>
        public static bool Export(DataTable dt, ExporterFormats format, string fileName)
        {
            if (File.Exists(fileName))
            {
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

            if (format == ExporterFormats.Excel)
                return ExportExcel(dt, fileName, false);
            else if (format == ExporterFormats.Excel2003)
                return ExportExcel(dt, fileName, true);
            else if (format == ExporterFormats.ASCII)
                return ExportAscii(dt, fileName);
            else if (format == ExporterFormats.SDF)
                return ExportSdf(dt, fileName);
            else if (format == ExporterFormats.XML)
                return ExportXml(dt, fileName);
            else
                return false;
        }

        /// <summary>
        /// Mirrors the DataSet overload but uses DataTableToExcelFile, which also cleans the
        /// caller's string columns in place.
        /// </summary>
        static bool ExportExcel(DataTable dt, string fileName, bool isV2003)
        {
            ExcelHelper export = new ExcelHelper();
            try
            {
                ExcelFile file = export.DataTableToExcelFile(dt);
                if (isV2003)
                    file.SaveXls(fileName);
                else
                    file.SaveXlsx(fileName);
                return File.Exists(fileName);
            }
            catch (Exception error)
            {
                Api.Stop("MercatorXlsx.Export : " + error.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes one line per row, with no header line. With default settings, a row ("AB  ", 3,
        /// 1234.5m) becomes "AB",3,1234.50000 followed by CRLF. Doubles and decimals always get
        /// five decimals, integer types their plain value, and every other type its end-trimmed
        /// text.
        /// </summary>
        static bool ExportAscii(DataTable dt, string fileName)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataRow dr in dt.Rows)
            {
                int i = 1;
                foreach (DataColumn dc in dt.Columns)
                {
                    // A null in a numeric column gives an empty field.
                    if (dc.DataType == typeof(double) || dc.DataType == typeof(decimal))
                        sb.Append(dr.IsNull(dc) ? "" : Convert.ToDecimal(dr[dc.ColumnName]).ToString("###########0.00000", CultureInfo.InvariantCulture).TrimStart());
                    else if (dc.DataType == typeof(byte) || dc.DataType == typeof(short) || dc.DataType == typeof(int) || dc.DataType == typeof(long))
                        sb.Append(dr.IsNull(dc) ? "" : Convert.ToDecimal(dr[dc.ColumnName]).ToString().TrimStart());
                    else
                        if (AsciiIgnoreDoubleQuotes)
                        sb.Append(dr[dc.ColumnName].ToString().TrimEnd().Replace(RuptureChar, ""));
                    else
                        sb.Append("\"" + dr[dc.ColumnName].ToString().TrimEnd().Replace(RuptureChar, "").Replace("\"", "\"\"") + "\"");
                    // i is 1-based, so the delimiter follows every field except the last, and the
                    // last field ends the line with CRLF.
                    if (i < dt.Columns.Count)
                        sb.Append(AsciiDelimiter);
                    else
                        sb.Append("\r\n");
                    i++;
                }
            }
            Api.StrToFile(sb.ToString(), fileName, Encoding);
            return true;
        }

        /// <summary>
        /// Writes one fixed-width record per row, with no header or delimiter. Numbers are
        /// right-aligned in 18 characters for double and decimal and 12 for integer types. Strings
        /// are left-aligned to MaxLength when it is set, otherwise to 10 for names starting with
        /// ID, 5 for JOURNAL and 254 for all others; a longer value is cut to that width.
        /// </summary>
        static bool ExportSdf(DataTable dt, string fileName)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataRow dr in dt.Rows)
            {
                foreach (DataColumn dc in dt.Columns)
                {
                    if (dc.DataType == typeof(double) || dc.DataType == typeof(decimal))
                    {
                        // For example, 1234.5 formats as "1234.50000", which is 10 characters, so
                        // it gains 8 leading spaces.
                        sb.Append((dr.IsNull(dc) ? "" : Convert.ToDecimal(dr[dc.ColumnName]).ToString("###########0.00000")).PadLeft(18));
                        continue;
                    }
                    else if (dc.DataType == typeof(byte) || dc.DataType == typeof(short) || dc.DataType == typeof(int) || dc.DataType == typeof(long))
                    {
                        // Integer values print without decimals, so 42 becomes ten spaces followed
                        // by "42".
                        sb.Append((dr.IsNull(dc) ? "" : Convert.ToDecimal(dr[dc.ColumnName]).ToString("###########0")).PadLeft(12));
                        continue;
                    }
                    else if (dc.DataType == typeof(string))
                    {
                        int length;
                        // DataColumn.MaxLength is -1 when no limit is set, so only an explicit
                        // limit wins; the name checks ignore case through ToUpper.
                        if (dc.MaxLength > 0)
                            length = dc.MaxLength;
                        else if (dc.ColumnName.ToUpper().StartsWith("ID"))
                            length = 10;
                        else if (dc.ColumnName.ToUpper() == "JOURNAL")
                            length = 5;
                        else
                            length = 254;
                        // Unlike ASCII export, strings are not trimmed, so trailing spaces count
                        // toward the width.
                        sb.Append(dr[dc.ColumnName].ToString().Replace(RuptureChar, "").PadRight(length).Substring(0, length));
                        continue;
                    }
                    else
                    {
                        // Other types, such as dates or booleans, are appended as their default
                        // text with no padding, so their width varies from row to row.
                        sb.Append(dr[dc.ColumnName]);
                        continue;
                    }
                }
                sb.Append("\r\n");
            }
            Api.StrToFile(sb.ToString(), fileName, Encoding);
            return true;
        }

        /// <summary>
        /// Writes a single table the same way as the DataSet XML writer, but through
        /// Api.DataTableToXmlString.
        /// </summary>
        static bool ExportXml(DataTable dt, string fileName)
        {
            Api.StrToFile(Api.DataTableToXmlString(dt).Replace(RuptureChar, ""), fileName, Encoding.UTF8);
            return true;
        }
    }
}
