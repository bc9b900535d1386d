/*
 * Writes one race's results to an Excel workbook through COM automation and saves it as an .xlsx
 * file in the current event's video folder. The file name and the sheet's race title are built
 * from the round's event label, its category and whether the heat is an A final, a B final or a
 * plain heat. A new Excel instance and workbook are opened, and a "Resultat" sheet is filled with
 * the event label, the race title, a blue header row and one bordered row per result sorted by
 * position. The workbook is then saved. The finally block closes the workbook, quits Excel,
 * releases the COM objects and restores the mouse cursor, which is set to the wait cursor on
 * entry.
 */
using GalneRio.Helpers;
using GalneRio.Model;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        public static void GenerateHeatBeachResultHeatFinalVideo(Heat heatFinal, Round selectedRound)
        {
            // The wait cursor is cleared on both exits: in the finally block after an export, or
            // in the else branch when no folder is set.
            Mouse.OverrideCursor = Cursors.Wait;

            // A null or empty video path means nothing is written and no Excel instance is
            // started.
            string outPutDirectory = DataAccessService.Instance.CurrentEvent.VideoPath;
            if (!string.IsNullOrEmpty(outPutDirectory))
            {
                // Slashes would act as path separators in the saved file name, so they become
                // dashes; the second replace further down also catches slashes that come from the
                // category name.
                string epreuveNameStr = selectedRound.Epreuve.Label.Replace("/", "-");
                string fileName = "Result-" + epreuveNameStr + "-";
                if (selectedRound.Category != null)
                {
                    fileName += "-" + selectedRound.Category.Name;
                }

                fileName = fileName.Replace("/", "-");

                // Only used in the plain-heat title, giving for example "RESULT - HEAT 2 - 5" for
                // heat 2 of a round with 5 heats, while the file name gets just "HEAT 2".
                int nbHeats = selectedRound.Heats.Count;
                string courseName = "RESULT - ";
                // The B-final flag is tested first, so a heat flagged as both finals is named as a
                // B final.
                if (heatFinal.IsFinalB)
                {
                    courseName += "B FINAL ";
                    fileName += "B FINAL ";
                }
                else if (heatFinal.IsFinalA)
                {
                    courseName += "A FINAL ";
                    fileName += "A FINAL ";
                }
                else
                {
                    courseName += "HEAT " + heatFinal.Number + " - " + nbHeats;
                    fileName += "HEAT " + heatFinal.Number;
                }

                string fullfileNameExtension = fileName + ".xlsx";
                // Create also builds any missing parent folders, so SaveAs has somewhere to write.
                DirectoryInfo dInfo = new DirectoryInfo(outPutDirectory);
                if (!dInfo.Exists)
                {
                    dInfo.Create();
                }

                // For example, a label "Sprint/Relay" with category "U19" on a B final gives
                // "Result-Sprint-Relay--U19B FINAL .xlsx". Heats add their number, e.g.
                // "Result-Sprint-Relay--U19HEAT 2.xlsx", so each heat of a round has its own file.
                FileInfo fileInfo = new FileInfo(outPutDirectory + "\\" + fullfileNameExtension);

                //On créé une application excel
                Application excel = new Application();
                // With alerts off, SaveAs replaces an existing file of the same name without
                // asking, so a rerun for the same heat overwrites its earlier export.
                excel.DisplayAlerts = false;

                //on créé un fichier excel
                Microsoft.Office.Interop.Excel._Workbook resultWorkBook = excel.Workbooks.Add(System.Type.Missing);
                // The try starts only after the workbook exists, so the finally block always has a
                // workbook and an Excel instance to close.
                try
                {

                    //on défini la feuille de calcul (l'onglet actuel).
                    Microsoft.Office.Interop.Excel._Worksheet resultWorkSheet = resultWorkBook.Worksheets[1];

                    Sheets excelSheets = null;

                    int currentRowIndex = 1;
                    int currentColumnIndex = 1;

                    //Add super header and Bordure
                    addSuperHeader(resultWorkBook);
                    // The header row below is given the workbook style named "HeaderBordure" by
                    // name, so that style has to exist in this workbook by then; these calls
                    // therefore come before any cell is written.
                    addHeaderBordure(resultWorkBook);

                    excelSheets = resultWorkBook.Sheets;
                    // The second argument of Worksheets.Add is the sheet to insert after, so the
                    // result sheet becomes the second tab and the first sheet stays as it was.
                    resultWorkSheet = (_Worksheet)resultWorkBook.Worksheets.Add(Type.Missing, excelSheets[1], Type.Missing, XlSheetType.xlWorksheet);
                    resultWorkSheet.Name = "Resultat";
                    // "&18" is Excel's page-header code for an 18-point font, so the printed
                    // header shows the file name, without extension, in large type.
                    resultWorkSheet.PageSetup.CenterHeader = "&18" + fileName;
                    resultWorkSheet.PageSetup.FitToPagesWide = 1;
                    // Zoom must be false for the fit settings to take effect; the width is fit to
                    // one A4 page, and FitToPagesTall = false lets the rows run over as many pages
                    // as needed.
                    resultWorkSheet.PageSetup.FitToPagesTall = false;
                    resultWorkSheet.PageSetup.Zoom = false;
                    resultWorkSheet.PageSetup.PaperSize = XlPaperSize.xlPaperA4;
                    // Row 1 stays empty. Tracing the increments, the event label goes in row 2,
                    // the race title in row 4, the column titles in row 5 and the first result in
                    // row 6.
                    currentRowIndex++;

                    List<HeatResult> heatResults = new List<HeatResult>();

                    //On ajoute le tableau
                    Microsoft.Office.Interop.Excel.Range headerRange;

                    string rowRef1 = string.Empty;
                    string rowRef2 = string.Empty;

                    heatFinal.HeatResults.ToList().Sort(Comparer.CompareHeatResultByPosition);
                    // A 1-by-7 array matches the A:G header range, so one Value2 assignment fills
                    // all seven column titles at once.
                    string[,] entete = {
                                            {"Position","Numéro","Nom", "Prénom","Pays", "Club", "CIO"}
                                        };

                    currentColumnIndex = 1;
                    resultWorkSheet.Cells[currentRowIndex, currentColumnIndex] = "Epreuve";
                    currentColumnIndex++;
                    resultWorkSheet.Cells[currentRowIndex, currentColumnIndex] = selectedRound.Epreuve.Label;
                    currentRowIndex++;

                    currentRowIndex++;
                    currentColumnIndex = 1;
                    resultWorkSheet.Cells[currentRowIndex, currentColumnIndex] = "Course";

                    currentColumnIndex++;
                    resultWorkSheet.Cells[currentRowIndex, currentColumnIndex] = courseName;
                    currentRowIndex++;

                    rowRef1 = "A" + currentRowIndex;
                    rowRef2 = "G" + currentRowIndex;

                    headerRange = resultWorkSheet.get_Range(rowRef1, rowRef2);
                    headerRange.Style.Font.Bold = true;
                    headerRange.Font.Color = ColorTranslator.ToOle(Color.Blue);
                    headerRange.Interior.Color = ColorTranslator.ToOle(Color.FromArgb(220, 245, 245));

                    headerRange.Value2 = entete;
                    headerRange.Style = "HeaderBordure";

                    headerRange.Borders[XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(Color.Blue);
                    headerRange.Borders[XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(Color.Blue);
                    headerRange.Borders[XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(Color.Blue);
                    headerRange.Borders[XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(Color.Blue);
                    headerRange.Borders[XlBordersIndex.xlInsideHorizontal].Color = ColorTranslator.ToOle(Color.Blue);
                    headerRange.Borders[XlBordersIndex.xlInsideVertical].Color = ColorTranslator.ToOle(Color.Blue);

                    currentRowIndex++;

                    int firstRowData = currentRowIndex;
                    heatResults.Clear();
                    heatResults = heatFinal.HeatResults.ToList();
                    // The list copy is sorted by position before writing, so rows appear in
                    // position order whatever order the heat stores them in.
                    heatResults.Sort(Comparer.CompareHeatResultByPosition);
                    foreach (HeatResult hr in heatResults)
                    {
                        currentColumnIndex = 1;
                        // The place is written as typed in every heat: a B-final place is counted
                        // from the B final's own first place, as ResultService reads it.
                        resultWorkSheet.Cells[currentRowIndex, currentColumnIndex] = hr.Position;

                        currentColumnIndex++;
                        // The team's order number goes under "Numéro".
                        resultWorkSheet.Cells[currentRowIndex, currentColumnIndex] = hr.CurrentTeam.OrderNumber;

                        currentColumnIndex++;
                        resultWorkSheet.Cells[currentRowIndex, currentColumnIndex] = hr.CurrentTeam.LastName;

                        currentColumnIndex++;
                        resultWorkSheet.Cells[currentRowIndex, currentColumnIndex] = hr.CurrentTeam.FirstName;

                        currentColumnIndex++;
                        // The club name is trimmed and looked up to get its CIO code, and that code is
                        // looked up to get its country; either lookup throws if its key is absent,
                        // which ends the export before the save, and the finally block still cleans up.
                        string cioCode = DataAccessService.Instance.DictCountry[hr.CurrentTeam.ClubName.Trim()];
                        // The fifth column ("Pays") gets the country, while the CIO code goes in the
                        // seventh column ("CIO") below.
                        resultWorkSheet.Cells[currentRowIndex, currentColumnIndex] = DataAccessService.Instance.DictCountryCIO[cioCode];


                        currentColumnIndex++;
                        resultWorkSheet.Cells[currentRowIndex, currentColumnIndex] = hr.CurrentTeam.ClubName;

                        currentColumnIndex++;
                        resultWorkSheet.Cells[currentRowIndex, currentColumnIndex] = cioCode;

                        currentRowIndex++;
                    }
                    // With no results this is 5, the header row. A range between A6 and G5 covers
                    // rows 5 and 6, so the black borders are then drawn over the header and one
                    // empty row.
                    int lastRowData = currentRowIndex - 1;

                    Microsoft.Office.Interop.Excel.Range dataBorderRange = resultWorkSheet.get_Range("A" + firstRowData, "G" + lastRowData);
                    dataBorderRange.Borders[XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(Color.Black);
                    dataBorderRange.Borders[XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(Color.Black);
                    dataBorderRange.Borders[XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(Color.Black);
                    dataBorderRange.Borders[XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(Color.Black);
                    dataBorderRange.Borders[XlBordersIndex.xlInsideHorizontal].Color = ColorTranslator.ToOle(Color.Black);
                    dataBorderRange.Borders[XlBordersIndex.xlInsideVertical].Color = ColorTranslator.ToOle(Color.Black);


                    // Moves two rows past the last result, so the alignment and auto-fit range
                    // below spans from A1 down to two blank rows under the table.
                    currentRowIndex++;


                    Microsoft.Office.Interop.Excel.Range dataRange = resultWorkSheet.get_Range("A1", "G" + currentRowIndex);
                    dataRange.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                    dataRange.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                    // Columns A to G are sized to the widest entry in the range, which in column B
                    // includes the event label and the race title.
                    dataRange.Cells.Columns.AutoFit();


                    //Save and close current excel document
                    resultWorkBook.SaveAs(fileInfo.FullName,
                                        Missing.Value,
                                        Missing.Value,
                                        Missing.Value,
                                        Missing.Value,
                                        Missing.Value,
                                        XlSaveAsAccessMode.xlNoChange,
                                        Missing.Value,
                                        Missing.Value,
                                        Missing.Value,
                                        Missing.Value,
                                        Missing.Value);
                }
                catch (Exception)
                {
                    // The bare throw keeps the original stack trace, and the finally block still
                    // runs before the exception leaves the method.
                    throw;
                }
                finally
                {
                    // Closing and quitting run even when filling or saving failed, so a failed
                    // export does not leave a hidden Excel process holding an open workbook.
                    resultWorkBook.Close(Missing.Value, Missing.Value, Missing.Value);
                    excel.Quit();

                    //On relache les instances pour fermer excel (il reste en cours dans le gestionnaire des tâches sinon)
                    ReleaseComObject(resultWorkBook);
                    ReleaseComObject(excel);

                    Mouse.OverrideCursor = null;
                }
            }
            else
            {
                Mouse.OverrideCursor = null;
            }
        }
    }
}
