/*
 * Stand-in for the members of GemBox.Spreadsheet (not served) that ZenroFen and TelveVio call: an
 * in-memory workbook of worksheets, cells and styles; reading and writing .xls and .xlsx is handed
 * to NPOI. Row and column styles apply to their cells when the file is saved, cell styles last.
 * SetLicense keeps the key it is given; nothing depends on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Color = System.Drawing.Color;

namespace GemBox.Spreadsheet
{
    public static class SpreadsheetInfo
    {
        public static string LicenseKey { get; private set; }
        public static void SetLicense(string key) => LicenseKey = key;
    }

    public enum XlsxOptions { None }
    public enum HorizontalAlignmentStyle { General, Left, Center, Right, Fill, Justify, CenterAcross, Distributed }
    public enum VerticalAlignmentStyle { Top, Center, Bottom, Justify, Distributed }
    public enum UnderlineStyle { None, Single, Double, SingleAccounting, DoubleAccounting }
    public enum LineStyle { None, Thin, Medium, Dashed, Dotted, Thick, Double, Hair, MediumDashed, DashDot, MediumDashDot, DashDotDot, MediumDashDotDot, SlantDashDot }
    [Flags] public enum MultipleBorders { None = 0, Top = 1, Bottom = 2, Left = 4, Right = 8, Outside = 15 }
    public enum FillPatternStyle { None, Solid }
    [Flags] public enum ExtractDataOptions { None = 0, StopAtFirstEmptyRow = 1 }
    public enum ExtractDataEventAction { Continue, SkipRow, StopReading }
    public enum ExtractDataError { NoError, WrongType }

    public class ExcelFile
    {
        public WorksheetCollection Worksheets { get; } = new WorksheetCollection();

        public void SaveXls(string fileName) => Save(new HSSFWorkbook(), fileName);
        public void SaveXlsx(string fileName) => Save(new XSSFWorkbook(), fileName);

        public void LoadXls(string fileName)
        {
            using (var stream = File.OpenRead(fileName)) Load(new HSSFWorkbook(stream));
        }

        public void LoadXlsx(string fileName, XlsxOptions options)
        {
            using (var stream = File.OpenRead(fileName)) Load(new XSSFWorkbook(stream));
        }

        /// <summary>
        /// Only cell values are loaded. A formula cell keeps just its cached result, and blank and
        /// error cells are dropped. The file's formatting, formula text and merged cells are not
        /// read, whereas GemBox loads all of these with the workbook.
        /// </summary>
        private void Load(IWorkbook workbook)
        {
            for (int s = 0; s < workbook.NumberOfSheets; s++)
            {
                ISheet sheet = workbook.GetSheetAt(s);
                ExcelWorksheet ws = Worksheets.Add(sheet.SheetName);
                foreach (IRow row in sheet)
                    foreach (ICell cell in row)
                    {
                        object value = Read(cell, cell.CellType);
                        if (value != null) ws.Cells[cell.RowIndex, cell.ColumnIndex].Value = value;
                    }
            }
        }

        private static object Read(ICell cell, CellType type)
        {
            switch (type)
            {
                case CellType.Numeric: return DateUtil.IsCellDateFormatted(cell) ? (object)cell.DateCellValue : cell.NumericCellValue;
                case CellType.String: return cell.StringCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                case CellType.Formula: return Read(cell, cell.CachedFormulaResultType);
                default: return null;
            }
        }

        private void Save(IWorkbook workbook, string fileName)
        {
            var styles = new Dictionary<string, ICellStyle>();
            foreach (ExcelWorksheet ws in Worksheets)
            {
                ISheet sheet = workbook.CreateSheet(ws.Name);
                foreach (var entry in ws.cells.OrderBy(e => e.Key.Item1).ThenBy(e => e.Key.Item2))
                {
                    int r = entry.Key.Item1, c = entry.Key.Item2;
                    IRow row = sheet.GetRow(r) ?? sheet.CreateRow(r);
                    ICell cell = row.CreateCell(c);
                    object value = entry.Value.Value;
                    if (value is string s) cell.SetCellValue(s);
                    else if (value is bool b) cell.SetCellValue(b);
                    else if (value is DateTime d) cell.SetCellValue(d);
                    else if (value != null && value != DBNull.Value && value.GetType().IsPrimitive || value is decimal) cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    else if (value != null && value != DBNull.Value) cell.SetCellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                    CellStyle style = CellStyle.Merge(ws.Columns.Style(c), ws.Rows.Style(r), entry.Value.Style);
                    if (value is DateTime && style.NumberFormat == null) style.NumberFormat = "yyyy-mm-dd hh:mm:ss";
                    string key = style.Key();
                    if (key != "")
                    {
                        if (!styles.TryGetValue(key, out ICellStyle cellStyle)) styles[key] = cellStyle = style.ToNpoi(workbook);
                        cell.CellStyle = cellStyle;
                    }
                }
                foreach (var height in ws.Rows.heights) (sheet.GetRow(height.Key) ?? sheet.CreateRow(height.Key)).Height = (short)height.Value;
                foreach (var width in ws.Columns.widths) sheet.SetColumnWidth(width.Key, width.Value);
                // Setting an NPOI row height to -1 gives the row the sheet's default height.
                // GemBox's row AutoFit instead sizes the row to fit the text in its cells.
                foreach (int row in ws.Rows.autoFit) (sheet.GetRow(row) ?? sheet.CreateRow(row)).Height = -1;
                foreach (int column in ws.Columns.autoFit) sheet.AutoSizeColumn(column);
            }
            using (var stream = File.Create(fileName)) workbook.Write(stream);
        }
    }

    public class WorksheetCollection : IEnumerable<ExcelWorksheet>
    {
        private readonly List<ExcelWorksheet> sheets = new List<ExcelWorksheet>();
        public int Count => sheets.Count;
        public ExcelWorksheet this[int index] => sheets[index];
        public ExcelWorksheet Add(string name)
        {
            var ws = new ExcelWorksheet(name);
            sheets.Add(ws);
            return ws;
        }
        public IEnumerator<ExcelWorksheet> GetEnumerator() => sheets.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public delegate void ExtractDataEventHandler(object sender, ExtractDataDelegateEventArgs e);

    public class ExtractDataMapping
    {
        public string DataSetColumn { get; internal set; }
    }

    public class ExtractDataDelegateEventArgs : EventArgs
    {
        public ExtractDataMapping Mapping { get; internal set; }
        public object ExcelValue { get; internal set; }
        public object DataTableValue { get; set; }
        public ExtractDataEventAction Action { get; set; }
        public ExtractDataError ErrorID { get; internal set; }
    }

    public class ExcelWorksheet
    {
        internal readonly Dictionary<Tuple<int, int>, ExcelCell> cells = new Dictionary<Tuple<int, int>, ExcelCell>();

        internal ExcelWorksheet(string name)
        {
            Name = name;
            Cells = new CellRange(this);
            Rows = new RowCollection(this);
            Columns = new ColumnCollection();
        }

        public string Name { get; set; }
        public CellRange Cells { get; }
        public RowCollection Rows { get; }
        public ColumnCollection Columns { get; }
        public event ExtractDataEventHandler ExtractDataEvent;

        internal ExcelCell Cell(int row, int column)
        {
            var key = Tuple.Create(row, column);
            if (!cells.TryGetValue(key, out ExcelCell cell)) cells[key] = cell = new ExcelCell();
            return cell;
        }

        /// <summary>
        /// Writes the table from the cell named by startCell ("A1"): a row of column names when
        /// columnHeaders, then the rows.
        /// </summary>
        public void InsertDataTable(DataTable table, string startCell, bool columnHeaders)
        {
            int column0 = 0, i = 0;
            for (; i < startCell.Length && char.IsLetter(startCell[i]); i++) column0 = column0 * 26 + char.ToUpperInvariant(startCell[i]) - 'A' + 1;
            int row = int.Parse(startCell.Substring(i)) - 1;
            column0--;
            if (columnHeaders)
            {
                for (int c = 0; c < table.Columns.Count; c++) Cell(row, column0 + c).Value = table.Columns[c].ColumnName;
                row++;
            }
            foreach (DataRow dr in table.Rows)
            {
                for (int c = 0; c < table.Columns.Count; c++) Cell(row, column0 + c).Value = dr[c] == DBNull.Value ? null : dr[c];
                row++;
            }
        }

        /// <summary>
        /// Reads up to numberOfRows rows from startRow into table, column j of the table from the
        /// j-th column from startColumn. Each non-blank cell raises ExtractDataEvent, whose handler
        /// may change the value stored, skip the row or stop.
        /// </summary>
        public void ExtractToDataTable(DataTable table, int numberOfRows, ExtractDataOptions options, ExcelRow startRow, ExcelColumn startColumn)
        {
            for (int r = startRow.Index; r < startRow.Index + numberOfRows; r++)
            {
                object[] values = Enumerable.Range(0, table.Columns.Count).Select(j => cells.TryGetValue(Tuple.Create(r, startColumn.Index + j), out ExcelCell cell) ? cell.Value : null).ToArray();
                if ((options & ExtractDataOptions.StopAtFirstEmptyRow) != 0 && values.All(v => v == null)) return;
                DataRow dr = table.NewRow();
                for (int j = 0; j < values.Length; j++)
                {
                    if (values[j] == null) continue;
                    var e = new ExtractDataDelegateEventArgs { Mapping = new ExtractDataMapping { DataSetColumn = table.Columns[j].ColumnName }, ExcelValue = values[j], DataTableValue = values[j], Action = ExtractDataEventAction.Continue };
                    e.ErrorID = TryConvert(values[j], table.Columns[j].DataType, out _) ? ExtractDataError.NoError : ExtractDataError.WrongType;
                    ExtractDataEvent?.Invoke(this, e);
                    if (e.Action == ExtractDataEventAction.StopReading) return;
                    if (e.Action == ExtractDataEventAction.SkipRow) { dr = null; break; }
                    if (e.DataTableValue != null && TryConvert(e.DataTableValue, table.Columns[j].DataType, out object converted)) dr[j] = converted;
                }
                if (dr != null) table.Rows.Add(dr);
            }
        }

        private static bool TryConvert(object value, Type type, out object converted)
        {
            try
            {
                converted = type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
                return true;
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                converted = null;
                return false;
            }
        }
    }

    public class CellRange
    {
        private readonly ExcelWorksheet sheet;
        internal CellRange(ExcelWorksheet sheet) { this.sheet = sheet; }
        public ExcelCell this[int row, int column] => sheet.Cell(row, column);
    }

    public class ExcelCell
    {
        public object Value { get; set; }
        public CellStyle Style { get; } = new CellStyle();
    }

    public class RowCollection
    {
        private readonly ExcelWorksheet sheet;
        private readonly Dictionary<int, ExcelRow> rows = new Dictionary<int, ExcelRow>();
        internal readonly Dictionary<int, int> heights = new Dictionary<int, int>();
        internal readonly HashSet<int> autoFit = new HashSet<int>();

        internal RowCollection(ExcelWorksheet sheet) { this.sheet = sheet; }

        public ExcelRow this[int index] => rows.TryGetValue(index, out ExcelRow row) ? row : rows[index] = new ExcelRow(sheet, this, index);

        /// <summary>The last row holding a value, plus one.</summary>
        public int Count => sheet.cells.Where(c => c.Value.Value != null).Select(c => c.Key.Item1 + 1).DefaultIfEmpty(0).Max();

        internal CellStyle Style(int index) => rows.TryGetValue(index, out ExcelRow row) ? row.Style : null;
    }

    public class ExcelRow
    {
        private readonly ExcelWorksheet sheet;
        private readonly RowCollection rows;
        internal ExcelRow(ExcelWorksheet sheet, RowCollection rows, int index) { this.sheet = sheet; this.rows = rows; Index = index; }

        public int Index { get; }
        public CellStyle Style { get; } = new CellStyle();

        /// <summary>In twips.</summary>
        public int Height { set => rows.heights[Index] = value; }
        public void AutoFit() => rows.autoFit.Add(Index);

        /// <summary>The cells from the first column through the last one holding a value.</summary>
        public IEnumerable<ExcelCell> Cells
        {
            get
            {
                int last = sheet.cells.Where(c => c.Key.Item1 == Index && c.Value.Value != null).Select(c => c.Key.Item2).DefaultIfEmpty(-1).Max();
                return Enumerable.Range(0, last + 1).Select(c => sheet.Cell(Index, c)).ToList();
            }
        }
    }

    public class ColumnCollection
    {
        private readonly Dictionary<int, ExcelColumn> columns = new Dictionary<int, ExcelColumn>();
        internal readonly Dictionary<int, int> widths = new Dictionary<int, int>();
        internal readonly HashSet<int> autoFit = new HashSet<int>();

        public ExcelColumn this[int index] => columns.TryGetValue(index, out ExcelColumn column) ? column : columns[index] = new ExcelColumn(this, index);

        internal CellStyle Style(int index) => columns.TryGetValue(index, out ExcelColumn column) ? column.Style : null;
    }

    public class ExcelColumn
    {
        private readonly ColumnCollection columns;
        internal ExcelColumn(ColumnCollection columns, int index) { this.columns = columns; Index = index; }

        public int Index { get; }
        public CellStyle Style { get; } = new CellStyle();

        /// <summary>In 1/256 of a character.</summary>
        public int Width { set => columns.widths[Index] = value; }
        public void AutoFit() => columns.autoFit.Add(Index);
    }

    /// <summary>
    /// A style keeps only what was set on it; unset values are null.
    /// </summary>
    public class CellStyle
    {
        private HorizontalAlignmentStyle? horizontal;
        private VerticalAlignmentStyle? vertical;

        public HorizontalAlignmentStyle HorizontalAlignment { get => horizontal ?? HorizontalAlignmentStyle.General; set => horizontal = value; }
        public VerticalAlignmentStyle VerticalAlignment { get => vertical ?? VerticalAlignmentStyle.Bottom; set => vertical = value; }
        public string NumberFormat { get; set; }
        public ExcelFont Font { get; } = new ExcelFont();
        public FillPattern FillPattern { get; } = new FillPattern();
        public CellBorders Borders { get; } = new CellBorders();

        /// <summary>The styles laid over each other in order, the later winning.</summary>
        internal static CellStyle Merge(params CellStyle[] styles)
        {
            var merged = new CellStyle();
            foreach (CellStyle s in styles.Where(s => s != null))
            {
                merged.horizontal = s.horizontal ?? merged.horizontal;
                merged.vertical = s.vertical ?? merged.vertical;
                merged.NumberFormat = s.NumberFormat ?? merged.NumberFormat;
                merged.Font.underline = s.Font.underline ?? merged.Font.underline;
                merged.Font.italic = s.Font.italic ?? merged.Font.italic;
                merged.Font.weight = s.Font.weight ?? merged.Font.weight;
                merged.Font.color = s.Font.color ?? merged.Font.color;
                merged.FillPattern.color = s.FillPattern.color ?? merged.FillPattern.color;
                foreach (var side in s.Borders.sides) merged.Borders.sides[side.Key] = side.Value;
            }
            return merged;
        }

        internal string Key() => string.Join("|", horizontal, vertical, NumberFormat, Font.underline, Font.italic, Font.weight, Font.color?.ToArgb(), FillPattern.color?.ToArgb(),
            string.Join(",", Borders.sides.OrderBy(s => s.Key).Select(s => s.Key + ":" + s.Value.Item1 + ":" + s.Value.Item2.ToArgb()))).Trim('|', ',');

        internal ICellStyle ToNpoi(IWorkbook workbook)
        {
            ICellStyle style = workbook.CreateCellStyle();
            if (horizontal != null) style.Alignment = horizontal == HorizontalAlignmentStyle.CenterAcross ? NPOI.SS.UserModel.HorizontalAlignment.CenterSelection : (NPOI.SS.UserModel.HorizontalAlignment)Enum.Parse(typeof(NPOI.SS.UserModel.HorizontalAlignment), horizontal.ToString());
            if (vertical != null) style.VerticalAlignment = (NPOI.SS.UserModel.VerticalAlignment)Enum.Parse(typeof(NPOI.SS.UserModel.VerticalAlignment), vertical.ToString());
            if (NumberFormat != null) style.DataFormat = workbook.CreateDataFormat().GetFormat(NumberFormat);
            if (Font.underline != null || Font.italic != null || Font.weight != null || Font.color != null)
            {
                IFont font = workbook.CreateFont();
                if (Font.underline != null) font.Underline = (FontUnderlineType)Enum.Parse(typeof(FontUnderlineType), Font.underline.ToString());
                if (Font.italic != null) font.IsItalic = Font.italic.Value;
                if (Font.weight != null) font.IsBold = Font.weight.Value >= ExcelFont.BoldWeight;
                if (Font.color != null)
                {
                    if (font is XSSFFont xf) xf.SetColor(new XSSFColor(Rgb(Font.color.Value)));
                    else font.Color = Index(workbook, Font.color.Value);
                }
                style.SetFont(font);
            }
            if (FillPattern.color != null)
            {
                style.FillPattern = NPOI.SS.UserModel.FillPattern.SolidForeground;
                if (style is XSSFCellStyle xs) xs.SetFillForegroundColor(new XSSFColor(Rgb(FillPattern.color.Value)));
                else style.FillForegroundColor = Index(workbook, FillPattern.color.Value);
            }
            foreach (var side in Borders.sides)
            {
                BorderStyle line = side.Value.Item1 == LineStyle.SlantDashDot ? BorderStyle.SlantedDashDot : (BorderStyle)Enum.Parse(typeof(BorderStyle), side.Value.Item1.ToString());
                short index = Index(workbook, side.Value.Item2);
                switch (side.Key)
                {
                    case MultipleBorders.Top: style.BorderTop = line; style.TopBorderColor = index; break;
                    case MultipleBorders.Bottom: style.BorderBottom = line; style.BottomBorderColor = index; break;
                    case MultipleBorders.Left: style.BorderLeft = line; style.LeftBorderColor = index; break;
                    case MultipleBorders.Right: style.BorderRight = line; style.RightBorderColor = index; break;
                }
            }
            return style;
        }

        private static byte[] Rgb(Color c) => new[] { c.R, c.G, c.B };

        /// <summary>The nearest colour of the workbook's palette (.xls keeps colours by index).</summary>
        private static short Index(IWorkbook workbook, Color c)
        {
            if (workbook is HSSFWorkbook hssf) return hssf.GetCustomPalette().FindSimilarColor(c.R, c.G, c.B).Indexed;
            return new XSSFColor(Rgb(c)).Indexed;
        }
    }

    public class ExcelFont
    {
        public const int BoldWeight = 700;
        internal UnderlineStyle? underline;
        internal bool? italic;
        internal int? weight;
        internal Color? color;

        public UnderlineStyle UnderlineStyle { get => underline ?? UnderlineStyle.None; set => underline = value; }
        public bool Italic { get => italic ?? false; set => italic = value; }
        public int Weight { get => weight ?? 400; set => weight = value; }
        public Color Color { get => color ?? Color.Black; set => color = value; }
    }

    public class FillPattern
    {
        internal Color? color;

        /// <summary>Only the solid pattern is kept, in the pattern colour.</summary>
        public void SetPattern(FillPatternStyle pattern, Color patternColor, Color backgroundColor) => color = pattern == FillPatternStyle.Solid ? patternColor : (Color?)null;
    }

    public class CellBorders
    {
        internal readonly Dictionary<MultipleBorders, Tuple<LineStyle, Color>> sides = new Dictionary<MultipleBorders, Tuple<LineStyle, Color>>();

        public void SetBorders(MultipleBorders borders, Color color, LineStyle lineStyle)
        {
            foreach (MultipleBorders side in new[] { MultipleBorders.Top, MultipleBorders.Bottom, MultipleBorders.Left, MultipleBorders.Right })
                if ((borders & side) != 0) sides[side] = Tuple.Create(lineStyle, color);
        }
    }
}
