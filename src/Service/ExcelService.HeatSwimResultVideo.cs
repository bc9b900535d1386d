/*
 * Builds an Excel workbook of one round's heat results through Office interop and saves it as an
 * .xlsx file in the current event's video folder. The file name comes from the epreuve label, the
 * round type and the optional category. A hidden Excel instance gets a new workbook, on which
 * addSuperHeader and addHeaderBordure run before any range takes the "HeaderBordure" style. A
 * "Resultat" sheet then gets one block per heat: title rows, a styled header row and the results
 * sorted by position. The finally block closes the workbook, quits Excel, releases both COM
 * objects and resets the wait cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Input;
using GalneRio.Helpers;
using Microsoft.Office.Interop.Excel;
using GalneRio.Model;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        /// <summary>
        /// Does nothing when the event has no video path: no file is written and the cursor is not
        /// changed.
        /// </summary>
        public static void GenerateHeatSwimResultVideo(Round selectedRound)
        {
            String diretoryPath = DataAccessService.Instance.CurrentEvent.VideoPath;
            if (!String.IsNullOrEmpty(diretoryPath))
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // Slashes are replaced because they would act as path separators in the file name.
                string epreuveName = selectedRound.Epreuve.Label.Replace("/", "-");
                String fileName = "Result-" + epreuveName + "-" + selectedRound.RoundType.ToString();

                if(selectedRound.Category != null)
                {
                    fileName = fileName + "-" + selectedRound.Category.Name;
                }

                // Replaced again because the category name is appended after the first replacement
                // and may bring its own slashes.
                fileName = fileName.Replace("/", "-");

                DirectoryInfo dirOut = new DirectoryInfo(diretoryPath);

                String excelFileName = fileName + ".xlsx";

                if (!dirOut.Exists)
                {
                    dirOut.Create();
                }

                // With DisplayAlerts off, SaveAs overwrites an existing file of this name without
                // a prompt.
                FileInfo excelFile = new FileInfo(diretoryPath + "\\" + excelFileName);
                Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
                excelApp.DisplayAlerts = false;
                Microsoft.Office.Interop.Excel.Workbook oWB;
                Microsoft.Office.Interop.Excel._Worksheet oSheet;

                oWB = excelApp.Workbooks.Add(System.Reflection.Missing.Value);
                try
                {
                    oSheet = oWB.Worksheets[1];

                    Microsoft.Office.Interop.Excel.Sheets sheet = null;

                    int row = 1;
                    int col = 1;
                    int lastDataRow = 0;

                    int startTableDataRowIndex = 0;

                    addSuperHeader(oWB);
                    addHeaderBordure(oWB);

                    sheet = oWB.Sheets;
                    // The second argument of Add is After, so "Resultat" is placed after the
                    // workbook's first default sheet, and oSheet now points to it.
                    oSheet = (Worksheet)oWB.Worksheets.Add(Type.Missing,
                        sheet[1],
                        Type.Missing,
                        XlSheetType.xlWorksheet);


                    oSheet.Name = "Resultat";
                    oSheet.PageSetup.CenterHeader = "&18" + fileName;

                    oSheet.PageSetup.FitToPagesWide = 1;
                    oSheet.PageSetup.FitToPagesTall = false;
                    oSheet.PageSetup.Zoom = false;
                    oSheet.PageSetup.PaperSize = XlPaperSize.xlPaperA4;

                    // Row 1 stays empty, and the first heat block starts at row 2.
                    row++;

                    List<HeatResult> heatResultOrdered = new List<HeatResult>();

                    Microsoft.Office.Interop.Excel.Range headerRange = null;

                    string startRange = "";
                    string endRange = "";
                    // The total heat count forms the "HEAT n - total" label of each ordinary heat.
                    int nbHeat = selectedRound.Heats.Count;
                    foreach (Heat h in selectedRound.Heats)
                    {
                        // One row of seven headers, written to A:G in a single Value2 assignment
                        // below; its order must match the seven cells written per result.
                        string[,] data ={
                                        {"Position","Nom","Prénom","Pays","Club","Temps","CIO"}
                            };
                        // Each heat uses rows r (epreuve), r+1 (blank), r+2 (course), r+3 (header)
                        // and data from r+4. For a first heat at row 2 with three results, data
                        // fills rows 6-8 and the next heat starts at row 10.
                        col = 1;
                        oSheet.Cells[row, col] = "Epreuve";
                        col++;
                        oSheet.Cells[row, col] = h.ParentRound.Epreuve.Label;
                        row++;

                        row++;

                        col = 1;
                        oSheet.Cells[row, col] = "Course";
                        col++;
                        String courseName = "RESULT - ";
                        // IsFinalB is checked first, so a heat flagged as both finals is labelled
                        // "B FINAL".
                        if (h.IsFinalB)
                        {
                            courseName += "B FINAL ";
                        }
                        else if (h.IsFinalA)
                        {
                            courseName += "A FINAL ";
                        }
                        else
                        {
                            courseName += "HEAT " + h.Number + " - " + nbHeat;
                        }
                        oSheet.Cells[row, col] = courseName;
                        row = row + 1;

                        startRange = "A" + row;
                        endRange = "G" + row;
                        headerRange = oSheet.Range[startRange, endRange];
                        headerRange.Style.Font.Bold = true;
                        headerRange.Font.Color = 16711680;
                        headerRange.Interior.Color = 16119260;

                        headerRange.Value2 = data;
                        headerRange.Style = "HeaderBordure";
                        headerRange.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        headerRange.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        headerRange.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        headerRange.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        headerRange.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        headerRange.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        row = row + 1;
                        // Remembered so that the black border below covers only this heat's data
                        // rows.
                        startTableDataRowIndex = row;

                        heatResultOrdered.Clear();
                        // A new list is built each heat, so the sort does not reorder
                        // h.HeatResults itself.
                        heatResultOrdered = (from hr in h.HeatResults select hr).ToList();
                        heatResultOrdered.Sort(Comparer.CompareHeatResultByPosition);

                        foreach (HeatResult hr in heatResultOrdered)
                        {
                            col = 1;
                            // Cells run A Position, B last name, C first name, D value from
                            // DictCountryCIO, E club name, F time, G the abbreviation from
                            // DictCountry.
                            oSheet.Cells[row, col] = hr.Position;
                            col++;
                            oSheet.Cells[row, col] = hr.CurrentTeam.LastName;
                            col++;
                            oSheet.Cells[row, col] = hr.CurrentTeam.FirstName;
                            col++;

                            String clubTrim = hr.CurrentTeam.ClubName.Trim();
                            // Both dictionary lookups throw KeyNotFoundException for a club or
                            // abbreviation that has no entry. That stops the export before the save;
                            // the finally block below still cleans up.
                            String countryAbbreviation = DataAccessService.Instance.DictCountry[clubTrim];
                            oSheet.Cells[row, col] = DataAccessService.Instance.DictCountryCIO[countryAbbreviation];
                            col++;
                            oSheet.Cells[row, col] = hr.CurrentTeam.ClubName;
                            col++;
                            oSheet.Cells[row, col] = DateUtil.FormatTimeForExcel(hr.Perf);
                            // Shows minutes, seconds and two decimals, with a comma as the decimal
                            // separator in the format string.
                            oSheet.Cells[row, col].NumberFormat = "mm:ss,00";
                            col++;
                            oSheet.Cells[row, col] = countryAbbreviation;
                            col++;
                            row++;
                        }
                        // For a heat with no results this is the header row. The range below then
                        // spans the header row and the blank row after it, and those get the black
                        // borders.
                        lastDataRow = row - 1;
                        Microsoft.Office.Interop.Excel.Range resultRange = oSheet.Range["A" + startTableDataRowIndex, "G" + lastDataRow];
                        resultRange.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        resultRange.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        resultRange.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        resultRange.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        resultRange.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        resultRange.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        // Leaves one blank row between heat blocks.
                        row++;
                    }
                    // The range stops at column F, so column G is neither centred nor autofitted.
                    Microsoft.Office.Interop.Excel.Range allTableRange = oSheet.Range["A1", "F" + row];
                    allTableRange.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    allTableRange.VerticalAlignment = XlVAlign.xlVAlignCenter;
                    allTableRange.Cells.Columns.AutoFit();
                    // Any save error, such as a locked file, reaches the caller. The finally block
                    // still closes Excel.
                    oWB.SaveAs(excelFile.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
                catch (System.Exception)
                {
                    // Rethrows unchanged, so the caller sees the original exception after the
                    // finally block has run.
                    throw;
                }
                finally
                {
                    ((Microsoft.Office.Interop.Excel._Workbook)oWB).Close(Type.Missing, Type.Missing, Type.Missing);
                    // Quit follows Close so the Excel process is not left open with a workbook in
                    // it.
                    excelApp.Quit();

                    ReleaseComObject(oWB);
                    ReleaseComObject(excelApp);
                    // Reset last, so the cursor returns to normal on success and on failure alike.
                    Mouse.OverrideCursor = null;
                }
            }
        }
    }
}
