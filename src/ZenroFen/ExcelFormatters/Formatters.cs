/*
 * Describes spreadsheet styling for ExcelHelper as a Formatters list of Formmatter entries. Each
 * entry pairs a target, which is a row, a column or one cell, with a FormatterDescriptor of style
 * settings. The list is attached to a DataTable under the extended property "ExcelFormatters" and
 * applied when that table becomes a worksheet. Every descriptor default means leave unchanged, so
 * only the properties that are set take effect.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using GemBox.Spreadsheet;
using MercatorApi;
using MercatorController;

namespace ZenroFen.ExcelFormatters
{
    public class Formatters : List<Formmatter>
    {
    }

    public class Formmatter
    {
        public CellsCollection CellsCollection { get; private set; }
        public FormatterDescriptor Descriptor { get; private set; }

        public Formmatter(CellsCollection cellsCollection, FormatterDescriptor descriptor)
        {
            CellsCollection = cellsCollection;
            Descriptor = descriptor;
        }
    }

    /// <summary>
    /// The private constructor forces callers to use the factories, each of which sets the kind and
    /// only the coordinates it needs, leaving the others at 0. X is a zero-based column index and Y
    /// a zero-based worksheet row index, where row 0 holds the column headers.
    /// </summary>
    public class CellsCollection
    {
        public int X { get; private set; }
        public int Y { get; private set; }
        public CellsCollectionType CellsCollectionType { get; private set; }

        private CellsCollection()
        {
        }

        public static CellsCollection NewCellsCollectionRow(int y)
        {
            return new CellsCollection() { CellsCollectionType = CellsCollectionType.Row, Y = y };
        }

        public static CellsCollection NewCellsCollectionColumn(int x)
        {
            return new CellsCollection() { CellsCollectionType = CellsCollectionType.Column, X = x };
        }

        public static CellsCollection NewCellsCollectionCell(int x, int y)
        {
            return new CellsCollection() { CellsCollectionType = CellsCollectionType.Cell, X = x, Y = y };
        }
    }

    /// <summary>
    /// The values -1, undefined, Transparent, false and null are the unset values that ExcelHelper
    /// skips. RowHeight and RowAutoFit act only on row targets; ColumnWidth and ColumnAutoFit act
    /// only on column targets.
    /// </summary>
    public class FormatterDescriptor
    {
        public BordersDescriptor Borders { get; set; }
        public HorizontalAlignmentStyle HorizontalAlignment { get; set; } = HorizontalAlignmentStyle.undefined;
        public VerticalAlignmentStyle VerticalAlignment { get; set; } = VerticalAlignmentStyle.undefined;
        public UnderlineStyle UnderlineStyle { get; set; } = UnderlineStyle.undefined;
        public bool FontItalic { get; set; } = false;
        public bool FontBold { get; set; } = false;
        public Color FontColor { get; set; } = Color.Transparent;
        public Color BackgroundColor { get; set; } = Color.Transparent;
        public int RowHeight { get; set; } = -1;
        public int ColumnWidth { get; set; } = -1;
        public bool RowAutoFit { get; set; } = false;
        public bool ColumnAutoFit { get; set; } = false;
        public string NumberFormat { get; set; } = null;
    }

    /// <summary>
    /// A null Borders in the descriptor means no border change; when Borders is set, all three
    /// values are applied together to the chosen sides.
    /// </summary>
    public class BordersDescriptor
    {
        public MultipleBorders MultipleBorders { get; private set; }
        public Color Color { get; private set; }
        public LineStyle LineStyle { get; private set; }
        public BordersDescriptor(MultipleBorders multipleBorders, Color color, LineStyle lineStyle)
        {
            MultipleBorders = multipleBorders;
            Color = color;
            LineStyle = lineStyle;
        }
    }
}
