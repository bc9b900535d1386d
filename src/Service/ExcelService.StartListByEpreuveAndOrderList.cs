/*
 * Builds two Excel workbooks by driving Excel through COM interop: a start list grouped by event,
 * and a list of competitor order numbers. Each method sets the wait cursor, makes sure the target
 * folder exists, starts an Excel instance and adds a workbook, then writes cells one at a time
 * while a row counter i and a column counter j advance. Both call addSuperHeader and
 * addHeaderBordure on the new workbook before any range is given the SuperHeader or HeaderBordure
 * style by name. The workbook is saved with SaveAs, and the finally block closes the workbook
 * without saving, quits Excel, releases both COM objects and restores the cursor.
 */
using ClosedXML.Excel;
using GalneRio.Helpers;
using GalneRio.Model;

using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        /// <summary>
        /// Writes StartList.xlsx into Documents\GalneRio\&lt;event name&gt;, one block per event
        /// that has teams: a merged title row, a blue-bordered column header, then one row per
        /// non-forfeit team. Shows the wait cursor until the finally block clears it.
        /// </summary>
        public static void GenerateStartListByEpreuve()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            // SpecialFolder.Personal is the user's Documents folder on Windows, so the event name
            // becomes a subfolder under Documents\GalneRio.
            string fullDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GalneRio\\" + DataAccessService.Instance.CurrentEvent.Name);
            string fileName = "StartList.xlsx";

            // The folder is created when missing so that SaveAs has a place to write.
            DirectoryInfo dInfo = new DirectoryInfo(fullDirectory);
            if(dInfo.Exists == false)
                dInfo.Create();

            FileInfo fInfo = new FileInfo(fullDirectory + "\\" + fileName);

            // Sorting a copied list leaves the order of DataAccessService.Instance.Epreuves
            // unchanged.
            var epreuves = DataAccessService.Instance.Epreuves.ToList();
            epreuves.Sort(Comparer.CompareEpreuveByName);

            var excelApp = new Microsoft.Office.Interop.Excel.Application();
            // With alerts off, SaveAs replaces an existing StartList.xlsx without a prompt.
            excelApp.DisplayAlerts = false;
            var excelWorkbook = excelApp.Workbooks.Add();
            try
            {
                // Worksheet indexes in the Excel object model start at 1, so this is the first
                // sheet of the new workbook.
                Microsoft.Office.Interop.Excel.Worksheet excelWorksheet = excelWorkbook.Worksheets[1];
                // In an Excel header, &18 sets the font size to 18 points for the text that
                // follows.
                excelWorksheet.PageSetup.CenterHeader = "&18StartList";
                // One page wide with the height left open lets long lists run over several pages;
                // Zoom must be false for the FitToPages settings to take effect.
                excelWorksheet.PageSetup.FitToPagesWide = 1;
                excelWorksheet.PageSetup.FitToPagesTall = false;
                excelWorksheet.PageSetup.Zoom = false;
                excelWorksheet.PageSetup.PaperSize = Microsoft.Office.Interop.Excel.XlPaperSize.xlPaperA4;
                // A 1×7 array assigned to Value2 of a seven-cell row fills A to G in one call; the
                // blank first heading sits over the rank or order-number column.
                string[,] excelHeader = new string[1, 7] { { "", "Nom", "Prénom", "Date naiss.", "Club", "Categ", "Temps" } };

                // i is the current sheet row and j the current column, both counted from 1 as
                // Excel does.
                int i = 1;
                int j = 1;
                addSuperHeader(excelWorkbook);
                addHeaderBordure(excelWorkbook);

                /* Set Super Header */
                Microsoft.Office.Interop.Excel.Range headerRange = excelWorksheet.Range["A1", "G1"];
                headerRange.Merge();

                headerRange.Value2 = "StartList " + DataAccessService.Instance.CurrentEvent.Name;
                headerRange.Style = "SuperHeader";
                // i becomes 2, and each event block raises i again before writing its title, so
                // row 2 stays blank and the first event title lands on row 3.
                i++;

                List<Team> teamsOfEpreuve = null;
                int nbTeamPerfGreater = 1;
                string engageLastName = "";
                string engageFirstName = "";
                string engagYear = "";
                string engagClub = "";
                string engagCat = "";
                string engagOrder = "";
                string engagPerf = "";
                Licensed licEngage = null;
                int memberCount = 0;
                string rangeKey1 = "";
                string rangeKey2 = "";
                foreach (Epreuve ep in epreuves)
                {
                    // An event with no teams gets no block at all, but an event whose teams are
                    // all forfeit still gets a title row and a header row with nothing below them.
                    if (ep.Teams.Count > 0)
                    {
                        j = 1;
                        nbTeamPerfGreater = 1;
                        i++;

                        rangeKey1 = "A" + i;
                        rangeKey2 = "G" + i;

                        Microsoft.Office.Interop.Excel.Range cellRange = excelWorksheet.Range[rangeKey1, rangeKey2];
                        cellRange.Merge();
                        cellRange.Style = "HeaderBordure";

                        // The label goes into column A, the top-left cell of the merged range,
                        // which is where a merged area takes its value from.
                        excelWorksheet.Cells[i, j] = ep.Label;
                        i++;

                        rangeKey1 = "A" + i;
                        rangeKey2 = "G" + i;
                        Microsoft.Office.Interop.Excel.Range cellRange2 = excelWorksheet.Range[rangeKey1, rangeKey2];

                        cellRange2.Style = "HeaderBordure";

                        cellRange2.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        cellRange2.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        cellRange2.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        cellRange2.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        cellRange2.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        cellRange2.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);

                        cellRange2.Value2 = excelHeader;
                        // Number must have a value here, because Nullable.Value throws
                        // InvalidOperationException otherwise; the export then stops, and the
                        // finally block still closes Excel.
                        int nbInList = ep.Number.Value;

                        // Team rows begin right under the header; for the first event that means
                        // title on row 3, header on row 4 and the first team on row 5.
                        i++;

                        teamsOfEpreuve = ep.Teams.ToList();
                        // Still-water events are ordered by engagement performance, and coastal
                        // events by club name and then team last name; any other type keeps the
                        // order of ep.Teams.
                        if (ep.Type == SpecialityType.EauPlate)
                        {
                            teamsOfEpreuve.Sort(Comparer.CompareTeamByEngagementPerf);
                        }
                        else if (ep.Type == SpecialityType.Cotier)
                        {
                            teamsOfEpreuve = teamsOfEpreuve.Select(team => team).OrderBy(team => team.Club.Name).ThenBy(team => team.LastName).ToList();
                        }



                        foreach (Team t in teamsOfEpreuve)
                        {
                            // Forfeit teams get no row and do not raise the rank counter, so ranks
                            // stay consecutive among the teams that are written.
                            if (!t.IsForfeit)
                            {
                                j = 1;

                                // These values are reset for every team because they are declared
                                // outside the loops and built up by appending.
                                engageLastName = "";
                                engageFirstName = "";
                                engagYear = "";
                                engagClub = "";
                                engagCat = "";
                                engagOrder = "";
                                engagPerf = "";
                                memberCount = 0;

                                // Only non-forfeit members count; for each one after the first, a
                                // newline is added before its value, so a team with order numbers
                                // 12 and 15 gets engagOrder "12\n15" and shows them on stacked
                                // lines.
                                foreach (Engagement eng in t.Engagements)
                                {
                                    licEngage = eng.Licensed;
                                    if (!licEngage.IsForfeit)
                                    {
                                        if (memberCount != 0)
                                        {
                                            engageLastName += "\n";
                                            engageFirstName += "\n";
                                            engagYear += "\n";
                                            engagClub += "\n";
                                            engagCat += "\n";
                                            engagOrder += "\n";
                                        }
                                        else
                                            engagPerf = DateUtil.FormatTimeForExcel(eng.Perf);

                                        engageLastName += eng.Licensed.LastName;
                                        engageFirstName += eng.Licensed.FirstName;
                                        engagYear += eng.Licensed.BirthDate.ToString("yyyy");
                                        engagClub += eng.Licensed.Club.Name;
                                        // The category is looked up from the birth year; when none
                                        // matches, nothing is added for that member, so the lines
                                        // in engagCat can fall out of step with the other columns.
                                        Category category = DataAccessService.Instance.GetCategoryByYear(licEngage.BirthDate.Year);
                                        if (category != null)
                                            engagCat += category.Name;
                                        else
                                        {
                                            engagCat = engagCat ?? "";
                                        }
                                        engagOrder += eng.Licensed.OrderNumber;

                                        memberCount++;
                                    }
                                }

                                // Column A holds the rank for still-water events (1, 2, 3… in the
                                // sorted order) and the joined member order numbers for coastal
                                // events; for any other type it stays empty, but j still moves on
                                // to column B.
                                if (t.Epreuve.Type == SpecialityType.EauPlate)
                                {
                                    excelWorksheet.Cells[i, j] = nbTeamPerfGreater;
                                }
                                else if (t.Epreuve.Type == SpecialityType.Cotier)
                                {
                                    excelWorksheet.Cells[i, j] = engagOrder;
                                }
                                j++;

                                excelWorksheet.Cells[i, j] = t.LastName; j++;
                                excelWorksheet.Cells[i, j] = t.FirstName; j++;
                                excelWorksheet.Cells[i, j] = t.Year; j++;
                                excelWorksheet.Cells[i, j] = t.Club.Name; j++;
                                string catExp = "";
                                if (t.Category != null)
                                    catExp = t.Category.Name;
                                excelWorksheet.Cells[i, j] = catExp; j++;

                                // Column G lines up with the Temps heading; its number format
                                // shows minutes, seconds and hundredths with a comma as the
                                // decimal separator.
                                excelWorksheet.Cells[i, j] = engagPerf;
                                excelWorksheet.Cells[i, j].NumberFormat = "mm:ss,00";
                                j++;


                                // Each written team row gets black borders across A to G, inside
                                // lines included.
                                Microsoft.Office.Interop.Excel.Range aRange = excelWorksheet.Range["A" + i, "G" + i];
                                aRange.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                aRange.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                aRange.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                aRange.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                aRange.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                                aRange.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

                                // This runs after every row and sizes the columns to the content
                                // so far; the call after the last row sets the final widths.
                                excelWorksheet.Cells.Columns.AutoFit();

                                i++;
                                nbTeamPerfGreater++;
                            }
                        }

                        // Together with the increment at the start of the next block, this leaves
                        // two blank rows between event blocks.
                        i++;
                    }
                }

                // A failed save (file open in Excel, path not writable) is passed on to the caller.
                // The finally block still closes Excel and restores the cursor.
                excelWorkbook.SaveAs(fInfo.FullName);
            }
            catch (Exception)
            {
                // A bare throw passes the exception on with its original stack trace; the finally
                // block runs before it reaches the caller.
                throw;
            }
            finally
            {

                // Close and Quit must come before the COM objects are released, or an Excel
                // process can be left running with no window. Close(false) does not ask to save
                // a workbook whose SaveAs failed.
                excelWorkbook.Close(false);
                excelApp.Quit();
                ReleaseComObject(excelWorkbook);
                ReleaseComObject(excelApp);
                // Clearing the cursor here means a failed export does not leave the wait cursor
                // showing.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Writes one row per non-official licensee, showing order number, name, category and club,
        /// under a single bordered header in a file named after the current event.
        /// </summary>
        public static void GenerateOrderList()
        {
            Mouse.OverrideCursor = Cursors.Wait;

            // Unlike the start list, this file goes to the data folder of XMIDataAccessService
            // rather than to Documents.
            string fullDirectory = XMIDataAccessService.Instance.DataFolder;
            string fileName = "OrderList -"+DataAccessService.Instance.CurrentEvent.Name+ ".xlsx";

            DirectoryInfo dInfo = new DirectoryInfo(fullDirectory);
            if (dInfo.Exists == false)
                dInfo.Create();

            FileInfo fInfo = new FileInfo(fullDirectory + "\\" + fileName);

            var excelApp = new Microsoft.Office.Interop.Excel.Application();
            excelApp.DisplayAlerts = false;
            var excelWorkbook = excelApp.Workbooks.Add();
            try
            {
                Microsoft.Office.Interop.Excel.Worksheet excelWorksheet = excelWorkbook.Worksheets[1];
                // The sheet is renamed so the tab reads Order List instead of Excel's default
                // name.
                excelWorksheet.Name = "Order List";
                excelWorksheet.PageSetup.CenterHeader = "&18Order List";
                excelWorksheet.PageSetup.FitToPagesWide = 1;
                excelWorksheet.PageSetup.FitToPagesTall = false;
                excelWorksheet.PageSetup.Zoom = false;
                excelWorksheet.PageSetup.PaperSize = Microsoft.Office.Interop.Excel.XlPaperSize.xlPaperA4;
                addSuperHeader(excelWorkbook);
                addHeaderBordure(excelWorkbook);
                string[,] excelHeader = new string[1, 5] { { "Numéro", "Nom", "Prénom", "Catégorie", "Club" } };


                // Sorting is by club name, then by the text of Gender, so gender groups follow the
                // alphabetical order of the enum names and not their numeric values, then by full
                // name.
                List<Licensed> licensedList = DataAccessService.Instance.Licenseds.ToList()
                    .Select(lic => lic)
                    .OrderBy(lic => lic.Club.Name)
                    .ThenBy(lic => lic.Gender.ToString())
                    .ThenBy(lic => lic.FullName)
                    .ToList();

                int i = 1;
                int j = 1;

                string rangeKey1 = "";
                string rangeKey2 = "";

                // The header goes on row 1, spanning A to E; this sheet has no merged title row
                // above it.
                rangeKey1 = "A" + i;
                rangeKey2 = "E" + i;
                Microsoft.Office.Interop.Excel.Range cellRange2 = excelWorksheet.Range[rangeKey1, rangeKey2];

                cellRange2.Style = "HeaderBordure";

                cellRange2.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                cellRange2.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                cellRange2.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                cellRange2.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                cellRange2.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                cellRange2.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);

                // The five headings fill A1 to E1 in one assignment, in the same order as the
                // values written into each row below.
                cellRange2.Value2 = excelHeader;

                // The header row is kept so the border range below can start from it.
                int headerRow = i;

                foreach (Licensed lic in licensedList)
                {
                    // Officials are skipped, and i only advances for written rows, so data rows
                    // follow one another with no gaps.
                    if(lic.IsOfficial == false)
                    {
                        j = 1;
                        i++;
                        excelWorksheet.Cells[i, j] = lic.OrderNumber;
                        j++;
                        excelWorksheet.Cells[i, j] = lic.LastName;
                        j++;
                        excelWorksheet.Cells[i, j] = lic.FirstName;
                        j++;
                        // A licensee with no category gets an empty cell, so the row keeps its
                        // five columns.
                        excelWorksheet.Cells[i, j] = (lic.Category != null ? lic.Category.Name : "");
                        j++;
                        excelWorksheet.Cells[i, j] = lic.Club.Name;

                    }
                }

                // The borders cover the header and every data row in one range; when no
                // non-official licensee exists, i is still 1 and the range is just A1:E1.
                Microsoft.Office.Interop.Excel.Range aRange = excelWorksheet.Range["A" + headerRow, "E" + i];
                aRange.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                aRange.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                aRange.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                aRange.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                aRange.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                aRange.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

                // Column widths are fitted once, after all rows are written.
                excelWorksheet.Cells.Columns.AutoFit();

                // Save failures are passed on here as well; cleanup in finally always runs.
                excelWorkbook.SaveAs(fInfo.FullName);
            }
            catch (Exception)
            {
                // The exception goes on to the caller unchanged, after the finally block has shut
                // Excel down.
                throw;
            }
            finally
            {
                
                // Cleanup mirrors the start list: close without saving, quit Excel, release the
                // workbook before the application, then clear the cursor.
                excelWorkbook.Close(false);
                excelApp.Quit();
                ReleaseComObject(excelWorkbook);
                ReleaseComObject(excelApp);                
                Mouse.OverrideCursor = null;
            }
        }
    }
}
