// Microsoft.Office.Interop.Excel, as GalneRio uses it.
//
// This is a stand-in for the Microsoft Excel interop assembly. It was written for this project
// from the calls that its export code (src/Service/ExcelService*.cs) makes, and it holds only
// those types, members and enum values. It does not drive Excel: there is no COM and no Excel
// process. The work is done through ClosedXML 0.95.4, which writes the .xlsx file itself.
//
// How it maps Excel's object model:
//  * Members that the project sees as `dynamic` (the default indexers, Sheets.Add, Range.Style)
//    are declared `dynamic`. Members the project only assigns are write-only `object` setters.
//  * An omitted argument is null (a C# default) or System.Reflection.Missing (Type.Missing).
//  * Units are Excel's: column width in characters, row height and margins in points.
//    Colours are OLE integers, R + G*256 + B*65536.
//  * Named styles work as in Excel. A cell has a style, and "Normal" is the default. Applying a
//    style resets the cell's font, alignment, fill, borders and number format. Changing a
//    style's font or alignment later changes every cell that has the style, except the parts
//    that were formatted on the cell directly. Range.Style returns the shared style, so
//    `range.Style.Font.Bold = true` changes that style, just as it does in Excel.
//  * Two forms that Excel's own interface would reject are accepted, because the project uses
//    them: an indexer on Worksheet, and the implicit conversion from _Workbook to Workbook.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlSheetType { xlWorksheet = -4167 }
    public enum XlSaveAsAccessMode { xlNoChange = 1 }
    public enum XlPaperSize { xlPaperA4 = 9 }
    public enum XlPageOrientation { xlLandscape = 2 }
    public enum XlBordersIndex { xlEdgeLeft = 7, xlEdgeTop = 8, xlEdgeBottom = 9, xlEdgeRight = 10, xlInsideVertical = 11, xlInsideHorizontal = 12 }
    public enum XlHAlign { xlHAlignCenter = -4108, xlHAlignLeft = -4131 }
    public enum XlVAlign { xlVAlignCenter = -4108 }

    /// <summary>The Excel session. It holds the open workbooks and starts nothing.</summary>
    public class Application
    {
        private readonly Workbooks workbooks = new Workbooks();

        public Workbooks Workbooks => workbooks;

        /// <summary>
        /// Excel asks before SaveAs replaces a file and before Close drops unsaved changes, unless
        /// this is false. Nothing asks here: SaveAs always replaces and Close never saves unasked.
        /// </summary>
        public bool DisplayAlerts { get; set; } = true;

        /// <summary>Closes every workbook that is still open, without saving.</summary>
        public void Quit()
        {
            foreach (var book in workbooks.Open.ToArray()) book.Close(false, null);
        }
    }

    public class Workbooks
    {
        internal readonly List<Book> Open = new List<Book>();

        /// <summary>Makes a new blank workbook with one sheet, "Sheet1", as Excel does.</summary>
        public Workbook Add(object Template = null)
        {
            Conv.RequireOmitted(Template, "Template");
            var book = new Book(this);
            Open.Add(book);
            return book.AsWorkbook;
        }
    }

    /// <summary>
    /// The members shared by Workbook and _Workbook. The project converts between those two both
    /// ways, and C# allows that only between types that do not derive from one another, so both
    /// derive from this class and wrap the same workbook.
    /// </summary>
    public abstract class WorkbookCore
    {
        internal readonly Book Book;

        internal WorkbookCore(Book book) { Book = book; }

        public Sheets Worksheets => Book.Sheets;
        public Sheets Sheets => Book.Sheets;
        public Styles Styles => Book.Styles;

        /// <summary>Writes the workbook as .xlsx at Filename, replacing any file there.</summary>
        public void SaveAs(object Filename = null, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange,
            object ConflictResolution = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null, object Local = null)
        {
            foreach (var arg in new[] { FileFormat, Password, WriteResPassword, ReadOnlyRecommended, CreateBackup,
                                        ConflictResolution, AddToMru, TextCodepage, TextVisualLayout, Local })
                Conv.RequireOmitted(arg, "SaveAs argument");
            if (!(Filename is string path) || path.Length == 0) throw new ArgumentException("SaveAs needs a file name.", nameof(Filename));
            Book.SaveAs(path);
        }

        /// <summary>Closes the workbook; it is saved first only when SaveChanges is true.</summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            Conv.RequireOmitted(RouteWorkbook, "RouteWorkbook");
            Book.Close(!Conv.Omitted(SaveChanges) && Conv.ToBool(SaveChanges), Conv.Omitted(Filename) ? null : (string)Filename);
        }
    }

    public class Workbook : WorkbookCore
    {
        internal Workbook(Book book) : base(book) { }

        public static implicit operator _Workbook(Workbook workbook) => workbook?.Book.As_Workbook;
        // Not in Excel's interface: ExcelService.HeatBeachResultHeatFinalVideo.cs passes a _Workbook to addSuperHeader and addHeaderBordure, which expect a Workbook.
        public static implicit operator Workbook(_Workbook workbook) => workbook?.Book.AsWorkbook;
    }

    public class _Workbook : WorkbookCore
    {
        internal _Workbook(Book book) : base(book) { }
    }

    /// <summary>The worksheets of a workbook, in tab order, numbered from 1.</summary>
    public class Sheets
    {
        private readonly Book book;

        internal Sheets(Book book) { this.book = book; }

        /// <summary>The sheet at a position (1 = first tab) or with a name.</summary>
        [IndexerName("_Default")]
        public dynamic this[object Index] => book.Sheet(Index);

        public dynamic get_Item(object Index) => book.Sheet(Index);

        /// <summary>
        /// Adds one worksheet before Before or after After; with neither, before the active sheet.
        /// The new sheet becomes the active one.
        /// </summary>
        public dynamic Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            if (!Conv.Omitted(Count) && Conv.ToInt(Count) != 1) throw new NotSupportedException("Sheets.Add adds one sheet at a time here.");
            if (!Conv.Omitted(Type) && Conv.ToInt(Type) != (int)XlSheetType.xlWorksheet) throw new NotSupportedException("Sheets.Add makes worksheets only.");
            return book.AddSheet(SheetArg(Before, nameof(Before)), SheetArg(After, nameof(After)));
        }

        private Worksheet SheetArg(object value, string name)
        {
            if (Conv.Omitted(value)) return null;
            if (value is Worksheet sheet && sheet.Book == book) return sheet;
            throw new ArgumentException(name + " must be a worksheet of this workbook.", name);
        }
    }

    /// <summary>
    /// Worksheet members. Worksheet derives from this class, so a Worksheet converts to
    /// _Worksheet as the project needs.
    /// </summary>
    public class _Worksheet
    {
        internal readonly Book Book;
        internal readonly IXLWorksheet Xl;
        /// <summary>The cells touched so far, keyed by Key(row, column): their style and direct formats.</summary>
        internal readonly Dictionary<long, CellState> States = new Dictionary<long, CellState>();
        private readonly PageSetup pageSetup;
        private readonly HPageBreaks pageBreaks;
        private readonly RangeAccessor range;

        internal _Worksheet(Book book, IXLWorksheet xl)
        {
            Book = book;
            Xl = xl;
            pageSetup = new PageSetup(xl.PageSetup);
            pageBreaks = new HPageBreaks(this);
            range = new RangeAccessor(this);
        }

        public string Name { set { Xl.Name = value; } }
        public PageSetup PageSetup => pageSetup;
        public HPageBreaks HPageBreaks => pageBreaks;

        /// <summary>Every cell of the sheet; Cells[row, column] picks one.</summary>
        public Range Cells => new Range(this, 1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber, false);

        /// <summary>Every column of the sheet, for Columns.AutoFit().</summary>
        public Range Columns => new Range(this, 1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber, true);

        /// <summary>Range[Cell1, Cell2]: Excel's indexed property, which C# can only offer as an indexer on a helper.</summary>
        public RangeAccessor Range => range;

        public Range get_Range(object Cell1, object Cell2 = null) => Area(Cell1, Cell2);

        /// <summary>
        /// The range spanning Cell1 and Cell2. Each is an address ("A1", "A1:C3", "E:E", "3:3",
        /// with or without $) or a Range of this sheet; Cell2 may be omitted.
        /// </summary>
        internal Range Area(object cell1, object cell2)
        {
            var a = Bounds(cell1);
            var b = Conv.Omitted(cell2) ? a : Bounds(cell2);
            return new Range(this, Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2), false);
        }

        private Address Bounds(object cell)
        {
            if (cell is string text) return Address.Parse(text);
            if (cell is Range r && r.Sheet == this) return new Address(r.R1, r.C1, r.R2, r.C2);
            throw new ArgumentException("A range corner must be an address or a range of this sheet.");
        }

        internal static long Key(int row, int column) => ((long)row << 16) | (uint)column;

        /// <summary>
        /// The state of a cell, made on first use. A new cell has the Normal style; if Normal was
        /// changed before, the cell takes its current definition, as in Excel.
        /// </summary>
        internal CellState Touch(int row, int column)
        {
            long key = Key(row, column);
            if (!States.TryGetValue(key, out var state))
            {
                state = new CellState { Style = Book.Normal };
                States.Add(key, state);
                if (Book.Normal.Changed) Book.Normal.ApplyAll(Xl.Cell(row, column).Style);
            }
            return state;
        }

        public sealed class RangeAccessor
        {
            private readonly _Worksheet sheet;

            internal RangeAccessor(_Worksheet sheet) { this.sheet = sheet; }

            public Range this[object Cell1, object Cell2 = null] => sheet.Area(Cell1, Cell2);
        }
    }

    public class Worksheet : _Worksheet
    {
        internal Worksheet(Book book, IXLWorksheet xl) : base(book, xl) { }

        // Not in Excel's interface: ExcelService.MasterAndClubResults.cs indexes the worksheet itself, workSheet["A1", "J1"].
        public Range this[object Cell1, object Cell2] => Area(Cell1, Cell2);
    }
}
