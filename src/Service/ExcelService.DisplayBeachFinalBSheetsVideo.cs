/*
 * Writes the B-final start list of one round to an .xlsx file by driving Excel through COM
 * interop. The method builds a file name from the discipline, round label and optional category,
 * and makes sure the video folder exists. It then starts an Excel instance, runs the two workbook
 * helpers and inserts a sheet named "Startlist". It fills that sheet with the heat flagged
 * IsFinalB, ordered by lane, formats it and saves it. The finally block closes the workbook, quits
 * Excel, releases both COM objects and clears the wait cursor, whether or not the save succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using System.Drawing;
using ClosedXML.Excel;
using GalneRio.Model;
using GalneRio.Helpers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Input;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        #region Display Sheet in Excel
        /// <summary>
        /// Builds the B-final start list of one round as an .xlsx in the event's video folder
        /// through Excel interop. Nothing is written, and the cursor is left as it was, when the
        /// event has no video path.
        /// </summary>
        public static void GenerateDisplayBeachFinalBSheetsVideo(Round selectedRound)
        {
            // The event's video path is the output folder, so a null or empty path makes the whole
            // method a no-op.
            string excelPath = DataAccessService.Instance.CurrentEvent.VideoPath;
            if (!string.IsNullOrEmpty(excelPath))
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // A slash in the discipline label would be read as a path separator, so a label
                // such as "A/B" becomes "A-B".
                string labelDiscipline = selectedRound.Epreuve.Label.Replace("/", "-");

                // With discipline "X", round "R1" and category "C" this gives "Startlist B
                // Final-X-R1-C". The same text is reused as the printed page header.
                string fileName = "Startlist B Final-" + labelDiscipline + "-" + selectedRound.Label;
                if (selectedRound.Category != null)
                {
                    fileName += "-" + selectedRound.Category.Name;
                }
                string excelFileName = fileName + ".xlsx";

                DirectoryInfo folder = new DirectoryInfo(excelPath);
                // DirectoryInfo.Create also creates any missing parent folders.
                if (!folder.Exists)
                {
                    folder.Create();
                }

                // The folder and file name are joined with a backslash, so the path is a Windows
                // path.
                FileInfo excelFile = new FileInfo(excelPath + @"\" + excelFileName);


                Excel.Application xlApp = new Excel.Application();
                // With alerts off, Excel does not ask before SaveAs replaces an existing file of
                // the same name.
                xlApp.DisplayAlerts = false;
                // Missing.Value asks for a default new workbook.
                Excel.Workbook xlWorkBook = xlApp.Workbooks.Add(System.Reflection.Missing.Value);
                try
                {
                    // This reference is replaced at the Worksheets.Add call before it is used.
                    Excel.Worksheet xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets[1];


                    //Remplissage du document excel
                    Excel.Sheets sheets = null;
                    int row = 1;
                    int col = 1;
                    int firstRow = 0;
                    int lastRow = 0;
                    // Both helpers run on the workbook before any cell is written, and before the
                    // header range is given the "HeaderBordure" style.
                    addSuperHeader(xlWorkBook);
                    addHeaderBordure(xlWorkBook);

                    sheets = xlWorkBook.Sheets;
                    // Worksheets.Add takes Before, After, Count and Type, so passing sheets[1] as
                    // After places the new sheet right after the first one.
                    xlWorkSheet = xlWorkBook.Worksheets.Add(System.Reflection.Missing.Value, sheets[1], System.Reflection.Missing.Value, Excel.XlSheetType.xlWorksheet);
                    xlWorkSheet.Name = "Startlist";
                    // "&18" is the header font-size code, so the title prints at 18 points.
                    xlWorkSheet.PageSetup.CenterHeader = "&18" + fileName;
                    // The sheet is scaled to one page wide with no limit on height. Zoom is set to
                    // false so that the FitToPages settings take effect.
                    xlWorkSheet.PageSetup.FitToPagesWide = 1;
                    xlWorkSheet.PageSetup.FitToPagesTall = false;
                    xlWorkSheet.PageSetup.Zoom = false;
                    xlWorkSheet.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA4;

                    // Writing starts on row 2, so row 1 stays empty.
                    row++;

                    List<HeatResult> heatResults = new List<HeatResult>();
                    Excel.Range range = null;
                    string range1 = "";
                    string range2 = "";

                    int heatCount = selectedRound.Heats.Count;

                    // Find returns the first heat with IsFinalB, or null. With none, only the
                    // empty formatted sheet is saved.
                    Heat heat = selectedRound.Heats.ToList().Find(h => h.IsFinalB);
                    if (heat != null)
                    {

                        heatResults = heat.HeatResults.OrderBy(hr => hr.Position).ToList();
                        // A one-row, seven-column array lets a single Value2 assignment fill A to
                        // G of the header row.
                        string[,] value2 = {
                            { "Couloir", 
                                "Numéro", 
                                "Nom", 
                                "Prénom", 
                                "Pays", 
                                "Club",
                                "CIO"
                            }
                        };
                        // Layout: row 2 holds the discipline label, row 3 is blank, row 4 holds
                        // the race title, row 5 the column header, and data starts on row 6.
                        col = 1;
                        xlWorkSheet.Cells[row, col] = "Epreuve";
                        col++;
                        xlWorkSheet.Cells[row, col] = heat.ParentRound.Epreuve.Label;
                        row++;
                        row++;
                        col = 1;
                        xlWorkSheet.Cells[row, col] = "Course";
                        col++;
                        // Because the heat was chosen by IsFinalB, the title becomes "STARTLIST -
                        // B FINAL " with a trailing space.
                        string title = "STARTLIST - ";
                        if (heat.IsFinalB)
                        {
                            title += "B FINAL ";
                        }
                        xlWorkSheet.Cells[row, col] = title;
                        row++;


                        range1 = "A" + row;
                        range2 = "G" + row;
                        range = xlWorkSheet.Range[range1, range2];
                        range.Style.Font.Bold = true;
                        range.Font.Color = (System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue));
                        range.Interior.Color = (System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(220, 245, 245)));
                        range.Value2 = value2;
                        range.Style = "HeaderBordure";
                        // The blue borders are set after the named style has been applied to the
                        // range.
                        range.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = (System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue));
                        range.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = (System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue));
                        range.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = (System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue));
                        range.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = (System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue));
                        range.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = (System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue));
                        range.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = (System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue));
                        row++;
                        // firstRow marks the first data row, 6 in the layout above, for the black
                        // border block.
                        firstRow = row;
                        heatResults.Clear();
                        heatResults = heat.HeatResults.ToList();
                        // Results are written in lane order using the shared comparer, not in the
                        // position order used above.
                        heatResults.Sort(Comparer.CompareHeatResultByLane);
                        foreach (HeatResult heatResult in heatResults)
                        {
                            col = 1;
                            // Each result fills columns A to G of one row, and row moves down one
                            // per result.
                            xlWorkSheet.Cells[row, col] = heatResult.Lane;
                            col++;
                            xlWorkSheet.Cells[row, col] = heatResult.CurrentTeam.OrderNumber;
                            col++;
                            xlWorkSheet.Cells[row, col] = heatResult.CurrentTeam.LastName;
                            col++;
                            xlWorkSheet.Cells[row, col] = heatResult.CurrentTeam.FirstName;
                            col++;
                            // The CIO code is looked up by the trimmed club name, so every club
                            // must be a key of DictCountry and every resulting code a key of
                            // DictCountryCIO; a missing key throws before the save, and the finally
                            // block below still closes Excel.
                            string countryCode = DataAccessService.Instance.DictCountry[heatResult.CurrentTeam.ClubName.Trim()];
                            // Column E receives the value looked up in DictCountryCIO, column F
                            // the untrimmed club name and column G the intermediate code.
                            xlWorkSheet.Cells[row, col] = DataAccessService.Instance.DictCountryCIO[countryCode];
                            col++;
                            xlWorkSheet.Cells[row, col] = heatResult.CurrentTeam.ClubName;
                            col++;
                            xlWorkSheet.Cells[row, col] = countryCode;
                            row++;
                        }
                        // row already points past the last written row. With no results lastRow is one less
                        // than firstRow and the black border range covers the header row.
                        lastRow = row - 1;
                        // With 8 results on rows 6 to 13, firstRow is 6 and lastRow is 13, so
                        // A6:G13 gets black borders.
                        range1 = "A" + firstRow;
                        range2 = "G" + lastRow;
                        range = xlWorkSheet.Range[range1, range2];
                        range.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = (System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black));
                        range.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = (System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black));
                        range.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = (System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black));
                        range.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = (System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black));
                        range.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = (System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black));
                        range.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = (System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black));
                        // After 8 results row is 14, and this makes it 15, the last row covered by
                        // the formatting range below.
                        row++;
                    }

                    //Style de la page
                    Excel.Range formatRange = xlWorkSheet.Range["A1", "E" + row];
                    formatRange.Cells.Columns.AutoFit();
                    formatRange.Cells.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    formatRange.Cells.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                    // A failed save, for example when the file is open elsewhere, is thrown on once
                    // the finally block has closed the workbook without saving, quit Excel and
                    // released the COM objects so no Excel process stays behind.
                    xlWorkBook.SaveAs(excelFile.FullName, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, Excel.XlSaveAsAccessMode.xlNoChange, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                }
                catch (Exception)
                {
                    // A bare throw keeps the original stack trace.
                    throw;
                }
                finally
                {
                    xlWorkBook.Close(System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                    xlApp.Quit();
                    // The workbook is released before the application, and both only after Quit.
                    ReleaseComObject(xlWorkBook);
                    ReleaseComObject(xlApp);
                    // Setting the override to null restores the normal cursor rather than any
                    // cursor that was overridden before the call.
                    Mouse.OverrideCursor = null;
                }
            }
        }
        #endregion
    }
}
