/*
 * Builds Excel start-list workbooks through Office COM interop and saves them as .xlsx files in
 * the current event's video folder. GenerateDisplayBeachSheetsVideo writes every heat of a round,
 * one below another, on a sheet named Startlist. GenerateDisplayBeachFinalASheetsVideo writes only
 * the round's A final heat, with the same layout. Both methods set the wait cursor and return
 * early when no video folder is set. Otherwise each starts its own Excel instance, calls
 * addSuperHeader and addHeaderBordure before filling the sheet, and in a finally block closes the
 * workbook, quits Excel, releases both COM objects and restores the cursor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
using GalneRio.Model;
using GalneRio.Helpers;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        /// <summary>
        /// Writes one block per heat of selectedRound. Each block has an Epreuve row, a blank row,
        /// a Course row, a seven-column header row, one row per heat result and a blank separator.
        /// For the first heat with three results this gives the Epreuve label on row 2, Course on
        /// row 4, the header on row 5, teams on rows 6 to 8, and the next heat starting on row 10.
        /// </summary>
        public static void GenerateDisplayBeachSheetsVideo(Round selectedRound)
        {
            // The wait cursor is cleared again either by the early return below or by the finally
            // block, so every exit path restores the normal cursor.
            Mouse.OverrideCursor = Cursors.Wait;

            string fileDir = DataAccessService.Instance.CurrentEvent.VideoPath;
            // With no video folder configured the export is skipped silently: no file is written
            // and no error is raised.
            if (string.IsNullOrEmpty(fileDir))
            {
                Mouse.OverrideCursor = null;
                return;
            }

            // The label becomes part of the file name, and a slash would be read as a directory
            // separator, so it is turned into a dash.
            string epreuveLabel = selectedRound.Epreuve.Label.Replace('/', '-');

            // Example: Epreuve label "Sprint/Relay", round "R1" and category "Open" give the title
            // "Startlist-Sprint-Relay-R1-Open", which is used both as the file name and as the
            // printed page header.
            string titre = "Startlist-" + epreuveLabel + "-" + selectedRound.Label;
            if (selectedRound.Category != null)
            {
                titre += "-" + selectedRound.Category.Name;
            }

            var excelFileName = titre + ".xlsx";

            // DirectoryInfo.Create also builds any missing parent folders, so a nested VideoPath
            // works on first use.
            DirectoryInfo directory = new DirectoryInfo(fileDir);
            // Check if the Rootfolder exists
            if (!directory.Exists)
                directory.Create();

            // With DisplayAlerts turned off, SaveAs replaces an existing file of this name without
            // asking.
            FileInfo excelFile = new FileInfo(fileDir + @"\" + excelFileName);

            // Each call starts a separate Excel process. The finally block must close, quit and
            // release it, or the process stays running after the export.
            var app = new Microsoft.Office.Interop.Excel.Application();
            app.DisplayAlerts = false;
            var workBook = app.Workbooks.Add(Type.Missing);
            try
            {
                // This first default sheet is only a starting value; currentSheet is replaced by
                // the sheet added below, and all data goes there.
                Microsoft.Office.Interop.Excel.Worksheet currentSheet = workBook.Worksheets[1];  // Va chercher la première sheet.
                Microsoft.Office.Interop.Excel.Sheets sheets = null;

                int ligne = 1, colonne = 1;

                int currentLigne = 0;
                int finLigne = 0;

                addSuperHeader(workBook);

                // The header rows in the loop assign the workbook style named HeaderBordure, so
                // this call runs before any heat is written.
                addHeaderBordure(workBook);

                sheets = workBook.Sheets;
                // Passing sheets[1] as the After argument places the new Startlist sheet right
                // after the workbook's first sheet.
                currentSheet = workBook.Worksheets.Add(Type.Missing, sheets[1], Type.Missing, Microsoft.Office.Interop.Excel.XlSheetType.xlWorksheet);

                currentSheet.Name = "Startlist";
                // centrer l'en-tête et le mettre en gros
                currentSheet.PageSetup.CenterHeader = "&18" + titre;
                // Fits the printout to one page wide and as many pages tall as the heats need.
                // Zoom must be false for the FitToPages settings to take effect.
                currentSheet.PageSetup.FitToPagesWide = 1;
                currentSheet.PageSetup.FitToPagesTall = false;
                currentSheet.PageSetup.Zoom = false;
                currentSheet.PageSetup.PaperSize = Microsoft.Office.Interop.Excel.XlPaperSize.xlPaperA4;

                // Writing starts on row 2, so row 1 stays empty.
                ligne++;
                List<HeatResult> heatResultsOrderBy = new List<HeatResult>();
                Microsoft.Office.Interop.Excel.Range range = null;
                string min = "";
                string max = "";
                // Only used in the heat label, e.g. heat 2 of a three-heat round reads "STARTLIST
                // - HEAT 2 - 3".
                int currentRoundHeatTotal = selectedRound.Heats.Count;

                foreach (Heat currentHeat in selectedRound.Heats)
                {
                    string[,] dataValues = new string[,] {
                        {"Couloir", "Numéro", "Nom", "Prénom", "Pays", "Club", "CIO"}
                    };

                    colonne = 1;

                    currentSheet.Cells[ligne, colonne] = "Epreuve";
                    colonne++;
                    // The label is read through the heat's ParentRound rather than from
                    // selectedRound.
                    currentSheet.Cells[ligne, colonne] = currentHeat.ParentRound.Epreuve.Label;
                    ligne++;
                    // Two increments leave one blank row between the Epreuve row and the Course
                    // row.
                    ligne++;

                    colonne = 1;

                    currentSheet.Cells[ligne, colonne] = "Course";
                    colonne++;

                    string phase = "STARTLIST - ";
                    // The B final flag is tested first, so a heat marked as both finals is
                    // labelled "B FINAL". Only heats with neither flag get a number.
                    if (currentHeat.IsFinalB)
                        phase += "B FINAL ";
                    else if (currentHeat.IsFinalA)
                        phase += "A FINAL ";
                    else
                        phase += "HEAT " + currentHeat.Number + " - " + currentRoundHeatTotal;

                    currentSheet.Cells[ligne, colonne] = phase;

                    ligne++;

                    // Columns A to G match the seven captions in dataValues.
                    min = "A" + ligne;
                    max = "G" + ligne;

                    // Entête
                    range = currentSheet.get_Range(min, max);
                    range.Style.Font.Bold = true;
                    range.Font.Color = 0xFF0000;
                    range.Interior.Color = 16119260;
                    // Assigning the 1x7 array fills all seven header cells in one call.
                    range.Value2 = dataValues;
                    range.Style = "HeaderBordure";
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);

                    ligne++;

                    // Ouverture de la plage sur la teampList
                    currentLigne = ligne;
                    heatResultsOrderBy.Clear();
                    // ToList makes a new list, so sorting it leaves the heat's own HeatResults
                    // order unchanged.
                    heatResultsOrderBy = currentHeat.HeatResults.ToList();
                    heatResultsOrderBy.Sort(Comparer.CompareHeatResultByLane);
                    foreach (HeatResult hr in heatResultsOrderBy)
                    {
                        // Column layout: A lane, B order number, C last name, D first name, E the
                        // DictCountryCIO value, F club name, G the code found from the club name.
                        // These match the header captions.
                        colonne = 1; currentSheet.Cells[ligne, colonne] = hr.Lane;
                        colonne++; currentSheet.Cells[ligne, colonne] = hr.CurrentTeam.OrderNumber;
                        colonne++; currentSheet.Cells[ligne, colonne] = hr.CurrentTeam.LastName;
                        colonne++; currentSheet.Cells[ligne, colonne] = hr.CurrentTeam.FirstName;
                        colonne++;
                        // The trimmed club name is the key to the CIO code. A club absent from
                        // DictCountry, or a code absent from DictCountryCIO, throws and stops the
                        // export before anything is saved.
                        String Cio = DataAccessService.Instance.DictCountry[hr.CurrentTeam.ClubName.Trim()];
                        currentSheet.Cells[ligne, colonne] = DataAccessService.Instance.DictCountryCIO[Cio];
                        colonne++; currentSheet.Cells[ligne, colonne] = hr.CurrentTeam.ClubName;
                        colonne++; currentSheet.Cells[ligne, colonne] = Cio;
                        ligne++;
                    }

                    // When a heat has no results, finLigne is one less than currentLigne. The
                    // two-corner range below then spans the header row and the empty row under it.
                    finLigne = ligne - 1;

                    // Formatage de la plage avec les teams
                    Microsoft.Office.Interop.Excel.Range rangeTeam = currentSheet.get_Range("A" + currentLigne, "G" + finLigne);
                    rangeTeam.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    rangeTeam.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    rangeTeam.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    rangeTeam.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    rangeTeam.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    rangeTeam.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

                    //Une ligne vide entre les courses
                    ligne++;
                }

                // ligne is now one past the last separator row. Only columns A to E are
                // auto-fitted and centred; F and G keep their default width and alignment.
                Microsoft.Office.Interop.Excel.Range rangeFinal = currentSheet.get_Range("A1", "E" + ligne);
                rangeFinal.Cells.Columns.AutoFit();
                rangeFinal.Cells.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                rangeFinal.Cells.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;

                // A failed save, like any error while filling the sheet, is thrown on once the
                // workbook is closed and Excel is quit below.
                workBook.SaveAs(excelFile.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace; the finally block still runs before
                // the exception leaves the method.
                throw;
            }
            finally
            {
                // With alerts off, Close does not prompt about unsaved changes, so cleanup after a
                // failed fill or save cannot block on a dialog.
                workBook.Close(Type.Missing, Type.Missing, Type.Missing);
                app.Quit();
                // The workbook is released before the application object that owns it.
                ReleaseComObject(workBook);
                ReleaseComObject(app);

                // Placed in finally so the wait cursor is cleared even when filling or saving
                // throws.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Same sheet layout and file handling as GenerateDisplayBeachSheetsVideo, but only the
        /// round's A final heat is written. The title prefix is "Startlist A Final-", so this file
        /// never overwrites the full start list.
        /// </summary>
        public static void GenerateDisplayBeachFinalASheetsVideo(Round selectedRound)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            string fileDir = DataAccessService.Instance.CurrentEvent.VideoPath;
            if (string.IsNullOrEmpty(fileDir))
            {
                Mouse.OverrideCursor = null;
                return;
            }

            string epreuveLabel = selectedRound.Epreuve.Label.Replace('/', '-');

            string titre = "Startlist A Final-" + epreuveLabel + "-" + selectedRound.Label;
            if (selectedRound.Category != null)
            {
                titre += "-" + selectedRound.Category.Name;
            }

            // Example: Epreuve "Sprint/Relay" and round "R1" with no category give "Startlist A
            // Final-Sprint-Relay-R1.xlsx".
            var excelFileName =  titre + ".xlsx";

            DirectoryInfo directory = new DirectoryInfo(fileDir);
            // Check if the Rootfolder exists
            if (!directory.Exists)
                directory.Create();

            FileInfo excelFile = new FileInfo(fileDir + @"\" + excelFileName);

            var app = new Microsoft.Office.Interop.Excel.Application();
            app.DisplayAlerts = false;
            var workBook = app.Workbooks.Add(Type.Missing);
            try
            {
                Microsoft.Office.Interop.Excel.Worksheet currentSheet = workBook.Worksheets[1];  // Va chercher la première sheet.
                Microsoft.Office.Interop.Excel.Sheets sheets = null;

                int ligne = 1, colonne = 1;

                int currentLigne = 0;
                int finLigne = 0;

                addSuperHeader(workBook);

                addHeaderBordure(workBook);

                sheets = workBook.Sheets;
                // As in the full start list, the new sheet is placed after the first sheet and
                // receives all the data.
                currentSheet = workBook.Worksheets.Add(Type.Missing, sheets[1], Type.Missing, Microsoft.Office.Interop.Excel.XlSheetType.xlWorksheet);

                currentSheet.Name = "Startlist";
                // centrer l'en-tête et le mettre en gros
                currentSheet.PageSetup.CenterHeader = "&18" + titre;
                currentSheet.PageSetup.FitToPagesWide = 1;
                currentSheet.PageSetup.FitToPagesTall = false;
                currentSheet.PageSetup.Zoom = false;
                currentSheet.PageSetup.PaperSize = Microsoft.Office.Interop.Excel.XlPaperSize.xlPaperA4;

                ligne++;
                List<HeatResult> heatResultsOrderBy = new List<HeatResult>();
                Microsoft.Office.Interop.Excel.Range range = null;
                string min = "";
                string max = "";

                // Find returns the first heat flagged IsFinalA, or null if there is none; any
                // other heats of the round are ignored.
                Heat currentHeat = selectedRound.Heats.ToList().Find(h => h.IsFinalA);
                // Without an A final heat the block is skipped, but the workbook is still
                // formatted and saved with an empty Startlist sheet.
                if (currentHeat != null)
                {
                    string[,] dataValues = new string[,] {
                        {"Couloir", "Numéro", "Nom", "Prénom", "Pays", "Club", "CIO"}
                    };

                    colonne = 1;

                    currentSheet.Cells[ligne, colonne] = "Epreuve";
                    colonne++;
                    currentSheet.Cells[ligne, colonne] = currentHeat.ParentRound.Epreuve.Label;
                    ligne++;
                    ligne++;

                    colonne = 1;

                    currentSheet.Cells[ligne, colonne] = "Course";
                    colonne++;

                    string phase = "STARTLIST - ";
                    // currentHeat was chosen by IsFinalA, so this test always passes and the label
                    // is always "STARTLIST - A FINAL".
                    if (currentHeat.IsFinalA)
                        phase += "A FINAL";

                    currentSheet.Cells[ligne, colonne] = phase;

                    ligne++;

                    min = "A" + ligne;
                    max = "G" + ligne;

                    // Entête
                    range = currentSheet.get_Range(min, max);
                    range.Style.Font.Bold = true;
                    range.Font.Color = 0xFF0000;
                    range.Interior.Color = 16119260;
                    range.Value2 = dataValues;
                    range.Style = "HeaderBordure";
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);

                    ligne++;

                    // Ouverture de la plage sur la teampList
                    currentLigne = ligne;
                    // The list is replaced on the next line by a fresh copy, so sorting never
                    // changes the heat's own HeatResults.
                    heatResultsOrderBy.Clear();
                    heatResultsOrderBy = currentHeat.HeatResults.ToList();
                    heatResultsOrderBy.Sort(Comparer.CompareHeatResultByLane);
                    foreach (HeatResult hr in heatResultsOrderBy)
                    {
                        colonne = 1; currentSheet.Cells[ligne, colonne] = hr.Lane;
                        colonne++; currentSheet.Cells[ligne, colonne] = hr.CurrentTeam.OrderNumber;
                        colonne++; currentSheet.Cells[ligne, colonne] = hr.CurrentTeam.LastName;
                        colonne++; currentSheet.Cells[ligne, colonne] = hr.CurrentTeam.FirstName;
                        colonne++;
                        // Same two lookups as in the full start list: a trimmed club name missing
                        // from DictCountry, or a code missing from DictCountryCIO, throws and
                        // nothing is saved.
                        String Cio = DataAccessService.Instance.DictCountry[hr.CurrentTeam.ClubName.Trim()];
                        currentSheet.Cells[ligne, colonne] = DataAccessService.Instance.DictCountryCIO[Cio];
                        colonne++; currentSheet.Cells[ligne, colonne] = hr.CurrentTeam.ClubName;
                        colonne++; currentSheet.Cells[ligne, colonne] = Cio;
                        ligne++;
                    }

                    // For an A final with no results this is the header row, so the team border
                    // range covers the header and the blank row below it.
                    finLigne = ligne - 1;

                    // Formatage de la plage avec les teams
                    Microsoft.Office.Interop.Excel.Range rangeTeam = currentSheet.get_Range("A" + currentLigne, "G" + finLigne);
                    rangeTeam.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    rangeTeam.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    rangeTeam.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    rangeTeam.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    rangeTeam.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    rangeTeam.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

                    //Une ligne vide entre les courses
                    ligne++;
                }

                // With one heat of three results, ligne ends at 10 and the range is A1:E10.
                // Columns F and G are left unfitted and uncentred.
                Microsoft.Office.Interop.Excel.Range rangeFinal = currentSheet.get_Range("A1", "E" + ligne);
                rangeFinal.Cells.Columns.AutoFit();
                rangeFinal.Cells.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                rangeFinal.Cells.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;

                // Any failure here is rethrown, but only after the finally block has closed the
                // workbook, quit Excel and reset the cursor.
                workBook.SaveAs(excelFile.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs on success and on failure, so the Excel process started above is always
                // shut down and the workbook is not saved a second time.
                workBook.Close(Type.Missing, Type.Missing, Type.Missing);
                app.Quit();
                ReleaseComObject(workBook);
                ReleaseComObject(app);

                // Clears the wait cursor set at the top of the method on every path after Excel
                // has started.
                Mouse.OverrideCursor = null;
            }
        }
    }
}
