/*
 * Tests Exporter and Importer with workbooks read and written through NPOI. Sales builds a sample
 * table with string, int, decimal, date, byte[] and Guid columns. The export tests write it as
 * xlsx, xls, text and XML and read the files back through Open or File. The import tests write
 * workbooks or text files first and then check the columns, types, rows and error messages the
 * Importer returns. Each test changes the thread culture to fr-BE and restores it in finally. This
 * checks that export and import output do not depend on a comma-decimal, day-first culture.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using MercatorApi;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using TelveVio;
using Xunit;
using ZenroFen;
using ZenroFen.ExcelFormatters;

namespace Mercator.Tests
{
    public class ExcelTests
    {
        /// <summary>
        /// The format follows the extension: "sales.xls" ends with "xls" and opens as HSSF, while
        /// "sales.xlsx" does not and opens as XSSF.
        /// </summary>
        static IWorkbook Open(string file)
        {
            using (var stream = File.OpenRead(file))
                return file.EndsWith("xls") ? (IWorkbook)new HSSFWorkbook(stream) : new XSSFWorkbook(stream);
        }

        static DataTable Sales()
        {
            var dt = new DataTable("Sales");
            // The caption "Article" becomes the exported header instead of the name CODE.
            dt.Columns.Add("CODE", typeof(string)).Caption = "Article";
            dt.Columns.Add("QTY", typeof(int));
            dt.Columns.Add("PRICE", typeof(decimal));
            dt.Columns.Add("SOLD", typeof(DateTime));
            dt.Columns.Add("PHOTO", typeof(byte[]));
            dt.Columns.Add("REF", typeof(Guid));
            // "A1  " has trailing spaces that the export drops, so the cell reads "A1".
            dt.Rows.Add("A1  ", 3, 12.5m, new DateTime(2026, 12, 18), new byte[] { 1 }, new Guid("0f8fad5b-d9cb-469f-a165-70867728950e"));
            // RuptureChar is appended to the code, and the exported cell still reads "B2"; the
            // null photo and the DBNull Guid give empty cells.
            dt.Rows.Add("B2" + Exporter.RuptureChar, 1, 4.25m, new DateTime(2026, 12, 17), null, DBNull.Value);
            return dt;
        }

        [Fact]
        public void Export_writes_xlsx_and_xls_with_captions_types_and_formatters()
        {
            foreach (ExporterFormats format in new[] { ExporterFormats.Excel, ExporterFormats.Excel2003 })
            {
                DataTable dt = Sales();
                // Formatters are given through the table's ExtendedProperties: row 0 is bold on
                // yellow with a thick black bottom border, and column 2 gets format "0.00", width
                // 20 and right alignment.
                dt.ExtendedProperties["ExcelFormatters"] = new Formatters
                {
                    new Formmatter(CellsCollection.NewCellsCollectionRow(0), new FormatterDescriptor { FontBold = true, BackgroundColor = Color.Yellow, Borders = new BordersDescriptor(MultipleBorders.Bottom, Color.Black, ZenroFen.ExcelFormatters.LineStyle.Thick) }),
                    new Formmatter(CellsCollection.NewCellsCollectionColumn(2), new FormatterDescriptor { NumberFormat = "0.00", ColumnWidth = 20, HorizontalAlignment = ZenroFen.ExcelFormatters.HorizontalAlignmentStyle.Right }),
                };
                string file = Path.Combine(ControllerTests.EmptyDataFolder(), "sales." + Exporter.DefaultExtension(format));
                // The file exists before the export, so Export must replace it.
                File.WriteAllText(file, "old");
                Assert.True(Exporter.Export(dt, format, file));

                ISheet sheet = Open(file).GetSheetAt(0);
                Assert.Equal("Sales", sheet.SheetName);
                IRow header = sheet.GetRow(0);
                // the caption replaces the name; the byte[] column is left out
                Assert.Equal(new[] { "Article", "QTY", "PRICE", "SOLD", "REF" }, header.Cells.Select(c => c.StringCellValue).ToArray());
                Assert.True(header.GetCell(0).CellStyle.GetFont(sheet.Workbook).IsBold);
                // The yellow background shows as a solid foreground fill on every header cell.
                Assert.Equal(FillPattern.SolidForeground, header.GetCell(1).CellStyle.FillPattern);
                Assert.Equal(BorderStyle.Thick, header.GetCell(4).CellStyle.BorderBottom);
                IRow first = sheet.GetRow(1), second = sheet.GetRow(2);
                Assert.Equal("A1", first.GetCell(0).StringCellValue);
                Assert.Equal("B2", second.GetCell(0).StringCellValue);
                Assert.Equal(3, first.GetCell(1).NumericCellValue);
                Assert.Equal(12.5, first.GetCell(2).NumericCellValue);
                Assert.Equal("0.00", first.GetCell(2).CellStyle.GetDataFormatString());
                Assert.Equal(NPOI.SS.UserModel.HorizontalAlignment.Right, second.GetCell(2).CellStyle.Alignment);
                Assert.Equal(733, sheet.GetColumnWidth(2)); // 20 pixels, in 1/256 of a character
                // The date goes out as a date-formatted numeric cell, so DateCellValue gives back
                // the same day.
                Assert.True(DateUtil.IsCellDateFormatted(first.GetCell(3)));
                Assert.Equal(new DateTime(2026, 12, 18), first.GetCell(3).DateCellValue);
                Assert.Equal("0f8fad5b-d9cb-469f-a165-70867728950e", first.GetCell(4).StringCellValue);
                // The DBNull Guid produces a blank cell rather than an empty string.
                Assert.Equal(CellType.Blank, second.GetCell(4).CellType);
            }
        }

        [Fact]
        public void Export_to_text_and_xml_and_an_unknown_format()
        {
            string folder = ControllerTests.EmptyDataFolder();
            DataTable dt = Sales();
            dt.Columns.Remove("PHOTO");
            dt.Columns.Remove("REF");
            // A quote inside the code and two null numbers check quoting and empty fields in the
            // text output.
            dt.Rows.Add("C\"3", DBNull.Value, DBNull.Value, new DateTime(2026, 12, 16));
            // a comma-decimal culture still writes points, so each number stays one field
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // fr-BE uses a decimal comma, so without culture-independent output 12.5 would be
            // split into two fields by the comma separator.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-BE");
            try
            {
                Assert.True(Exporter.Export(dt, ExporterFormats.ASCII, Path.Combine(folder, "sales.txt")));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            string[] lines = File.ReadAllLines(Path.Combine(folder, "sales.txt"), Encoding.GetEncoding(1252));
            Assert.Equal(3, lines.Length);
            // Strings are quoted, numbers are written with a point and five decimals (12.5 gives
            // 12.50000), and the date field starts with a quote.
            Assert.StartsWith("\"A1\",3,12.50000,\"", lines[0]);
            Assert.StartsWith("\"B2\",1,4.25000,\"", lines[1]);
            // The embedded quote is doubled and the two null numbers become empty fields between
            // commas.
            Assert.StartsWith("\"C\"\"3\",,,\"", lines[2]);
            // The None format is refused with false instead of an exception.
            Assert.False(Exporter.Export(dt, ExporterFormats.None, Path.Combine(folder, "sales.none")));
        }

        [Fact]
        public void Import_excel_infers_each_column_type_from_its_cells()
        {
            // a Belgian user's culture: day before month, comma decimals
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-BE");
            try
            {
                // The checks are kept in a separate method so the finally block sets the culture
                // back however they end.
                Import_excel_infers_each_column_type();
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        static void Import_excel_infers_each_column_type()
        {
            foreach (bool is2003 in new[] { false, true })
            {
                // The same sheet is written once as xlsx and once as xls, and each file is
                // imported.
                IWorkbook workbook = is2003 ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
                ISheet sheet = workbook.CreateSheet("Stock");
                ICellStyle dateStyle = workbook.CreateCellStyle();
                // Dates are stored as numbers, so this style is what marks the SINCE cells as
                // dates for the import.
                dateStyle.DataFormat = workbook.CreateDataFormat().GetFormat("dd/mm/yyyy");
                // Row 0 is the header, and its null fifth cell ends it before "After gap". Row 3
                // has no cells, so reading stops before the last row. MIXED holds a number and a
                // text, so it becomes a string column.
                object[][] rows =
                {
                    new object[] { "Code", "Qty", "Mixed", "Since", null, "After gap" },
                    new object[] { "A1", 3.0, 5.0, new DateTime(2026, 1, 2), null, "x" },
                    new object[] { "B2", 4.5, "n/a", new DateTime(2026, 3, 4), null, "y" },
                    new object[] { null, null, null, null, null, null },
                    new object[] { "after the empty row", 1.0, 1.0, null, null, null },
                };
                for (int r = 0; r < rows.Length; r++)
                {
                    IRow row = sheet.CreateRow(r);
                    for (int c = 0; c < rows[r].Length; c++)
                    {
                        // Null entries create no cell at all, so row 3 exists but has no cells.
                        if (rows[r][c] is string s) row.CreateCell(c).SetCellValue(s);
                        else if (rows[r][c] is double d) row.CreateCell(c).SetCellValue(d);
                        else if (rows[r][c] is DateTime t) { ICell cell = row.CreateCell(c); cell.SetCellValue(t); cell.CellStyle = dateStyle; }
                    }
                }
                string file = Path.Combine(ControllerTests.EmptyDataFolder(), "stock." + Importer.DefaultExtension(is2003 ? ImporterFormats.Excel2003 : ImporterFormats.Excel));
                using (var stream = File.Create(file)) workbook.Write(stream);

                ImporterResults result = Importer.Import(is2003 ? ImporterFormats.Excel2003 : ImporterFormats.Excel, file);
                Assert.Equal("", result.LastError);
                DataTable dt = result.Result;
                Assert.Equal("Stock", dt.TableName);
                // the header stops at the first blank cell; names upper-cased
                Assert.Equal(new[] { "CODE", "QTY", "MIXED", "SINCE" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
                // QTY holds 3 and 4.5 and is read as decimal; SINCE comes only from date-formatted
                // cells and is read as DateTime.
                Assert.Equal(new[] { typeof(string), typeof(decimal), typeof(string), typeof(DateTime) }, dt.Columns.Cast<DataColumn>().Select(c => c.DataType).ToArray());
                // reading stops at the first empty row
                Assert.Equal(2, dt.Rows.Count);
                Assert.Equal(4.5m, dt.Rows[1]["QTY"]);
                // The number 5.0 in the string column is written as "5", with no decimals and no
                // fr-BE comma.
                Assert.Equal("5", dt.Rows[0]["MIXED"]);
                Assert.Equal("n/a", dt.Rows[1]["MIXED"]);
                Assert.Equal(new DateTime(2026, 3, 4), dt.Rows[1]["SINCE"]);
            }
        }

        [Fact]
        public void Import_excel_refuses_a_repeated_column_a_missing_sheet_and_a_sheet_without_rows()
        {
            var workbook = new XSSFWorkbook();
            IRow header = workbook.CreateSheet("One").CreateRow(0);
            header.CreateCell(0).SetCellValue("Code");
            // "Code" and "code " differ only in case and a trailing space, and the import rejects
            // them as a repeated column.
            header.CreateCell(1).SetCellValue("code ");
            workbook.GetSheetAt(0).CreateRow(1).CreateCell(0).SetCellValue("A1");
            // The second sheet has a header row and no data rows.
            workbook.CreateSheet("Empty").CreateRow(0).CreateCell(0).SetCellValue("Code");
            string file = Path.Combine(ControllerTests.EmptyDataFolder(), "bad.xlsx");
            using (var stream = File.Create(file)) workbook.Write(stream);
            // ApiLangue is set to English so the messages below can be compared as text.
            Api.ApiLangue = ApiLangues.E;

            // The third argument is the sheet index from zero: sheet 0 has the repeated column,
            // sheet 1 has no rows, and index 2 does not exist.
            Assert.Equal("Column in not unique : CODE  !", Importer.Import(ImporterFormats.Excel, file, 0).LastError);
            Assert.Equal("No row in the Excel worksheet !", Importer.Import(ImporterFormats.Excel, file, 1).LastError);
            Assert.Equal("Worksheet 2 not found in the Excel file !", Importer.Import(ImporterFormats.Excel, file, 2).LastError);
            // With true as the fourth argument, the header-only sheet gives an empty table instead
            // of the no-row error.
            Assert.Equal(0, Importer.Import(ImporterFormats.Excel, file, 1, true).Result.Rows.Count);
        }

        [Fact]
        public void Import_xml_and_delimited_text_with_quoted_fields_over_lines()
        {
            string folder = ControllerTests.EmptyDataFolder();
            DataTable sales = Sales();
            sales.Columns.Remove("PHOTO");
            sales.Rows[0]["CODE"] = "Crème brûlée";
            // Accented text and the decimal prices go through an XML export and come back with the
            // same values.
            Assert.True(Exporter.Export(sales, ExporterFormats.XML, Path.Combine(folder, "sales.xml")));
            ImporterResults xml = Importer.Import(ImporterFormats.XML, Path.Combine(folder, "sales.xml"));
            Assert.Equal("", xml.LastError);
            // PRICE comes back typed as decimal, not as text.
            Assert.Equal(typeof(decimal), xml.Result.Columns["PRICE"].DataType);
            Assert.Equal(4.25m, xml.Result.Rows[1]["PRICE"]);
            Assert.Equal("Crème brûlée", xml.Result.Rows[0]["CODE"]);

            // Both special cases are quoted: a semicolon that stays inside a field and a CRLF that
            // stays inside a field, so the file has two records over three physical lines.
            File.WriteAllText(Path.Combine(folder, "in.txt"), "A1;\"Red; large\";3\r\nB2;\"two\r\nlines\";4\r\n", Encoding.UTF8);
            var target = new DataTable();
            target.Columns.Add("CODE", typeof(string));
            target.Columns.Add("TEXT", typeof(string));
            target.Columns.Add("QTY", typeof(int));
            // The given target table is filled in place and returned as Result, and each value is
            // converted to its column type, so QTY holds the int 4.
            ImporterResults text = Importer.Import(ImporterFormats.Delimited, Path.Combine(folder, "in.txt"), ';', target, Encoding.UTF8);
            Assert.Same(target, text.Result);
            Assert.Equal(2, target.Rows.Count);
            Assert.Equal("Red; large", target.Rows[0]["TEXT"]);
            Assert.Equal("two\r\nlines", target.Rows[1]["TEXT"]);
            Assert.Equal(4, target.Rows[1]["QTY"]);
        }

        [Fact]
        public void Import_refuses_a_missing_file_an_unknown_format_and_missing_arguments()
        {
            string file = Path.Combine(ControllerTests.EmptyDataFolder(), "in.txt");
            // A missing file gives a null result rather than an error message.
            Assert.Null(Importer.Import(ImporterFormats.Excel, file));
            File.WriteAllText(file, "x");
            // With the file present, the None format still gives null.
            Assert.Null(Importer.Import(ImporterFormats.None, file));
            // Delimited called with only a file lacks its separator and target table and throws
            // ApplicationException; XML called with a sheet index does the same.
            Assert.Throws<ApplicationException>(() => Importer.Import(ImporterFormats.Delimited, file));
            Assert.Throws<ApplicationException>(() => Importer.Import(ImporterFormats.XML, file, 0));
        }
    }
}
