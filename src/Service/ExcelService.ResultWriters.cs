/*
 * Writes competition results into Excel worksheets through Office Interop.
 * WriteGeneralBeachResults and WriteGeneralSwimResults lay out one block of nbEngagement rows per
 * result. Each block has one row per team member and merged cells for the values the whole team
 * shares. The swim layout adds a formatted time column, so it runs from A to J instead of A to I.
 * WriteClubResults and WriteClubResultMasters write club rankings from totals computed by
 * ResultService, sorted by points. They also set the sheet's printed page to A4, one page wide.
 * Every writer starts at the startRow its caller passes, and none of them saves the workbook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using GalneRio.Model;
using GalneRio.Helpers;
using GalneRio.Properties;
using System.Windows.Forms;
using System.Drawing;
using Excel = Microsoft.Office.Interop.Excel;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {
 private static void WriteGeneralBeachResults(Excel.Worksheet sheet, List<Model.Result> results, int startRow, int nbEngagement)
            {
                int nbRow = results.Count();
                // nbRow is the row just after the last block. For example, startRow 5, three
                // results and nbEngagement 2 give 5 + 3*2 = 11, so the blocks sit on rows 5–6, 7–8
                // and 9–10.
                nbRow = startRow + (nbRow * nbEngagement);
                int currentRow = startRow;
                int col = 1;

                foreach (Model.Result result in results)
                {
                    // The block height comes from nbEngagement, not from how many engagements the
                    // team has.
                    int lastRow = currentRow + nbEngagement -1;
                    col = 1;

                    Excel.Range top = sheet.Cells[currentRow, col];
                    Excel.Range bottom = sheet.Cells[lastRow, col];
                    Excel.Range range = sheet.Range[top, bottom];
                    // Passing Type.Missing leaves the optional Across argument at its default, so
                    // the whole block becomes one merged cell. Value2 on the merged range lands in
                    // its top-left cell.
                    range.Merge(Type.Missing);
                    range.Value2 = result.Position;

                    col++;
                    Model.Club currentClub = null;
                    int engagementRow = currentRow;
                    string forfOrDiqString;
                    // Each engagement fills one row, moving down from the top of the block.
                    // currentCol restarts at column B on every row, while col itself stays at 2
                    // throughout the loop.
                    foreach (Model.Engagement eng in result.HeatResult.CurrentTeam.Engagements)
                    {
                        int currentCol = col;
                        sheet.Cells[engagementRow, currentCol] = eng.Licensed.OrderNumber;
                        currentCol++;
                        sheet.Cells[engagementRow, currentCol] = eng.Licensed.LastName;
                        currentCol++;
                        sheet.Cells[engagementRow, currentCol] = eng.Licensed.FirstName;
                        currentCol++;
                        // Only the first engagement whose licensed has a non-null club sets the
                        // team's club. Clubs on later members are ignored.
                        if(currentClub == null)
                            currentClub = eng.Licensed.Club;

                        int year = eng.Licensed.BirthDate.Year;
                        sheet.Cells[engagementRow, currentCol] = year;
                        currentCol++;
                        // The category is looked up from the birth year alone, through the shared
                        // DataAccessService instance.
                        sheet.Cells[engagementRow, currentCol] = DataAccessService.Instance.GetCategoryByYear(year).Name;
                        currentCol++;
                        engagementRow++;
                    }

                    // col is still 2 here, so adding 5 moves past the five member columns B–F to
                    // column G.
                    col += 5;
                    top = sheet.Cells[currentRow, col];
                    bottom = sheet.Cells[lastRow, col];
                    range = sheet.Range[top, bottom];
                    range.Merge(Type.Missing);
                    range.Value2 = currentClub.Name;

                    col++;
                    top = sheet.Cells[currentRow, col];
                    bottom = sheet.Cells[lastRow, col];
                    range = sheet.Range[top, bottom];
                    range.Merge(Type.Missing);
                    range.Value2 = result.Point;

                    col++;
                    // The text is reset for every result, so a clean result leaves an empty merged
                    // cell rather than the previous team's text.
                    forfOrDiqString = "";
                    if (result.IsDisqualified)
                    {
                        forfOrDiqString = "Disq " + result.HeatResult.DisqDescription;
                    }
                    // This check runs second, so a result flagged both disqualified and forfeit
                    // shows "Forf". Both prefixes are followed by the same
                    // HeatResult.DisqDescription.
                    if (result.IsForfeit)
                    {
                        forfOrDiqString = "Forf " + result.HeatResult.DisqDescription;
                    }

                    top = sheet.Cells[currentRow, col];
                    bottom = sheet.Cells[lastRow, col];
                    range = sheet.Range[top, bottom];
                    range.Merge(Type.Missing);
                    range.Value2 = forfOrDiqString;

                    col++;

                    // The next block starts directly below this one, whatever number of engagement
                    // rows was actually written.
                    currentRow = lastRow + 1;
                }

                // nbRow - 1 is the last row of the last block, so with the example above the grid
                // covers A5:I10. The six border edges together draw a full black grid over the
                // table.
                Excel.Range resulRange = sheet.Range["A"+startRow, "I" +(nbRow-1)];
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            }

        private static void WriteGeneralSwimResults(Excel.Worksheet sheet, List<Model.Result> results, int startRow, int nbEngagement)
            {
                int nbRow = results.Count();
                // As in the beach writer, nbRow is the first row after the last block.
                nbRow = startRow + (nbRow * nbEngagement);
                int currentRow = startRow;
                int col = 1;

                foreach (Model.Result result in results)
                {
                    int lastRow = currentRow + nbEngagement -1;
                    col = 1;

                    Excel.Range top = sheet.Cells[currentRow, col];
                    Excel.Range bottom = sheet.Cells[lastRow, col];
                    Excel.Range range = sheet.Range[top, bottom];
                    range.Merge(Type.Missing);
                    range.Value2 = result.Position;

                    col++;
                    Model.Club currentClub = null;
                    int engagementRow = currentRow;
                    foreach (Model.Engagement eng in result.HeatResult.CurrentTeam.Engagements)
                    {
                        int currentCol = col;
                        sheet.Cells[engagementRow, currentCol] = eng.Licensed.OrderNumber;
                        currentCol++;
                        sheet.Cells[engagementRow, currentCol] = eng.Licensed.LastName;
                        currentCol++;
                        sheet.Cells[engagementRow, currentCol] = eng.Licensed.FirstName;
                        currentCol++;
                        if(currentClub == null)
                            currentClub = eng.Licensed.Club;

                        int year = eng.Licensed.BirthDate.Year;
                        sheet.Cells[engagementRow, currentCol] = year;
                        currentCol++;
                        sheet.Cells[engagementRow, currentCol] = DataAccessService.Instance.GetCategoryByYear(year).Name;
                        currentCol++;
                        engagementRow++;
                    }

                    // col is still 2 after the member loop, so this lands on column G for the club
                    // name.
                    col += 5;
                    top = sheet.Cells[currentRow, col];
                    bottom = sheet.Cells[lastRow, col];
                    range = sheet.Range[top, bottom];
                    range.Merge(Type.Missing);
                    range.Value2 = currentClub.Name;

                    col++;
                    top = sheet.Cells[currentRow, col];
                    bottom = sheet.Cells[lastRow, col];
                    range = sheet.Range[top, bottom];
                    range.Merge(Type.Missing);
                    // The heat's Perf value goes through DateUtil.FormatTimeForExcel before being
                    // written to the merged time cell.
                    range.Value2 = DateUtil.FormatTimeForExcel(result.HeatResult.Perf);

                    col++;
                    top = sheet.Cells[currentRow, col];
                    bottom = sheet.Cells[lastRow, col];
                    range = sheet.Range[top, bottom];
                    range.Merge(Type.Missing);
                    range.Value2 = result.Point;

                    col++;
                    string forfOrDiqString = "";
                    if (result.IsDisqualified)
                    {
                        forfOrDiqString = "Disq " + result.HeatResult.DisqDescription;
                    }
                    // As with the beach layout, forfeit is checked last and so overrides
                    // disqualification when both flags are set.
                    if (result.IsForfeit)
                    {
                        forfOrDiqString = "Forf " + result.HeatResult.DisqDescription;
                    }
                    top = sheet.Cells[currentRow, col];
                    bottom = sheet.Cells[lastRow, col];
                    range = sheet.Range[top, bottom];
                    range.Merge(Type.Missing);
                    range.Value2 = forfOrDiqString;

                    col++;

                    // Blocks are stacked with no gap between them, which is what the nbRow
                    // arithmetic above relies on.
                    currentRow = lastRow + 1;
                }

                // The grid runs to column J here, because the time column widens the table by one.
                Excel.Range resulRange = sheet.Range["A"+startRow, "J" +(nbRow-1)];
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            }

        /// <summary>
        /// Writes the club ranking computed by ResultService.ComputeClubResult. The header row
        /// goes at startRow and one row per club follows it. The sheet is set up to print on A4,
        /// one page wide.
        /// </summary>
        private static void WriteClubResults(Excel.Worksheet sheet, int startRow)
            {
                // ComputeClubResult returns each club's total points. The ranking order below
                // comes only from sorting these totals.
                Dictionary<Model.Club, int> result = ResultService.ComputeClubResult();

                // In Excel header codes, "&24" sets the font size of the header text to 24 points.
                sheet.PageSetup.CenterHeader = "&24Results by Club";
                sheet.PageSetup.FitToPagesWide = 1;
                sheet.PageSetup.FitToPagesTall = false;
                // Zoom must be false for FitToPagesWide and FitToPagesTall to take effect.
                // FitToPagesTall = false leaves the page count downward unlimited, so only the
                // width is forced onto one page.
                sheet.PageSetup.Zoom = false;
                sheet.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA4;

                // A 1x3 array assigned to Value2 writes the three header labels across A:C in one
                // call.
                string[,] values = new string[,] { { "Position", "Club", "Point" } };


                Excel.Range range = sheet.Range["A" + startRow, "C" + startRow];
                range.Value2 = values;
                // "HeaderBordure" is a named style looked up in the workbook. The blue borders
                // below are set after it, so they replace whatever border colour the style gives.
                range.Style= "HeaderBordure";

                range.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                range.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                range.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                range.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                range.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                range.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);

                // Data rows start just under the header, and firstDataRow keeps that first data row
                // for the border range.
                startRow ++ ;

                int firstDataRow = startRow;

                int col = 1;
                int rank = 1;
                // Ranks are counted, not derived from points, so tied clubs get different
                // consecutive ranks. The stable OrderByDescending keeps ties in dictionary order.
                // For example, {A:30, B:45, C:30} gives B 1, A 2, C 3.
                foreach (KeyValuePair<Model.Club, int> pair in result.OrderByDescending(p => p.Value))
                {
                    col = 1;

                    sheet.Cells[startRow, col] = rank;
                    col++;
                    sheet.Cells[startRow, col] = pair.Key.Name;
                    col++;
                    sheet.Cells[startRow, col] = pair.Value;

                    // startRow advances with each club, so on exit it is the row just below the
                    // last club written.
                    startRow ++;
                    rank ++;
                }

                // The grid runs from firstDataRow to the final startRow. With the header on row 3
                // and two clubs, the data fills rows 4–5, startRow ends at 6 and the range is
                // A4:C6. With no clubs it still covers the single row firstDataRow.
                Excel.Range resulRange = sheet.Range["A"+firstDataRow, "C" +startRow];
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            }

        /// <summary>
        /// Writes the masters club ranking in the same layout as WriteClubResults. The totals come
        /// from ResultService.ComputeClubResultMaster, and the page header text is "Result by
        /// Club".
        /// </summary>
        private static void WriteClubResultMasters(Excel.Worksheet sheet,int startRow)
            {
                // Clubs are keyed by Model.Club, so each club appears once, with the total that
                // ComputeClubResultMaster assigned to it.
                Dictionary<Model.Club, int> result = ResultService.ComputeClubResultMaster();

                sheet.PageSetup.CenterHeader = "&24Result by Club";
                sheet.PageSetup.FitToPagesWide = 1;
                sheet.PageSetup.FitToPagesTall = false;
                // Zoom is turned off so the one-page-wide fit applies when the sheet is printed.
                sheet.PageSetup.Zoom = false;
                sheet.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA4;

                string[,] values = new string[,] { { "Position", "Club", "Point" } };

                Excel.Range range = sheet.Range["A" + startRow, "C" + startRow];
                range.Value2 = values;
                // The header relies on the same named workbook style as the general club ranking.
                range.Style= "HeaderBordure";

                range.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                range.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                range.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                range.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                range.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                range.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);

                // Data rows start directly under the header row.
                startRow ++ ;

                // firstDataRow keeps the first data row so the black grid can start there after
                // startRow has moved on.
                int firstDataRow = startRow;

                int col = 1;
                int rank = 1;
                // Clubs are listed by descending points, and rank increases by one per row even
                // when points are equal.
                foreach (KeyValuePair<Model.Club, int> pair in result.OrderByDescending(p => p.Value))
                {
                    col = 1;

                    sheet.Cells[startRow, col] = rank;
                    col++;
                    sheet.Cells[startRow, col] = pair.Key.Name;
                    col++;
                    sheet.Cells[startRow, col] = pair.Value;

                    startRow ++;
                    rank ++;
                }

                // As in WriteClubResults, the grid reaches the final startRow, the row just below
                // the last club written.
                Excel.Range resulRange = sheet.Range["A"+firstDataRow, "C" +startRow];
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                resulRange.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            }
    }
}
