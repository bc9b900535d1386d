/*
 * Builds an Excel workbook for one round and saves it as an .xlsx file in the meeting's Admin
 * folder, with a sheet named Affichage that lists each heat's teams in lane order. The file name,
 * which also serves as the printed page header, is made from the round's category, event label and
 * round type. Each heat gets a merged title row, a fixed column header row, then one row per team
 * member, with lane, result space and club merged down the team's rows. A page break follows each
 * heat, so every heat prints on its own A4 page. The finally block closes the workbook, quits
 * Excel, releases both COM objects and restores the cursor, whether or not the save succeeded.
 */
using System;
using System.IO;
using Microsoft.Office.Interop.Excel;
using System.Windows;
using System.Windows.Media;
using GalneRio.Model;
using System.Windows.Input;

using System.Collections.Generic;
using System.Linq;
using GalneRio.Helpers;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        public static void GenerateDisplayBeachSheets(Round selectedRound, Meeting meeting)
        {
            // Shows the wait cursor while Excel works; the finally block resets it even when an
            // error is thrown.
            Mouse.OverrideCursor = Cursors.Wait;

            // The file goes to the data folder, then a subfolder named after the meeting label,
            // then Admin.
            string folder = System.IO.Path.Combine(XMIDataAccessService.Instance.DataFolder, meeting.Label, "Admin");
            
            // Slashes and colons become dashes because they are not allowed in Windows file names,
            // so an event label such as A/B:C gives A-B-C.
            string epreuveName = selectedRound.Epreuve.Label.Replace("/", "-").Replace(":", "-");
            string categoryName = "";
            if (selectedRound.Category != null)
                categoryName = selectedRound.Category.Name + "-";

            // For category Cadets, event X and a Series round, this yields Cadets-X-Séries; a
            // round of any other type keeps a trailing dash, and a null category drops the prefix.
            string fileName = categoryName + epreuveName + "-";
            if (selectedRound.RoundType == RoundType.Series)
                fileName += "Séries";
            else if (selectedRound.RoundType == RoundType.Finales)
                fileName += "Finales";

            string xlsxFileName = fileName + ".xlsx";
            // Creating the folder first lets SaveAs write the file into a path that did not exist
            // yet.
            DirectoryInfo dir = new DirectoryInfo(folder);
            if (!dir.Exists)
                dir.Create();
            // An existing file of the same name is passed to SaveAs with xlNoChange and, with
            // Excel's alerts off, replaced; any error reaches the caller.
            FileInfo file = new FileInfo(folder + "\\" + xlsxFileName);

            Microsoft.Office.Interop.Excel.Application app = new Microsoft.Office.Interop.Excel.Application();
            // With alerts off, Excel saves without asking the user and without blocking this call
            // on a dialog.
            app.DisplayAlerts = false;

            // The workbook exists before the try, so the finally block can always close it.
            Workbook wb = app.Workbooks.Add(Type.Missing);
            try
            {
            
                Worksheet wsBeachAffiche = wb.Worksheets[1];
                Sheets sheets = null;

                int rowIndex = 1;
                int colIndex = 1;
                int tableDebut = 0;
                int tableFin = 0;
                // These run before any heat is drawn, because the loop applies the workbook style
                // named HeaderBordure by name.
                addSuperHeader(wb);
                addHeaderBordure(wb);
                sheets = wb.Sheets;
                // The display sheet is inserted after the first sheet, and all later writes go to
                // it.
                wsBeachAffiche = wb.Worksheets.Add(Type.Missing, sheets[1], Type.Missing, XlSheetType.xlWorksheet);
                wsBeachAffiche.Name = "Affichage";
                // The &18 code sets the header font to 18 points, and the header text is the file
                // name without its extension.
                wsBeachAffiche.PageSetup.CenterHeader = "&18" + fileName;
                wsBeachAffiche.PageSetup.BottomMargin = 60;
                wsBeachAffiche.PageSetup.TopMargin = 29.16;
                wsBeachAffiche.PageSetup.LeftMargin = 0.64;
                wsBeachAffiche.PageSetup.RightMargin = 0.64;
                wsBeachAffiche.PageSetup.FooterMargin = 0.76;
                wsBeachAffiche.PageSetup.HeaderMargin = 0.76;
                // Zoom must be false for the FitToPages settings to apply: the sheet is scaled to
                // one page wide, and FitToPagesTall false leaves the page count in height free.
                wsBeachAffiche.PageSetup.FitToPagesWide = 1;
                wsBeachAffiche.PageSetup.FitToPagesTall = false;
                wsBeachAffiche.PageSetup.Zoom = false;
                wsBeachAffiche.PageSetup.PaperSize = XlPaperSize.xlPaperA4;


                // Together with the increment at the start of each heat, this leaves rows 1 and 2
                // empty, so the first heat title lands on row 3.
                rowIndex++;
                List<HeatResult> heatResults = new List<HeatResult>();

                Range oRange, labelRange = null;
                string oRangeMin = "";
                string oRangeMax = "";
                foreach (Heat heat in selectedRound.Heats)
                {
                    // One row of seven labels, matching columns A to G, written in one assignment
                    // to the header range.
                    string[,] headerCells = new string[,] {{"Couloir", "Résultat", "Numéro", "Nom", "Prénom", "Cat", "Club"}}; 

                    colIndex = 1;
                    rowIndex++;

               
                    // The heat title is merged across all seven columns.
                    labelRange = wsBeachAffiche.get_Range("A" + rowIndex, "G" + rowIndex);
                    labelRange.Merge(Type.Missing);
                    labelRange.Value2 = heat.Label;
                    labelRange.Style = "HeaderBordure";
                    labelRange.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    labelRange.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    labelRange.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    labelRange.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    labelRange.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    labelRange.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

                    rowIndex++;

                    oRangeMin = "A" + rowIndex;
                    oRangeMax = "G" + rowIndex;
                    oRange = wsBeachAffiche.get_Range(oRangeMin, oRangeMax);
                    oRange.Style.Font.Bold = true;
                    oRange.Font.Color = 0xFF0000;
                    oRange.Interior.Color = 0xF5F5DC;
                    oRange.Value2 = headerCells;
                    labelRange.Style = "HeaderBordure";
                    oRange.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oRange.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oRange.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oRange.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oRange.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oRange.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

                    rowIndex++;
                    // The first team row is kept so the whole team block can be bordered once all
                    // its rows are written.
                    tableDebut = rowIndex;
                    heatResults.Clear();
                    // A fresh list of this heat's results, sorted by lane through the shared
                    // comparer.
                    heatResults = heat.HeatResults.ToList();
                    heatResults.Sort(Comparer.CompareHeatResultByLane);

                    Licensed lic = null;
                    bool affTeam;
                    int endMerge = 1;
                    foreach(HeatResult result in heatResults)
                    {
                        // Reset for each team, so the lane, result and club cells are written only
                        // once, at the team's first non-forfeit member.
                        affTeam = true;
                        foreach(Engagement eng in result.CurrentTeam.Engagements)
                        {
                            // Member details start in column C because columns A, B and G hold the
                            // merged team cells.
                            colIndex = 3;
                            lic = eng.Licensed;
                            // A forfeited member's cells stay blank, but the row still advances
                            // below, which keeps the team block its full height.
                            if (!lic.IsForfeit)
                            {
                                wsBeachAffiche.Cells[rowIndex, colIndex] = lic.OrderNumber;
                                colIndex++;
                                wsBeachAffiche.Cells[rowIndex, colIndex] = lic.LastName;
                                colIndex++;
                                wsBeachAffiche.Cells[rowIndex, colIndex] = lic.FirstName;
                                colIndex++;
                                if (lic.Category == null)
                                    wsBeachAffiche.Cells[rowIndex, colIndex] = "";
                                else
                                    wsBeachAffiche.Cells[rowIndex, colIndex] = lic.Category.Name;
                                colIndex++;
                                if (affTeam)
                                {
                                    // The merge runs down to the team's last row, because rowIndex
                                    // advances for each engagement, forfeits included. For example, a
                                    // team starting at row 5 with 3 engagements merges rows 5 to 7, or
                                    // rows 6 to 7 when its first member is forfeit.
                                    endMerge = rowIndex + result.CurrentTeam.Engagements.Count - result.CurrentTeam.Engagements.IndexOf(eng) - 1;
                                    Range firstCol = wsBeachAffiche.get_Range("A" + rowIndex, "A" + endMerge);
                                    firstCol.Merge(Type.Missing);
                                    firstCol.Value2 = result.Lane;

                                    Range result_col = wsBeachAffiche.get_Range("B" + rowIndex, "B" + endMerge);
                                    result_col.Merge(Type.Missing);
                                    // Column B is widened and each merged row made taller, leaving
                                    // room for a result to be written by hand.
                                    result_col.ColumnWidth = 100;
                                    result_col.RowHeight = 41;
                                    result_col.Value2 = " \n";
                                    Range lastCol = wsBeachAffiche.get_Range("G" + rowIndex, "G" + endMerge);
                                    lastCol.Merge(Type.Missing);
                                    // The club shown for the team is the club of the member that
                                    // opened the merge.
                                    lastCol.Value2 = lic.Club.Name;

                                    affTeam = false;
                                }
                            }

                            // Advances once per engagement, so a team always takes as many rows as
                            // it has engagements.
                            rowIndex++;
                        }
                    
                    }
                    // For example, a heat titled on row 3 with its headers on row 4 and one team
                    // of 3 members fills rows 5 to 7, so rowIndex is 8 here and the border block
                    // ends at row 7.
                    tableFin = rowIndex - 1;

                    oRangeMin = "A" + tableDebut;
                    oRangeMax = "G" + tableFin;
                    oRange = wsBeachAffiche.get_Range(oRangeMin, oRangeMax);
                    oRange.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oRange.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oRange.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oRange.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oRange.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    oRange.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    // Continuing that example, row 8 stays blank and the break is placed above row
                    // 9, so the next heat's title lands on row 10 of a new page.
                    rowIndex++;

                    wsBeachAffiche.HPageBreaks.Add(wsBeachAffiche.get_Range("A" + rowIndex, Type.Missing));
                }

                // The range runs from row 1 to the last row reached, so the alignment covers every
                // heat.
                oRange = wsBeachAffiche.get_Range("A1", "G" + rowIndex);
                oRange.Cells.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                oRange.Cells.VerticalAlignment = XlVAlign.xlVAlignCenter;
                oRange.Cells.Columns.AutoFit();

                // A save error reaches the caller once the finally block has cleaned up.
                wb.SaveAs(file.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception) { throw; }
            finally
            {
                // The workbook is closed before Excel quits, and both COM objects are released
                // only after that, the workbook first and then the application.
                wb.Close(Type.Missing, Type.Missing, Type.Missing);

                app.Quit();

                ReleaseComObject(wb);

                ReleaseComObject(app);

                // Restores the default cursor set aside at the start of the method.
                Mouse.OverrideCursor = null;
            }
        }
    }
}
