/*
 * Builds an Excel results workbook for one round and saves it as Result-<epreuve label>.xlsx under
 * the Resultat folder of the meeting that holds the round. It gets the round's results from
 * ResultService, sorts them, and finds the owning meeting element by scanning the current event's
 * meetings. Through Excel Interop it adds a "Resultat" sheet with page setup, a category line, a
 * title row and one block of rows per team. The workbook is then saved. The finally block closes
 * the workbook, quits Excel, releases the COM objects and resets the wait cursor, whether or not
 * the save succeeds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Excel = Microsoft.Office.Interop.Excel;
using GalneRio.Model;
using System.IO;
using System.Drawing;
using GalneRio.Helpers;
using System.Linq;
using ClosedXML.Excel;




namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        public static void GenerateRoundSwimResult(Round selectedRound)
        {
            // The wait cursor is cleared in the finally block, so it is reset even when building
            // or saving the sheet throws.
            Mouse.OverrideCursor = Cursors.Wait;
            List<Result> results = ResultService.ComputeResults(selectedRound);
            // Rows are written in list order, so the sheet's order is whatever this comparer
            // produces.
            results.Sort(Comparer.CompareResultByPosition);
            List<Meeting> meetings = DataAccessService.Instance.CurrentEvent.Meetings.ToList();
            MeetingElement me = null;

            // The search does not stop at the first match, so if several elements contain the
            // round, the last one found wins. The round is expected to belong to some element,
            // because me.Meeting is read right after.
            foreach (Meeting m in meetings)
            {
                foreach (MeetingElement element in m.MeetingElements)
                {
                    if (element.Rounds.Contains(selectedRound))
                    {
                        me = element;
                    }
                }
            }

            String path = System.IO.Path.Combine(XMIDataAccessService.Instance.DataFolder, me.Meeting.Label, "Resultat");

            // Slashes in the label are turned into dashes so the label cannot add extra folder
            // levels to the file path.
            String epreuveLabel = selectedRound.Epreuve.Label.Replace("/", "-");
            String fileName = "Result-" + epreuveLabel;
            fileName = fileName.Replace("/", "-");
            String fullFileName = fileName + ".xlsx";
            DirectoryInfo di = new DirectoryInfo(path);

            // The Resultat folder is created if it is missing, so SaveAs has a folder to write
            // into.
            if (!di.Exists)
            {
                di.Create();
            }

            FileInfo fi = new FileInfo(path + @"\" + fullFileName);

            Excel.Application xlApp = new Excel.Application();
            // Turning off alerts lets SaveAs overwrite an existing file of the same name without
            // asking.
            xlApp.DisplayAlerts = false;
            Excel.Workbook xlWB = xlApp.Workbooks.Add(Type.Missing);
            try
            {
                Excel.Worksheet xlSht = xlWB.Worksheets[1];

                Excel.Sheets xlSheets = null;
                int line = 1;
                int col = 1;
                int lastLine = 0;
                // These calls run before any cell gets the "HeaderBordure" style, which the
                // category and title rows assign below.
                addSuperHeader(xlWB);
                addHeaderBordure(xlWB);

                xlSheets = xlWB.Sheets;
                // The new sheet goes after the first sheet, and every later write targets it.
                xlSht = xlWB.Worksheets.Add(
                    Type.Missing, xlSheets[1],
                    Type.Missing, Excel.XlSheetType.xlWorksheet);
                xlSht.Name = "Resultat";
                // In Excel header codes, &18 sets an 18-point font for the file name, and &P / &N
                // prints the page number over the total page count.
                xlSht.PageSetup.CenterHeader = "&18" + fileName;
                xlSht.PageSetup.RightFooter = "&P / &N";
                xlSht.PageSetup.BottomMargin = 60;
                xlSht.PageSetup.TopMargin = 29.16;
                xlSht.PageSetup.LeftMargin = 0.64;
                xlSht.PageSetup.RightMargin = 0.64;
                xlSht.PageSetup.FooterMargin = 0.76;
                xlSht.PageSetup.HeaderMargin = 0.76;
                // With Zoom off, the sheet is scaled to one page wide, and FitToPagesTall = false
                // lets it run onto as many pages as needed.
                xlSht.PageSetup.FitToPagesWide = 1;
                xlSht.PageSetup.FitToPagesTall = false;
                xlSht.PageSetup.Zoom = false;
                xlSht.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA4;

                // Rows start at 2: the category label goes in row 2, the title row in row 3 and
                // team data from row 4.
                line += 1;

                Excel.Range cellRange = null;
                String startCell = "";
                String endCell = "";
                int rcount = selectedRound.Heats.Count;


                // A 1×6 array, so assigning it to A:F puts one heading in each column.
                string[,] title = new string[1, 6]
                    {
                    { "Position", "Nom", "Prénom", "Categ", "Club", "Resultat" }

                    };

                col = 1;

                int teamLastLine = 1;
                bool isFirst = true;

                //Header Annexe
                cellRange = xlSht.get_Range("A" + line, "F" + line);
                cellRange.Font.Color = 16711680;
                cellRange.Interior.Color = 16119260;

                String categoryLabel = "";
                if (selectedRound.Category != null)
                {
                    categoryLabel = selectedRound.Category.Name;
                }

                // A range with no category gets an empty label, so the header line still exists.
                cellRange.Value2 = categoryLabel;
                cellRange.Style = "HeaderBordure";

                line += 1;

                startCell = "A" + line;
                endCell = "F" + line;

                cellRange = xlSht.get_Range(startCell, endCell);
                cellRange.Style.Font.Bold = true;
                cellRange.Font.Color = 16711680;
                cellRange.Interior.Color = 16119260;
                cellRange.Value2 = title;
                cellRange.Style = "HeaderBordure";
                cellRange.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(Color.Blue);
                cellRange.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(Color.Blue);
                cellRange.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(Color.Blue);
                cellRange.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(Color.Blue);
                cellRange.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = ColorTranslator.ToOle(Color.Blue);
                cellRange.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = ColorTranslator.ToOle(Color.Blue);

                int firstLine = 0;
                line += 1;
                firstLine = line;
            

                // Each result fills one row per engagement of its team. Position, club and result
                // are merged down the team's rows.
                foreach (Result r in results)
                {
                    isFirst = true;
                    foreach (Engagement e in r.HeatResult.CurrentTeam.Engagements)
                    {
                        if (isFirst)
                        {
                            // Example: a team of 3 starting at row 4 gives teamLastLine = 4 + 3 −
                            // 1 = 6. A4:A6, E4:E6 and F4:F6 are merged, names fill B–D on rows 4,
                            // 5 and 6, and line ends at 7.
                            teamLastLine = line + r.HeatResult.CurrentTeam.Engagements.Count -1;
                            Excel.Range posCell = xlSht.get_Range("A" + line, "A" + teamLastLine);
                            posCell.Merge(Type.Missing);
                            posCell.Value2 = r.Position;

                            Excel.Range clubCell = xlSht.get_Range("E" + line, "E" + teamLastLine);
                            clubCell.Merge(Type.Missing);
                            // The club shown is the club of the team's first engagement.
                            clubCell.Value2 = e.Licensed.Club.Name;

                            Excel.Range perfCell = xlSht.get_Range("F" + line, "F" + teamLastLine);
                            perfCell.Merge(Type.Missing);

                            if (r.IsDisqualified)
                            {
                                // A disqualified team shows "DQ" with any disqualification
                                // description appended directly after it, with no separator. Other
                                // teams show their formatted performance.
                                String prefix = "DQ";
                                if (!String.IsNullOrEmpty(r.HeatResult.DisqDescription))
                                { 
                                    prefix=prefix+r.HeatResult.DisqDescription;
                                }
                                perfCell.Value2 = prefix;
                            }
                            else
                            {
                                perfCell.Value2 = DateUtil.FormatTimeForExcel(r.HeatResult.Perf);
                            }
                            isFirst = false;
                        }

                        // Columns B to D (last name, first name, category) are written on each
                        // engagement's own row.
                        col = 2;

                        xlSht.Cells[line, col] = e.Licensed.LastName;
                        col++;
                        xlSht.Cells[line, col] = e.Licensed.FirstName;
                        col++;
                        xlSht.Cells[line, col] = e.Licensed.Category.Name;
                        col++;

                        line += 1;
                    }
                }

                // line already points one row past the last written row, so stepping back one
                // gives the bottom of the data block.
                lastLine = line - 1;

                // cadre nom
                cellRange = xlSht.get_Range("A" + firstLine, "F" + lastLine);
                cellRange.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(Color.Black);
                cellRange.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(Color.Black);
                cellRange.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(Color.Black);
                cellRange.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(Color.Black);
                cellRange.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = ColorTranslator.ToOle(Color.Black);
                cellRange.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = ColorTranslator.ToOle(Color.Black);


                // This range starts at A1 and ends one row below the data. Alignment and column
                // autofit cover the headers as well as the data.
                cellRange = xlSht.get_Range("A1", "F" + line);
                cellRange.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                cellRange.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                cellRange.Cells.Columns.AutoFit();

                // save the workbook

                // A failed save, like any error while filling the sheet, reaches the caller once
                // the finally block has closed Excel and restored the cursor.
                xlWB.SaveAs(fi.FullName);

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Need all following code to clean up and remove all references!!!
                xlWB.Close();


                // The workbook is closed and Excel quit before the COM references are released, so
                // no hidden Excel process keeps running.
                xlApp.Quit();
                // Release com objects to fully kill excel process from running in the background
                ReleaseComObject(xlWB);
                ReleaseComObject(xlApp);

                // Resetting to null returns control of the cursor to WPF's normal cursor handling.
                Mouse.OverrideCursor = null;
            }
        }
    }
}
