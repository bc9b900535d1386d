/*
 * Builds a printable Excel workbook of timing sheets for a meeting through Excel interop, with one
 * worksheet per lane, and saves it in the meeting's folder under the data folder.
 * GenerateChronoSheet and GenerateChronoSheetFinal share one layout and differ only in which lane
 * grouping they read; each walks lanes, then heat results, then team members. Each call starts its
 * own Excel instance and workbook, and adds the named styles through addHeaderBordure and
 * addSuperHeader before any sheet is built. It closes and releases Excel in a finally block. For
 * each team, names fill one row per member, while the heat label, the club and four empty time
 * cells are merged across the team's rows. Both methods save to the same file name, so the later
 * call replaces the workbook written by the earlier one.
 */
using System;
using System.Linq;
using GalneRio.Model;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO;
using System.Drawing;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        public static void GenerateChronoSheet(Meeting meeting)
        {
            // The folder is meeting.Label inside the data folder. DirectoryInfo.Create also
            // creates missing parent folders, so SaveAs below always has an existing folder to
            // write into.
            var meetingFolder = Path.Combine(XMIDataAccessService.Instance.DataFolder, meeting.Label);
            var excelName = "Chrono - " + meeting.Label + ".xlsx";
            var dataDir = new DirectoryInfo(meetingFolder);
            if (!dataDir.Exists) dataDir.Create();
            // The full path is joined with a backslash rather than Path.Combine, so it follows the
            // Windows separator that Excel interop runs with.
            FileInfo file = new FileInfo(meetingFolder + @"\" + excelName);
            // Each call starts a new Excel instance. It is quit in the finally block, and nothing
            // is shared between calls.
            Excel.Application excel = new Excel.Application();
            // With alerts off, Excel shows no dialogs, so SaveAs replaces an existing file of the
            // same name without asking.
            excel.DisplayAlerts = false;
            // The blank workbook keeps the sheets Excel gives a new workbook. The lane sheets are
            // inserted in front of them.
            Excel.Workbook excelworkBook = excel.Workbooks.Add(Type.Missing);
            // Everything after the workbook exists runs inside try, so the finally block closes
            // the workbook and quits Excel whether the build and save succeed or throw.
            try
            {
                Excel.Worksheet oWSheet = null;
                // The "HeaderBordure" style must exist in the workbook before the title row uses it by
                // name. Styles.Add fails on a duplicate name, so these calls run once per new workbook
                // and never per sheet.
                addHeaderBordure(excelworkBook);
                addSuperHeader(excelworkBook);
                // One row of eight columns. Assigning it to Value2 of A:H on the title row fills
                // all eight headings in a single call.
                string[,] titleRow = { { "Epreuve-Série", "Nom", "Prénom", "Club", "Temps 1", "Temps 2", "Temps 3", "Temps Total" } };
                // These starting values are overwritten before use. Each sheet resets RowCounter
                // and rebuilds the range strings, and each member row resets ColumnCounter.
                int RowCounter = 1;
                int ColumnCounter = 3;
                string range1 = "";
                string range2 = "";
                // Each lane entry gives a Key, used in the sheet name and page header, and a Value
                // holding the heat results printed on that sheet, in their enumeration order.
                foreach (var lane in computeHeatResultsByLane(meeting.MeetingElements.ToList()))
                {
                    // Worksheets.Add without arguments inserts the new sheet before the active one
                    // and makes it active. The lane tabs therefore end up in reverse of the
                    // enumeration order.
                    oWSheet = excelworkBook.Worksheets.Add();
                    // Excel rejects a sheet name that is already used in the workbook or longer
                    // than 31 characters, so each lane key must give a distinct short name.
                    oWSheet.Name = "Couloir "  + lane.Key;
                    // In header and footer text, &16 sets a 16 point font and each &B toggles
                    // bold. In the center footer below, &P and &N print the page number and page
                    // count.
                    oWSheet.PageSetup.CenterHeader = "&16 &B Chrono - Couloir " + lane.Key + "&B";
                    // The footer stamps the time of generation on two lines, formatted by the
                    // current culture.
                    oWSheet.PageSetup.LeftFooter = DateTime.Now.ToShortDateString() + "\n" + DateTime.Now.ToShortTimeString();
                    oWSheet.PageSetup.CenterFooter = "&P / &N";
                    oWSheet.PageSetup.LeftMargin = 0.64;
                    oWSheet.PageSetup.RightMargin = 0.64;
                    oWSheet.PageSetup.FooterMargin = 0.76;
                    oWSheet.PageSetup.HeaderMargin = 0.76;
                    // The sheet is fitted to one page in width with no limit on page count. Zoom
                    // must be false for the FitToPages settings to take effect.
                    oWSheet.PageSetup.FitToPagesWide = 1;
                    oWSheet.PageSetup.FitToPagesTall = false;
                    oWSheet.PageSetup.Zoom = false;
                    oWSheet.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA4;
                    oWSheet.PageSetup.Orientation = Excel.XlPageOrientation.xlLandscape;

                    // Row 1 is left empty, the title row is row 2, and data rows begin at row 3 on
                    // every sheet.
                    RowCounter = 1;
                    RowCounter++;
                    range1 = "A" + RowCounter;
                    range2 = "H" + RowCounter;
                    // The "HeaderBordure" style must already exist in the workbook, because
                    // assigning a style name the workbook does not have fails.
                    oWSheet.Range[range1, range2].Style = "HeaderBordure";
                    // The title row gets black borders on its outer edges and on every inner line.
                    // The same six borders then get their weight.
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeBottom].Weight = 3;
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeLeft].Weight = 3;
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeRight].Weight = 3;
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeTop].Weight = 3;
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlInsideHorizontal].Weight = 3;
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlInsideVertical].Weight = 3;
                    oWSheet.Range[range1, range2].Value2 = titleRow;
                    RowCounter++;
                    // rowStart keeps the first data row, 3, so the border block drawn after the
                    // lane covers only data rows.
                    var rowStart = RowCounter;
                    var heatResultCounter = 0;
                    foreach (var heatResult in lane.Value)
                    {
                        // Column A and columns D to H are filled only through the merged ranges.
                        // Each member row writes the last name in column B and the first name in
                        // column C.
                        ColumnCounter = 1;
                        // first marks the team's first member who is not forfeit, which is where
                        // the merged block starts. If every member is forfeit, nothing is merged
                        // and no row is used.
                        var first = true;
                        foreach (var engagement in heatResult.CurrentTeam.Engagements)
                        {
                            heatResultCounter = heatResultCounter + 1;
                            ColumnCounter = 2;
                            var lic = engagement.Licensed;
                            // Forfeit members get no row and RowCounter is not advanced, so they are
                            // also left out of the count used for endRow.
                            if (lic.IsForfeit)
                            {
                                continue;
                            }
                            oWSheet.Cells[RowCounter, ColumnCounter] = lic.LastName;
                            ColumnCounter++;
                            oWSheet.Cells[RowCounter, ColumnCounter] = lic.FirstName;
                            ColumnCounter++;
                            if (first)
                            {
                                first = false;
                                // Rows for a team span from its first row through its count of
                                // members not forfeit minus one. For example, 4 such members starting
                                // at row 3 merge rows 3 to 6.
                                var endRow = RowCounter + heatResult.CurrentTeam.Engagements.Count(e => !e.Licensed.IsForfeit) - 1;
                                // For a team of one, endRow equals RowCounter and each merge
                                // covers a single cell. Because the merge runs before the later
                                // members' rows are written, the count must match the rows written
                                // below.
                                var engagementRange = oWSheet.Range["A" + RowCounter, "A" + endRow];
                                engagementRange.Merge(Type.Missing);
                                engagementRange.Value2 = heatResult.Heat.Label;
                                // Setting RowHeight on a multi-row range sets every row in it, so
                                // a team of 4 takes 4 rows of 50 points each.
                                engagementRange.RowHeight = 50;
                                var clubRange = oWSheet.Range["D" + RowCounter, "D" + endRow];
                                clubRange.Merge(Type.Missing);
                                clubRange.Value2 = heatResult.CurrentTeam.ClubName;
                                clubRange.RowHeight = 50;
                                // Columns E to H are merged blank areas where the three times and
                                // the total are written by hand. The ColumnWidth set here is later
                                // replaced by the width of 28 set after AutoFit.
                                var time1 = oWSheet.Range["E" + RowCounter, "E" + endRow];
                                time1.Merge(Type.Missing);
                                time1.Value2 = "";
                                time1.RowHeight = 50;
                                time1.ColumnWidth = 30;
                                var time2 = oWSheet.Range["F" + RowCounter, "F" + endRow];
                                time2.Merge(Type.Missing);
                                time2.Value2 = "";
                                time2.RowHeight = 50;
                                time2.ColumnWidth = 30;
                                var time3 = oWSheet.Range["G" + RowCounter, "G" + endRow];
                                time3.Merge(Type.Missing);
                                time3.Value2 = "";
                                time3.RowHeight = 50;
                                time3.ColumnWidth = 30;
                                var timeTotal = oWSheet.Range["H" + RowCounter, "H" + endRow];
                                timeTotal.Merge(Type.Missing);
                                timeTotal.Value2 = "";
                                timeTotal.RowHeight = 50;
                                timeTotal.ColumnWidth = 30;
                            }
                            // RowCounter advances only after a member row is written, so it always
                            // points at the next free row. After the lane it is one past the last
                            // data row.
                            RowCounter++;
                        }
                    }

                    // RowCounter - 1 is the last data row. When a lane wrote no rows, RowCounter -
                    // 1 is the title row 2, so the two corners span rows 2 and 3.
                    Excel.Range borderRange = oWSheet.Range["A" + rowStart, "H" + (RowCounter - 1)];
                    borderRange.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    borderRange.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    borderRange.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    borderRange.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    borderRange.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    borderRange.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    // AutoFit sizes columns to their content, which would shrink the empty time
                    // columns. Columns E to H are therefore set back to 28 after it, and swapping
                    // these steps would lose the writing space.
                    oWSheet.Columns.AutoFit();
                    oWSheet.Range["E:E", Type.Missing].EntireColumn.ColumnWidth = 28;
                    oWSheet.Range["F:F", Type.Missing].EntireColumn.ColumnWidth = 28;
                    oWSheet.Range["G:G", Type.Missing].EntireColumn.ColumnWidth = 28;
                    oWSheet.Range["H:H", Type.Missing].EntireColumn.ColumnWidth = 28;
                }
                // The workbook is saved once, after every lane sheet is built. The return still
                // runs the finally block.
                excelworkBook.SaveAs(file.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                return;
            }
            catch (Exception) { throw; }
            finally
            {
                // The workbook is closed before Excel is quit, and both objects go to
                // ReleaseComObject afterwards, workbook first.
                excelworkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                excel.Quit();
                ReleaseComObject(excelworkBook);
                ReleaseComObject(excel);
            }
        }

        /// <summary>
        /// Same layout as GenerateChronoSheet, but the lanes and heats come from
        /// computeHeatResultsFinalByLane for the final round.
        /// </summary>
        public static void GenerateChronoSheetFinal(Meeting meeting)
        {
            // This is the same file name as in GenerateChronoSheet, so generating both for one
            // meeting leaves only the workbook written last.
            var meetingFolder = Path.Combine(XMIDataAccessService.Instance.DataFolder, meeting.Label);
            var excelName = "Chrono - " + meeting.Label + ".xlsx";
            var dataDir = new DirectoryInfo(meetingFolder);
            if (!dataDir.Exists) dataDir.Create();
            FileInfo file = new FileInfo(meetingFolder + @"\" + excelName);
            Excel.Application excel = new Excel.Application();
            excel.DisplayAlerts = false;
            Excel.Workbook excelworkBook = excel.Workbooks.Add(Type.Missing);
            try
            {
                Excel.Worksheet oWSheet = null;
                // Both styles must be created before the title row uses "HeaderBordure" by name.
                addHeaderBordure(excelworkBook);
                addSuperHeader(excelworkBook);
                string[,] titleRow = { { "Epreuve-Série", "Nom", "Prénom", "Club", "Temps 1", "Temps 2", "Temps 3", "Temps Total"} };
                int RowCounter = 1;
                int ColumnCounter = 3;
                string range1 = "";
                string range2 = "";
                // Only this lane source differs from GenerateChronoSheet. A layout change must be
                // made in both methods to keep the two workbooks alike.
                foreach (var lane in computeHeatResultsFinalByLane(meeting.MeetingElements.ToList()))
                {
                    // The new sheet goes before the active one, so the final lane tabs also come
                    // out in reverse enumeration order.
                    oWSheet = excelworkBook.Worksheets.Add();
                    oWSheet.Name = "Couloir " + lane.Key;
                    oWSheet.PageSetup.CenterHeader = "&16 &B Chrono - Couloir " + lane.Key + "&B";
                    oWSheet.PageSetup.LeftFooter = DateTime.Now.ToShortDateString() + "\n" + DateTime.Now.ToShortTimeString();
                    oWSheet.PageSetup.CenterFooter = "&P / &N";
                    oWSheet.PageSetup.LeftMargin = 0.64;
                    oWSheet.PageSetup.RightMargin = 0.64;
                    oWSheet.PageSetup.FooterMargin = 0.76;
                    oWSheet.PageSetup.HeaderMargin = 0.76;
                    oWSheet.PageSetup.FitToPagesWide = 1;
                    oWSheet.PageSetup.FitToPagesTall = false;
                    oWSheet.PageSetup.Zoom = false;
                    oWSheet.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA4;
                    oWSheet.PageSetup.Orientation = Excel.XlPageOrientation.xlLandscape;

                    // The title row is again row 2, with data from row 3.
                    RowCounter = 1;
                    RowCounter++;
                    range1 = "A" + RowCounter;
                    range2 = "H" + RowCounter;
                    oWSheet.Range[range1, range2].Style = "HeaderBordure";
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeBottom].Weight = 3;
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeLeft].Weight = 3;
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeRight].Weight = 3;
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlEdgeTop].Weight = 3;
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlInsideHorizontal].Weight = 3;
                    oWSheet.Range[range1, range2].Borders[Excel.XlBordersIndex.xlInsideVertical].Weight = 3;
                    oWSheet.Range[range1, range2].Value2 = titleRow;
                    RowCounter++;
                    var rowStart = RowCounter;
                    var heatResultCounter = 0;
                    foreach (var heatResult in lane.Value)
                    {
                        ColumnCounter = 1;
                        var first = true;
                        // Forfeit members are skipped without taking a row, and they do not count
                        // toward endRow below either.
                        foreach (var engagement in heatResult.CurrentTeam.Engagements)
                        {
                            // The counter is incremented for forfeit members too, because it runs
                            // before the forfeit check.
                            heatResultCounter = heatResultCounter + 1;
                            ColumnCounter = 2;
                            var lic = engagement.Licensed;
                            if (lic.IsForfeit)
                            {
                                continue;
                            }
                            oWSheet.Cells[RowCounter, ColumnCounter] = lic.LastName;
                            ColumnCounter++;
                            oWSheet.Cells[RowCounter, ColumnCounter] = lic.FirstName;
                            ColumnCounter++;
                            // The merged block starts at the first member who is not forfeit, even
                            // when earlier members were forfeit.
                            if (first)
                            {
                                first = false;
                                // The block spans the members not forfeit. For example, 3 such members
                                // starting at row 5 merge rows 5 to 7.
                                var endRow = RowCounter + heatResult.CurrentTeam.Engagements.Count(e => !e.Licensed.IsForfeit) - 1;
                                // Heat label, club and the four time areas are merged from this
                                // row to endRow, so one value sits beside all of the team's rows.
                                var engagementRange = oWSheet.Range["A" + RowCounter, "A" + endRow];
                                engagementRange.Merge(Type.Missing);
                                engagementRange.Value2 = heatResult.Heat.Label;
                                engagementRange.RowHeight = 50;
                                var clubRange = oWSheet.Range["D" + RowCounter, "D" + endRow];
                                clubRange.Merge(Type.Missing);
                                clubRange.Value2 = heatResult.CurrentTeam.ClubName;
                                clubRange.RowHeight = 50;
                                var time1 = oWSheet.Range["E" + RowCounter, "E" + endRow];
                                time1.Merge(Type.Missing);
                                time1.Value2 = "";
                                time1.RowHeight = 50;
                                time1.ColumnWidth = 30;
                                var time2 = oWSheet.Range["F" + RowCounter, "F" + endRow];
                                time2.Merge(Type.Missing);
                                time2.Value2 = "";
                                time2.RowHeight = 50;
                                time2.ColumnWidth = 30;
                                var time3 = oWSheet.Range["G" + RowCounter, "G" + endRow];
                                time3.Merge(Type.Missing);
                                time3.Value2 = "";
                                time3.RowHeight = 50;
                                time3.ColumnWidth = 30;
                                var timeTotal = oWSheet.Range["H" + RowCounter, "H" + endRow];
                                timeTotal.Merge(Type.Missing);
                                timeTotal.Value2 = "";
                                timeTotal.RowHeight = 50;
                                timeTotal.ColumnWidth = 30;
                            }
                            // Advancing only after a written row keeps RowCounter on the next free
                            // row for the next team.
                            RowCounter++;
                        }
                    }

                    // The borders cover row 3 through the last written row, giving each member row
                    // and each merged block black edges.
                    Excel.Range borderRange = oWSheet.Range["A" + rowStart, "H" + (RowCounter - 1)];
                    borderRange.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    borderRange.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    borderRange.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    borderRange.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    borderRange.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    borderRange.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    // After AutoFit, the time columns are set back to 28 so they do not collapse
                    // to their empty content.
                    oWSheet.Columns.AutoFit();
                    oWSheet.Range["E:E", Type.Missing].EntireColumn.ColumnWidth = 28;
                    oWSheet.Range["F:F", Type.Missing].EntireColumn.ColumnWidth = 28;
                    oWSheet.Range["G:G", Type.Missing].EntireColumn.ColumnWidth = 28;
                    oWSheet.Range["H:H", Type.Missing].EntireColumn.ColumnWidth = 28;
                }
                // Saving goes to the meeting folder. With alerts off, an existing workbook of the
                // same name is replaced.
                excelworkBook.SaveAs(file.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                return;
            }
            catch (Exception) { throw; }
            finally
            {
                // This cleanup runs on success and when an exception is rethrown, so the Excel
                // instance started by this call is always quit.
                excelworkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                excel.Quit();
                ReleaseComObject(excelworkBook);
                ReleaseComObject(excel);
            }
        }

        /// <summary>
        /// Adds a named workbook style: Calibri 11, bold, centered horizontally and vertically.
        /// Styles.Add fails on a name the workbook already has, so this runs once for each new
        /// workbook.
        /// </summary>
        private static void addHeaderBordure(Excel.Workbook workbook)
        {
            Excel.Style customStyle = workbook.Styles.Add("HeaderBordure", Type.Missing);
            customStyle.Font.Name = "Calibri";
            customStyle.Font.Size = 11;
            customStyle.Font.Bold = true;
            customStyle.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
            customStyle.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
        }

        /// <summary>
        /// Adds the style named "SuperHeader" with the same settings but an 18 point font. Once
        /// created, it can be applied by name to any range of this workbook.
        /// </summary>
        private static void addSuperHeader(Excel.Workbook workbook)
        {
            Excel.Style customStyle = workbook.Styles.Add("SuperHeader", Type.Missing);
            customStyle.Font.Name = "Calibri";
            customStyle.Font.Size = 18;
            customStyle.Font.Bold = true;
            customStyle.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
            customStyle.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
        }
    }
}
