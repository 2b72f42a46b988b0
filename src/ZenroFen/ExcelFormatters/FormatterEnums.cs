/*
 * The choices a FormatterDescriptor holds. ExcelHelper maps the alignment, underline and line
 * styles onto the spreadsheet library's by member name (undefined leaves the style alone), and
 * MultipleBorders by value, so the names and values follow the library's.
 */
using System;

namespace ZenroFen.ExcelFormatters
{
    public enum CellsCollectionType { Row, Column, Cell }

    public enum HorizontalAlignmentStyle { undefined, General, Left, Center, Right, Fill, Justify, CenterAcross, Distributed }

    public enum VerticalAlignmentStyle { undefined, Top, Center, Bottom, Justify, Distributed }

    public enum UnderlineStyle { undefined, None, Single, Double, SingleAccounting, DoubleAccounting }

    public enum LineStyle { None, Thin, Medium, Dashed, Dotted, Thick, Double, Hair, MediumDashed, DashDot, MediumDashDot, DashDotDot, MediumDashDotDot, SlantDashDot }

    [Flags]
    public enum MultipleBorders { None = 0, Top = 1, Bottom = 2, Left = 4, Right = 8, Outside = 15 }
}
