/*
 * Builds two Excel reports through Office interop and also groups final heat results by lane.
 * GenerateKPIProgram writes a grid of team counts, with one row per flat-water epreuve and one
 * column per category. GenerateStartList writes every flat-water epreuve block and then every
 * coastal block on one sheet, listing each team's members and merging cells for values the team
 * shares. Both report methods follow the same order: create the data folder if needed, start Excel
 * with alerts off, fill the first worksheet, save an .xlsx named after the current event, and in
 * finally close, quit and hand both COM references to ReleaseComObject.
 * computeHeatResultsFinalByLane reads only the list it is given, and it sorts that list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Drawing;
using GalneRio.Model;
using System.Reflection;
using GalneRio.Helpers;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        /// <summary>
        /// Collects the results of every final heat and files them by lane. Finals are grouped
        /// under an epreuve key, the heats of each group are gathered, and every heat result is
        /// appended to its lane's list. Within a lane, results follow the order in which groups
        /// were first met, then heat Number, then heat Label.
        /// </summary>
        private static Dictionary<int, List<HeatResult>> computeHeatResultsFinalByLane(List<MeetingElement> mElements) {
            // dictionnaire des résultats par ligne d'eau
            Dictionary<int, List<HeatResult>> dresults = new Dictionary<int,List<HeatResult>>();
            // tri des éléments par ordre de pgm
            mElements.Sort(Comparer.CompareMeetingElementByOrder);
            // dictionnaire des résultats des éléments c'est a dire des rounds
            Dictionary<string, List<Round>> rounds = new Dictionary<string, List<Round>>();
            foreach (MeetingElement me in mElements) {
                // RETRAIT DES ÉPREUVES QUI SONT PAS DES FINALE
                if (me.RoundType == RoundType.Finales) {
                    // ON RECUPERE DU NOM DE L'EPREUVE POUR NE PAS AVOIR LES CATEGORIE
                    string epreuve = "";
                    // For example, a Name of "X-Y-Z" gives the key "Y". Spaces are kept, so "X -
                    // Y" gives " Y", which is a separate key from "Y". A Name with no hyphen makes
                    // index 1 out of range and throws IndexOutOfRangeException.
                    if (me.Epreuve.Number > 1) {
                        epreuve = me.Epreuve.Label;
                    } else {
                        epreuve = me.Epreuve.Name.Split(new char[] { '-' })[1];
                    }

                    // The list is created the first time a key appears, so several finals that
                    // share a key add their rounds to one list.
                    if (!rounds.ContainsKey(epreuve)) {
                        rounds.Add(epreuve, new List<Round>());
                    }
                    rounds[epreuve].Add(me.Round);
                }

            }
            // Flattens the rounds of each key into one list of heats, so heats from different
            // finals under the same key are ordered together below.
            Dictionary<string, List<Heat>> heats = new Dictionary<string, List<Heat>>();
            foreach (KeyValuePair<string, List<Round>> kvp in rounds) {
                if(!heats.ContainsKey(kvp.Key)){
                    heats.Add(kvp.Key, new List<Heat> ());
                }
                foreach(Round r in kvp.Value){
                    heats[kvp.Key].AddRange(r.Heats);
                }
            }
            foreach(KeyValuePair<string,List<Heat>> kvp in heats){
                // Heats are ordered by Number, with Label breaking ties. For example, if two
                // finals both have a heat 1 and a heat 2, both heats 1 come before either heat 2.
                foreach (Heat h in kvp.Value.OrderBy(h => h.Number).ThenBy(h => h.Label).ToList()) {
                    foreach (HeatResult hr in h.HeatResults) {
                        // A lane's list is created from its first result, so only lanes that
                        // actually appear in some result become keys.
                        if (dresults.Keys.Contains(hr.Lane)) {
                            dresults[hr.Lane].Add(hr);
                        } else {
                            List<HeatResult> hrs = new List<HeatResult>();
                            hrs.Add(hr);
                            dresults.Add(hr.Lane, hrs);
                        }
                    }
                }
            }
            // ToDictionary adds the entries in ascending lane order. Lanes first met as 4, 1, 3
            // are added as 1, 3, 4, and the lists themselves are not re-sorted.
            dresults = dresults.OrderBy(kvp => kvp.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            return dresults;
        }

        /// <summary>
        /// Generate the programmes of the competition
        /// The file is stored to the folder of the default repository
        /// </summary>
        public static void GenerateKPIProgram()
        {
            // The file goes into the data folder of XMIDataAccessService, with a name built from
            // the current event's name.
            string folder = XMIDataAccessService.Instance.DataFolder;
            string filename = "KPIProgramme -" + DataAccessService.Instance.CurrentEvent.Name + ".xlsx";

            // create folder
            DirectoryInfo infofolder = new DirectoryInfo(folder);
            // Creates the folder before SaveAs needs it. If the folder already exists, it is left
            // unchanged.
            if (!infofolder.Exists)
            {
                infofolder.Create();
            }

            // The path is joined with a backslash, following Windows conventions.
            FileInfo finfo = new FileInfo(folder + @"\" + filename);

            // Only flat-water epreuves feed the grid. Sorting by name fixes their row order from
            // row 2 down.
            List<Epreuve> epreuves = DataAccessService.Instance.Epreuves.ToList().FindAll(ep => ep.Type == SpecialityType.EauPlate);
            List<Epreuve> epreuvesc = DataAccessService.Instance.Epreuves.ToList().FindAll(ep => ep.Type == SpecialityType.Cotier);

            epreuves.Sort(Comparer.CompareEpreuveByName);
            epreuvesc.Sort(Comparer.CompareEpreuveByName);

            // Starts an Excel instance through COM. Every path after this point reaches the
            // finally block, which closes, quits and releases it.
            Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
            // With alerts off, Excel shows no prompts. For example, SaveAs replaces an existing
            // file of the same name without asking for confirmation.
            excelApp.DisplayAlerts = false;

            // Create a new workBook in the Excel
            Workbook workBook = excelApp.Workbooks.Add(Type.Missing);

            try
            {
                // Get the sheet from the index workSheet
                Worksheet workSheet = workBook.Worksheets[1];
                // Modify the sheet
                workSheet.PageSetup.CenterHeader = "&18KPI Programme";
                // With the &18 size code in the header above, these settings fit every column onto
                // one page width, while FitToPagesTall = false leaves the number of pages in
                // height free. Zoom must be false for the FitToPages values to take effect.
                workSheet.PageSetup.FitToPagesWide = 1;
                workSheet.PageSetup.FitToPagesTall = false;
                workSheet.PageSetup.Zoom = false;
                workSheet.PageSetup.PaperSize = XlPaperSize.xlPaperA4;

                // row and col are shared by both nested loops. row restarts at 1 for each
                // category, and col follows the current category's column.
                int row = 1;
                int col = 1;
                // Records whether col has already been moved onto this category's column by its
                // first epreuve.
                bool categoryEp = false;

                // col goes up for the header, back down, and up again on the first epreuve, so it
                // gains one per category. The first category fills B1 and B2, B3 and so on, and
                // the second fills column C. With an empty flat-water list the second increment
                // never runs, so every category name is written to B1.
                foreach (Category cat in DataAccessService.Instance.Categories)
                {
                    categoryEp = false;
                    row = 1;
                    col++;
                    workSheet.Cells[row, col] = cat.Name;
                    row++;
                    col--;

                    foreach (Epreuve ep in epreuves)
                    {
                        // Column A receives the same epreuve names, in the same rows, once per
                        // category because row restarts at 1.
                        workSheet.Cells[row, 1] = ep.Name;

                        if (!categoryEp)
                        {
                            col++;
                            categoryEp = true;
                        }
                        // Counts the teams of this epreuve whose category Id equals cat.Id. Zero
                        // counts are written too, so every cell in the grid is filled.
                        workSheet.Cells[row, col] = ep.Teams.ToList().FindAll(t => t.Category.Id == cat.Id).Count;
                        row++;
                    }
                }

                // Runs after all values are written so that column widths match the final content.
                workSheet.Cells.Columns.AutoFit();

                // Any exception from SaveAs is passed on to the caller. The workbook is still closed
                // and Excel released in finally.
                workBook.SaveAs(finfo.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception)
            {
                // Rethrows the same exception with its stack trace. The finally block runs either
                // way.
                throw;
            }
            finally
            {
                // The workbook is closed before the application that owns it quits, and both
                // references are released only after Quit.
                workBook.Close(Type.Missing, Type.Missing, Type.Missing);
                excelApp.Quit();
                ReleaseComObject(workBook);
                ReleaseComObject(excelApp);
            }
        }


        /// <summary>
        /// Generate the startLists of the competition
        /// The file is stored to the folder of the default repository
        /// </summary>
        public static void GenerateStartList()
        {
            // Uses the same folder and naming scheme as the KPI report, with the prefix "StartList
            // -".
            string folder = XMIDataAccessService.Instance.DataFolder;
            string filename = "StartList -" + DataAccessService.Instance.CurrentEvent.Name + ".xlsx";

            // create folder
            DirectoryInfo infofolder = new DirectoryInfo(folder);
            if (!infofolder.Exists)
            {
                infofolder.Create();
            }

            FileInfo finfo = new FileInfo(folder + @"\" + filename);

            // Both lists are sorted by name, so their blocks appear in name order.
            List<Epreuve> epreuves = DataAccessService.Instance.Epreuves.ToList().FindAll(ep => ep.Type == SpecialityType.EauPlate);
            List<Epreuve> epreuvesc = DataAccessService.Instance.Epreuves.ToList().FindAll(ep => ep.Type == SpecialityType.Cotier);

            epreuves.Sort(Comparer.CompareEpreuveByName);
            epreuvesc.Sort(Comparer.CompareEpreuveByName);

            // Create an Excel application instance
            Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
            // Alerts are turned off here as well, so an existing start list file is replaced
            // without a prompt.
            excelApp.DisplayAlerts = false;

            // Create a new workBook in the Excel
            Workbook workBook = excelApp.Workbooks.Add(Type.Missing);

            try
            {
                // Get the sheet from the index workSheet
                Worksheet workSheet = workBook.Worksheets[1];
                // Modify the sheet
                workSheet.PageSetup.CenterHeader = "&18StartList";
                workSheet.PageSetup.FitToPagesWide = 1;
                workSheet.PageSetup.FitToPagesTall = false;
                workSheet.PageSetup.Zoom = false;
                workSheet.PageSetup.PaperSize = XlPaperSize.xlPaperA4;
                // Each array is a single row whose width matches its range: 7 cells for A:G and 6
                // for A:F. This lets one Value2 assignment fill a whole header row. The first
                // flat-water header cell is empty because column A holds the team number.
                string[,] header = { { "", "Nom", "Prénom", "Date naiss.", "Categ", "Club", "Temps" } };
                string[,] headerc = { { "Numéro", "Nom", "Prénom", "Date naiss.", "Categ", "Club" } };

                int row = 1;
                int col = 1;
                // Both calls run before any range below is given the "HeaderBordure" style.
                addSuperHeader(workBook);
                addHeaderBordure(workBook);


                // ligne is the 1-based team number within the current epreuve. start is the last
                // row of the current team block, firstLicensed marks the first non-forfeited
                // member of a team, and startHeader is the first data row of the block.
                int ligne = 1;
                string txt = "";
                int start = 0;
                bool firstLicensed = true;
                int startHeader = 0;
                foreach (Epreuve ep in epreuves)
                {
                    // An epreuve with no teams writes no block, but row still advances once at the
                    // end of the loop, which leaves an empty row.
                    if (ep.Teams.Count > 0)
                    {
                        col = 1;
                        ligne = 1;
                        // The label row is merged across A:G. The label is written to A, the
                        // top-left cell of the merge, so it shows across the whole width.
                        Microsoft.Office.Interop.Excel.Range rangeLab = workSheet.Range["A" + row, "G" + row];
                        rangeLab.Merge();
                        rangeLab.Style = "HeaderBordure";
                        workSheet.Cells[row, col] = ep.Label;
                    
                        row++;
                        // The column header row gets blue borders on all four edges and between
                        // its cells.
                        Microsoft.Office.Interop.Excel.Range range = workSheet.Range["A" + row, "G" + row];
                        range.Style = "HeaderBordure";
                        range.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);

                        range.Value2 = header;
                        row++;


                        List<Team> teamsList = ep.Teams.ToList();
                        // The order from CompareTeamByEngagementPerf decides the team numbers that
                        // are written to column A.
                        teamsList.Sort(Comparer.CompareTeamByEngagementPerf);
                        startHeader = row;
                        foreach (Team team in teamsList)
                        {
                            // A forfeited team writes no rows, but ligne still increases for it.
                            // For example, teams 1, a forfeited team, and 3 are shown as 1 and 3.
                            if (!team.IsForfeit)
                            {
                                firstLicensed = true;
                                foreach (Engagement eng in team.Engagements)
                                {
                                    // col is reset to B for each member because columns A, F and G
                                    // are filled only through the team's merged cells.
                                    col = 2;
                                    Licensed licensed = eng.Licensed;
                                    // A forfeited member gets no values, but row still advances
                                    // for it, which leaves a blank line inside the team block.
                                    if (!licensed.IsForfeit)
                                    {
                                        workSheet.Cells[row, col] = licensed.LastName;
                                        col++;
                                        workSheet.Cells[row, col] = licensed.FirstName;
                                        col++;
                                        // Only the year of the birth date is written.
                                        workSheet.Cells[row, col] = licensed.BirthDate.Year;
                                        col++;
                                        // A member without a category gets an empty cell rather
                                        // than a category name.
                                        if (licensed.Category == null)
                                        {
                                            workSheet.Cells[row, col] = "";
                                        }
                                        else
                                        {
                                            workSheet.Cells[row, col] = licensed.Category.Name;
                                        }
                                        col++;
                                        if (firstLicensed)
                                        {
                                            // Last row of this team's block. A team of 4 engagements
                                            // starting at row 10 gives start = 13, so A10:A13, F10:F13
                                            // and G10:G13 are merged; if its first member is forfeited,
                                            // this runs at row 11 and merges A11:A13, F11:F13 and
                                            // G11:G13. This matches the rows used because row advances
                                            // for every engagement, forfeited or not.
                                            start = row + team.Engagements.Count - team.Engagements.IndexOf(eng) - 1;
                                            if (ep.Type == SpecialityType.EauPlate)
                                            {
                                                // Column A shows the team number, merged over every
                                                // row of the team.
                                                Microsoft.Office.Interop.Excel.Range range1 = workSheet.Range["A" + row, "A" + start];
                                                range1.Merge();
                                                range1.Value2 = ligne;
                                            }
                                            Microsoft.Office.Interop.Excel.Range range2 = workSheet.Range["F" + row, "F" + start];
                                            range2.Merge();
                                            range2.Value2 = licensed.Club.Name;
                                            Microsoft.Office.Interop.Excel.Range range3 = workSheet.Range["G" + row, "G" + start];
                                            range3.Merge();
                                            // Column G shows the performance of the team's first
                                            // non-forfeited engagement, formatted by
                                            // DateUtil.FormatTimeForExcel, as the team's time.
                                            txt = DateUtil.FormatTimeForExcel(eng.Perf);
                                            range3.Value2 = txt;
                                            firstLicensed = false;
                                        }
                                    }
                                   row++;
                                }
                            }
                        ligne++;
                        }
                        // Draws a black grid over the epreuve's data rows. If every team was
                        // forfeited, row - 1 is the header row, so the range covers the header row
                        // and the empty row below it.
                        Microsoft.Office.Interop.Excel.Range range4 = workSheet.Range["A" + startHeader, "G" + (row - 1)];
                        range4.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        range4.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        range4.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        range4.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        range4.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        range4.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    }
                    // Leaves one empty row between epreuve blocks.
                    row++;
                }

                // row is not reset here, so the coastal blocks continue below the last flat-water
                // block on the same sheet.
                foreach (Epreuve ep in epreuvesc)
                {
                    if (ep.Teams.Count > 0)
                    {
                        col = 1;
                        ligne = 1;
                        // Coastal blocks span six columns, A:F, because they have no time column.
                        Microsoft.Office.Interop.Excel.Range rangeLab = workSheet.Range["A" + row, "F" + row];
                        rangeLab.Merge();
                        rangeLab.Style = "HeaderBordure";
                        workSheet.Cells[row, col] = ep.Label;

                        row++;
                        Microsoft.Office.Interop.Excel.Range range = workSheet.Range["A" + row, "F" + row];
                        range.Style = "HeaderBordure";
                        range.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
                        range.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);

                        range.Value2 = headerc;
                        row++;

                        // Teams are ordered by club name and then by the team's LastName. There is
                        // no performance order and no team number.
                        List<Team> teamsList = (from team in ep.Teams.ToList() select team).OrderBy(team => team.Club.Name).ThenBy(team => team.LastName).ToList();
                        startHeader = row;
                        foreach (Team team in teamsList)
                        {
                            if (!team.IsForfeit)
                            {
                                firstLicensed = true;
                                foreach (Engagement eng in team.Engagements)
                                {
                                    // col starts at A because each member's OrderNumber is written
                                    // in its own row instead of a merged team cell.
                                    col = 1;
                                    Licensed licensed = eng.Licensed;
                                    if (!licensed.IsForfeit)
                                    {
                                        workSheet.Cells[row, col] = licensed.OrderNumber;
                                        col++;
                                        workSheet.Cells[row, col] = licensed.LastName;
                                        col++;
                                        workSheet.Cells[row, col] = licensed.FirstName;
                                        col++;
                                        workSheet.Cells[row, col] = licensed.BirthDate.Year;
                                        col++;
                                        if (licensed.Category == null)
                                        {
                                            workSheet.Cells[row, col] = "";
                                        }
                                        else
                                        {
                                            workSheet.Cells[row, col] = licensed.Category.Name;
                                        }
                                        col++;
                                    
                                        if (firstLicensed)
                                        {
                                            // Same block arithmetic as for flat water: club merged
                                            // from this row to the team's last row.
                                            start = row + team.Engagements.Count - team.Engagements.IndexOf(eng) - 1;
                                            Microsoft.Office.Interop.Excel.Range range2 = workSheet.Range["F" + row, "F" + start];
                                            range2.Merge();
                                            range2.Value2 = licensed.Club.Name;
                                        
                                            firstLicensed = false;
                                        }
                                    }
                                   row++;
                                }
                            }
                        }
                        // Uses the same black grid as the flat-water blocks, limited to A:F.
                        Microsoft.Office.Interop.Excel.Range range4 = workSheet.Range["A" + startHeader, "F" + (row - 1)];
                        range4.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        range4.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        range4.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        range4.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        range4.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        range4.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                    }
                    // Leaves one empty row between coastal blocks.
                    row++;
                }

                // Widths are fitted once, after both flat-water and coastal blocks are written.
                workSheet.Cells.Columns.AutoFit();

                // Any failure from SaveAs reaches the caller after the finally block has run.
                workBook.SaveAs(finfo.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Cleanup runs in the same order as in GenerateKPIProgram, whether the save
                // succeeds or fails.
                workBook.Close(Type.Missing, Type.Missing, Type.Missing);
                excelApp.Quit();
                ReleaseComObject(workBook);
                ReleaseComObject(excelApp);
            }

        }
    }
}
