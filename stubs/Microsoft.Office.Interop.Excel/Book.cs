// The workbook behind Workbook and _Workbook, and helpers. See Excel.cs for what this assembly is.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>One open workbook: the ClosedXML workbook, its sheet wrappers, its named styles and its active sheet.</summary>
    internal sealed class Book
    {
        private readonly Workbooks owner;
        private readonly XLWorkbook xl = new XLWorkbook(XLEventTracking.Disabled);
        private readonly Dictionary<IXLWorksheet, Worksheet> sheets = new Dictionary<IXLWorksheet, Worksheet>();
        private readonly Dictionary<string, Style> styles = new Dictionary<string, Style>(StringComparer.OrdinalIgnoreCase);
        private Worksheet active;
        private int sheetsMade;

        internal readonly Workbook AsWorkbook;
        internal readonly _Workbook As_Workbook;
        internal readonly Sheets Sheets;
        internal readonly Styles Styles;
        internal readonly Style Normal;

        internal Book(Workbooks owner)
        {
            this.owner = owner;
            AsWorkbook = new Workbook(this);
            As_Workbook = new _Workbook(this);
            Sheets = new Sheets(this);
            Styles = new Styles(this);
            Normal = new Style(this, XLWorkbook.DefaultStyle);
            styles.Add(Normal.Name, Normal);
            active = Wrap(xl.Worksheets.Add(NextSheetName()));
        }

        internal Worksheet Sheet(object index)
        {
            if (index is string name)
            {
                if (xl.Worksheets.TryGetWorksheet(name, out var named)) return Wrap(named);
                throw new ArgumentException("No sheet is named " + name + ".", nameof(index));
            }
            int position = Conv.ToInt(index);
            if (position < 1 || position > xl.Worksheets.Count) throw new ArgumentOutOfRangeException(nameof(index), "No sheet at position " + position + ".");
            return Wrap(xl.Worksheet(position));
        }

        /// <summary>A new sheet before one sheet or after one, or else before the active sheet. It becomes active.</summary>
        internal Worksheet AddSheet(Worksheet before, Worksheet after)
        {
            if (before != null && after != null) throw new ArgumentException("Give Before or After, not both.");
            int position = before != null ? before.Xl.Position : after != null ? after.Xl.Position + 1 : active.Xl.Position;
            active = Wrap(xl.Worksheets.Add(NextSheetName(), position));
            return active;
        }

        // Excel names new sheets Sheet1, Sheet2, ... counting the sheets it has made.
        private string NextSheetName()
        {
            string name;
            do name = "Sheet" + ++sheetsMade; while (xl.Worksheets.Contains(name));
            return name;
        }

        private Worksheet Wrap(IXLWorksheet sheet)
        {
            if (!sheets.TryGetValue(sheet, out var wrapper)) sheets.Add(sheet, wrapper = new Worksheet(this, sheet));
            return wrapper;
        }

        internal Style AddStyle(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("A style needs a name.", nameof(name));
            if (styles.ContainsKey(name)) throw new ArgumentException("There is already a style named " + name + ".", nameof(name));
            var style = new Style(this, name, Normal);
            styles.Add(name, style);
            return style;
        }

        internal Style FindStyle(string name)
        {
            if (name != null && styles.TryGetValue(name, out var style)) return style;
            throw new ArgumentException("There is no style named " + name + ".", nameof(name));
        }

        /// <summary>After a change to a style, gives that part of it again to every cell that follows the style.</summary>
        internal void Restyle(Style style, Part part)
        {
            foreach (var sheet in sheets.Values)
                foreach (var entry in sheet.States)
                {
                    if (entry.Value.Style != style || (entry.Value.Own & part) != 0) continue;
                    var cellStyle = sheet.Xl.Cell((int)(entry.Key >> 16), (int)(entry.Key & 0xFFFF)).Style;
                    if (part == Part.Font) style.ApplyFont(cellStyle);
                    else style.ApplyAlignment(cellStyle);
                }
        }

        internal void SaveAs(string path) => xl.SaveAs(path);

        internal void Close(bool save, string path)
        {
            if (save)
            {
                if (path == null) throw new NotSupportedException("Close(true) needs the file name here.");
                SaveAs(path);
            }
            xl.Dispose();
            owner.Open.Remove(this);
        }
    }

    /// <summary>What the project has done to one cell: its named style and the parts formatted directly.</summary>
    internal sealed class CellState
    {
        public Style Style;
        public Part Own;
    }

    /// <summary>The parts of a cell format that a style sets and a direct format overrides.</summary>
    [Flags]
    internal enum Part { None = 0, Font = 1, Alignment = 2, Fill = 4, Border = 8, NumberFormat = 16 }

    /// <summary>A rectangle given by an address such as "A1", "B2:D9", "E:E" or "3:3" (with or without $).</summary>
    internal struct Address
    {
        public readonly int R1, C1, R2, C2;

        public Address(int r1, int c1, int r2, int c2) { R1 = r1; C1 = c1; R2 = r2; C2 = c2; }

        private static readonly Regex Reference = new Regex(@"^\$?([A-Za-z]{0,3})\$?([0-9]{0,7})$");

        public static Address Parse(string text)
        {
            var parts = text.Trim().Split(':');
            if (parts.Length > 2) throw new ArgumentException("Not a range address: " + text);
            Parse(parts[0], text, out int? r1, out int? c1);
            int? r2 = r1, c2 = c1;
            if (parts.Length == 2) Parse(parts[1], text, out r2, out c2);
            bool cells = r1 != null && c1 != null && r2 != null && c2 != null;
            bool columns = r1 == null && r2 == null && c1 != null && c2 != null && parts.Length == 2;
            bool rows = c1 == null && c2 == null && r1 != null && r2 != null && parts.Length == 2;
            if (!cells && !columns && !rows) throw new ArgumentException("Not a range address: " + text);
            return new Address(r1 ?? 1, c1 ?? 1, r2 ?? XLHelper.MaxRowNumber, c2 ?? XLHelper.MaxColumnNumber);
        }

        private static void Parse(string part, string text, out int? row, out int? column)
        {
            var m = Reference.Match(part);
            if (!m.Success || part.Trim('$').Length == 0) throw new ArgumentException("Not a range address: " + text);
            column = m.Groups[1].Length > 0 ? ColumnNumber(m.Groups[1].Value) : (int?)null;
            row = m.Groups[2].Length > 0 ? int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) : (int?)null;
        }

        /// <summary>"A" is 1, "Z" 26, "AA" 27.</summary>
        public static int ColumnNumber(string letters)
        {
            int n = 0;
            foreach (char ch in letters.Trim().ToUpperInvariant())
            {
                if (ch < 'A' || ch > 'Z') throw new ArgumentException("Not a column: " + letters);
                n = n * 26 + (ch - 'A' + 1);
            }
            if (n < 1 || n > XLHelper.MaxColumnNumber) throw new ArgumentException("Not a column: " + letters);
            return n;
        }
    }

    /// <summary>Conversions of the values that the project passes as object.</summary>
    internal static class Conv
    {
        public static bool Omitted(object value) => value == null || value is System.Reflection.Missing;

        public static void RequireOmitted(object value, string name)
        {
            if (!Omitted(value)) throw new NotSupportedException(name + " is not supported here; pass Type.Missing.");
        }

        public static bool IsNumber(object value) =>
            value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint ||
            value is long || value is ulong || value is float || value is double || value is decimal;

        public static int ToInt(object value) => Convert.ToInt32(value, CultureInfo.InvariantCulture);
        public static double ToDouble(object value) => Convert.ToDouble(value, CultureInfo.InvariantCulture);
        public static bool ToBool(object value) => Convert.ToBoolean(value, CultureInfo.InvariantCulture);

        /// <summary>Text that Excel would take as a number when typed (in the current culture).</summary>
        public static bool TryNumber(string text, out double number) =>
            double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number) && !double.IsNaN(number) && !double.IsInfinity(number);

        /// <summary>An OLE colour, R + G*256 + B*65536, as a ClosedXML colour.</summary>
        public static XLColor OleColor(object value)
        {
            long ole = Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (ole < 0 || ole > 0xFFFFFF) throw new ArgumentException("Not an RGB colour: " + value);
            return XLColor.FromArgb((int)(ole & 0xFF), (int)((ole >> 8) & 0xFF), (int)((ole >> 16) & 0xFF));
        }

        /// <summary>Excel's alignment constants: -4108 centre (XlHAlign or XlVAlign), -4131 left.</summary>
        public static XLAlignmentHorizontalValues HAlign(object value)
        {
            switch (ToInt(value))
            {
                case -4108: return XLAlignmentHorizontalValues.Center;
                case -4131: return XLAlignmentHorizontalValues.Left;
                default: throw new ArgumentException("Unknown horizontal alignment " + value);
            }
        }

        public static XLAlignmentVerticalValues VAlign(object value)
        {
            if (ToInt(value) == -4108) return XLAlignmentVerticalValues.Center;
            throw new ArgumentException("Unknown vertical alignment " + value);
        }

        /// <summary>
        /// Excel's border weights: 1 hairline, 2 thin, -4138 medium, 4 thick. The project also
        /// sets 3, which is not one of them; lying between thin (2) and thick (4), it is taken as
        /// medium.
        /// </summary>
        public static XLBorderStyleValues BorderWeight(object value)
        {
            switch (ToInt(value))
            {
                case 1: return XLBorderStyleValues.Hair;
                case 2: return XLBorderStyleValues.Thin;
                case 3:
                case -4138: return XLBorderStyleValues.Medium;
                case 4: return XLBorderStyleValues.Thick;
                default: throw new ArgumentException("Unknown border weight " + value);
            }
        }
    }
}
