/*
 * Writes the heats of one round to an .xlsx file through Excel interop, with each heat's entrants
 * listed in the order given by Comparer.CompareHeatResultByPosition. GenerateHeatBeachResult saves
 * the file under the meeting's "Resultat" folder, and GenerateHeatBeachResultVideo saves a wider
 * seven-column layout under the event's video path. Both follow the same steps: start a hidden
 * Excel instance, call addSuperHeader and addHeaderBordure on the new workbook, add a "Resultat"
 * sheet and write one block per heat, then set alignment and autofit and call SaveAs. In both, a
 * finally block closes the workbook, quits Excel, releases both COM objects and clears the wait
 * cursor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Runtime.InteropServices;

using Excel = Microsoft.Office.Interop.Excel;

using GalneRio.Model;

using GalneRio.Helpers;
using GalneRio.Service;
using System.Windows.Input;
using System.Drawing;
using Microsoft.Office.Interop.Excel;


namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        public static void GenerateBeachSheets(Round selectedRound)
        {
            
        }

        /// <summary>
        /// Builds the file name from the round's category, epreuve and round type, then writes each
        /// heat as a block: a merged title row, a header row, and one row per entrant. For example,
        /// category "U18", label "Sprint 1/2" and RoundType.Series give "U18-Sprint
        /// 1-2-Séries.xlsx".
        /// </summary>
        public static void GenerateHeatBeachResult(Round selectedRound, Meeting meeting)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            string path = Path.Combine(XMIDataAccessService.Instance.DataFolder, meeting.Label, "Resultat");

            // "/" and ":" cannot appear in Windows file names, so both are replaced with "-"
            // before the label goes into the file name.
            string epreuveLabel = selectedRound.Epreuve.Label.Replace("/", "-").Replace(":", "-");
            string categoryOnly = "";
            if (selectedRound.Category != null)
                categoryOnly = selectedRound.Category.Name + "-";


            string excelFileName = categoryOnly + epreuveLabel + "-";

            // Any round type other than Series or Finales adds no suffix, so the name ends with a
            // bare "-".
            if (selectedRound.RoundType == RoundType.Series)
                excelFileName += "Séries";
            else if (selectedRound.RoundType == RoundType.Finales)
                excelFileName += "Finales";

            string fullFileName = excelFileName + ".xlsx";

            DirectoryInfo dir = new DirectoryInfo(path);

            if (!dir.Exists)
                dir.Create();

            // An existing file of the same name is overwritten by SaveAs, or the save fails
            // below and the error goes to the caller.
            FileInfo fileInfo = new FileInfo(path + "\\" + fullFileName);

            // Start Excel and get Application object.
            Excel.Application oXL = new Excel.Application();
            // Turning alerts off lets SaveAs replace an existing file without a prompt, which
            // nobody could answer in an Excel instance that is not shown.
            oXL.DisplayAlerts = false;

            // Get a new workbook.
            Excel.Workbook oWB = oXL.Workbooks.Add();

            try
            {
                // Get the active sheet
                Excel.Worksheet oSheet = (Excel.Worksheet)oWB.Worksheets[1];

                Excel.Sheets oSheets = null;

                int line = 1;
                int col = 1;

                int beginLine = 0;
                int endLine = 0;

                addSuperHeader(oWB);
                addHeaderBordure(oWB);

                oSheets = oWB.Sheets;

                // Worksheets.Add takes (Before, After, Count, Type), so the new sheet goes after
                // the current first sheet.
                oSheet = oWB.Worksheets.Add(Type.Missing, oSheets[1], Type.Missing, XlSheetType.xlWorksheet);
                oSheet.Name = "Resultat";
                // In Excel page headers, "&18" sets the font size to 18 for the text that follows.
                oSheet.PageSetup.CenterHeader = "&18Result " + excelFileName;
                oSheet.PageSetup.FitToPagesWide = 1;
                // With Zoom set to false, Excel applies the FitToPages settings. Here the sheet
                // prints one page wide with no limit on the number of pages down.
                oSheet.PageSetup.FitToPagesTall = false;
                oSheet.PageSetup.Zoom = false;
                oSheet.PageSetup.PaperSize = XlPaperSize.xlPaperA4;

                // Row 1 stays empty. Each heat then takes a title row, a header row, one row per
                // entrant and a blank gap. With three entrants, the title goes on row 3, the
                // header on row 4 and the entrants on rows 5 to 7, and the next heat's title goes
                // on row 10.
                line++;

                List<HeatResult> hrs = new List<HeatResult>();

                Excel.Range range1 = null;
                Excel.Range range2 = null;

                string range1Name = "";
                string range2Name = "";

                foreach (Heat h in selectedRound.Heats)
                {

                    h.HeatResults.ToList().Sort(Comparer.CompareHeatResultByPosition);

                    string[,] headers = new string[,]
                {
                    {
                        "Position",
                        "Numéro",
                        "Nom",
                        "Prénom",
                        "Club"
                    }
                };

                    col = 1;

                    line++;

                    // The heat's title is merged across the five table columns A to E.
                    range2 = oSheet.Range["A" + line, "E" + line];

                    range2.Merge(Type.Missing);

                    range2.Value2 = h.Label;
                    range2.Style = "HeaderBordure";

                    line++;

                    range1Name = "A" + line;
                    range2Name = "E" + line;

                    range1 = oSheet.Range[range1Name, range2Name];
                    range1.Style.Font.Bold = true;
                    range1.Font.Color = 0xFF0000;
                    range1.Interior.Color = 0xF5F5DC;
                    // Assigning the 1×5 array fills A to E of the header row in a single COM call.
                    range1.Value2 = headers;
                    range2.Style = "HeaderBordure";
                    range1.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range1.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range1.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range1.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range1.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                    range1.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);

                    line++;

                    beginLine = line;

                    // The list is cleared and then replaced by a new sorted copy of this heat's
                    // results, so entries from the previous heat never carry over.
                    hrs.Clear();

                    hrs = h.HeatResults.ToList();
                    hrs.Sort(Comparer.CompareHeatResultByPosition);

                    foreach (HeatResult hr in hrs)
                    {
                        col = 1;

                        // Disqualified entries show "DQ" and forfeits show "Forfeit" instead of a
                        // position, with DisqDescription appended directly and no separator.
                        // Disqualification is checked first.
                        if (hr.IsDisqualified)
                            oSheet.Cells[line, col] = "DQ" + hr.DisqDescription;
                        else if (hr.IsForfeit)
                            oSheet.Cells[line, col] = "Forfeit" + hr.DisqDescription;
                        else
                            oSheet.Cells[line, col] = hr.Position;

                        col += 1;
                        oSheet.Cells[line, col] = hr.CurrentTeam.OrderNumber;
                        col += 1;
                        oSheet.Cells[line, col] = hr.CurrentTeam.LastName;
                        col += 1;
                        oSheet.Cells[line, col] = hr.CurrentTeam.FirstName;
                        col += 1;
                        oSheet.Cells[line, col] = hr.CurrentTeam.ClubName;

                        col += 1;
                        line += 1;
                    }

                    // If a heat has no results, endLine is the header row. Excel then orders the
                    // two corners itself, so the black borders cover the header row and the empty
                    // row below it.
                    endLine = line - 1;

                    range1 = oSheet.Range["A" + beginLine, "E" + endLine];
                    range1.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    range1.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    range1.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    range1.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    range1.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    range1.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

                    // This skips one blank row between heat blocks.
                    line += 1;
                }

                // The range runs from A1 to the trailing blank row, so it covers every block
                // written. Autofit then sizes columns A to E to their widest content.
                Excel.Range finalRange = oSheet.Range["A1", "E" + line];
                finalRange.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                finalRange.VerticalAlignment = XlVAlign.xlVAlignCenter;
                finalRange.Cells.Columns.AutoFit();

                // Save the sheet and close
                // A failed save goes to the caller once the finally block has closed the workbook
                // and quit Excel, which keeps the Excel process from lingering and restores the
                // cursor.
                oWB.SaveAs(fileInfo.FullName,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, XlSaveAsAccessMode.xlNoChange,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, so the caller still sees the original error
                // after the finally block has cleaned up.
                throw;
            }
            finally
            {
                // The workbook is closed before Excel quits, and both COM references are then
                // released through ReleaseComObject.
                oWB.Close(Type.Missing, Type.Missing, Type.Missing);
                oXL.Quit();
                ReleaseComObject(oWB);
                ReleaseComObject(oXL);

                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Same per-heat layout as the results export, but in columns A to G with country and CIO
        /// columns and two label rows above each table. The file goes to the current event's
        /// VideoPath.
        /// </summary>
        public static void GenerateHeatBeachResultVideo(Round selectedRound)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            // Formation du chemin d'accès
            string path = DataAccessService.Instance.CurrentEvent.VideoPath;

            // If no video path is set, nothing is written, and the method only resets the cursor
            // at the end.
            if (!string.IsNullOrEmpty(path))
            {
                // Unlike the results export, colons are not replaced here, so a label containing
                // ":" yields an invalid file name and the save fails.
                string epreuveLabel = selectedRound.Epreuve.Label.Replace("/", "-");
                // RoundType.ToString() gives the enum member's name. For example, "Sprint 1/2", a
                // Series round and category "U18" give "Result-Sprint 1-2-Series-U18.xlsx".
                string roundLabel = "Result-" + epreuveLabel + "-" + selectedRound.RoundType.ToString();

                if (selectedRound.Category != null)
                    roundLabel += "-" + selectedRound.Category.Name;


                // The replace runs again on the full label, so a "/" in the category name is
                // replaced too.
                roundLabel = roundLabel.Replace("/", "-");


                string excelFileName = roundLabel;

                excelFileName += ".xlsx";

                DirectoryInfo dir = new DirectoryInfo(path);

                if (!dir.Exists)
                    dir.Create();

                FileInfo fileInfo = new FileInfo(path + "\\" + excelFileName);

                // Start Excel and get Application object.
                Excel.Application oXL = new Excel.Application();
                oXL.DisplayAlerts = false;

                // Get a new workbook.
                Excel.Workbook oWB = oXL.Workbooks.Add();

                try
                {
                    // Get the active sheet
                    Excel.Worksheet oSheet = (Excel.Worksheet)oWB.Worksheets[1];

                    Excel.Sheets oSheets = null;

                    int line = 1;
                    int col = 1;

                    int beginLine = 0;
                    int endLine = 0;

                    addSuperHeader(oWB);
                    addHeaderBordure(oWB);

                    oSheets = oWB.Sheets;

                    oSheet = oWB.Worksheets.Add(Type.Missing, oSheets[1], Type.Missing, XlSheetType.xlWorksheet);
                    oSheet.Name = "Resultat";
                    // The page header is the round label at font size 18. Unlike the results
                    // export, it has no "Result " prefix, since the label already starts with
                    // "Result-".
                    oSheet.PageSetup.CenterHeader = "&18" + roundLabel;
                    oSheet.PageSetup.FitToPagesWide = 1;
                    oSheet.PageSetup.FitToPagesTall = false;
                    oSheet.PageSetup.Zoom = false;
                    oSheet.PageSetup.PaperSize = XlPaperSize.xlPaperA4;

                    line++;

                    List<HeatResult> hrs = new List<HeatResult>();

                    Excel.Range range1 = null;
                    string range1Name = "";
                    string range2Name = "";

                    // The heat count goes into each heat's label, for example "RESULT - HEAT 2 -
                    // 4".
                    int nbHeats = selectedRound.Heats.Count;

                    foreach (Heat h in selectedRound.Heats)
                    {

                        h.HeatResults.ToList().Sort(Comparer.CompareHeatResultByPosition);

                        string[,] headers = new string[,]
                        {
                            {
                                "Position",
                                "Numéro",
                                "Nom",
                                "Prénom",
                                "Pays",
                                "Club",
                                "CIO"
                            }
                        };

                        col = 1;
                        // Each block starts with an "Epreuve" row, then a blank row, then a
                        // "Course" row. From row 2, this puts the labels on rows 2 and 4, the
                        // header on row 5 and the entrants from row 6.
                        oSheet.Cells[line, col] = "Epreuve";
                        col++;
                        // The label is read through the heat's ParentRound, not through
                        // selectedRound.
                        oSheet.Cells[line, col] = h.ParentRound.Epreuve.Label;
                        line++;
                        line++;

                        col = 1;
                        oSheet.Cells[line, col] = "Course";
                        col++;

                        string heatLabel = "RESULT - ";
                        // IsFinalB is checked before IsFinalA, so a heat with both flags set is
                        // labelled "B FINAL".
                        if (h.IsFinalB)
                            heatLabel += "B FINAL ";
                        else if (h.IsFinalA)
                            heatLabel += "A FINAL ";
                        else
                            heatLabel += "HEAT " + h.Number + " - " + nbHeats;


                        oSheet.Cells[line, col] = heatLabel;
                        line++;


                        range1Name = "A" + line;
                        range2Name = "G" + line;

                        range1 = oSheet.Range[range1Name, range2Name];
                        range1.Style.Font.Bold = true;
                        range1.Font.Color = 0xFF0000;
                        range1.Interior.Color = 0xF5F5DC;
                        range1.Value2 = headers;
                        range1.Style = "HeaderBordure";
                        range1.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range1.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range1.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range1.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range1.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range1.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);

                        line++;

                        beginLine = line;

                        hrs.Clear();

                        hrs = h.HeatResults.ToList();
                        hrs.Sort(Comparer.CompareHeatResultByPosition);

                        foreach (HeatResult hr in hrs)
                        {
                            col = 1;
                            // DQ and forfeit entries are marked as in the results export above.
                            if (hr.IsDisqualified)
                                oSheet.Cells[line, col] = "DQ" + hr.DisqDescription;
                            else if (hr.IsForfeit)
                                oSheet.Cells[line, col] = "Forfeit" + hr.DisqDescription;
                            else
                                oSheet.Cells[line, col] = hr.Position;
                            col += 1;
                            oSheet.Cells[line, col] = hr.CurrentTeam.OrderNumber;
                            col += 1;
                            oSheet.Cells[line, col] = hr.CurrentTeam.LastName;
                            col += 1;
                            oSheet.Cells[line, col] = hr.CurrentTeam.FirstName;
                            col += 1;
                            // As in the other video exports, "Pays" gets the club's country and
                            // "CIO" its CIO code; a club missing from the country file leaves both
                            // empty.
                            string cio, country;
                            // The club name is trimmed before the lookup. On a miss, TryGetValue
                            // leaves cio null, and the next line swaps in "" because Dictionary
                            // throws on a null key.
                            DataAccessService.Instance.DictCountry.TryGetValue(hr.CurrentTeam.ClubName.Trim(), out cio);
                            // The value found in DictCountry is used as the key into
                            // DictCountryCIO, and the result of that lookup goes into the "Pays"
                            // column.
                            DataAccessService.Instance.DictCountryCIO.TryGetValue(cio ?? "", out country);
                            oSheet.Cells[line, col] = country;
                            col += 1;
                            oSheet.Cells[line, col] = hr.CurrentTeam.ClubName;
                            col += 1;
                            oSheet.Cells[line, col] = cio;

                            col += 1;
                            line += 1;
                        }

                        endLine = line - 1;

                        // Black borders cover the entrant rows in A to G. The same empty-heat case
                        // applies as in the results export.
                        range1 = oSheet.Range["A" + beginLine, "G" + endLine];
                        range1.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        range1.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        range1.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        range1.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        range1.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        range1.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

                        line += 1;
                    }

                    Excel.Range finalRange = oSheet.Range["A1", "G" + line];
                    // Cells here are centred, while the results export aligns them left.
                    finalRange.HorizontalAlignment = XlHAlign.xlHAlignCenter;
                    finalRange.VerticalAlignment = XlVAlign.xlVAlignCenter;
                    finalRange.Cells.Columns.AutoFit();

                    // Save the sheet and close
                    oWB.SaveAs(fileInfo.FullName,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, XlSaveAsAccessMode.xlNoChange,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    oWB.Close(Type.Missing, Type.Missing, Type.Missing);
                    oXL.Quit();
                    ReleaseComObject(oWB);
                    ReleaseComObject(oXL);

                    Mouse.OverrideCursor = null;
                }

            }

            // This also covers the branch where no video path is set, because then the finally
            // block never runs.
            Mouse.OverrideCursor = null;
            return;

        }

    }
}
