/*
 * Builds the Excel timing sheets for one round, with one worksheet per lane, and saves them as an
 * .xlsx file under the user's documents folder in a subfolder for the current event. It groups
 * every heat result of the round by lane, then writes each lane's entrants under a title and a
 * header row, leaving four blank time columns to fill in by hand. A hidden Excel instance does the
 * work through COM. The finally block always closes Excel and restores the cursor, even when the
 * save fails.
 */
using System;
using System.IO;
using System.Windows.Input;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using GalneRio.Helpers;
using GalneRio.Model;
using ClosedXML.Excel;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {

        public static void GenerateChronoSheet(Model.Round round)
        {
            // The wait cursor stays on until the finally block resets it to null.
            Mouse.OverrideCursor = Cursors.Wait;

            var directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GalneRio\\" + DataAccessService.Instance.CurrentEvent.Name + "\\Chrono\\");
            var fileName = "Chrono - " + round.Epreuve.Label + ".xlsx";
            // Windows does not allow "*" in file names, and event labels can contain it, so each
            // one becomes "x".
            fileName = fileName.Replace("*", "x");

            DirectoryInfo di = new DirectoryInfo(directoryPath);
            if (!di.Exists)
            {
                di.Create();
            }
            FileInfo file = new FileInfo(directoryPath + "\\" + fileName);


            Excel.Application xlApp = new Excel.Application();
            // The hidden Excel must not ask whether to replace the sheet of an earlier run, or
            // whether to save when the save failed: nobody could answer.
            xlApp.DisplayAlerts = false;
            Excel.Workbook workbook = xlApp.Workbooks.Add(Type.Missing);
            try
            {
                Excel.Worksheet ws = null;


                // Because the heats are sorted with Comparer.CompareHeatByNumber before grouping,
                // each lane's list keeps the heat order.
                List<Model.Heat> heats = round.Heats.ToList();
                heats.Sort(Comparer.CompareHeatByNumber);

                Dictionary<int, List<Model.HeatResult>> lanes = new Dictionary<int, List<Model.HeatResult>>();

                foreach (Model.Heat heat in heats)
                {
                    foreach (Model.HeatResult hr in heat.HeatResults)
                    {
                        // The first result seen for a lane creates that lane's list, and later
                        // results are appended to it.
                        if (lanes.Keys.Contains(hr.Lane))
                        {
                            lanes[hr.Lane].Add(hr);
                        }
                        else
                        {
                            var results = new List<Model.HeatResult>();
                            results.Add(hr);
                            lanes.Add(hr.Lane, results);
                        }
                    }
                }
                // Rebuilding the dictionary from an OrderBy on the key sets the order in which the
                // lane sheets are created.
                lanes = lanes.OrderBy(kvp => kvp.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);


                string[,] title = {
                    {
                        "Série", "Nom","Prénom","Club","Temps 1 ","Temps 2 ","Temps 3","Temps Total" 
                    }
                };
                Excel.Range range = null;
                int row = 1;
                int col = 3;
                string a1 = "";
                string a2 = "";
                string nom = "";
                string prenom = "";
                string club = "";
                int count = 0;



                foreach (KeyValuePair<int, List<Model.HeatResult>> lane in lanes)
                {
                    // Worksheets.Add with no arguments inserts the new sheet before the active
                    // one, so a later lane's sheet lands in front of the earlier ones.
                    ws = (Excel.Worksheet)workbook.Worksheets.Add();
                    ws.Name = "Ligne " + lane.Key;

                

                    ws.PageSetup.FitToPagesWide = 1;
                    // FitToPagesTall set to false allows as many pages down as the rows need, and
                    // Zoom must be false for the fit-to-pages settings to apply.
                    ws.PageSetup.FitToPagesTall = false;
                    ws.PageSetup.Zoom = false;

                    ws.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA4;
                    ws.PageSetup.Orientation = Excel.XlPageOrientation.xlLandscape;


                    row = 1;
                    var titleRange = ws.Range["A1", "H1"];
                    titleRange.Merge();
                    titleRange.Value2 = round.Epreuve.Label + " - Ligne " + lane.Key;


                    row++;
                    a1 = "A" + row;
                    a2 = "H" + row;
                    range = ws.Range[a1, a2];
                    range.Style.Font.Bold = true;
                    range.Font.Color = 16711680;
                    range.Interior.Color = 16119260;
                    // The 1×8 array fills the eight cells from A to H of the header row, one value
                    // per cell.
                    range.Value2 = title;

                    range.Columns.AutoFit();


                    row++;
                    foreach (Model.HeatResult hr in lane.Value)
                    {
                        col = 1;
                        nom = "";
                        prenom = "";
                        club = "";
                        count = 0;

                        // A team can have several licensees. Their names, first names and clubs
                        // are stacked in a single cell with newlines, and count keeps the first
                        // one from starting with a newline. For a team of two, the name cell holds
                        // "A\nB".
                        foreach (Model.Licensed l in hr.CurrentTeam.GetRelatedLicenseds())
                        {
                            if (count != 0)
                            {
                                nom += "\n";
                                prenom += "\n";
                                club += "\n";
                            }
                            nom += l.LastName;
                            prenom += l.FirstName;
                            club += l.Club.Name;
                            count++;
                        }

                        ws.Cells[row, col] = hr.Heat.Number;
                        ws.Cells[row, col].Style.Font.Size = 16;
                        col++;
                        ws.Cells[row, col] = nom;
                        ws.Cells[row, col].Style.Font.Size = 16;
                        col++;
                        ws.Cells[row, col] = prenom;
                        ws.Cells[row, col].Style.Font.Size = 16;
                        col++;
                        ws.Cells[row, col] = club;
                        ws.Cells[row, col].Style.Font.Size = 16;
                        col++;
                        // The strings of spaces give the empty time cells some width after
                        // AutoFit, so times can be written in on paper.
                        ws.Cells[row, col] = "           ";
                        ws.Cells[row, col].Style.Font.Size = 16;
                        col++;
                        ws.Cells[row, col] = "           ";
                        ws.Cells[row, col].Style.Font.Size = 16;
                        col++;
                        ws.Cells[row, col] = "           ";
                        ws.Cells[row, col].Style.Font.Size = 16;
                        col++;
                        ws.Cells[row, col] = "           ";
                        ws.Cells[row, col].Style.Font.Size = 16;
                        col++;

                        // Columns are refitted after every row, so widths follow the longest value
                        // written so far.
                        ws.Cells.Columns.AutoFit();
                        row++;
                    }
                }
                // A failed save goes to the caller once Excel is closed below.
                workbook.SaveAs(file.FullName);
            }
            catch (Exception)
            {
                // A plain throw keeps the original stack trace while the finally block still runs.
                throw;
            }
            finally
            {
                // Since DisplayAlerts is false, Close does not ask whether to save.
                workbook.Close();
                xlApp.Quit();

                // The COM wrappers are handed to ReleaseComObject only after Quit, so Excel can
                // first shut down cleanly.
                ReleaseComObject(workbook);
                ReleaseComObject(xlApp);

                Mouse.OverrideCursor = null;

            }
        }
    }
}
