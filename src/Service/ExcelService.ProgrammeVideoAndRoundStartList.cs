/*
 * Builds start-list workbooks through Excel interop and saves them to disk. GenerateProgrammeVideo
 * writes one sheet for a whole meeting: it walks the meeting elements in order, then each round's
 * heats by number, then each heat's entries by lane, with one row per entry. Its folder comes from
 * the current event's VideoPath, and nothing is written when that path is empty.
 * GenerateRoundStartList writes one sheet for a single round under the data folder, listing each
 * team's members on consecutive rows with lane, club and time cells merged over the team's block.
 * Both set a wait cursor, start an Excel instance with alerts off, and in a finally block close
 * the workbook, quit Excel, release the COM objects and restore the cursor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;

using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Drawing;

using GalneRio.Model;
using GalneRio.Helpers;

namespace GalneRio.Service
{



    public static partial class ExcelService
    {
        #region REGION GENERATE EXCEL PROGRAM VIDEO

        //Build Excel File for Program
        public static void GenerateProgrammeVideo(Meeting selectedMeeting)
        {
            // The wait cursor is set before any work, and both branches below reset it: the
            // empty-path branch directly, the other in the finally block.
            Mouse.OverrideCursor = Cursors.Wait;

            var folderPath = DataAccessService.Instance.CurrentEvent.VideoPath;
            // With no VideoPath configured, the method only restores the cursor and creates no
            // file.
            if (!string.IsNullOrEmpty(folderPath))
            {
                string filename = "Startlist-" + selectedMeeting.Label + ".xlsx";
                // The target folder is created when missing so the save location exists before
                // SaveAs runs.
                var dirParent = new DirectoryInfo(folderPath);
                if (!dirParent.Exists)
                    dirParent.Create();
                // Example: VideoPath "out" and meeting label "M1" give the file
                // "out\Startlist-M1.xlsx".
                FileInfo theFile = new FileInfo(folderPath + "\\" + filename);

                // excel variables
                Excel.Application xlApp = new Excel.Application();
                // With alerts off, SaveAs replaces an existing file of the same name without
                // prompting.
                xlApp.DisplayAlerts = false;
                Excel.Workbook xlWorkBook = xlApp.Workbooks.Add(Type.Missing);
                try
                {
                    Excel.Worksheet xlWorkSheet = xlWorkBook.Worksheets[1];
                    Excel.Sheets sheets = null;


                    int curRow = 1;
                    int curCol = 1;

                    // General sheet construction
                    sheets = xlWorkBook.Sheets;
                    // The second argument of Worksheets.Add is After, so this sheet is inserted
                    // after the workbook's first sheet, and every later write goes to it.
                    xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(
                        Type.Missing, 
                        sheets[1],
                        Type.Missing, Excel.XlSheetType.xlWorksheet);
                    xlWorkSheet.Name = "Startlist General";
            
                    // Fill Header
                    Excel.Range xlheaderRow = xlWorkSheet.Range
                            [xlWorkSheet
                            .Cells[1, 1], xlWorkSheet.Cells[1, 7]];
                    // Row 1, columns A to G, becomes one centred title cell holding the meeting
                    // label and today's date in the machine's short date format.
                    xlheaderRow.Merge(Type.Missing);
                    xlheaderRow.HorizontalAlignment = 
                        Excel.XlHAlign.xlHAlignCenter;
                    xlheaderRow.Value2 = "Startlist " +
                        selectedMeeting.Label +
                        " - " +
                        DateTime.Now.ToShortDateString();

                    // Moves to row 2, which stays blank because each element below advances the
                    // row once more before writing.
                    curRow++;

                    Epreuve curEpreuve = null;
                    string[,] gStartListFormHeaderRow = new string[,]{{
                            "Ligne",
                            "Nom",
                            "Prénom",
                            "Année",
                            "Pays",  
                            "Club",
                            "Categ",
                            "Temps",
                            "CIO"
                        }};
                    List<MeetingElement> meetingElements = selectedMeeting.MeetingElements
                        .ToList();
                    // The elements are sorted on a copy, leaving the meeting's collection
                    // untouched; heats and entries are copied and sorted the same way before
                    // writing.
                    meetingElements.Sort(Comparer.CompareMeetingElementByOrder);
                    foreach (MeetingElement curMtElt in meetingElements)
                    {
                        curEpreuve = curMtElt.Round.Epreuve;

                        Round curRound = curMtElt.Round;
                        // This count covers the whole round and appears in every regular heat
                        // label, so heat 2 of 4 reads "STARTLIST - HEAT 2 - 4".
                        int nHeatCount = curRound.Heats.Count;

                        // Each element gets an "Epreuve" row with the event label in column B,
                        // followed by one blank row before its first heat.
                        curRow++;
                        curCol = 1;
                        xlWorkSheet.Cells[curRow, curCol]
                            = "Epreuve";
                        curCol++;
                        xlWorkSheet.Cells[curRow, curCol]
                            = curEpreuve.Label;

                        curRow++;
                        List<Heat> curHeats = curRound.Heats
                            .ToList();
                        curHeats.Sort(Comparer.CompareHeatByNumber);
                        foreach (Heat curHeat in curHeats)
                        {
                            curCol = 1;
                            curRow++;
                            xlWorkSheet.Cells[curRow, curCol]
                                = "Course";
                            curCol++;
                            string sHeatOrFinal = "STARTLIST - ";
                            // B final is tested first, so a heat flagged as both finals is
                            // labelled as B final; final labels carry no heat number.
                            if (curHeat.IsFinalB)
                            {
                                sHeatOrFinal += "B FINAL ";
                            }
                            else if (curHeat.IsFinalA)
                            {
                                sHeatOrFinal += "A FINAL ";
                            }
                            else
                            {
                                sHeatOrFinal += "HEAT " + curHeat.Number + " - " + nHeatCount;
                            }
                            xlWorkSheet.Cells[curRow, curCol]
                                = sHeatOrFinal;

                            curRow++;
                            // Title bloc for heatroresults
                            Excel.Range rTitle = xlWorkSheet.Range["A" + curRow, "I" + curRow];
                            rTitle.Style.Font.Bold = true;
                            rTitle.Font.Color = 0xFF0000; // Blue in BGR order (Hexa)
                            rTitle.Interior.Color = 0xF5F5DC; // Light cyan in BGR order (Hexa)
                            rTitle.Value2 = gStartListFormHeaderRow;
                            curRow++;

                            // Gather HeatResults
                            List<HeatResult> curHeatResults = curHeat.HeatResults
                                .ToList();

                            curHeatResults.Sort(Comparer.CompareHeatResultByLane);

                            foreach (HeatResult hr in curHeatResults)
                            {
                                curCol = 1;
                                xlWorkSheet.Cells[curRow, curCol]
                                    = hr.Lane;
                                curCol++;
                                xlWorkSheet.Cells[curRow, curCol]
                                    = hr.CurrentTeam.LastName;
                                curCol++;
                                xlWorkSheet.Cells[curRow, curCol]
                                    = hr.CurrentTeam.FirstName;
                                curCol++;
                                xlWorkSheet.Cells[curRow, curCol]
                                    = hr.CurrentTeam.Year;
                                curCol++;
                                // CIO Conversion
                                string sCountry = "";
                                // This is a two-step lookup. The trimmed club name maps to a value
                                // through DictCountry, and column E gets that value's
                                // DictCountryCIO entry when one exists, otherwise an empty string.
                                if (DataAccessService.Instance.DictCountry.ContainsKey(hr.CurrentTeam.ClubName.Trim()))
                                {
                                    sCountry = DataAccessService.Instance.DictCountry[hr.CurrentTeam.ClubName.Trim()];
                                }
                                if (DataAccessService.Instance.DictCountryCIO.ContainsKey(sCountry))
                                {
                                    xlWorkSheet.Cells[curRow, curCol] = DataAccessService.Instance.DictCountryCIO[sCountry];
                                }
                                else
                                {
                                    xlWorkSheet.Cells[curRow, curCol] = "";
                                }
                                curCol++;

                                xlWorkSheet.Cells[curRow, curCol]
                                    = hr.CurrentTeam.ClubName;
                                curCol++;
                                xlWorkSheet.Cells[curRow, curCol]
                                    = hr.CurrentTeam.CategoryName;
                                curCol++;
                                // The time cell gets the formatted performance and a number format
                                // showing minutes, seconds and two decimals after a comma.
                                xlWorkSheet.Cells[curRow, curCol]
                                    = DateUtil.FormatTimeForExcel(hr.EngPerf);
                                 xlWorkSheet.Cells[curRow, curCol].NumberFormat = "mm:ss,00";
                                 curCol++;
                                // CIO
                                xlWorkSheet.Cells[curRow, curCol]
                                    = sCountry;
                                curCol++;

                                // Border
                                Excel.Range rHeatResult = xlWorkSheet.Range[
                                    "A" + curRow, "I" + curRow];
                                rHeatResult.Borders[Excel.XlBordersIndex
                                    .xlEdgeBottom].Color = ColorTranslator.ToOle(Color.Black);
                                rHeatResult.Borders[Excel.XlBordersIndex
                                    .xlEdgeLeft].Color = ColorTranslator.ToOle(Color.Black);
                                rHeatResult.Borders[Excel.XlBordersIndex
                                   .xlEdgeRight].Color = ColorTranslator.ToOle(Color.Black);
                                rHeatResult.Borders[Excel.XlBordersIndex
                                    .xlEdgeTop].Color = ColorTranslator.ToOle(Color.Black);
                                rHeatResult.Borders[Excel.XlBordersIndex
                                    .xlInsideHorizontal].Color = ColorTranslator.ToOle(Color.Black);
                                rHeatResult.Borders[Excel.XlBordersIndex
                                    .xlInsideVertical].Color = ColorTranslator.ToOle(Color.Black);

                                // Column widths are refitted after every entry row, so the final
                                // widths match the widest content written.
                                xlWorkSheet.Cells.Columns.AutoFit();
                                curRow++;
                            }
                        }
                    }

                    // Saves under the name built above; xlNoChange keeps the workbook's access
                    // mode.
                    xlWorkBook.SaveAs(theFile.FullName, Type.Missing,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                        Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing,
                        Type.Missing, Type.Missing, Type.Missing);
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // The finally block runs on success and on exception, so Excel is closed and
                    // quit, and the cursor is reset, even when a write fails.
                    xlWorkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                    xlApp.Quit();
                    // The COM references are released only after Quit, once Excel no longer needs
                    // them.
                    ReleaseComObject(xlWorkBook);
                    ReleaseComObject(xlApp);
                    Mouse.OverrideCursor = null;
                }
            }
            else
            {
                Mouse.OverrideCursor = null;
            }
        }
        #endregion


        #region REGION GENERATE EXCEL PROGRAM BY ROUND

        //Build Excel File for Program
        public static void GenerateRoundStartList(Round selectedRound, Meeting selectedMeeting)
        {
            Mouse.OverrideCursor = Cursors.Wait;
 
            // Output goes to a subfolder named after the meeting label inside the data folder, for
            // example "<DataFolder>\M1\Startlist-E1.xlsx" for event label "E1".
            string folderPath = Path.Combine(
                XMIDataAccessService.Instance.DataFolder,
                selectedMeeting.Label
            );
            string filename = "Startlist-" + selectedRound.Epreuve.Label + ".xlsx";
            var dirParent = new DirectoryInfo(folderPath);
            if (!dirParent.Exists)
                dirParent.Create();
            FileInfo theFile = new FileInfo(folderPath + "\\" + filename);

            // excel variables
            Excel.Application xlApp = new Excel.Application();
            xlApp.DisplayAlerts = false;
            Excel.Workbook xlWorkBook = xlApp.Workbooks.Add(Type.Missing);
            try
            {
                Excel.Worksheet xlWorkSheet = xlWorkBook.Worksheets[1];
                Excel.Sheets sheets = null;

                int curRow = 1;
                int curCol = 1;

                // "&18" sets the header text to 18 points and "&P / &N" prints page number over
                // page count; both are Excel header and footer codes.
                xlWorkSheet.PageSetup.CenterHeader = "&18Startlist-" + selectedRound.Epreuve.Label + " - " + DateTime.Now.ToShortDateString();
                xlWorkSheet.PageSetup.RightFooter = "&P / &N";
                // Margins are given in points, and the top and bottom margins leave room for the
                // header and footer.
                xlWorkSheet.PageSetup.BottomMargin = 60d;
                xlWorkSheet.PageSetup.TopMargin = 40d;
                xlWorkSheet.PageSetup.LeftMargin = 0.64;
                xlWorkSheet.PageSetup.RightMargin = 0.64;
                xlWorkSheet.PageSetup.FooterMargin = 0.76;
                xlWorkSheet.PageSetup.HeaderMargin = 0.76;

                // These page settings apply to the workbook's initial sheet; the "General Program"
                // sheet added below has its own page setup.
                xlWorkSheet.PageSetup.FitToPagesWide = 1;
                xlWorkSheet.PageSetup.FitToPagesTall = false;
                // Zoom is set to false so the FitToPages values take effect: one page wide, as
                // many pages tall as needed, on A4.
                xlWorkSheet.PageSetup.Zoom = false;
                xlWorkSheet.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA4;

                // Both calls run before any cell below is given the "HeaderBordure" style, which
                // has to exist in the workbook when it is assigned.
                addSuperHeader(xlWorkBook);
                addHeaderBordure(xlWorkBook);

                // General sheet construction
                sheets = xlWorkBook.Sheets;
                // As in the meeting sheet, the new sheet goes after the first one and receives
                // every row written below.
                xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(
                    Type.Missing,
                    sheets[1],
                    Type.Missing, Excel.XlSheetType.xlWorksheet);
                xlWorkSheet.Name = "General Program";
           
                // Rows 1 and 2 stay empty, and the event title lands in row 3, merged across A to
                // G.
                curRow++;
                Epreuve curEpreuve = selectedRound.Epreuve;
                // Seven headers for columns A to G. Lane (A), club (E) and time (G) are written as
                // merged blocks per team; the other columns hold one member per row.
                string[,] gStartListFormHeaderRow = new string[,]{{
                            "Couloir",
                            "Nom",
                            "Prénom",
                            "Année",
                            "Club",
                            "Categ",
                            "Temps"
                        }};

                // This is the round's total heat count, shown as "Heat 3 - 5" for heat 3 of 5.
                int nHeatCount = selectedRound.Heats.Count;

                curRow++;
                {
                    Excel.Range rRow = xlWorkSheet.Range[
                       xlWorkSheet
                       .Cells[curRow, "A"],
                       xlWorkSheet
                       .Cells[curRow, "G"]
                    ];
                    rRow.Merge(Type.Missing);
                    rRow.Style = "HeaderBordure";
                    rRow.Value2 = curEpreuve.Label;
                }

                // Heats are taken in the collection's own order; unlike the meeting sheet, they
                // are not sorted by number.
                foreach (Heat curHeat in selectedRound.Heats
                    .ToList())
                {
                    curCol = 1;
                    curRow++;
                    {
                        Excel.Range rRow = xlWorkSheet.Range[
                        xlWorkSheet
                        .Cells[curRow, "A"],
                        xlWorkSheet
                        .Cells[curRow, "G"]
                        ];
                        rRow.Merge(Type.Missing);
                        rRow.Style = "HeaderBordure";
                        rRow.Value2 = "Heat " + curHeat.Number + " - " + nHeatCount;
                    }
                    curRow++;
                    // Title bloc for heatroresults
                    Excel.Range rTitle = xlWorkSheet.Range["A" + curRow, "G" + curRow];
                    rTitle.Style = "HeaderBordure";
                    rTitle.Borders[Excel.XlBordersIndex
                                .xlEdgeBottom].Color = ColorTranslator.ToOle(Color.Blue);
                    rTitle.Borders[Excel.XlBordersIndex
                        .xlEdgeLeft].Color = ColorTranslator.ToOle(Color.Blue);
                    rTitle.Borders[Excel.XlBordersIndex
                        .xlEdgeRight].Color = ColorTranslator.ToOle(Color.Blue);
                    rTitle.Borders[Excel.XlBordersIndex
                        .xlEdgeTop].Color = ColorTranslator.ToOle(Color.Blue);
                    rTitle.Borders[Excel.XlBordersIndex
                        .xlInsideHorizontal].Color = ColorTranslator.ToOle(Color.Blue);
                    rTitle.Borders[Excel.XlBordersIndex
                        .xlInsideVertical].Color = ColorTranslator.ToOle(Color.Blue);
                                        rTitle.Value2 = gStartListFormHeaderRow;


                    curRow++;

                    // Gather HeatResults
                    List<HeatResult> curHeatResults = curHeat.HeatResults
                        .ToList();

                    curHeatResults.Sort(Comparer.CompareHeatResultByLane);
                    // bFirstMet tracks whether the current team's merged cells are still
                    // unwritten. nMergeCount keeps the heat's first data row as the top of the
                    // border range drawn after the loop.
                    bool bFirstMet = true;
                    int nMergeFirstCol = 0;
                    int nMergeCount = curRow;
                    foreach (HeatResult hr in curHeatResults)
                    {
                        // Teams flagged as forfeit, or as forfeit in the final, get no rows at
                        // all.
                        if (!hr.CurrentTeam.IsForfeit && !hr.CurrentTeam.IsForfeitFinal)
                        {
                            bFirstMet = true;
                            // One row is used per engagement, and curRow advances for every
                            // engagement, so a forfeited member leaves an empty row inside the
                            // team's block.
                            foreach (Engagement curEng in hr.CurrentTeam.Engagements)
                            {
                                // Writing starts at column B. After the year, column E is skipped
                                // for the merged club cell, and the category goes to F, left blank
                                // when it is null.
                                curCol = 2;
                                Licensed lic = curEng.Licensed;
                                if (!lic.IsForfeit)
                                {
                                    xlWorkSheet.Cells[curRow, curCol]
                                       = lic.LastName;
                                    curCol++;
                                    xlWorkSheet.Cells[curRow, curCol]
                                        = lic.FirstName;
                                    curCol++;
                                    xlWorkSheet.Cells[curRow, curCol]
                                        = lic.BirthDate.Year;
                                    curCol++;
                                    curCol++;
                                    if (lic.Category == null)
                                    {
                                        xlWorkSheet.Cells[curRow, curCol]
                                        = "";
                                    }
                                    else
                                    {
                                        xlWorkSheet.Cells[curRow, curCol]
                                            = lic.Category.Name;
                                    }
                                    curCol++;
                                    // Only the team's first non-forfeited member writes the merged
                                    // cells, which span from its row to the team's last row.
                                    if (bFirstMet)
                                    {
                                        // This is the end row of the team block: the current row
                                        // plus the engagements still to come. With three
                                        // engagements starting at row 10, index 0 gives 10+3-0-1 =
                                        // 12; if that member is forfeit, index 1 at row 11 gives
                                        // 11+3-1-1 = 12, the same end.
                                        nMergeFirstCol = curRow+hr.CurrentTeam.Engagements.Count-hr.CurrentTeam.Engagements.IndexOf(curEng)-1;
                                        // The lane is merged and filled only for EauPlate events;
                                        // for other types, column A stays empty.
                                        if (curEpreuve.Type == SpecialityType.EauPlate)
                                        {
                                            Excel.Range rLane = xlWorkSheet.Range[
                                               xlWorkSheet
                                               .Cells[curRow, "A"],
                                               xlWorkSheet
                                               .Cells[nMergeFirstCol, "A"]
                                               ];
                                            rLane.Merge(Type.Missing);
                                            rLane.Value2 = hr.Lane;
                                        }
                                        Excel.Range rClub = xlWorkSheet.Range[
                                               xlWorkSheet
                                               .Cells[curRow, "E"],
                                               xlWorkSheet
                                               .Cells[nMergeFirstCol, "E"]
                                               ];
                                        rClub.Merge(Type.Missing);
                                        // The club of the first written member and that
                                        // engagement's performance fill the merged cells for the
                                        // whole team.
                                        rClub.Value2 = lic.Club.Name;
                                        Excel.Range rTime = xlWorkSheet.Range[
                                               xlWorkSheet
                                               .Cells[curRow, "G"],
                                               xlWorkSheet
                                               .Cells[nMergeFirstCol, "G"]
                                               ];
                                        rTime.Merge(Type.Missing);
                                        string sEngTime = DateUtil.FormatTimeForExcel(curEng.Perf);
                                        rTime.Value2 = sEngTime;
                                        bFirstMet = false;                                        
                                    }


                                }
                                curRow++;
                            }
                        }
                    }
                    // One black grid covers every data row of the heat, from its first data row to
                    // the last row written.
                    Excel.Range rHeat = xlWorkSheet.Range[
                                  xlWorkSheet
                                  .Cells[nMergeCount, "A"],
                                  xlWorkSheet
                                  .Cells[curRow-1, "G"]
                                  ];
                    rHeat.Borders[Excel.XlBordersIndex
                                .xlEdgeBottom].Color = ColorTranslator.ToOle(Color.Black);
                    rHeat.Borders[Excel.XlBordersIndex
                        .xlEdgeLeft].Color = ColorTranslator.ToOle(Color.Black);
                    rHeat.Borders[Excel.XlBordersIndex
                        .xlEdgeRight].Color = ColorTranslator.ToOle(Color.Black);
                    rHeat.Borders[Excel.XlBordersIndex
                        .xlEdgeTop].Color = ColorTranslator.ToOle(Color.Black);
                    rHeat.Borders[Excel.XlBordersIndex
                        .xlInsideHorizontal].Color = ColorTranslator.ToOle(Color.Black);
                    rHeat.Borders[Excel.XlBordersIndex
                        .xlInsideVertical].Color = ColorTranslator.ToOle(Color.Black);
                    // Column widths are refitted after each heat so they follow the widest content
                    // so far.
                    xlWorkSheet.Cells.Columns.AutoFit();
                }

                // Saves the finished sheet under the per-round name built above, with the same
                // arguments as the meeting workbook.
                xlWorkBook.SaveAs(theFile.FullName, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs on success and on exception alike, so Excel is closed, quit and released,
                // and the cursor is restored, even when a write inside the try fails.
                xlWorkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                xlApp.Quit();
                ReleaseComObject(xlWorkBook);
                ReleaseComObject(xlApp);
                Mouse.OverrideCursor = null;
            }


        }
        #endregion

    }
}
