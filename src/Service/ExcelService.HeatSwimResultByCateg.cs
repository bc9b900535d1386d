/*
 * Builds a formatted Excel results sheet for one round through Excel COM interop and saves it as
 * an .xlsx file in the meeting's results folder. It gets the ranked results from ResultService,
 * sorts them by category Id and then by position, and finds the meeting that owns the round so it
 * can build the output path. A header block of title row and column row starts each category run.
 * After it, each team fills one row per engagement, with position, club and performance merged
 * down the team's rows. The finally block always closes the workbook, quits Excel, releases both
 * COM objects and restores the cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.IO;
using GalneRio.Model;
using System.Windows.Controls;
using ClosedXML.Excel;
using GalneRio.Helpers;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {


        #region Round Elimination ByCateg

        /// <summary>
        /// Writes one round's results to "Résultat-&lt;epreuve&gt;.xlsx" in the meeting's
        /// "Resultat" folder, with one block per category: a category title row, a column header
        /// row, then one row per team member. The wait cursor is cleared only in the finally block,
        /// so an exception thrown before the try, which starts once Excel is up, leaves it set.
        /// </summary>
        public static void GenerateHeatSwimResultByCateg(Round selectedRound)
        {

            Mouse.OverrideCursor = Cursors.Wait;
            List<Result> results = ResultService.ComputeResults(selectedRound);
            // Sorting by category Id first keeps each category in one contiguous run, so the loop
            // below needs only to compare with the previous result to know when a new header block
            // starts.
            results = results.OrderBy(r => r.HeatResult.CurrentTeam.Category.Id).ThenBy(r => r.Position).ToList();
            List<Meeting> meetings = DataAccessService.Instance.CurrentEvent.Meetings.ToList();
            MeetingElement meetingEle = null;
            // The loops do not break, so if several meeting elements hold the round, the last one
            // found wins.
            foreach (Meeting meeting in meetings)
            {
                foreach (MeetingElement meetingElement in meeting.MeetingElements)
                    if (meetingElement.Rounds.Contains(selectedRound))
                    {
                        meetingEle = meetingElement;
                    }
            }
            // If no meeting element holds the round, meetingEle is still null here and this line
            // throws before Excel is started.
            string meetingDataDir = Path.Combine(XMIDataAccessService.Instance.DataFolder, meetingEle.Meeting.Label, "Resultat");
            // A "/" in the label would make Path and FileInfo read it as a folder separator, so it
            // becomes "-".
            String epreuveLabel = selectedRound.Epreuve.Label.Replace("/", "-");
            string fileName = "Résultat-" + epreuveLabel;

            fileName = fileName.Replace("/", "-");
            string fullFileName = fileName + ".xlsx";

            DirectoryInfo dir = new DirectoryInfo(meetingDataDir);
            // Creating the folder first lets SaveAs write into a meeting folder that has no
            // "Resultat" subfolder yet.
            if (!dir.Exists)
            {
                dir.Create();
            }
            FileInfo file = new FileInfo(meetingDataDir + @"\" + fullFileName);
            Excel.Application xlApp;
            Excel.Workbook xlWorkBook = null;
            Excel.Worksheet excelWorksheet;

            xlApp = new Excel.Application();
            // With alerts off, SaveAs replaces an existing file of the same name without asking,
            // and Close does not ask about saving.
            xlApp.DisplayAlerts = false;
            xlWorkBook = xlApp.Workbooks.Add(Type.Missing);
            try
            {
                excelWorksheet = xlWorkBook.Worksheets[1];

                Excel.Sheets excelSheets = null;

                #region Settings


                // creation feuille 
                int colonne = 1;
                int ligneDebut = 0;
                int ligneFin = 1;

                // These run before any range is given the "HeaderBordure" style, so the style is
                // set up in the workbook before it is first used.
                addSuperHeader(xlWorkBook);
                addHeaderBordure(xlWorkBook);


                /* creation of sheet */
                excelSheets = xlWorkBook.Sheets;

                /* create sheet result */
                excelWorksheet = xlWorkBook.Worksheets.Add(Type.Missing, excelSheets[1], Type.Missing, Excel.XlSheetType.xlWorksheet);
                excelWorksheet.Name = "Résultat";

                /* printing settings */
                excelWorksheet.PageSetup.CenterHeader = "&18" + fileName;
                excelWorksheet.PageSetup.RightFooter = "&P / &N";
                excelWorksheet.PageSetup.BottomMargin = 60;
                excelWorksheet.PageSetup.TopMargin = 29.16;
                excelWorksheet.PageSetup.LeftMargin = 0.64;
                excelWorksheet.PageSetup.RightMargin = 0.64;
                excelWorksheet.PageSetup.FooterMargin = 0.76;
                excelWorksheet.PageSetup.HeaderMargin = 0.76;
                // FitToPagesWide 1 with FitToPagesTall false fits all columns on one page width
                // and lets the rows run over as many pages as needed; Zoom must be false for these
                // fit settings to apply.
                excelWorksheet.PageSetup.FitToPagesWide = 1;
                excelWorksheet.PageSetup.FitToPagesTall = false;
                excelWorksheet.PageSetup.Zoom = false;
                excelWorksheet.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA4;

                // Rows start at 1, so the first category title lands on row 2, its column header
                // on row 3 and the first team on row 4.
                ligneFin += 1;
                string ligneSuiteDebut;
                string ligneSuiteFin;

                #endregion

                string[,] tabHeader;
                // A 1×7 array given to Value2 fills A to G of one row in a single COM call.
                tabHeader = new string[1, 7] { { "Position", "Nom", "Prénom", "Categ", "Nationalité", "Club", "Resultat" } };

                colonne = 1;
                int ligneFinProv = 1;
                bool isFirst = true;
                // On an empty result list First() throws, but it is inside the try, so Excel is
                // still closed and the cursor restored.
                Category previousCategory = results.First().HeatResult.CurrentTeam.Category;
                Excel.Range rangeHeader = excelWorksheet.Range["A" + ligneFin, "G" + ligneFin];
                rangeHeader.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(0, 0, 255));
                rangeHeader.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(220, 245, 245));
                var categ = "";
                // The title row shows the round's category name, or stays blank when the round has
                // none.
                if (selectedRound.Category != null)
                {
                    categ = selectedRound.Category.Name;
                }
                rangeHeader.Value2 = categ;
                rangeHeader.Style = "HeaderBordure";

                ligneFin += 1;
                ligneSuiteDebut = "A" + ligneFin;
                ligneSuiteFin = "G" + ligneFin;
                Excel.Range rangeHeader2 = excelWorksheet.Range[ligneSuiteDebut, ligneSuiteFin];
                rangeHeader2.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(0, 0, 255));
                rangeHeader2.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(220, 245, 245));
                rangeHeader2.Value2 = tabHeader;
                rangeHeader2.Style = "HeaderBordure";
                rangeHeader2.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                rangeHeader2.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                rangeHeader2.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                rangeHeader2.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                rangeHeader2.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                rangeHeader2.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                ligneFin += 1;

                int numberParticpantCategory = 0;
                foreach (Result r in results)
                {
                    // Counted from the whole list by category Id for each result, this field size
                    // is what the "FB" rule below checks against MinimumFieldForFinalB.
                    numberParticpantCategory = results.FindAll(delegate (Result r1) { return r1.HeatResult.CurrentTeam.Category.Id == previousCategory.Id; }).Count;
                    // When the category changes, a new title row and column header row are written
                    // at ligneFin, which then moves two rows down.
                    if (previousCategory != r.HeatResult.CurrentTeam.Category)
                    {
                        previousCategory = r.HeatResult.CurrentTeam.Category;
                        rangeHeader = excelWorksheet.Range["A" + ligneFin, "G" + ligneFin];
                        rangeHeader.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(0, 0, 255));
                        rangeHeader.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(220, 245, 245));
                        categ = "";
                        if (selectedRound.Category != null)
                        {
                            categ = selectedRound.Category.Name;
                        }
                        rangeHeader.Value2 = categ;
                        rangeHeader.Style = "HeaderBordure";

                        ligneFin += 1;
                        ligneSuiteDebut = "A" + ligneFin;
                        ligneSuiteFin = "G" + ligneFin;
                        rangeHeader2 = excelWorksheet.Range[ligneSuiteDebut, ligneSuiteFin];
                        rangeHeader2.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(0, 0, 255));
                        rangeHeader2.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(220, 245, 245));
                        rangeHeader2.Value2 = tabHeader;
                        rangeHeader2.Style = "HeaderBordure";
                        rangeHeader2.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        rangeHeader2.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        rangeHeader2.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        rangeHeader2.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        rangeHeader2.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        rangeHeader2.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        ligneFin += 1;
                    }

                    // ligneDebut marks the first row of the current team; after the loop it still
                    // holds the first row of the last team written.
                    ligneDebut = ligneFin;
                    isFirst = true;
                    foreach (Engagement engagement in r.HeatResult.CurrentTeam.Engagements)
                    {

                        // Columns A, F, G and H are merged down the team's rows and filled only
                        // for its first engagement. For example, a team of 3 starting at row 4
                        // gives ligneFinProv = 4 + 3 − 1 = 6 and merges A4:A6.
                        if (isFirst == true)
                        {
                            ligneFinProv = ligneFin + r.HeatResult.CurrentTeam.Engagements.Count - 1;
                            Excel.Range rangeMerge = excelWorksheet.Range["A" + ligneFin, "A" + ligneFinProv];
                            rangeMerge.Merge();
                            rangeMerge.Value2 = r.Position;


                            Excel.Range rangeClub = excelWorksheet.Range["F" + ligneFin, "F" + ligneFinProv];
                            rangeClub.Merge();
                            // The club shown for the whole team comes from the first engagement's
                            // licensed member.
                            rangeClub.Value2 = engagement.Licensed.Club.Name;

                            Excel.Range rangePerfMerge = excelWorksheet.Range["G" + ligneFin, "G" + ligneFinProv];
                            rangePerfMerge.Merge();

                            // A disqualified result shows "DQ" plus any disqualification
                            // description in place of a time.
                            if (r.IsDisqualified)
                            {
                                String dsqReason = "DQ";
                                if (!string.IsNullOrEmpty(r.HeatResult.DisqDescription))
                                {
                                    dsqReason += r.HeatResult.DisqDescription;
                                }
                                rangePerfMerge.Value2 = dsqReason;
                            }
                            else
                            {
                                rangePerfMerge.Value2 = DateUtil.FormatTimeForExcel(r.HeatResult.Perf);
                            }

                            // In final mode, column H, outside the A–G header, labels who goes on.
                            // Positions 1 to FinalSize get "FA". With a FinalSize of 8, positions
                            // 9 to 16 get "FB", but only when the category field reaches
                            // MinimumFieldForFinalB. Position 0 gets no label.
                            if (DataAccessService.Instance.CurrentEvent.IsRoundByFinal)
                            {
                                if (r.Position != 0 && r.Position <= RoundFactory.FinalSize)
                                {
                                    Excel.Range rangeCategMerge = excelWorksheet.Range["H" + ligneFin, "H" + ligneFinProv];
                                    rangeCategMerge.Merge();
                                    rangeCategMerge.Value2 = "FA";
                                }
                                else if (numberParticpantCategory >= RoundFactory.MinimumFieldForFinalB && r.Position != 0 && r.Position <= 2 * RoundFactory.FinalSize)
                                {
                                    Excel.Range rangeCategMerge = excelWorksheet.Range["H" + ligneFin, "H" + ligneFinProv];
                                    rangeCategMerge.Merge();
                                    rangeCategMerge.Value2 = "FB";
                                }
                            }
                            isFirst = false;
                        }

                        // Columns B to E are written once per engagement on its own row, so each
                        // team member has one row under the team's merged cells.
                        colonne = 2;
                        excelWorksheet.Cells[ligneFin, colonne] = engagement.Licensed.LastName;
                        colonne += 1;
                        excelWorksheet.Cells[ligneFin, colonne] = engagement.Licensed.FirstName;
                        colonne += 1;
                        excelWorksheet.Cells[ligneFin, colonne] = engagement.Licensed.Category.Name;

                        colonne += 1;

                        String natValue = "FRA";
                        // Any Nationality value other than 279 is written as "OTH", and 279 is
                        // written as "FRA".
                        if (engagement.Licensed.Nationality != 279)
                        {
                            natValue = "OTH";
                        }
                        excelWorksheet.Cells[ligneFin, colonne] = natValue;
                        colonne += 1;
                        // Moving ligneFin down after each member makes the next team, or the next
                        // category header, start on the row just below.
                        ligneFin += 1;
                    }

                }

                // ligneFin has already moved past the last member, so the last written row is one
                // above it.
                ligneFinProv = ligneFin - 1;


                // The outer and inner borders cover columns A to G, from ligneDebut down to the
                // last data row.
                rangeHeader2 = excelWorksheet.Range["A" + ligneDebut, "G" + ligneFinProv];
                rangeHeader2.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                rangeHeader2.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                rangeHeader2.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                rangeHeader2.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                rangeHeader2.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                rangeHeader2.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                /* close & save */

                Excel.Range range = excelWorksheet.Range["A1", "G" + ligneFin];
                range.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                range.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                range.Cells.Columns.AutoFit();

                // A failed save, for example a locked file or a bad path, writes no file, and the
                // error goes to the caller once Excel is closed below.
                xlWorkBook.SaveAs(file.FullName, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception)
            {
                // The bare throw passes the original exception and stack trace to the caller, and
                // the finally block still runs first.
                throw;
            }
            finally
            {
                // The workbook is closed before Excel quits. Both COM references are then released
                // through the class's ReleaseComObject helper so the Excel process can exit.
                xlWorkBook.Close(Type.Missing, Type.Missing, Type.Missing);
                xlApp.Quit();
                ReleaseComObject(xlWorkBook);
                ReleaseComObject(xlApp);

                // The cursor set to Wait at the start is cleared here whether the export succeeded
                // or threw inside the try.
                Mouse.OverrideCursor = null;
            }

        }
        #endregion

    }
}
