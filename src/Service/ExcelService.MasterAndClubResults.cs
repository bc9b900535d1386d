/*
 * Builds Excel workbooks through COM automation: a general results sheet with one block per Series
 * round followed by club standings, and two three-column club ranking sheets filled from rows the
 * caller supplies. Each method follows the same sequence: show the wait cursor, make sure the data
 * folder exists, start Excel with alerts off, add a new workbook, fill it, SaveAs into the data
 * folder, then close the workbook, quit Excel, release both objects and restore the cursor. In the
 * general sheet a shared row cursor links the steps: the method gives each writer helper its start
 * row, then moves the cursor past the rows that helper is expected to fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

using System.IO;
using GalneRio.Model;
using GalneRio.Helpers;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {


        #region "ExcelMasterResult"


        /// <summary>
        /// Writes one workbook with every Series round of every event, one block per round, then
        /// the club standings below them on the same sheet. Any existing file of the same name is
        /// overwritten through SaveAs, and an error while filling or saving is thrown on.
        /// </summary>
        public static void GenerateGeneralResultMaster()
        {

            // A busy pointer shows while Excel runs; the finally block below sets it back to null
            // once the try has been entered.
            Mouse.OverrideCursor = Cursors.Wait;

            String folderPath = XMIDataAccessService.Instance.DataFolder;
            // The name is fixed, so there is one general results file per data folder, not one per
            // event as with the club reports.
            String fileName = "ResultatsGenerale.xlsx";
            DirectoryInfo folder = new DirectoryInfo(folderPath);

            // Created when missing so that SaveAs has a directory to write into.
            if (!folder.Exists)
            {
                folder.Create();
            }


            FileInfo file = new FileInfo(folderPath + "\\" + fileName);

            var excelApp = new Excel.Application();
            // With alerts off, no Excel dialog can stop the automated session.
            excelApp.DisplayAlerts = false;

            // create a new, empty workbook and add it to the collection returned
            // by property Workbooks. The new workbook becomes the active workbook.
            // Add has an optional parameter for specifying a praticular template.
            // Because no argument is sent in this example, Add creates a new workbook.
            Excel.Workbook workBook = excelApp.Workbooks.Add();

            try
            {
                // This reference is replaced below by the newly added "Results" sheet; the default
                // sheet stays empty in the saved file.
                Excel.Worksheet workSheet = workBook.Worksheets[1] as Excel.Worksheet;


                Excel.Sheets workSheets = null;

                int cursorLineInReport = 1;

                /***************
                 * 
                 * Super Headeer with Name of Competition
                 * 
                 * ************/
                addSuperHeader(workBook);


                /***************
                 * 
                 * Header with column .
                 * 
                 * ************/

                addHeaderBordure(workBook);

                // Both helpers receive the workbook, not a sheet, and they run before any range is
                // given the "HeaderBordure" style.
                workSheets = workBook.Sheets;
                // Add with Before set to the current first sheet inserts the new sheet ahead of
                // it, so "Results" becomes the first tab.
                workSheet = workSheets.Add(workSheets[1], Type.Missing, Type.Missing, Excel.XlSheetType.xlWorksheet) as Excel.Worksheet;
            
                workSheet.Name = "Results";
                // "&24" is an Excel header code that sets the following text to 24 points.
                workSheet.PageSetup.CenterHeader = "&24Resultats General";
                workSheet.PageSetup.FitToPagesWide = 1;
                // FitToPagesWide keeps all columns on one page width, and FitToPagesTall false
                // leaves the page count in height open; Zoom must be false for the FitTo settings
                // to apply.
                workSheet.PageSetup.FitToPagesTall = false;
                workSheet.PageSetup.Zoom = false;
                workSheet.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA4;

                // Events are written in the order the data service returns them, and that order
                // sets the order of the blocks on the sheet.
                List<Epreuve> epreuves = DataAccessService.Instance.Epreuves.ToList();
                Excel.Range excelcells = null;

                Excel.Range header = null;
                List<Result> results = new List<Result>();
                // Each header is a 1×N array, so a single Value2 assignment fills a whole row. Its
                // width must match its range: 9 columns (A–I) for beach, 10 (A–J) for pool, where
                // "Perf" is the extra column.
                string[,] beachHeader = new string[1, 9] { { "Position", "Numéro", "Nom", "Prénom", "Année", "Cat", "Club", "Point", "Commentaire" } };
                string[,] poolSwimHeader = new string[1, 10] { { "Position", "Numéro", "Nom", "Prénom", "Année", "Cat", "Club", "Perf", "Point", "Commentaire" } };
                foreach (Epreuve ev in epreuves)
                {
                    // Only Series rounds get a block; an event with no Series round adds nothing
                    // to the sheet.
                    foreach(Round round in ev.Rounds.ToList().FindAll(r=>r.RoundType==RoundType.Series))
                    {

                        // results is rebuilt for every round, with one ComputeResults call per
                        // round.
                        results = ResultService.ComputeResults(round);
                        string categoryName = "";
                        // A round with no category gets an empty name, so its title is the event
                        // label followed by a space.
                        if (round.Category != null)
                        {
                            categoryName = round.Category.Name;
                        }
                        if (ev.Type == SpecialityType.EauPlate)
                        {
                            excelcells = workSheet["A" + cursorLineInReport, "J" + cursorLineInReport];
                        }
                        else if (ev.Type == SpecialityType.Cotier)
                        {
                            excelcells = workSheet["A" + cursorLineInReport, "I" + cursorLineInReport];
                        }

                        // Merging first makes the label span the whole title row, and the black
                        // borders then outline the merged block.
                        excelcells.Merge(Type.Missing);
                        excelcells.Value2 = ev.Label + " " + categoryName;
                        excelcells.Style = "HeaderBordure";
                        excelcells.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        excelcells.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        excelcells.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        excelcells.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        excelcells.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        excelcells.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        // The cursor now points at the column header row, one row below the title.
                        cursorLineInReport++;
                
                        // Sorting by position first means the writer helpers receive the rows in
                        // ranking order.
                        results.Sort(Comparer.CompareResultByPosition);
                        if (ev.Type == SpecialityType.EauPlate)
                        {
                            header = workSheet["A" + cursorLineInReport, "J" + cursorLineInReport];
                            header.Value2 = poolSwimHeader;
                            header.Style = "HeaderBordure";
                            cursorLineInReport++;
                            // The writer starts on the row after the header. ev.Number must have a
                            // value, because .Value on an empty nullable throws.
                            WriteGeneralSwimResults(workSheet, results, cursorLineInReport, ev.Number.Value);
                        }
                        else if (ev.Type == SpecialityType.Cotier)
                        {
                            header = workSheet["A" + cursorLineInReport, "I" + cursorLineInReport];
                            header.Value2 = beachHeader;
                            header.Style = "HeaderBordure";
                            cursorLineInReport++;
                            WriteGeneralBeachResults(workSheet, results, cursorLineInReport, ev.Number.Value);


                        }

                        // The blue borders go only on the column header row.
                        header.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        header.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        header.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        header.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        header.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        header.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        // The advance assumes each result takes ev.Number rows. Example: title on
                        // row 1, header on row 2, data from row 3; 4 results with Number 1 bring
                        // the cursor to 7, and +2 makes it 9, leaving rows 7 and 8 empty before
                        // the next title.
                        cursorLineInReport = cursorLineInReport + results.Count()*ev.Number.Value;
                        cursorLineInReport = cursorLineInReport+2;
                
                    }
                }
                // The range ends at the cursor row, where the club title goes; the club rows
                // written after it fall outside, so they get no centring and do not count in this
                // AutoFit.
                Excel.Range all = workSheet["A1", "J" + cursorLineInReport];
                all.Cells.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                all.Cells.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                all.Cells.Columns.AutoFit();

                // Write Club result

                excelcells = workSheet["A" + cursorLineInReport, "C" + cursorLineInReport];

                // The club title is three columns wide (A–C), narrower than the round blocks.
                excelcells.Merge(Type.Missing);
                excelcells.Value2 = "General Club";
                excelcells.Style = "HeaderBordure";
                excelcells.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                excelcells.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                excelcells.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                excelcells.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                excelcells.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                excelcells.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                cursorLineInReport++;

            
            
                // The club rows start one row below the club title. The cursor is not read again,
                // so these rows decide where the sheet ends.
                WriteClubResultMasters(workSheet, cursorLineInReport);

                // SaveAs replaces a file of the same name without asking, Excel's alerts being off.
                // Any exception, here or while filling the sheet, goes on to the caller once the
                // finally block has closed Excel.
                workBook.SaveAs(file.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
            finally
            {
                // The workbook is closed while Excel is still running, Excel is told to quit, and
                // only then are both references passed to ReleaseComObject.
                workBook.Close();
                excelApp.Quit();
                ReleaseComObject(workBook);
                ReleaseComObject(excelApp);
                // Null lets WPF go back to each element's own cursor, also when an exception is
                // leaving the method.
                Mouse.OverrideCursor = null;

            }

        }

        #endregion

        #region "GenerateResultByClub"

        /// <summary>
        /// Writes the header and one row per result (position, club, points) in the order the caller
        /// passes them, and saves the workbook under "Détail", the title, then the event name.
        /// </summary>
        public static void GenerateDetailResultByClub(List<View.ResultByClubData> results, string title)
        {
            // A busy pointer shows during the export; the finally block sets it back to null.
            Mouse.OverrideCursor = Cursors.Wait;

            String folderPath = XMIDataAccessService.Instance.DataFolder;
            // The file name is built from the title and the current event name, so each different
            // title gets its own file for the event; "Détail" keeps it apart from GenerateResultByClub's.
            String fileName = "Détail " + title + " -" + DataAccessService.Instance.CurrentEvent.Name + ".xlsx";
            DirectoryInfo folder = new DirectoryInfo(folderPath);

            if (!folder.Exists)
            {
                folder.Create();
            }

            FileInfo file = new FileInfo(folderPath + "\\" + fileName);

            var excelApp = new Excel.Application();
            excelApp.DisplayAlerts = false;

            // create a new, empty workbook and add it to the collection returned
            // by property Workbooks. The new workbook becomes the active workbook.
            // Add has an optional parameter for specifying a praticular template.
            // Because no argument is sent in this example, Add creates a new workbook.
            Excel.Workbook workBook = excelApp.Workbooks.Add();

            // The default first sheet is used as it is, with no styles, borders or AutoFit, unlike
            // GenerateResultByClub.
            Excel.Worksheet workSheet = workBook.Worksheets[1] as Excel.Worksheet;
            
            // "&18" sets the page header text to 18 points.
            workSheet.PageSetup.CenterHeader = "&18Résultat Détail par Club";
            workSheet.PageSetup.FitToPagesWide = 1;
            workSheet.PageSetup.FitToPagesTall = false;
            workSheet.PageSetup.Zoom = false;
            workSheet.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA4;

            String[,] header = new String[1, 3] { { "Position", "Nom", "Point" } };

            try
            {
                // A 1×3 array fills A1:C1 in one assignment, and the data rows start on row 2 just
                // below it.
                workSheet["A1", "C1"].Value2 = header;
                int cursorLineInReport = 2;
                // Rows follow the list order, and an empty list leaves only the header. Example:
                // three entries fill rows 2, 3 and 4.
                foreach (View.ResultByClubData result in results)
                {
                    workSheet.Cells[cursorLineInReport, 1] = result.Position;
                    workSheet.Cells[cursorLineInReport, 2] = result.Club;
                    workSheet.Cells[cursorLineInReport, 3] = result.Point;
                    cursorLineInReport++;
                }

                // With alerts off, SaveAs replaces an existing file of the same name without a
                // prompt.
                workBook.SaveAs(file.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            finally
            {
                // Same teardown order as the general export: close, quit, release, then restore
                // the cursor.
                workBook.Close();
                excelApp.Quit();
                ReleaseComObject(workBook);
                ReleaseComObject(excelApp);
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Writes a styled Position/Nom/Point table from the rows the caller passes, in their
        /// order, and saves it in the data folder as the title, " -" and the current event name.
        /// The same title for the same event replaces the earlier file, because alerts are off.
        /// </summary>
        public static void GenerateResultByClub(List<View.ResultByClubData> results, string title)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            String folderPath = XMIDataAccessService.Instance.DataFolder;
            // Without the "Détail " prefix, this file sits beside the detail export that has the
            // same title.
            String fileName = title + " -" + DataAccessService.Instance.CurrentEvent.Name + ".xlsx";
            DirectoryInfo folder = new DirectoryInfo(folderPath);

            if (!folder.Exists)
            {
                folder.Create();
            }

            FileInfo file = new FileInfo(folderPath + "\\" + fileName);

            var excelApp = new Excel.Application();
            excelApp.DisplayAlerts = false;

            // create a new, empty workbook and add it to the collection returned
            // by property Workbooks. The new workbook becomes the active workbook.
            // Add has an optional parameter for specifying a praticular template.
            // Because no argument is sent in this example, Add creates a new workbook.
            Excel.Workbook workBook = excelApp.Workbooks.Add();

            Excel.Worksheet workSheet = workBook.Worksheets[1] as Excel.Worksheet;

            workSheet.PageSetup.CenterHeader = "&18Résultat par Club";
            workSheet.PageSetup.FitToPagesWide = 1;
            workSheet.PageSetup.FitToPagesTall = false;
            workSheet.PageSetup.Zoom = false;
            workSheet.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA4;

            String[,] header = new String[1, 3] { { "Position", "Nom", "Point" } };

            // Both cursors are 1-based, as Excel's Cells indexes are.
            int cursorLineInReport = 1;
            int cursorColumnInReport = 1;
            /***************
             * 
             * Super Headeer with Name of Competition
             * 
             * ************/
            addSuperHeader(workBook);


            /***************
             * 
             * Header with column .
             * 
             * ************/

            addHeaderBordure(workBook);


            // Header 
            
            Excel.Range excelcells = workSheet["A" + cursorLineInReport, "C" + cursorLineInReport];
            // The "HeaderBordure" style is assigned only after addSuperHeader and addHeaderBordure
            // have run on the workbook.
            excelcells.Style = "HeaderBordure";
            excelcells.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
            excelcells.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
            excelcells.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
            excelcells.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
            excelcells.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
            excelcells.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
            // The 1×3 array fills A1, B1 and C1 in one assignment.
            excelcells.Value2 = header;

           
            // Data rows start on row 2.
            cursorLineInReport++;
           
            foreach (View.ResultByClubData result in results)
            {
                // The column is reset to 1 for each result, so Position, Club and Point go into A,
                // B and C.
                cursorColumnInReport = 1;
                workSheet.Cells[cursorLineInReport, cursorColumnInReport] = result.Position;
                cursorColumnInReport++;
                workSheet.Cells[cursorLineInReport, cursorColumnInReport] = result.Club;
                cursorColumnInReport++;
                workSheet.Cells[cursorLineInReport, cursorColumnInReport] = result.Point;
                cursorColumnInReport++;
                cursorLineInReport++;

            }
            // The cursor sits one past the last row written, hence the -1. Example: 3 results fill
            // rows 2–4, the cursor ends at 5 and the range is A1:C4; with no results it is A1:C1,
            // the header alone.
            Excel.Range all = workSheet["A1","C"+(cursorLineInReport-1)];
            all.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            all.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            all.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            all.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            all.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            all.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            // AutoFit runs after every row is written, so the widths take in the longest club
            // name.
            all.Columns.AutoFit();

            try
            {
                workBook.SaveAs(file.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The finally block runs whether or not SaveAs succeeds, then Excel is closed and
                // released in the same order as in the other exports.
                workBook.Close();
                excelApp.Quit();
                ReleaseComObject(workBook);
                ReleaseComObject(excelApp);
                Mouse.OverrideCursor = null;

            }
        }

        #endregion

    }
}
