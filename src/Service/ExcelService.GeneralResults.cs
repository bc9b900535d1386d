/*
 * Builds an Excel workbook with the results of every EauPlate event in the current competition and
 * saves it as "Resultat Competition Complete.xlsx" in the data folder. GenerateGeneralResults
 * starts Excel through COM and lets addSuperHeader and addHeaderBordure work on the new workbook.
 * It then adds a "Resultat" sheet set up for A4 printing. For each event it walks series rounds,
 * then finals, then heats by number, then heat results, then each team's engagements. The single
 * counter numRow is the row cursor that every loop writes at and advances, so blocks never
 * overlap. A finally block always closes Excel and restores the cursor.
 */
using Microsoft.Office.Interop.Excel;
using GalneRio.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;
using System.Reflection;
using GalneRio.Helpers;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {

        public static void GenerateGeneralResults()
        {
            // The wait cursor is set before any slow COM work and is cleared only in the finally
            // block, so it is reset even when an exception escapes.
            Mouse.OverrideCursor = Cursors.Wait;

            // The data folder is created if missing, so that SaveAs at the end has a directory to
            // write into.
            DirectoryInfo infoDir = new DirectoryInfo(XMIDataAccessService.Instance.DataFolder);
            if (!infoDir.Exists) infoDir.Create();
            // The file name is fixed, so each run targets the same path and replaces the previous
            // workbook.
            FileInfo fileResult = new FileInfo(XMIDataAccessService.Instance.DataFolder + @"\" + "Resultat Competition Complete.xlsx");

            //Lancer Excel et créer le doc
            var excelApp = new Microsoft.Office.Interop.Excel.Application();
            // With alerts off, Excel shows no dialogs during the run, including the overwrite
            // confirmation when SaveAs hits an existing file.
            excelApp.DisplayAlerts = false;
            var excelBook = excelApp.Workbooks.Add();
            try
            {
                // This first reference is replaced at the Add call below; all later writes go to
                // the added sheet.
                Worksheet sheetProgramme = excelBook.Worksheets[1];
                Sheets sheets = null;
                int numRow = 1;

                // Both helpers run on the workbook before the result sheet is added and before any
                // cell is given the HeaderBordure style.
                addSuperHeader(excelBook);
                addHeaderBordure(excelBook);

                sheets = excelBook.Sheets;
                // The Before argument is missing and After is the first sheet, so the new sheet is
                // placed right after it.
                sheetProgramme = excelBook.Worksheets.Add(Type.Missing, sheets[1], Type.Missing, XlSheetType.xlWorksheet);
                sheetProgramme.Name = "Resultat";



                //Entete page
                sheetProgramme.PageSetup.CenterHeader = "&18Detail Résultat Piscine " + DataAccessService.Instance.CurrentEvent.Name;
                // In Excel header and footer codes, &P is the current page and &N the page count,
                // giving a footer such as "2 / 5".
                sheetProgramme.PageSetup.RightFooter = @"&P / &N";
                sheetProgramme.PageSetup.BottomMargin = 60;
                sheetProgramme.PageSetup.TopMargin = 35;
                sheetProgramme.PageSetup.LeftMargin = 0.64;
                sheetProgramme.PageSetup.RightMargin = 0.64;
                sheetProgramme.PageSetup.FooterMargin = 0.76;
                sheetProgramme.PageSetup.HeaderMargin = 0.76;
                // Zoom must be false for the FitToPages settings to apply; with Tall set to false,
                // the sheet is scaled to one page wide and takes as many pages in height as it
                // needs.
                sheetProgramme.PageSetup.FitToPagesWide = 1;
                sheetProgramme.PageSetup.FitToPagesTall = false;
                sheetProgramme.PageSetup.Zoom = false;
                sheetProgramme.PageSetup.PaperSize = XlPaperSize.xlPaperA4;

                // Nothing is added to this list in this method, so the spacing terms that multiply
                // by its count are zero.
                List<Result> resultsForCategory = new List<Result>();

                List<Epreuve> epreuveAffs = DataAccessService.Instance.Epreuves.ToList();

                string[,] excelHeader = new string[,] { { "Position", "Numéro", "Nom", "Prénom", "Année", "Categ", "Club", "Resultat", "Commentaire" } };

                // Declared outside the loop and reused for each event's title row.
                Range cell = null;
                //Copier les Epreuves...
                foreach ( Epreuve ep in epreuveAffs )
                {
                    // Events of any other SpecialityType are skipped and get no rows.
                    if (ep.Type == SpecialityType.EauPlate){

                        // Rounds are split by type so that all series of an event are written
                        // before its finals; rounds of any other type are not written.
                        List<Round> series = new List<Round>(ep.Rounds).FindAll(r => r.RoundType == RoundType.Series);
                        List<Round> finales = new List<Round>(ep.Rounds).FindAll(r => r.RoundType == RoundType.Finales);

                        //ajout titre
                        if (ep.Type == SpecialityType.EauPlate)
                        {
                            cell = sheetProgramme.Range[string.Format("A{0}", numRow), string.Format("I{0}", numRow)];
                        }
                        cell.Merge();
                        cell.Value2 = ep.Label;
                        cell.Style = "HeaderBordure";
                        cell.Borders[XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(Color.Black);
                        cell.Borders[XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(Color.Black);
                        cell.Borders[XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(Color.Black);
                        cell.Borders[XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(Color.Black);
                        cell.Borders[XlBordersIndex.xlInsideHorizontal].Color = ColorTranslator.ToOle(Color.Black);
                        cell.Borders[XlBordersIndex.xlInsideVertical].Color = ColorTranslator.ToOle(Color.Black);
                        numRow++;
                        foreach (Round round in series)
                        {
                            // Heats are written in ascending Number order, whatever order the
                            // round stores them in.
                            foreach(Heat heat in round.Heats.OrderBy(h=>h.Number))
                            {
                                // Each heat starts with two full-width rows: its label, then the
                                // column header.
                                Range mergedCell = sheetProgramme.Range[string.Format("A{0}", numRow), string.Format("I{0}", numRow)];
                                mergedCell.Merge();
                                mergedCell.Value2 = heat.Label;
                                mergedCell.Style = "HeaderBordure";
                                numRow++;
                                Range mergedCellHeader = sheetProgramme.Range[string.Format("A{0}", numRow), string.Format("I{0}", numRow)];
                                mergedCellHeader.Style = "HeaderBordure";
                                mergedCellHeader.Value2 = excelHeader;
                                numRow++;
                                // Heat results are written in the order the heat holds them; no
                                // sorting by lane or position happens here.
                                foreach (HeatResult hr in heat.HeatResults)
                                {
                                    // Column 1 (A) is kept for the merged lane cell, so each
                                    // swimmer's own values start at column 2: B order number, C
                                    // last name, D first name, E birth year, F category.
                                    int j = 1;
                                    // Reset for each team. If every engagement is a forfeit, the
                                    // flag stays true, so the team's rows are left blank with no
                                    // lane, club or result.
                                    bool isAtFirstLine = true;
                                    foreach (Engagement egt in hr.CurrentTeam.Engagements)
                                    {
                                        j = 2;
                                        Licensed lic = egt.Licensed;

                                        // A forfeit swimmer gets no cells, but numRow still moves on
                                        // below. This keeps the team block exactly Engagements.Count
                                        // rows tall, and the merged span ends on its last row.
                                        if (!lic.IsForfeit)
                                        {
                                            sheetProgramme.Cells[numRow, j] = lic.OrderNumber;
                                            j++;
                                            sheetProgramme.Cells[numRow, j] = lic.LastName;
                                            j++;
                                            sheetProgramme.Cells[numRow, j] = lic.FirstName;
                                            j++;
                                            sheetProgramme.Cells[numRow, j] = lic.BirthDate.Year;
                                            j++;
                                            // A swimmer with no category gets an empty F cell
                                            // rather than a failure on Category.Name.
                                            if (lic.Category == null)
                                            {
                                                sheetProgramme.Cells[numRow, j] = "";
                                            }
                                            else
                                            {
                                                sheetProgramme.Cells[numRow, j] = lic.Category.Name;
                                            }

                                            j++;
                                            // Lane, club, result and remarks are written once per
                                            // team, on the first swimmer who is not a forfeit. They
                                            // are merged down to the last row of the team block.
                                            if (isAtFirstLine)
                                            {
                                                // The span covers this engagement and the ones after
                                                // it, forfeits included. Example: a team of 3 starting
                                                // at row 10 gives lastRow 12 and merges A10:A12, or
                                                // A11:A12 if its first swimmer is a forfeit. A single
                                                // swimmer gives lastRow equal to numRow, so the merge
                                                // is one cell.
                                                int lastRow = numRow + hr.CurrentTeam.Engagements.Count - hr.CurrentTeam.Engagements.IndexOf(egt) - 1;

                                                Range mergedCellCol1 = sheetProgramme.Range[string.Format("A{0}", numRow), string.Format("A{0}", lastRow)];
                                                mergedCellCol1.Merge();
                                                mergedCellCol1.Value2 = hr.Lane;

                                                Range mergedCellCol7 = sheetProgramme.Range[string.Format("G{0}", numRow), string.Format("G{0}", lastRow)];
                                                mergedCellCol7.Merge();
                                                // The club comes from the first swimmer who is not a
                                                // forfeit, and the team's other members are not
                                                // consulted.
                                                mergedCellCol7.Value2 = lic.Club.Name;

                                                Range mergedCellCol8 = sheetProgramme.Range[string.Format("H{0}", numRow), string.Format("H{0}", lastRow)];
                                                mergedCellCol8.Merge();
                                                // Column H holds the formatted time by default.
                                                string resultText = DateUtil.FormatTimeForExcel(hr.Perf);
                                                // Events whose Name contains "SERC" show the
                                                // result's Position in H instead of the time. The
                                                // match is case-sensitive.
                                                if (ep.Name.Contains("SERC"))
                                                {
                                                    resultText = hr.Position.ToString();
                                                }
                                                mergedCellCol8.Value2 = resultText;

                                                Range mergedCellCol9 = sheetProgramme.Range[string.Format("I{0}", numRow), string.Format("I{0}", lastRow)];
                                                mergedCellCol9.Merge();
                                                mergedCellCol9.Value2 = hr.DisqDescription;

                                                isAtFirstLine = false;
                                            }

                                        }
                                        numRow++;
                                    }

                                }
                            }
                            // With resultsForCategory empty, this product is 0, so only the next
                            // line changes numRow.
                            numRow += resultsForCategory.Count() * ep.Number.Value;
                            // Two blank rows separate one round's block from the next.
                            numRow += 2;
                        }
                        // Finals use the same layout as series and are placed after all of the
                        // event's series rounds.
                        foreach (Round round in finales)
                        {
                            foreach (Heat heat in round.Heats.OrderBy(h => h.Number))
                            {
                                Range mergedCell = sheetProgramme.Range[string.Format("A{0}", numRow), string.Format("I{0}", numRow)];
                                mergedCell.Merge();
                                mergedCell.Value2 = heat.Label;
                                mergedCell.Style = "HeaderBordure";
                                numRow++;
                                Range mergedCellHeader = sheetProgramme.Range[string.Format("A{0}", numRow), string.Format("I{0}", numRow)];
                                mergedCellHeader.Style = "HeaderBordure";
                                // Column headers are written again under each final heat's label.
                                mergedCellHeader.Value2 = excelHeader;
                                numRow++;
                                foreach (HeatResult hr in heat.HeatResults)
                                {
                                    int j = 1;
                                    bool isAtFirstLine = true;
                                    foreach (Engagement egt in hr.CurrentTeam.Engagements)
                                    {
                                        // As in the series loop, column A is kept for the merged
                                        // lane, so personal fields start at column B.
                                        j = 2;
                                        Licensed lic = egt.Licensed;

                                        // A forfeit swimmer again writes nothing but still takes a
                                        // row, so the block height stays Engagements.Count.
                                        if (!lic.IsForfeit)
                                        {
                                            sheetProgramme.Cells[numRow, j] = lic.OrderNumber;
                                            j++;
                                            sheetProgramme.Cells[numRow, j] = lic.LastName;
                                            j++;
                                            sheetProgramme.Cells[numRow, j] = lic.FirstName;
                                            j++;
                                            sheetProgramme.Cells[numRow, j] = lic.BirthDate.Year;
                                            j++;
                                            if (lic.Category == null)
                                            {
                                                sheetProgramme.Cells[numRow, j] = "";
                                            }
                                            else
                                            {
                                                sheetProgramme.Cells[numRow, j] = lic.Category.Name;
                                            }
                                            j++;
                                            // As in the series loop, a team's lane, club, result
                                            // and remarks go on its first swimmer who is not a
                                            // forfeit.
                                            if (isAtFirstLine)
                                            {
                                                // The same span formula as the series loop: the
                                                // merge runs from this row to the team's last row.
                                                int lastRow = numRow + hr.CurrentTeam.Engagements.Count - hr.CurrentTeam.Engagements.IndexOf(egt) - 1;

                                                Range mergedCellCol1 = sheetProgramme.Range[string.Format("A{0}", numRow), string.Format("A{0}", lastRow)];
                                                mergedCellCol1.Merge();
                                                mergedCellCol1.Value2 = hr.Lane;

                                                Range mergedCellCol7 = sheetProgramme.Range[string.Format("G{0}", numRow), string.Format("G{0}", lastRow)];
                                                mergedCellCol7.Merge();
                                                mergedCellCol7.Value2 = lic.Club.Name;

                                                Range mergedCellCol8 = sheetProgramme.Range[string.Format("H{0}", numRow), string.Format("H{0}", lastRow)];
                                                mergedCellCol8.Merge();
                                                string resultText = DateUtil.FormatTimeForExcel(hr.Perf);
                                                // The SERC rule applies to finals too: position
                                                // instead of time.
                                                if (ep.Name.Contains("SERC"))
                                                {
                                                    resultText = hr.Position.ToString();
                                                }
                                                mergedCellCol8.Value2 = resultText;

                                                Range mergedCellCol9 = sheetProgramme.Range[string.Format("I{0}", numRow), string.Format("I{0}", lastRow)];
                                                mergedCellCol9.Merge();
                                                mergedCellCol9.Value2 = hr.DisqDescription;

                                                isAtFirstLine = false;
                                            }

                                        }
                                        numRow++;
                                    }

                                }
                            }
                            numRow += resultsForCategory.Count() * ep.Number.Value;
                            // Finals are also followed by a two-row gap, so the next event's title
                            // starts after blank space.
                            numRow += 2;
                        }
                    }


                }


                //Mise en page
                Range cellR = sheetProgramme.Range[string.Format("A{0}", "1"), string.Format("J{0}", numRow)];
                // Formatting covers A1 through column J down to the last row reached, so every
                // written row is left- and center-aligned before the columns are auto-fitted to
                // their contents.
                cellR.Cells.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                cellR.Cells.VerticalAlignment = XlVAlign.xlVAlignCenter;
                cellR.Cells.Columns.AutoFit();
                numRow++;


                //ENREGISTRER LE FICHIER
                excelBook.SaveAs(
                                fileResult.FullName,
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
                // The exception is rethrown unchanged to the caller; the finally block below still
                // runs before it leaves the method.
                throw;
            }
            finally
            {
                // Close, Quit and ReleaseComObject run on every path, success or failure, so Excel
                // is shut down and the COM references are handed off even when building or saving
                // fails.
                excelBook.Close(Missing.Value, Missing.Value, Missing.Value);
                excelApp.Quit();
                ReleaseComObject(excelBook);
                ReleaseComObject(excelApp);
                Mouse.OverrideCursor = null;
            }

        }

    }
}
