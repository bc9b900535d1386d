/*
 * Builds an Excel start list for one meeting and saves it as an .xlsx file in the current event's
 * video folder. The method starts Excel through COM, adds a sheet named "Startlist générale", and
 * writes a merged title row. For each meeting element in order, it takes the first round and
 * writes a label row, then for each heat a series row, a seven-column header row and one bordered
 * row per heat result sorted by lane. The finally block always closes the workbook, quits Excel,
 * releases both COM objects and restores the cursor, whether or not the save succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalneRio.Model;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO;
using System.Windows.Input;
using System.Windows.Media;
using GalneRio.Helpers;
using System.Runtime.InteropServices;
using System.Windows;
using System.Drawing;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        /// <summary>
        /// Any exception from building or saving the workbook reaches the caller after Excel has
        /// been shut down.
        /// </summary>
        public static void GenerateBeachProgrammeVideo(Meeting selectedMeeting)
        {
            // With no video folder configured, the method returns without starting Excel or
            // changing the cursor.
            string videoPath = DataAccessService.Instance.CurrentEvent.VideoPath;
            if (!string.IsNullOrEmpty(videoPath))
            {
                // The wait cursor is reset to null in the finally block once the file work is
                // done.
                Mouse.OverrideCursor = Cursors.Wait;
                // Hour and minute are appended without padding or a separator before the hour. For
                // example, label "Finale" at 14:05 gives "Startlist-Finale14-5.xlsx", and two runs
                // in the same minute produce the same name.
                string startListFileName = "Startlist-" + selectedMeeting.Label + DateTime.Now.Hour + "-" + DateTime.Now.Minute + ".xlsx";
                DirectoryInfo dirInfo = new DirectoryInfo(videoPath);
                if (!dirInfo.Exists)
                {
                    //Création du répertoire s'il n'existe pas
                    dirInfo.Create();
                }
                // The path is joined with a literal backslash, so videoPath is expected without a
                // trailing separator.
                FileInfo fileInfo = new FileInfo(videoPath + "\\" + startListFileName);
                Excel.Application excelApp = new Excel.Application();
                // Keeps Excel from showing dialog boxes while it is driven from code.
                excelApp.DisplayAlerts = false;
                Excel.Workbook wkbook = excelApp.Workbooks.Add();
                try
                {
                    Excel.Worksheet sheet = wkbook.Worksheets[1];
                    Excel.Sheets excelSheets = null;
                
                    int row = 1;
                    int col = 1;

                    //On s'empare du premier classeur
                    //On nomme la feuille de travail
                    excelSheets = wkbook.Sheets;
                    // The new sheet is inserted before the first existing sheet, so "Startlist
                    // générale" becomes the first tab. Every later write goes to this sheet, not to
                    // the default one taken above.
                    sheet = excelSheets.Add(excelSheets[1], Type.Missing, Type.Missing, Excel.XlSheetType.xlWorksheet);
                    sheet.Name = "Startlist générale";

                    // Both helpers take the workbook and run before any range below is given the
                    // "HeaderBordure" or "SuperHeader" style.
                    addHeaderBordure(wkbook);

                    addSuperHeader(wkbook);

                    // Columns A to G match the seven column headings, so the title spans the whole
                    // table width.
                    Excel.Range range = sheet.Range["A1", "G1"];
                    range.Merge(Type.Missing);
                    range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    range.Value2 = "Startlist " + selectedMeeting.Label + " - " + DateTime.Now.ToShortDateString();
                    range.Style = "SuperHeader";

                    // Row 2 stays empty. The element loop increments row before writing, so the
                    // first element label lands on row 3.
                    row++;


                    List<HeatResult> heatResults = new List<HeatResult>();

                    // A 1×7 two-dimensional array, so assigning it to a seven-cell row puts one
                    // heading in each cell.
                    string[,] values = new string[,]{
                                                        {   "Couloir",
                                                            "Numéro",
                                                            "Nom",
                                                            "Prénom",
                                                            "Année",
                                                            "Club",
                                                            "Categ" }
                                                    };


                    Excel.Range valueRange = null;
                    string rangeStartLetters = "";
                    string rangeEndLetters = "";
                    int nbSeries = 0;

                    List<MeetingElement> meetingElements = selectedMeeting.MeetingElements.ToList();
                    // Elements are written in the order given by the comparer, not in collection
                    // order.
                    meetingElements.Sort(Comparer.CompareMeetingElementByOrder);
                    foreach (MeetingElement meEl in meetingElements)
                    {
                        Epreuve ev = meEl.Epreuve;

                        // Only the first round of each element is written. First() throws
                        // InvalidOperationException when an element has no rounds.
                        Round round = meEl.Rounds.First();
                        // The heat count is used as the denominator in each series label, for
                        // example "Série 2 / 3" for the second of three heats.
                        nbSeries = round.Heats.Count();

                        // This increment leaves one blank row before each element label after the
                        // previous block.
                        row++; col = 1;
                        Excel.Range rangeMeetingElement = sheet.Range["A" + row, "G" + row];
                        rangeMeetingElement.Merge(Type.Missing);
                        rangeMeetingElement.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                        rangeMeetingElement.Value2 = meEl.Label;
                        rangeMeetingElement.Style = "HeaderBordure";

                        // Together with the increment at the start of each heat, this leaves a
                        // blank row between the element label and the first series row.
                        row++;
                        List<Heat> heats = round.Heats.ToList();
                        heats.Sort(Comparer.CompareHeatByNumber);
                        foreach (Heat heat in heats)
                        {
                            // Trace for the first heat: the series label goes on row 5, the column
                            // header on row 6 and the first result on row 7.
                            col = 1; row++;
                            Excel.Range rangeSerie = sheet.Range["A" + row, "G" + row];
                            rangeSerie.Merge(Type.Missing);
                            rangeSerie.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                            rangeSerie.Value2 = "Série " + heat.Number + " / " + nbSeries;

                            row++;

                            rangeStartLetters = "A" + row;
                            rangeEndLetters = "G" + row;

                            // The header range is rebuilt from the current row for each heat, so
                            // every series gets its own header row.
                            valueRange = sheet.Range[rangeStartLetters, rangeEndLetters];
                            valueRange.Style.Font.Bold = true;
                            valueRange.Font.Color = 16711680;
                            valueRange.Interior.Color = 16119260;

                            // The heading values are written before the named style is applied.
                            // The border colours below are set last, after the style assignment.
                            valueRange.Value2 = values;
                            valueRange.Style = "HeaderBordure";
                            // Blue is applied to the outer edges and the inside lines of the
                            // header row.
                            valueRange.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                            valueRange.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                            valueRange.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                            valueRange.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                            valueRange.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                            valueRange.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);

                            row++;

                            List<HeatResult> heatResuls = heat.HeatResults.ToList();
                            // Results are written in lane order, whatever order the collection
                            // holds them in.
                            heatResuls.Sort(Comparer.CompareHeatResultByLane);


                            foreach (HeatResult heatResult in heatResuls)
                            {
                                // Column order here must match the headings array: lane, number,
                                // last name, first name, year, club, category.
                                col = 1;
                                //On remplie les cases avec les heatResults
                                //[row, col]
                                //Couloir
                                sheet.Cells[row, col] = heatResult.Lane;
                                sheet.Cells[row, col].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                                //Numéro 
                                col++;
                                // Every column after the lane reads from CurrentTeam.
                                sheet.Cells[row, col] = heatResult.CurrentTeam.OrderNumber;
                                sheet.Cells[row, col].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                                //Nom
                                col++;
                                sheet.Cells[row, col] = heatResult.CurrentTeam.LastName;
                                sheet.Cells[row, col].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                                //Prénom
                                col++;
                                sheet.Cells[row, col] = heatResult.CurrentTeam.FirstName;
                                sheet.Cells[row, col].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                                //Année
                                col++;
                                sheet.Cells[row, col] = heatResult.CurrentTeam.Year;
                                sheet.Cells[row, col].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                                //Club
                                col++;
                                sheet.Cells[row, col] = heatResult.CurrentTeam.ClubName;
                                sheet.Cells[row, col].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                                //Categ
                                col++;
                                sheet.Cells[row, col] = heatResult.CurrentTeam.CategoryName;
                                sheet.Cells[row, col].HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;

                                col++;

                                // Each result row gets black outer and inner borders over A to G,
                                // separate from the blue header borders.
                                valueRange = sheet.Range["A" + row, "G" + row];
                                valueRange.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                valueRange.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                valueRange.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                valueRange.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                valueRange.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                valueRange.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

                                // Columns are refitted after every result row. The last call
                                // covers all written content; a meeting with no results never
                                // triggers it.
                                sheet.Cells.Columns.AutoFit();

                                // Once a heat's last result is written, row points at the next
                                // empty row, and the next heat's increment leaves it blank.
                                row++;
                            }


                        }
                    }
                    // xlNoChange keeps the workbook's access mode. If the save throws, for example
                    // because the file is open elsewhere, no file is written and the exception goes
                    // to the caller once Excel is closed below.
                    wkbook.SaveAs(fileInfo.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
                catch (Exception)
                {
                    //Fichier ouvert
                    throw;
                }
                finally
                {
                    // This step runs after success and after failure, so Excel is never left
                    // running with the workbook open.
                    wkbook.Close(Type.Missing, Type.Missing, Type.Missing);
                    excelApp.Quit();
                    // The workbook is released before the application that owns it.
                    ReleaseComObject(wkbook);
                    ReleaseComObject(excelApp);
                    // The normal cursor comes back last, after Excel has been closed and released.
                    Mouse.OverrideCursor = null;
                }
            }
        }
    }
}
