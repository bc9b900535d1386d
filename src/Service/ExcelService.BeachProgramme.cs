/*
 * Builds an Excel programme for a meeting and saves it as an .xlsx file in a per-meeting data
 * folder. For each meeting element, taken in order, it uses the first round and lists its heats by
 * number, with one row per heat result sorted by lane. GenerateBeachProgramme drives Excel through
 * COM interop, adding a worksheet and writing rows while a single line counter moves down the
 * sheet. The named styles from addHeaderBordure and addSuperHeader must be created before any
 * range is given those styles. Once the workbook exists, the finally block closes it, quits Excel,
 * releases both objects and restores the cursor, even if building or saving fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Excel = Microsoft.Office.Interop.Excel;
using GalneRio.Model;
using GalneRio.Helpers;
using System.Windows.Input;
using System.IO;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        public static void GenerateBeachProgramme(Model.Meeting selectedMeeting)
        {
            // The wait cursor is set before Excel starts, but only the finally block resets it,
            // and that block covers only failures after the workbook is created.
            Mouse.OverrideCursor = Cursors.Wait;
            string folderPath = System.IO.Path.Combine(XMIDataAccessService.Instance.DataFolder, selectedMeeting.Label);
            // The hour and minute are appended without padding, so label "Open" at 14:05 gives
            // "Programme-Open14-5.xlsx", and two runs in the same minute produce the same name.
            string filePath = "Programme-" + selectedMeeting.Label + DateTime.Now.Hour + "-" + DateTime.Now.Minute + ".xlsx";
            var folder = new DirectoryInfo(folderPath);
            if (!folder.Exists)
                folder.Create();
            // The folder and file name are joined with a literal backslash, so this path format
            // assumes Windows.
            var file = new FileInfo(folderPath + @"\" + filePath);

            // Démarre Excel et créer un classeur.
            Excel.Application excelApp = new Excel.Application();
            // Turning off alerts stops Excel's dialog prompts from blocking this unattended
            // session.
            excelApp.DisplayAlerts = false;
            Excel.Workbook excelWorkBook = excelApp.Workbooks.Add();

            try
            {
                // Récupère la première feuille de travail.
                Excel.Worksheet excelWorkSheet = excelWorkBook.Worksheets[1];
                Excel.Sheets excelSheets = null;

                int line = 1;
                int column = 1;

                excelSheets = excelWorkBook.Sheets;
                // Passing the first sheet as the "before" argument inserts the new sheet in front
                // of it, so "Programme générale" becomes the first tab and the default sheet stays
                // behind it.
                excelWorkSheet = excelWorkBook.Worksheets.Add(System.Type.Missing, excelSheets[1], System.Type.Missing, Excel.XlSheetType.xlWorksheet);
                excelWorkSheet.Name = "Programme générale";

                // These calls register the "HeaderBordure" and "SuperHeader" named styles on the
                // workbook, which the style assignments below depend on.
                addHeaderBordure(excelWorkBook);
                addSuperHeader(excelWorkBook);

                Excel.Range range;

                // Title
                range = excelWorkSheet.get_Range("A1", "G1");
                range.Merge(System.Type.Missing);
                range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                range.Value2 = "Programme " + selectedMeeting.Label + " - " + DateTime.Now.ToShortDateString();
                range.Style = "SuperHeader";
                // The title is in row 1, and the element loop increments the counter again before
                // writing, so row 2 stays blank. The first element label goes in row 3, row 4
                // stays blank, the first heat title goes in row 5, its column header in row 6 and
                // its results from row 7.
                line++;
                // The 1×7 array matches columns A to G, so assigning it to Value2 fills the whole
                // header row in one call.
                string[,] headerArray = new string[1, 7] { { "Couloir", "Numéro", "Nom", "Prénom", "Année", "Club", "Categ" } };
                Excel.Range range2 = null;
                string range2Start = "";
                string range2End = "";

                int nbSeries = 0;

                var meetingElements = selectedMeeting.MeetingElements.ToList();
                // Sorting works on a copied list, so the meeting's own collection keeps its order.
                meetingElements.Sort(Comparer.CompareMeetingElementByOrder);
                foreach (var meetingElement in meetingElements)
                {
                    var epreuve = meetingElement.Epreuve;
                    //default choose first round
                    var round = meetingElement.Rounds.First();
                    // The heat count is the denominator in each "Série n / total" title.
                    nbSeries = round.Heats.Count;
                    line++;
                    column = 1;
                    // Epreuve
                    range = excelWorkSheet.get_Range("A" + line, "G" + line);
                    range.Merge(System.Type.Missing);
                    range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    range.Value2 = meetingElement.Label;
                    range.Style = "HeaderBordure";
                    line++;
                    var heatsSorted = round.Heats.ToList();
                    heatsSorted.Sort(Comparer.CompareHeatByNumber);
                    foreach (var heat in heatsSorted)
                    {
                        column = 1;
                        line++;
                        // Serie
                        range = excelWorkSheet.get_Range("A" + line, "G" + line);
                        range.Merge(System.Type.Missing);
                        range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                        // Heat titles are merged across A:G and centred but get no named style.
                        range.Value2 = "Série " + heat.Number + " / " + nbSeries;
                        line++;
                        // Header
                        range2Start = "A" + line;
                        range2End = "G" + line;
                        // The seven-cell header row is formatted as one range, so all of its
                        // borders, inner ones included, can be coloured blue in one pass per edge.
                        range2 = excelWorkSheet.get_Range(range2Start, range2End);
                        range2.Style.Font.Bold = true;
                        range2.Font.Color = 0x00FF0000;
                        range2.Interior.Color = 0x00F5F5DC;
                        range2.Value2 = headerArray;
                        range2.Style = "HeaderBordure";
                        range2.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range2.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range2.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range2.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range2.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range2.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        line++;
                        var heatsResultsSorted = heat.HeatResults.ToList();
                        heatsResultsSorted.Sort(Comparer.CompareHeatResultByLane);
                        foreach (var heatResult in heatsResultsSorted)
                        {
                            column = 1;
                            // Each result fills columns 1 to 7 in the same order as the header
                            // array, so the two must be changed together.
                            excelWorkSheet.Cells[line, column] = heatResult.Lane;
                            excelWorkSheet.Cells[line, column].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            column++;
                            excelWorkSheet.Cells[line, column] = heatResult.CurrentTeam.OrderNumber;
                            excelWorkSheet.Cells[line, column].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            column++;
                            excelWorkSheet.Cells[line, column] = heatResult.CurrentTeam.LastName;
                            excelWorkSheet.Cells[line, column].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            column++;
                            excelWorkSheet.Cells[line, column] = heatResult.CurrentTeam.FirstName;
                            excelWorkSheet.Cells[line, column].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            column++;
                            excelWorkSheet.Cells[line, column] = heatResult.CurrentTeam.Year;
                            excelWorkSheet.Cells[line, column].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            column++;
                            excelWorkSheet.Cells[line, column] = heatResult.CurrentTeam.ClubName;
                            excelWorkSheet.Cells[line, column].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            column++;
                            excelWorkSheet.Cells[line, column] = heatResult.CurrentTeam.CategoryName;
                            excelWorkSheet.Cells[line, column].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            column++;
                            // A black grid is drawn around each result row and between its cells.
                            Excel.Range tempRange = excelWorkSheet.get_Range("A" + line, "G" + line);
                            tempRange.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                            tempRange.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                            tempRange.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                            tempRange.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                            tempRange.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                            tempRange.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                            // Columns are re-fitted after every result row, so widths follow all
                            // content written so far.
                            excelWorkSheet.Cells.Columns.AutoFit();
                            line++;
                        }
                    }
                }
                // A failed save goes to the caller once Excel is closed below.
                excelWorkBook.SaveAs(file.FullName, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception) { throw; }
            finally
            {
                // Closing and quitting run whether or not SaveAs succeeded, so the Excel instance
                // started here is shut down in both cases.
                excelWorkBook.Close(System.Type.Missing, System.Type.Missing, System.Type.Missing);
                excelApp.Quit();

                // The workbook is released before the application that owns it.
                ReleaseComObject(excelWorkBook);
                ReleaseComObject(excelApp);
                // Clearing the override gives control of the cursor back to WPF's normal handling.
                Mouse.OverrideCursor = null;
            }
        }
    }
}
