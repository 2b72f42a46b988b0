/*
 * Turns a DataTable, or every table of a DataSet, into a GemBox ExcelFile with one worksheet per
 * table: column names go in row 0 and data follows below. Before inserting, writable string cells
 * of the caller's own tables are trimmed at the end and stripped of Exporter.RuptureChar. The
 * table then passes through Api.DataTableRemoveBytes, and Api.DataTableChangeColumnType retypes
 * Guid columns to string. change_captions finally replaces header cells with column captions and
 * applies any Formatters list stored under the table's "ExcelFormatters" extended property. Each
 * entry point calls SpreadsheetInfo.SetLicense before creating the ExcelFile.
 */
using System;
using System.Data;
using GemBox.Spreadsheet;
using MercatorApi;
using ZenroFen.ExcelFormatters;

namespace ZenroFen
{
    internal class ExcelHelper
    {
        const string licence = "YOUR-GEMBOX-LICENSE-KEY";

        internal ExcelFile DataTableToExcelFile(DataTable dt)
        {
            SpreadsheetInfo.SetLicense(licence);
            ExcelFile file = new ExcelFile();
            foreach (DataRow dr in dt.Rows)
            {
                foreach (DataColumn dc in dt.Columns)
                {
                    // Only writable string columns are cleaned, and the result is assigned back
                    // into the caller's rows, so the source table itself is changed, not a copy.
                    if (!dc.ReadOnly && dc.DataType == typeof(string) && !dr.IsNull(dc))
                        dr[dc.ColumnName] = dr[dc.ColumnName].ToString().TrimEnd().Replace(Exporter.RuptureChar, "");
                }
            }
            var table = Api.DataTableRemoveBytes(dt);
            table = Api.DataTableChangeColumnType(table, typeof(Guid), typeof(string));
            // Worksheet names are cut to 31 characters, Excel's limit, so a 40-character table
            // name keeps its first 31; an empty name gives "Sheet1".
            var worksheet = file.Worksheets.Add(table.TableName == "" ? "Sheet1" : dt.TableName.Length <= 31 ? dt.TableName : dt.TableName.Substring(0, 31));
            // Passing true writes column names as a header in row 0, so data starts at worksheet
            // row 1 and formatter row indexes count that header.
            worksheet.InsertDataTable(table, "A1", true);
            change_captions(worksheet, table);
            return file;
        }

        internal ExcelFile DataSetToExcelFile(DataSet ds)
        {
            SpreadsheetInfo.SetLicense(licence);
            ExcelFile file = new ExcelFile();
            // i counts every table, named or not, so an unnamed third table becomes "Sheet3".
            var i = 1;
            foreach (DataTable dt in ds.Tables)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    foreach (DataColumn dc in dt.Columns)
                    {
                        if (!dc.ReadOnly && dc.DataType == typeof(string) && !dr.IsNull(dc))
                            dr[dc.ColumnName] = dr[dc.ColumnName].ToString().TrimEnd().Replace(Exporter.RuptureChar, "");
                    }
                }
                var table = Api.DataTableRemoveBytes(dt);
                table = Api.DataTableChangeColumnType(table, typeof(Guid), typeof(string));
                var worksheet = file.Worksheets.Add(table.TableName == "" ? "Sheet" + i.ToString() : dt.TableName.Length <= 31 ? dt.TableName : dt.TableName.Substring(0, 31));
                worksheet.InsertDataTable(table, "A1", true);
                change_captions(worksheet, table);
                i++;
            }
            return file;
        }

        /// <summary>
        /// Assumes the table was inserted at A1 with headers, so DataTable column i is worksheet
        /// column i and header cells sit in row 0.
        /// </summary>
        private void change_captions(ExcelWorksheet worksheet, DataTable dt)
        {
            var i = 0;
            foreach (DataColumn dc in dt.Columns)
            {
                // A header cell is replaced only when the caption is non-blank and differs from
                // the column name; any error while writing it is ignored and the name stays.
                if (dc.Caption != null && dc.Caption.Trim() != "")
                    if (dc.ColumnName != dc.Caption)
                    {
                        try
                        {
                            worksheet.Cells[0, i].Value = dc.Caption;
                        }
                        catch { }
                    }
                i++;
            }
            Formatters formatters;
            // Entries are applied in list order, so a later entry for the same row, column or cell
            // overwrites the properties an earlier one set.
            if (dt.ExtendedProperties.ContainsKey("ExcelFormatters")
                && (formatters = dt.ExtendedProperties["ExcelFormatters"] as Formatters) != null)
            {
                foreach (Formmatter formmatter in formatters)
                {
                    CellStyle cellStyle;
                    // Y and X are used directly as zero-based worksheet indexes, so Y = 0 styles
                    // the header row and the first data row is Y = 1.
                    if (formmatter.CellsCollection.CellsCollectionType == CellsCollectionType.Row)
                        cellStyle = worksheet.Rows[formmatter.CellsCollection.Y].Style;
                    else if (formmatter.CellsCollection.CellsCollectionType == CellsCollectionType.Column)
                        cellStyle = worksheet.Columns[formmatter.CellsCollection.X].Style;
                    else if (formmatter.CellsCollection.CellsCollectionType == CellsCollectionType.Cell)
                        cellStyle = worksheet.Cells[formmatter.CellsCollection.Y, formmatter.CellsCollection.X].Style;
                    else
                        throw new ApplicationException("StyleFormCellsCollection : unknown CellsCollectionType!");

                    // Local enum values map to GemBox enums by member name through Enum.Parse;
                    // undefined leaves the style as it is, and a name GemBox lacks makes
                    // Enum.Parse throw.
                    if (formmatter.Descriptor.HorizontalAlignment != ExcelFormatters.HorizontalAlignmentStyle.undefined)
                        cellStyle.HorizontalAlignment = (GemBox.Spreadsheet.HorizontalAlignmentStyle)Enum.Parse(typeof(GemBox.Spreadsheet.HorizontalAlignmentStyle), formmatter.Descriptor.HorizontalAlignment.ToString());
                    if (formmatter.Descriptor.VerticalAlignment != ExcelFormatters.VerticalAlignmentStyle.undefined)
                        cellStyle.VerticalAlignment = (GemBox.Spreadsheet.VerticalAlignmentStyle)Enum.Parse(typeof(GemBox.Spreadsheet.VerticalAlignmentStyle), formmatter.Descriptor.VerticalAlignment.ToString());
                    if (formmatter.Descriptor.UnderlineStyle != ExcelFormatters.UnderlineStyle.undefined)
                        cellStyle.Font.UnderlineStyle = (GemBox.Spreadsheet.UnderlineStyle)Enum.Parse(typeof(GemBox.Spreadsheet.UnderlineStyle), formmatter.Descriptor.UnderlineStyle.ToString());

                    // These settings only switch features on: false or Transparent leaves the
                    // existing style alone and never clears italic, bold or a colour.
                    if (formmatter.Descriptor.FontItalic)
                        cellStyle.Font.Italic = true;
                    if (formmatter.Descriptor.FontBold)
                        cellStyle.Font.Weight = ExcelFont.BoldWeight;
                    if (formmatter.Descriptor.FontColor != System.Drawing.Color.Transparent)
                        cellStyle.Font.Color = formmatter.Descriptor.FontColor;
                    // The solid fill uses the same colour for pattern and background.
                    if (formmatter.Descriptor.BackgroundColor != System.Drawing.Color.Transparent)
                        cellStyle.FillPattern.SetPattern(GemBox.Spreadsheet.FillPatternStyle.Solid, formmatter.Descriptor.BackgroundColor, formmatter.Descriptor.BackgroundColor);

                    if (!string.IsNullOrWhiteSpace(formmatter.Descriptor.NumberFormat))
                        cellStyle.NumberFormat = formmatter.Descriptor.NumberFormat;

                    // MultipleBorders is converted by its integer value and LineStyle by its name,
                    // so the first must share GemBox's numbering and the second its member names.
                    if (formmatter.Descriptor.Borders != null)
                    {
                        var multipleBorders = (int)formmatter.Descriptor.Borders.MultipleBorders;
                        var color = formmatter.Descriptor.Borders.Color;
                        var lineStyle = (GemBox.Spreadsheet.LineStyle)Enum.Parse(typeof(GemBox.Spreadsheet.LineStyle), formmatter.Descriptor.Borders.LineStyle.ToString());
                        cellStyle.Borders.SetBorders((GemBox.Spreadsheet.MultipleBorders)multipleBorders, color, lineStyle);
                    }

                    // Height applies only to row entries and width only to column entries, with -1
                    // meaning unset. For example, RowHeight 20 gives Math.Round(300.3) = 300, and
                    // ColumnWidth 10 gives Math.Round(366.337) = 366.
                    if (formmatter.CellsCollection.CellsCollectionType == CellsCollectionType.Row
                        && formmatter.Descriptor.RowHeight > -1)
                        worksheet.Rows[formmatter.CellsCollection.Y].Height = (int)Math.Round(formmatter.Descriptor.RowHeight * 15.015);

                    if (formmatter.CellsCollection.CellsCollectionType == CellsCollectionType.Column
                        && formmatter.Descriptor.ColumnWidth > -1)
                        worksheet.Columns[formmatter.CellsCollection.X].Width = (int)Math.Round(formmatter.Descriptor.ColumnWidth * 36.6337);

                    // Auto-fit runs after any fixed height or width in the same entry, so it
                    // replaces that size.
                    if (formmatter.CellsCollection.CellsCollectionType == CellsCollectionType.Row
                        && formmatter.Descriptor.RowAutoFit)
                        worksheet.Rows[formmatter.CellsCollection.Y].AutoFit();

                    if (formmatter.CellsCollection.CellsCollectionType == CellsCollectionType.Column
                        && formmatter.Descriptor.ColumnAutoFit)
                        worksheet.Columns[formmatter.CellsCollection.X].AutoFit();
                }
            }
        }
    }
}
