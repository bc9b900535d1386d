/*
 * Builds a one-sheet Excel results file for a single heat or final and saves it as .xlsx in the
 * current event's video folder. The file name and the "Course" line are built from the round's
 * event label, its optional category and the heat's kind (B final, A final or numbered heat). An
 * Excel instance is started through COM, and a new worksheet is filled with the event row, the
 * course row, a coloured header row and one row per result sorted by position. It is then
 * formatted and saved. The finally block always closes the workbook, quits Excel, releases the COM
 * objects and restores the cursor, even when filling or saving throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using System.IO;
using Xceed.Wpf.DataGrid;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using GalneRio.Model;
using GalneRio.Helpers;
using System.ComponentModel;
using System.Windows.Input;
using System.Reflection;
using Microsoft.Win32;
using System.Drawing;


namespace GalneRio.Service
{
    /// <summary>
    /// Service for Excel (Generate)
    /// </summary>
    public static partial class ExcelService
    {
        /// <summary>
        /// Generate Heat Swim Result - Heat video
        /// </summary>
        /// <param name="heatFinal"></param>
        /// <param name="selectedRound"></param>
        public static void GenerateHeatSwimResultHeatFinalVideo(Heat heatFinal, Round selectedRound)
        {
            string path = DataAccessService.Instance.CurrentEvent.VideoPath;

            // With no video path configured, nothing is generated and the cursor is never changed.
            if (!string.IsNullOrEmpty(path))
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // Slashes are replaced only for use in the file name. The Epreuve cell still
                // receives the original label.
                string epreuve = selectedRound.Epreuve.Label.Replace("/", "-");
                string fileName = "Result-" + epreuve + "-";
                if (selectedRound.Category != null)
                {
                    fileName += "-" + selectedRound.Category.Name;
                }
                fileName = fileName.Replace("/", "-");

                // Get number of heats
                int nbHeats = selectedRound.Heats.Count();

                string coursePhrase = "RESULT - ";
                // B final is checked before A final, so a heat flagged as both is labelled B
                // FINAL. For heat 2 of a 4-heat round, the course reads "RESULT - HEAT 2 - 4" and
                // the file name ends in "HEAT 2".
                if (heatFinal.IsFinalB)
                {
                    coursePhrase += "B FINAL ";
                    fileName += "B FINAL ";
                }
                else if (heatFinal.IsFinalA)
                {
                    coursePhrase += "A FINAL ";
                    fileName += "A FINAL ";
                }
                else
                {
                    coursePhrase += "HEAT " + heatFinal.Number + " - " + nbHeats;
                    fileName += "HEAT " + heatFinal.Number;
                }



                string fileNameExcel = fileName + ".xlsx";
                DirectoryInfo di = new DirectoryInfo(path);
                // The folder is created on demand so that SaveAs does not fail on a missing
                // directory.
                if (!di.Exists)
                {
                    di.Create();
                }

                FileInfo myFile = new FileInfo(path + "\\" + fileNameExcel);

                Microsoft.Office.Interop.Excel.Application applicationExcel = new Microsoft.Office.Interop.Excel.Application();
                // With alerts off, SaveAs replaces an existing file of the same name without
                // prompting.
                applicationExcel.DisplayAlerts = false;
                Workbook workbookExcel = applicationExcel.Workbooks.Add(Type.Missing);
                try
                {
                    Worksheet worksheetResultat = workbookExcel.Worksheets.get_Item(1);
                    Sheets excelSheets = null;

                    int currentLine = 1;
                    int colonne = 1;

                    int firstLineGlobal = 0;
                    int lastLineGlobal = 0;

                    // Add super header style
                    addSuperHeader(workbookExcel);

                    // Add header bordure style
                    addHeaderBordure(workbookExcel);



                    excelSheets = workbookExcel.Sheets;
                    // The new sheet is inserted after the workbook's first sheet and becomes the
                    // one that is filled.
                    worksheetResultat = workbookExcel.Worksheets.Add(Type.Missing, excelSheets[1], Type.Missing, Microsoft.Office.Interop.Excel.XlSheetType.xlWorksheet);

                    worksheetResultat.Name = "Resultat";

                    // "&18" is Excel's header code for an 18-point font, so the printed page
                    // header shows the file name in large type.
                    worksheetResultat.PageSetup.CenterHeader = "&18" + fileName;
                    worksheetResultat.PageSetup.FitToPagesWide = 1;
                    // Fitting to one page wide with no height limit lets long result lists run
                    // onto further pages. Zoom must be off for the fit settings to take effect.
                    worksheetResultat.PageSetup.FitToPagesTall = false;
                    worksheetResultat.PageSetup.Zoom = false;
                    worksheetResultat.PageSetup.PaperSize = Microsoft.Office.Interop.Excel.XlPaperSize.xlPaperA4;


                    // Rows used, traced: Epreuve goes on row 2, Course on row 4, the header on row
                    // 5, and data starts on row 6.
                    currentLine++;
                    List<HeatResult> heatResults = new List<HeatResult>();
                    Microsoft.Office.Interop.Excel.Range range;
                    string firstCell = "";
                    string lastCell = "";
                    string[,] colonneValue;
                    heatResults = heatFinal.HeatResults.ToList();
                    heatResults.Sort(Comparer.CompareHeatResultByPosition);

                    // A 1-by-7 array, so assigning it to A:G fills the whole header row in one
                    // call.
                    colonneValue = new string[,]{
                                {"Position", "Nom", "Prénom", "Pays", "Club", "Temps", "CIO"}
                            };



                    // Epreuve
                    colonne = 1;
                    worksheetResultat.Cells[currentLine, colonne] = "Epreuve";
                    colonne++;
                    worksheetResultat.Cells[currentLine, colonne] = selectedRound.Epreuve.Label;

                    currentLine++;
                    currentLine++;

                    // Course
                    colonne = 1;
                    worksheetResultat.Cells[currentLine, colonne] = "Course";
                    colonne++;
                    worksheetResultat.Cells[currentLine, colonne] = coursePhrase;

                    // Puis les entêtes



                    currentLine++;
                    firstCell = "A" + currentLine;
                    lastCell = "G" + currentLine;
                    range = worksheetResultat.get_Range(firstCell, lastCell);
                    range.Style.Font.Bold = true;
                    range.Font.Color = ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Interior.Color = ColorTranslator.ToOle(System.Drawing.Color.FromArgb(220, 245, 245));
                    // The values are written before the named style and the blue borders are
                    // applied to the same range.
                    range.Value2 = colonneValue;
                    range.Style = "HeaderBordure";
                    range.Borders[XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Borders[XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Borders[XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Borders[XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Borders[XlBordersIndex.xlInsideHorizontal].Color = ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Borders[XlBordersIndex.xlInsideVertical].Color = ColorTranslator.ToOle(System.Drawing.Color.Blue);

                    currentLine ++;
                    // Remembered so the black grid can be drawn around the data rows only.
                    firstLineGlobal = currentLine;

                    heatResults.Clear();
                    heatResults = heatFinal.HeatResults.ToList();
                    heatResults.Sort(Comparer.CompareHeatResultByPosition);
                    // Puis les données
                    foreach (HeatResult hr in heatResults)
                    {
                        colonne = 1;

                        // The place is written as typed in every heat: a B-final place is counted
                        // from the B final's own first place, as ResultService reads it.
                        worksheetResultat.Cells[currentLine, colonne] = hr.Position;
                        colonne++;
                        worksheetResultat.Cells[currentLine, colonne] = hr.CurrentTeam.LastName;
                        colonne++;
                        worksheetResultat.Cells[currentLine, colonne] = hr.CurrentTeam.FirstName;
                        colonne++;

                        // The club name, trimmed, is the key for an abbreviation, and that
                        // abbreviation is the key for the CIO dictionary. Column 4 gets the CIO
                        // dictionary value, and column 7 gets the abbreviation itself. The Club
                        // column writes the untrimmed name.
                        string abrCountry = DataAccessService.Instance.DictCountry[hr.CurrentTeam.ClubName.Trim()];
                        worksheetResultat.Cells[currentLine, colonne] = DataAccessService.Instance.DictCountryCIO[abrCountry];
                        colonne++;

                        worksheetResultat.Cells[currentLine, colonne] = hr.CurrentTeam.ClubName;
                        colonne++;
                        // The performance is converted for Excel and then displayed with the
                        // minutes:seconds,hundredths format.
                        worksheetResultat.Cells[currentLine, colonne] = DateUtil.FormatTimeForExcel(hr.Perf);
                        worksheetResultat.Cells[currentLine, colonne].NumberFormat = "mm:ss,00";
                        colonne++;

                        worksheetResultat.Cells[currentLine, colonne] = abrCountry;
                        colonne++;

                        currentLine++;
                    }


                    // Example: three results fill rows 6 to 8, leaving currentLine at 9, so the
                    // grid covers A6:G8. With no results, the range spans the header row and the
                    // first row after it.
                    lastLineGlobal = currentLine -1;
                    range = worksheetResultat.get_Range("A" + firstLineGlobal, "G" + lastLineGlobal);
                    range.Borders[XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    range.Borders[XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    range.Borders[XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    range.Borders[XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    range.Borders[XlBordersIndex.xlInsideHorizontal].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    range.Borders[XlBordersIndex.xlInsideVertical].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);

                    currentLine++;

                    // Centering and AutoFit cover everything from A1 to one row past the data,
                    // including the Epreuve and Course rows.
                    range = worksheetResultat.get_Range("A1", "G" + currentLine);
                    range.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    range.VerticalAlignment = XlVAlign.xlVAlignCenter;

                    range.Cells.Columns.AutoFit();

                    // The save happens inside the try, so any earlier failure skips it but still
                    // reaches the cleanup.
                    workbookExcel.SaveAs(myFile.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                }
                catch (Exception)
                {
                    // Rethrowing keeps the original exception for the caller once the finally
                    // block has run.
                    throw;
                }
                finally
                {
                    // The workbook is closed before Excel quits. Both COM wrappers are then passed
                    // to ReleaseComObject.
                    workbookExcel.Close(Type.Missing, Type.Missing, Type.Missing);
                    applicationExcel.Quit();

                    ReleaseComObject(workbookExcel);
                    ReleaseComObject(applicationExcel);

                    // Placed in finally so the wait cursor is cleared whether generation succeeds
                    // or throws.
                    Mouse.OverrideCursor = null;
                }
            }
        }
    }
}
