// Ranges and their formats, styles, page setup and page breaks. See Excel.cs for what this assembly is.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// A rectangle of cells on one sheet, rows R1..R2 and columns C1..C2. "Columns" marks a range
    /// reached through .Columns or .EntireColumn, the kind that AutoFit accepts.
    /// </summary>
    public class Range
    {
        internal readonly _Worksheet Sheet;
        internal readonly int R1, C1, R2, C2;
        private readonly bool columns;

        internal Range(_Worksheet sheet, int r1, int c1, int r2, int c2, bool columns)
        {
            if (Math.Min(r1, r2) < 1 || Math.Max(r1, r2) > XLHelper.MaxRowNumber || Math.Min(c1, c2) < 1 || Math.Max(c1, c2) > XLHelper.MaxColumnNumber)
                throw new ArgumentOutOfRangeException(null, "The range lies outside the sheet.");
            Sheet = sheet;
            R1 = Math.Min(r1, r2); R2 = Math.Max(r1, r2);
            C1 = Math.Min(c1, c2); C2 = Math.Max(c1, c2);
            this.columns = columns;
        }

        /// <summary>
        /// Cells[row, column]: the cell at that position counted from the range's top-left corner,
        /// from 1. The column may be a number or letters ("A"). Assigning to it writes the value.
        /// </summary>
        [IndexerName("_Default")]
        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get { return Cell(RowIndex, ColumnIndex); }
            set { Cell(RowIndex, ColumnIndex).Write((object)value); }
        }

        /// <summary>
        /// Writes a value into every cell: a scalar fills them all; a two-dimensional array is laid
        /// over the range from its top-left corner (see Write).
        /// </summary>
        public object Value2 { set { Write(value); } }

        /// <summary>
        /// Get: the style shared by all the cells (null when they differ, as Excel returns no
        /// style then). Set: a style name or Style, applied to every cell.
        /// </summary>
        public dynamic Style
        {
            get { return SharedStyle(); }
            set { ApplyStyle((object)value); }
        }

        public Font Font => new Font(this);
        public Interior Interior => new Interior(this);
        public Borders Borders => new Borders(this);

        public object HorizontalAlignment { set { var h = Conv.HAlign(value); Format(Part.Alignment, s => s.Alignment.Horizontal = h); } }
        public object VerticalAlignment { set { var v = Conv.VAlign(value); Format(Part.Alignment, s => s.Alignment.Vertical = v); } }
        public object NumberFormat { set { var f = Convert.ToString(value); Format(Part.NumberFormat, s => s.NumberFormat.Format = f); } }

        /// <summary>Height in points of every row of the range.</summary>
        public object RowHeight { set { double h = Conv.ToDouble(value); for (int r = R1; r <= R2; r++) Sheet.Xl.Row(r).Height = h; } }

        /// <summary>Width in characters of every column of the range.</summary>
        public object ColumnWidth { set { double w = Conv.ToDouble(value); for (int c = C1; c <= C2; c++) Sheet.Xl.Column(c).Width = w; } }

        public Range Columns => new Range(Sheet, R1, C1, R2, C2, true);
        public Range Cells => new Range(Sheet, R1, C1, R2, C2, false);
        public Range EntireColumn => new Range(Sheet, 1, C1, XLHelper.MaxRowNumber, C2, true);

        /// <summary>Merges the range into one cell, or each of its rows when Across is true. A single cell is left alone.</summary>
        public void Merge(object Across = null)
        {
            bool across = !Conv.Omitted(Across) && Conv.ToBool(Across);
            if (across)
                for (int r = R1; r <= R2; r++) MergeArea(r, r);
            else
                MergeArea(R1, R2);
        }

        private void MergeArea(int r1, int r2)
        {
            if (r1 != r2 || C1 != C2) Sheet.Xl.Range(r1, C1, r2, C2).Merge();
        }

        /// <summary>
        /// Fits the width of each column of a Columns range to the cells of the range (to all its
        /// cells for whole columns). Merged cells are left out, as in Excel.
        /// </summary>
        public void AutoFit()
        {
            if (!columns) throw new InvalidOperationException("AutoFit works on columns: use Columns.AutoFit().");
            bool wholeColumns = R1 == 1 && R2 == XLHelper.MaxRowNumber;
            int last = C2;
            if (C2 - C1 > 255)
            {
                // The whole sheet: only the columns that hold something can change.
                var used = Sheet.Xl.LastColumnUsed();
                last = used == null ? C1 - 1 : Math.Min(C2, used.ColumnNumber());
            }
            for (int c = C1; c <= last; c++)
            {
                if (wholeColumns) Sheet.Xl.Column(c).AdjustToContents();
                else Sheet.Xl.Column(c).AdjustToContents(R1, R2);
            }
        }

        private Range Cell(object rowIndex, object columnIndex)
        {
            int row = Conv.ToInt(rowIndex);
            int column = columnIndex is string letters ? Address.ColumnNumber(letters) : Conv.ToInt(columnIndex);
            int r = R1 + row - 1, c = C1 + column - 1;
            return new Range(Sheet, r, c, r, c, false);
        }

        /// <summary>
        /// Writes value to every cell. A two-dimensional array goes from the top-left corner; an
        /// array of one row repeats down the range and one of one column repeats across it, and
        /// cells beyond the array get #N/A, as in Excel.
        /// </summary>
        internal void Write(object value)
        {
            if (value is Array array)
            {
                if (array.Rank != 2) throw new NotSupportedException("Only two-dimensional arrays can be written to a range.");
                int rows = array.GetLength(0), cols = array.GetLength(1);
                int rowBase = array.GetLowerBound(0), colBase = array.GetLowerBound(1);
                ForEachCell((r, c) =>
                {
                    int i = rows == 1 ? 0 : r - R1, j = cols == 1 ? 0 : c - C1;
                    if (i < rows && j < cols) WriteCell(r, c, array.GetValue(rowBase + i, colBase + j));
                    else { Sheet.Touch(r, c); Sheet.Xl.Cell(r, c).FormulaA1 = "NA()"; }
                });
            }
            else
            {
                ForEachCell((r, c) => WriteCell(r, c, value));
            }
        }

        /// <summary>
        /// One cell's value. Strings are read as Excel reads typed text: "=..." is a formula, a
        /// number in the current culture is a number, anything else stays text. Dates and times
        /// in text stay text.
        /// </summary>
        private void WriteCell(int r, int c, object value)
        {
            Sheet.Touch(r, c);
            var cell = Sheet.Xl.Cell(r, c);
            switch (value)
            {
                case null:
                case System.Reflection.Missing _:
                case DBNull _:
                    cell.Clear(XLClearOptions.Contents);
                    break;
                case string text:
                    if (text.Length == 0) cell.Clear(XLClearOptions.Contents);
                    else if (text.Length > 1 && text[0] == '=') cell.FormulaA1 = text;
                    else if (Conv.TryNumber(text, out double number)) cell.SetValue(number);
                    else cell.SetValue(text);
                    break;
                case bool flag:
                    cell.SetValue(flag);
                    break;
                case DateTime date:
                    cell.SetValue(date);
                    break;
                case Enum _:
                case IConvertible _ when Conv.IsNumber(value):
                    cell.SetValue(Conv.ToDouble(value));
                    break;
                default:
                    throw new ArgumentException("A value of type " + value.GetType() + " cannot be written to a cell.");
            }
        }

        private Style SharedStyle()
        {
            Style shared = null;
            long seen = 0;
            foreach (var entry in Sheet.States)
            {
                if (!Contains(entry.Key)) continue;
                seen++;
                if (shared == null) shared = entry.Value.Style;
                else if (shared != entry.Value.Style) return null;
            }
            long area = (long)(R2 - R1 + 1) * (C2 - C1 + 1);
            if (seen < area && shared != null && shared != Sheet.Book.Normal) return null;
            return shared ?? Sheet.Book.Normal;
        }

        private bool Contains(long key)
        {
            int r = (int)(key >> 16), c = (int)(key & 0xFFFF);
            return r >= R1 && r <= R2 && c >= C1 && c <= C2;
        }

        private void ApplyStyle(object value)
        {
            Style style = value as Style ?? Sheet.Book.FindStyle(value as string);
            ForEachCell((r, c) =>
            {
                var state = Sheet.Touch(r, c);
                state.Style = style;
                state.Own = Part.None;
                style.ApplyAll(Sheet.Xl.Cell(r, c).Style);
            });
        }

        /// <summary>Formats every cell directly: that part of the cell no longer follows its style.</summary>
        internal void Format(Part part, Action<IXLStyle> edit)
        {
            ForEachCell((r, c) =>
            {
                Sheet.Touch(r, c).Own |= part;
                edit(Sheet.Xl.Cell(r, c).Style);
            });
        }

        internal void ForEachCell(Action<int, int> action)
        {
            for (int r = R1; r <= R2; r++)
                for (int c = C1; c <= C2; c++)
                    action(r, c);
        }
    }

    /// <summary>The font of a range (a direct format) or of a named style (changes every cell that follows the style).</summary>
    public class Font
    {
        private readonly Range range;
        private readonly Style style;

        internal Font(Range range) { this.range = range; }
        internal Font(Style style) { this.style = style; }

        public object Bold
        {
            set
            {
                bool bold = Conv.ToBool(value);
                if (style != null) style.Set(ref style.Bold, bold, Part.Font);
                else range.Format(Part.Font, s => s.Font.Bold = bold);
            }
        }

        /// <summary>Size in points.</summary>
        public object Size
        {
            set
            {
                double size = Conv.ToDouble(value);
                if (style != null) style.Set(ref style.FontSize, size, Part.Font);
                else range.Format(Part.Font, s => s.Font.FontSize = size);
            }
        }

        public object Name
        {
            set
            {
                string name = Convert.ToString(value);
                if (style != null) style.Set(ref style.FontName, name, Part.Font);
                else range.Format(Part.Font, s => s.Font.FontName = name);
            }
        }

        /// <summary>Colour as an OLE integer (R + G*256 + B*65536).</summary>
        public object Color
        {
            set
            {
                var color = Conv.OleColor(value);
                if (style != null) style.Set(ref style.FontColor, color, Part.Font);
                else range.Format(Part.Font, s => s.Font.FontColor = color);
            }
        }
    }

    public class Interior
    {
        private readonly Range range;

        internal Interior(Range range) { this.range = range; }

        /// <summary>A solid fill; OLE integer colour.</summary>
        public object Color
        {
            set
            {
                var color = Conv.OleColor(value);
                range.Format(Part.Fill, s => { s.Fill.BackgroundColor = color; s.Fill.PatternType = XLFillPatternValues.Solid; });
            }
        }
    }

    public class Borders
    {
        private readonly Range range;

        internal Borders(Range range) { this.range = range; }

        public Border this[XlBordersIndex Index] => new Border(range, Index);
    }

    /// <summary>
    /// One border of a range: an outer edge, or the lines between its rows or columns (set on
    /// both cells that meet there).
    /// </summary>
    public class Border
    {
        private readonly Range range;
        private readonly XlBordersIndex index;

        internal Border(Range range, XlBordersIndex index) { this.range = range; this.index = index; }

        /// <summary>OLE integer colour. A side that had no line gets a thin one, as in Excel.</summary>
        public object Color
        {
            set
            {
                var color = Conv.OleColor(value);
                Edit((b, side) =>
                {
                    if (Get(b, side) == XLBorderStyleValues.None) Set(b, side, XLBorderStyleValues.Thin);
                    SetColor(b, side, color);
                });
            }
        }

        /// <summary>Line weight: 1 hairline, 2 thin, -4138 medium, 4 thick (see Conv.BorderWeight for 3).</summary>
        public object Weight
        {
            set
            {
                var line = Conv.BorderWeight(value);
                Edit((b, side) => Set(b, side, line));
            }
        }

        private enum Side { Left, Top, Right, Bottom }

        private void Edit(Action<IXLBorder, Side> edit)
        {
            var r = range;
            r.ForEachCell((row, col) =>
            {
                var sides = new List<Side>(2);
                switch (index)
                {
                    case XlBordersIndex.xlEdgeLeft: if (col == r.C1) sides.Add(Side.Left); break;
                    case XlBordersIndex.xlEdgeTop: if (row == r.R1) sides.Add(Side.Top); break;
                    case XlBordersIndex.xlEdgeRight: if (col == r.C2) sides.Add(Side.Right); break;
                    case XlBordersIndex.xlEdgeBottom: if (row == r.R2) sides.Add(Side.Bottom); break;
                    case XlBordersIndex.xlInsideVertical:
                        if (col > r.C1) sides.Add(Side.Left);
                        if (col < r.C2) sides.Add(Side.Right);
                        break;
                    case XlBordersIndex.xlInsideHorizontal:
                        if (row > r.R1) sides.Add(Side.Top);
                        if (row < r.R2) sides.Add(Side.Bottom);
                        break;
                    default: throw new ArgumentException("Unknown border " + index);
                }
                if (sides.Count == 0) return;
                r.Sheet.Touch(row, col).Own |= Part.Border;
                var border = r.Sheet.Xl.Cell(row, col).Style.Border;
                foreach (var side in sides) edit(border, side);
            });
        }

        private static XLBorderStyleValues Get(IXLBorder b, Side side)
        {
            switch (side)
            {
                case Side.Left: return b.LeftBorder;
                case Side.Top: return b.TopBorder;
                case Side.Right: return b.RightBorder;
                default: return b.BottomBorder;
            }
        }

        private static void Set(IXLBorder b, Side side, XLBorderStyleValues line)
        {
            switch (side)
            {
                case Side.Left: b.LeftBorder = line; break;
                case Side.Top: b.TopBorder = line; break;
                case Side.Right: b.RightBorder = line; break;
                default: b.BottomBorder = line; break;
            }
        }

        private static void SetColor(IXLBorder b, Side side, XLColor color)
        {
            switch (side)
            {
                case Side.Left: b.LeftBorderColor = color; break;
                case Side.Top: b.TopBorderColor = color; break;
                case Side.Right: b.RightBorderColor = color; break;
                default: b.BottomBorderColor = color; break;
            }
        }
    }

    public class Styles
    {
        private readonly Book book;

        internal Styles(Book book) { this.book = book; }

        /// <summary>Makes a named style, a copy of Normal. The name must be new.</summary>
        public Style Add(string Name, object BasedOn = null)
        {
            Conv.RequireOmitted(BasedOn, "BasedOn");
            return book.AddStyle(Name);
        }
    }

    /// <summary>
    /// A named style of a workbook: font and alignment (its fill, borders and number format are
    /// Normal's: none, none and General). A change reaches every cell that has the style, except
    /// in the parts formatted on the cell directly.
    /// </summary>
    public class Style
    {
        private readonly Book book;
        internal readonly string Name;
        internal string FontName;
        internal double FontSize;
        internal bool Bold;
        internal XLColor FontColor;
        internal XLAlignmentHorizontalValues Horizontal;
        internal XLAlignmentVerticalValues Vertical;
        /// <summary>True once the style differs from how it was made.</summary>
        internal bool Changed;

        internal Style(Book book, string name, Style copy)
        {
            this.book = book;
            Name = name;
            FontName = copy.FontName; FontSize = copy.FontSize; Bold = copy.Bold; FontColor = copy.FontColor;
            Horizontal = copy.Horizontal; Vertical = copy.Vertical;
        }

        /// <summary>Excel's Normal style, taken from ClosedXML's default cell format.</summary>
        internal Style(Book book, IXLStyle defaults)
        {
            this.book = book;
            Name = "Normal";
            FontName = defaults.Font.FontName; FontSize = defaults.Font.FontSize; Bold = defaults.Font.Bold; FontColor = defaults.Font.FontColor;
            Horizontal = defaults.Alignment.Horizontal; Vertical = defaults.Alignment.Vertical;
        }

        public Font Font => new Font(this);
        public object HorizontalAlignment { set { Set(ref Horizontal, Conv.HAlign(value), Part.Alignment); } }
        public object VerticalAlignment { set { Set(ref Vertical, Conv.VAlign(value), Part.Alignment); } }

        internal void Set<T>(ref T field, T value, Part part)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            Changed = true;
            book.Restyle(this, part);
        }

        internal void ApplyFont(IXLStyle s)
        {
            s.Font.FontName = FontName;
            s.Font.FontSize = FontSize;
            s.Font.Bold = Bold;
            s.Font.FontColor = FontColor;
        }

        internal void ApplyAlignment(IXLStyle s)
        {
            s.Alignment.Horizontal = Horizontal;
            s.Alignment.Vertical = Vertical;
        }

        /// <summary>Everything the style sets, which is every format a cell has.</summary>
        internal void ApplyAll(IXLStyle s)
        {
            ApplyFont(s);
            ApplyAlignment(s);
            s.Fill.BackgroundColor = XLColor.NoColor;
            s.Fill.PatternType = XLFillPatternValues.None;
            s.Border.LeftBorder = s.Border.TopBorder = s.Border.RightBorder = s.Border.BottomBorder = XLBorderStyleValues.None;
            s.NumberFormat.NumberFormatId = 0;
        }
    }

    /// <summary>Printing options of a sheet. Margins are in points, as in Excel.</summary>
    public class PageSetup
    {
        private readonly IXLPageSetup page;
        // Excel's defaults: 100 % zoom; when Zoom is false, 1 page wide by 1 tall.
        private object zoom = 100;
        private int pagesWide = 1, pagesTall = 1;

        internal PageSetup(IXLPageSetup page) { this.page = page; }

        /// <summary>Header and footer texts keep Excel's codes (&amp;16, &amp;B, &amp;P, &amp;N, line breaks).</summary>
        public string CenterHeader { set { SetText(page.Header.Center, value); } }
        public string LeftFooter { set { SetText(page.Footer.Left, value); } }
        public string CenterFooter { set { SetText(page.Footer.Center, value); } }
        public string RightFooter { set { SetText(page.Footer.Right, value); } }

        public double LeftMargin { set { page.Margins.Left = value / 72; } }
        public double RightMargin { set { page.Margins.Right = value / 72; } }
        public double TopMargin { set { page.Margins.Top = value / 72; } }
        public double BottomMargin { set { page.Margins.Bottom = value / 72; } }
        public double HeaderMargin { set { page.Margins.Header = value / 72; } }
        public double FooterMargin { set { page.Margins.Footer = value / 72; } }

        /// <summary>Pages across, used when Zoom is false; false means as many as needed.</summary>
        public object FitToPagesWide { set { pagesWide = Pages(value); Scale(); } }
        public object FitToPagesTall { set { pagesTall = Pages(value); Scale(); } }

        /// <summary>A percentage (10 to 400), or false to fit to FitToPagesWide by FitToPagesTall pages.</summary>
        public object Zoom { set { zoom = value; Scale(); } }

        public XlPaperSize PaperSize { set { page.PaperSize = (XLPaperSize)(int)value; } }

        public XlPageOrientation Orientation
        {
            set
            {
                switch ((int)value)
                {
                    case 1: page.PageOrientation = XLPageOrientation.Portrait; break;
                    case 2: page.PageOrientation = XLPageOrientation.Landscape; break;
                    default: throw new ArgumentException("Unknown page orientation " + value);
                }
            }
        }

        private static void SetText(IXLHFItem item, string text)
        {
            item.Clear(XLHFOccurrence.AllPages);
            if (!string.IsNullOrEmpty(text)) item.AddText(text, XLHFOccurrence.AllPages);
        }

        private static int Pages(object value) => value is bool b ? (b ? throw new ArgumentException("A page count cannot be true.") : 0) : Conv.ToInt(value);

        private void Scale()
        {
            if (zoom is bool fit)
            {
                if (fit) throw new ArgumentException("Zoom is a percentage or false.");
                page.FitToPages(pagesWide, pagesTall);
            }
            else
            {
                page.AdjustTo(Conv.ToInt(zoom));
            }
        }
    }

    public class HPageBreaks
    {
        private readonly _Worksheet sheet;

        internal HPageBreaks(_Worksheet sheet) { this.sheet = sheet; }

        /// <summary>A manual page break above the first row of Before.</summary>
        public void Add(object Before)
        {
            if (!(Before is Range range) || range.Sheet != sheet) throw new ArgumentException("Before must be a range of this sheet.", nameof(Before));
            if (range.R1 < 2) throw new ArgumentException("There can be no page break above row 1.", nameof(Before));
            // ClosedXML's break after row n is Excel's break above row n + 1.
            sheet.Xl.PageSetup.AddHorizontalPageBreak(range.R1 - 1);
        }
    }
}
