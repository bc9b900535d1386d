/*
 * Builds an Excel results workbook for one round through COM interop and saves it as an .xlsx file
 * in the current event's VideoPath folder, doing nothing when that path is null or empty. For each
 * heat, in heat-number order, it writes an epreuve line and a heat title, a seven-column header
 * row with blue borders, and one row per result sorted by position, inside black borders.
 * addHeaderBordure is called before any header range is given the HeaderBordure style. The
 * workbook is closed and Excel quit in a finally block, whether the save succeeds or not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalneRio.Model;
using GalneRio.Helpers;
using System.IO;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Input;

namespace GalneRio.Service {
    public static partial class ExcelService {

        /// <summary>
        /// The file name is "Result-", the epreuve label, the round type and an optional category
        /// name, joined with dashes. For example, a label "100m/Dames", a round type printing as
        /// "Final" and no category give "Result-100m-Dames-Final.xlsx".
        /// </summary>
        public static void GenerateHeatSwimResult(Round selectedRound) {
            string defaultPath = DataAccessService.Instance.CurrentEvent.VideoPath;
            if (!string.IsNullOrEmpty(defaultPath)) {
                // The wait cursor is set only when a file is made, and the finally block resets it.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                string replaceString = selectedRound.Epreuve.Label.Replace("/", "-");
                String file = "Result-" + replaceString + "-" + selectedRound.RoundType.ToString();
                if (selectedRound.Category != null) {
                    file += "-" + selectedRound.Category.Name;
                }
                // The second Replace catches slashes that come from the category name, which the
                // first Replace never saw.
                file = file.Replace("/", "-");
                string fileName = file + ".xlsx";
                // The folder is created if missing, so SaveAs never fails for want of the
                // directory.
                DirectoryInfo di = new DirectoryInfo(defaultPath);
                if (!di.Exists) {
                    di.Create();
                }
                FileInfo excelFile = new FileInfo(defaultPath + "\\" + fileName);

                Microsoft.Office.Interop.Excel.Application objExcel = new Microsoft.Office.Interop.Excel.
                    Application();
                // With alerts off, SaveAs overwrites an existing file of the same name without a
                // prompt.
                objExcel.DisplayAlerts = false;
                Microsoft.Office.Interop.Excel.Workbook objBook = objExcel.Workbooks.Add();
                try {
                    Worksheet worksheet = objBook.Worksheets[1];
                    Sheets excelSheets = null;
                    int startRow = 1;
                    int col = 1;
                    int rowStartBordered = 0;
                    int rowEndBordered = 0;
                    int heatNumberParRound = 0;
                    addSuperHeader(objBook);

                    addHeaderBordure(objBook);
                    excelSheets = objBook.Sheets;
                    // The new sheet is inserted before the first existing sheet, so "Resultat"
                    // becomes the first tab; the sheet fetched earlier is no longer written to.
                    worksheet = excelSheets.Add(excelSheets[1], Type.Missing, Type.Missing, XlSheetType.xlWorksheet);
                    worksheet.Name = "Resultat";
                    // "&18" is Excel's header code for an 18-point font, applied to the bare file
                    // name.
                    worksheet.PageSetup.CenterHeader = "&18" + file;
                    worksheet.PageSetup.FitToPagesWide = 1;
                    worksheet.PageSetup.FitToPagesTall = false;
                    // Zoom must be false for the FitToPages settings to apply; one page wide, with
                    // FitToPagesTall false so the height may span any number of pages.
                    worksheet.PageSetup.Zoom = false;
                    worksheet.PageSetup.PaperSize = XlPaperSize.xlPaperA4;

                    // Row 1 stays empty; the first heat block starts at row 2.
                    startRow++;

                    List<HeatResult> hrResult = new List<HeatResult>();
                    Range newRange = null;
                    string rgStartBordure = "";
                    string rgEndBordure = "";
                    // The heat count is the total shown in each heat title.
                    heatNumberParRound = selectedRound.Heats.Count;
                    foreach (var heat in selectedRound.Heats.OrderBy(h => h.Number)) {
                        string[,] headerValues = {
                                {"Position","Nom", "Prénom", "Pays", "Club","Temps", "CIO"}
                            };
                        // Columns 1 to 7 map to A to G.
                        col = 1;
                        worksheet.Cells[startRow, col] = "Epreuve";
                        col++;
                        worksheet.Cells[startRow, col] = heat.ParentRound.Epreuve.Label;

                        // Two increments leave one blank row between the epreuve line and the
                        // course line.
                        startRow++;
                        startRow++;

                        col = 1;
                        worksheet.Cells[startRow, col] = "Course";
                        col++;
                        // Final B is tested before Final A, so a heat flagged as both gets the B
                        // title. Otherwise heat 2 of 3 heats is titled "RESULT - HEAT 2 - 3".
                        string heatName = "RESULT - ";
                        if (heat.IsFinalB) {
                            heatName += "B FINAL ";
                        } else if (heat.IsFinalA) {
                            heatName += "A FINAL ";
                        } else {
                            heatName += "HEAT " + heat.Number + " - " + heatNumberParRound;
                        }

                        worksheet.Cells[startRow, col] = heatName;

                        startRow++;
                        rgStartBordure = "A" + startRow;
                        rgEndBordure = "G" + startRow;
                        newRange = worksheet.Range[rgStartBordure, rgEndBordure];
                        newRange.Font.Bold = true;
                        newRange.Font.Color = 0x000000FF;
                        newRange.Interior.Color = 0x00F00F0F;
                        // Assigning the 1-by-7 array fills cells A to G of the header row in one
                        // call.
                        newRange.Value2 = headerValues;
                        newRange.Style = "HeaderBordure";
                        newRange.Borders[XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(Color.Blue);
                        newRange.Borders[XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(Color.Blue);
                        newRange.Borders[XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(Color.Blue);
                        newRange.Borders[XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(Color.Blue);
                        newRange.Borders[XlBordersIndex.xlInsideHorizontal].Color = ColorTranslator.ToOle(Color.Blue);
                        newRange.Borders[XlBordersIndex.xlInsideVertical].Color = ColorTranslator.ToOle(Color.Blue);

                        startRow++;
                        // rowStartBordered marks the first result row, the start of the
                        // black-bordered block.
                        rowStartBordered = startRow;
                        hrResult.Clear();
                        hrResult = heat.HeatResults.ToList();
                        // The list is a copy of the heat's results, so sorting it leaves the
                        // heat's own collection in its order.
                        hrResult.Sort(Comparer.CompareHeatResultByPosition);

                        foreach (var currentHeatResult in hrResult) {
                            col = 1;
                            // Each result fills columns A to G in order: position, last name,
                            // first name, country, club, time, CIO code.
                            worksheet.Cells[startRow, col] = currentHeatResult.Position;
                            col++;
                            worksheet.Cells[startRow, col] = currentHeatResult.CurrentTeam.LastName;
                            col++;
                            worksheet.Cells[startRow, col] = currentHeatResult.CurrentTeam.FirstName;
                            col++;

                            // The CIO code is looked up by the trimmed club name, then its country; an
                            // unknown key in either dictionary throws, and the finally block still
                            // closes Excel.
                            string cioCode = DataAccessService.Instance.DictCountry[currentHeatResult.CurrentTeam.ClubName.Trim()];
                            worksheet.Cells[startRow, col] = DataAccessService.Instance.DictCountryCIO[cioCode];
                            col++;

                            worksheet.Cells[startRow, col] = currentHeatResult.CurrentTeam.ClubName;
                            col++;

                            worksheet.Cells[startRow, col] = DateUtil.FormatTimeForExcel(currentHeatResult.EngPerf);
                            // The cell holds the text returned by FormatTimeForExcel; this
                            // format applies if Excel stores it as a number.
                            worksheet.Cells[startRow, col].NumberFormat = "mm:ss,00";
                            col++;

                            worksheet.Cells[startRow, col] = cioCode;
                            col++;
                            startRow++;
                        }

                        // With no results, rowEndBordered is one less than rowStartBordered, so
                        // the black borders land on the header row and the empty row below it. For
                        // example, header at row 5 gives rows 5 and 6.
                        rowEndBordered = startRow - 1;

                        newRange = worksheet.Range["A" + rowStartBordered, "G" + rowEndBordered];
                        newRange.Borders[XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(Color.Black);
                        newRange.Borders[XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(Color.Black);
                        newRange.Borders[XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(Color.Black);
                        newRange.Borders[XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(Color.Black);
                        newRange.Borders[XlBordersIndex.xlInsideHorizontal].Color = ColorTranslator.ToOle(Color.Black);
                        newRange.Borders[XlBordersIndex.xlInsideVertical].Color = ColorTranslator.ToOle(Color.Black);

                        // One blank row separates each heat block from the next.
                        startRow++;
                    }
                    // Column G is outside this range, so the CIO code column is neither centered nor
                    // auto-fitted.
                    newRange = worksheet.Range["A1", "F" + startRow];
                    newRange.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    newRange.VerticalAlignment = XlVAlign.xlVAlignCenter;
                    newRange.Cells.Columns.AutoFit();


                    // All optional SaveAs arguments stay at their defaults, and the file format
                    // comes from the .xlsx extension.
                    objBook.SaveAs(excelFile.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                } catch (Exception) {
                    // The exception is rethrown unchanged once the finally block has closed Excel
                    // and reset the cursor.
                    throw;
                } finally {
                    //Close excel
                    objBook.Close(Type.Missing, Type.Missing, Type.Missing);
                    //destroy excel
                    objExcel.Quit();
                    // The workbook is released before the application, in the same order they were
                    // closed.
                    ReleaseComObject(objBook);
                    ReleaseComObject(objExcel);
                    System.Windows.Input.Mouse.OverrideCursor = null;
                }
            }
        }
    }
}
