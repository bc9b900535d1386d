/*
 * Builds an Excel workbook through Office interop that lists, for one round of a meeting, each
 * heat with its competitors' number, last name, first name and club, leaving the Position column
 * empty. The file is saved as .xlsx under the meeting's Admin folder. A single method does it all:
 * it derives the file name, starts Excel with alerts off, adds a sheet named Affichage and writes
 * one titled, bordered block per heat by moving a shared row counter down the sheet. It then
 * autofits the used columns, saves, and in its finally block closes Excel and restores the cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Input;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {

        /// <summary>
        /// selectedRound.Epreuve, its Label, selectedRound.Label, Heats and meeting.Label are used
        /// without null checks, while Category may be null.
        /// </summary>
        public static void GenerateSecretaryBeachSheets(Model.Round selectedRound, Model.Meeting meeting)
        {
            //on affiche le sablier le temps de la realisation de l'action
            Mouse.OverrideCursor = Cursors.Wait;

            //dossier ou sera sauvegardé le fichier
            string adminDirectoryPath = Path.Combine(XMIDataAccessService.Instance.DataFolder, meeting.Label, "Admin");
            //nom du fichier
            string cleEpreuve = selectedRound.Epreuve.Label.Replace("/", "-");
            // For an Epreuve label "100m/Nage", round "Finale" and category "Cadets", the name
            // becomes "Secretariat -100m-Nage-Finale-Cadets". The slash is replaced so it cannot
            // be read as a folder separator.
            string fileNameWithoutExtention = "Secretariat -" + cleEpreuve + "-" + selectedRound.Label;
            // Without a category the name simply ends with the round label.
            if (selectedRound.Category != null)
            {
                fileNameWithoutExtention += "-" + selectedRound.Category.Name;
            }

            // The same name without extension is reused as the printed page header.
            string fileName = fileNameWithoutExtention + ".xlsx";

            //on crée le dossier si il n'existe pas
            DirectoryInfo adminDirectory = new DirectoryInfo(adminDirectoryPath);
            // DirectoryInfo.Create also makes any missing parent folders, so a meeting folder that
            // does not exist yet is created too.
            if (!adminDirectory.Exists)
            {
                adminDirectory.Create();
            }

            //chemin complet du fichier
            FileInfo file = new FileInfo(adminDirectoryPath + @"\" + fileName);

            //definition du programme Excel
            Microsoft.Office.Interop.Excel.Application excelApplication = new Microsoft.Office.Interop.Excel.Application();
            // Turning alerts off keeps Excel from showing prompts, for example when SaveAs finds a
            // file with the same name.
            excelApplication.DisplayAlerts = false;
            // The workbook is created before the try block so that the finally block can always
            // reach it to close it.
            Microsoft.Office.Interop.Excel.Workbook workBook = excelApplication.Workbooks.Add();
            try
            {
                Microsoft.Office.Interop.Excel.Worksheet workSheetAffichage = workBook.Worksheets.get_Item(1);
                Microsoft.Office.Interop.Excel.Sheets worksheets = null;

                //position dans la 2eme feuille
                int off = 1;
                //position en colonne
                int counterColumn = 1;
                // First and last rows of the current heat's bordered block; both are reset for
                // each heat.
                int rangeAffichageFirst = 0;
                int rangeAffichageLast = 0;

                //feuille #2 affichage
                addSuperHeader(workBook);
                // Both helpers get the workbook before any cell is written. The rows below look up
                // the style named HeaderBordure in this workbook.
                addHeaderBordure(workBook);
                // Worksheets.Add takes Before, After, Count, Type in that order, so the new sheet
                // goes after the workbook's first sheet, and workSheetAffichage now points to it.
                worksheets = workBook.Sheets;

                //ajout de la feuille dans le workbook
                workSheetAffichage = (Microsoft.Office.Interop.Excel.Worksheet)workBook.Worksheets.Add(Type.Missing, worksheets[1], Type.Missing, Microsoft.Office.Interop.Excel.XlSheetType.xlWorksheet);


                //modification des propriété de la feuille crée
                workSheetAffichage.Name = "Affichage";
                // In an Excel header, "&18" sets the font size of the text that follows to 18
                // points.
                workSheetAffichage.PageSetup.CenterHeader = "&18" + fileNameWithoutExtention;
                workSheetAffichage.PageSetup.FitToPagesWide = 1;
                workSheetAffichage.PageSetup.FitToPagesTall = false;
                // Zoom must be false for the FitToPages settings to apply. One page wide with no
                // limit in height lets long heat lists run over several A4 pages.
                workSheetAffichage.PageSetup.Zoom = false;
                workSheetAffichage.PageSetup.PaperSize = Microsoft.Office.Interop.Excel.XlPaperSize.xlPaperA4;

                //ligne 1 vide
                off++;

                //classment dans l'ordre
                List<Model.HeatResult> orderedResult = new List<Model.HeatResult>();

                //Range definit un domaine que l'on travaille
                Microsoft.Office.Interop.Excel.Range range = null;
                Microsoft.Office.Interop.Excel.Range rangeHeader = null;
                //genenre classique
                String startRange = "";
                String endRange = "";

                // Ends as the last row index reached and bounds the range that is aligned and
                // autofitted.
                int nbRows = 0;
                //ecriture des lingnes dans les feuilles
                //detail des team dans le raid ou autre
                foreach (Model.Heat heat in selectedRound.Heats)
                {
                    heat.HeatResults.OrderBy(hr => hr.Position).ToList();
                    string[,] arrayAffichage = new string[,] { { "Position", "Numéro", "Nom", "Prénom", "Club" } };

                    counterColumn = 1;
                    //ligne 2vide
                    off++;
                    // Trace for the first heat: off is 2 before the loop, so this makes the title
                    // row 3, the column headings row 4 and the first competitor row 5.
                    rangeHeader = workSheetAffichage.get_Range("A" + off, "E" + off);

                    // The heat title spans columns A to E as one merged cell.
                    rangeHeader.Merge(Type.Missing);

                    rangeHeader.Value2 = heat.Label;
                    rangeHeader.Style = "HeaderBordure";
                    rangeHeader.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);
                    rangeHeader.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);
                    rangeHeader.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);
                    rangeHeader.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);
                    rangeHeader.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);
                    rangeHeader.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);

                    //ligne 3 vide
                    off++;

                    startRange = "A" + off;
                    endRange = "E" + off;


                    range = workSheetAffichage.get_Range(startRange, endRange);
                    range.Style.Font.Bold = true;
                    range.Font.Color = 16711680;
                    range.Interior.Color = 16119260;

                    // A 1×5 string array fills A to E of the heading row in one call.
                    range.Value2 = arrayAffichage;


                    rangeHeader.Style = "HeaderBordure";
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);
                    range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);

                    //bordure
                    rangeAffichageFirst = off;


                    // Competitor rows start on the row just below the headings.
                    off++;
                    orderedResult.Clear();
                    // A fresh list is copied from the heat, so sorting it does not reorder
                    // heat.HeatResults.
                    orderedResult = heat.HeatResults.ToList();
                    // Rows are ordered by this comparer, not by Position, because positions are
                    // left for the secretary to fill in.
                    orderedResult.Sort(GalneRio.Helpers.Comparer.CompareHeatResultByFirstOrderNumber);
                    foreach (Model.HeatResult rh in orderedResult)
                    {

                        counterColumn = 1;

                        // The run of spaces leaves the Position cell visually empty while giving
                        // AutoFit something to size column A by, so there is room to write a
                        // position.
                        workSheetAffichage.Cells[off, counterColumn] = "                                 ";
                        workSheetAffichage.Cells[off, counterColumn].Style.Font.Size = 16;
                        workSheetAffichage.Cells[off, counterColumn].Style.Font.Bold = false;


                        counterColumn++;
                        // CurrentTeam must be non-null for every result; the team's fields fill
                        // columns B to E in order.
                        workSheetAffichage.Cells[off, counterColumn] = rh.CurrentTeam.OrderNumber;
                        counterColumn++;
                        workSheetAffichage.Cells[off, counterColumn] = rh.CurrentTeam.LastName;
                        counterColumn++;
                        workSheetAffichage.Cells[off, counterColumn] = rh.CurrentTeam.FirstName;
                        counterColumn++;
                        workSheetAffichage.Cells[off, counterColumn] = rh.CurrentTeam.ClubName;
                        counterColumn++;

                        off++;
                    }

                    // After the loop, off points one row past the last competitor. With two
                    // competitors on rows 5 and 6, the block spans A4:E7 and its border takes in
                    // one empty row.
                    rangeAffichageLast = off;
                    Microsoft.Office.Interop.Excel.Range rangeAffichage = workSheetAffichage.get_Range("A" + rangeAffichageFirst, "E" + rangeAffichageLast);

                    rangeAffichage.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);
                    rangeAffichage.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);
                    rangeAffichage.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);
                    rangeAffichage.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);
                    rangeAffichage.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);
                    rangeAffichage.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(Color.Black);

                    // Together with the off++ at the start of the next pass, this leaves an empty
                    // row between one heat's block and the next heat's title.
                    off++;
                }

                //derniere ligne
                nbRows = off;

                // Runs from A1 down to the row after the last block, so every title, heading and
                // competitor row is centred.
                Microsoft.Office.Interop.Excel.Range fullRange = workSheetAffichage.get_Range("A1", "E" + nbRows);

                //taille adaptée au contenu
                fullRange.Cells.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                fullRange.Cells.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter;
                // AutoFit runs only after all rows are written, so widths fit the longest name,
                // club or heat title across every heat.
                fullRange.Cells.Columns.AutoFit();

                //gestio nde la sauvegarde
                // Any error, in the save or while filling the sheet, is thrown on once the finally
                // block has closed Excel; the cursor is restored either way.
                workBook.SaveAs(file.FullName, System.Type.Missing, System.Type.Missing, System.Type.Missing,
                    System.Type.Missing, System.Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange,
                    System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            finally
            {
                // Close and Quit run in finally, so the Excel instance started here is asked to
                // quit even when filling or saving failed.
                workBook.Close(Type.Missing, Type.Missing, Type.Missing);
                excelApplication.Quit();

                // The workbook handle is released before the application that owns it.
                ReleaseComObject(workBook);
                ReleaseComObject(excelApplication);

                //on enleve l'affichage du sablier
                Mouse.OverrideCursor = null;
            }
        }
    }
}
