/*
 * Builds a printable Excel workbook of timekeeping sheets for a meeting and saves it as an .xlsx
 * file in a folder named after the meeting under the data folder. GenerateSwimSheet drives Excel
 * through COM: it opens a new workbook, adds a landscape A4 worksheet scaled to one page wide,
 * then walks meeting elements, their matching round's heats and each heat result in order. Every
 * heat result gets one sheet, placed in one of four slots on a 45-row page. Sheets for epreuve
 * number 1 carry the swimmer's details, three timekeeper boxes and a final-time box, while other
 * numbers get only the label column. The finally block closes the workbook, quits Excel, releases
 * both COM objects and restores the cursor, whether or not the work inside the try succeeded.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Input;
using System.IO;
using System.Windows;
using GalneRio.Model;
using Ext = System.Reflection.Missing;
using GalneRio.Helpers;

namespace GalneRio.Service
{
	public static partial class ExcelService
	{
        /// <summary>
        /// Each meeting element needs a round whose RoundType equals the element's RoundType,
        /// because Find yields null otherwise and round.Heats is read straight after.
        /// </summary>
        public static void GenerateSwimSheet(Meeting meeting)
        {
            // The wait cursor stays up while Excel builds the workbook and is cleared in the
            // finally block.
            Mouse.OverrideCursor = Cursors.Wait;

            // For a label "Meeting A" this gives the folder DataFolder\Meeting A.
            string directory = System.IO.Path.Combine(XMIDataAccessService.Instance.DataFolder, meeting.Label);

            // The same label gives the file name "Chrono - Meeting A.xlsx".
            string fileName = "Chrono - " + meeting.Label + ".xlsx";

            DirectoryInfo dirInfo = new DirectoryInfo(directory);
            // The folder is created only when it is missing, so that SaveAs has a folder to write
            // into.
            if (!dirInfo.Exists)
            {
                dirInfo.Create();
            }
            FileInfo info = new FileInfo(directory + "\\" + fileName);

            Excel.Application excelApp = new Excel.Application();
            // Turning alerts off stops Excel from prompting, for example to confirm overwriting an
            // existing file of the same name at SaveAs.
            excelApp.DisplayAlerts = false;

            // The workbook is created before the try, so the finally block always has a workbook
            // to close.
            Excel._Workbook WB = (Excel._Workbook)excelApp.Workbooks.Add(Ext.Value);
            try
            {
                // With every argument missing, Excel inserts one new worksheet, which is then
                // named and set up for printing.
                Excel._Worksheet WS = WB.Worksheets.Add(Ext.Value, Ext.Value, Ext.Value, Ext.Value);
                WS.Name = "Fiches Nage";

                // One page wide, with no height limit and no fixed zoom, scales the sheet to the
                // page width and lets the height run over as many pages as the manual breaks below
                // define.
                WS.PageSetup.FitToPagesWide = 1;
                WS.PageSetup.FitToPagesTall = false;
                WS.PageSetup.Zoom = false;
                WS.PageSetup.PaperSize = Excel.XlPaperSize.xlPaperA4;
                WS.PageSetup.Orientation = Excel.XlPageOrientation.xlLandscape;
                // Each array is one column of nine labels, one for each row of the label column.
                // Only the first set is followed by values; the other two sets write labels only.
                string[,] individuel = {{"Epreuve:"}, {"Nom:"}, {"Prénom:"}, {"Licence:"},
               {"Catégorie:"}, {"Club:"}, {"Temps:"}, {"Série:"},{"Ligne:"}};
                // Rows 2 to 5 of this set are all "Nom:".
                string[,] tous = { { "Epreuve:" }, { "Nom:" }, { "Nom:" }, { "Nom:" }, { "Nom:" }, { "Club:" }, { "Temps:" }, { "Série:" }, { "Ligne:" } };
                // Rows 2 and 3 are "Nom:", and rows 4 and 5 are written as empty labels.
                string[,] relais = { { "Epreuve:" }, { "Nom:" }, { "Nom:" }, { "" }, { "" }, { "Club:" }, { "Temps:" }, { "Série:" }, { "Ligne:" } };

                // Slot number from 1 to 4 within the current page, advanced after each sheet.
                int index = 1;
                // Rows of the pages already filled: each page holds four sheets in 45 rows.
                int page = 0;
                // Both starting values are replaced for every heat result by the slot choice
                // below.
                int colonne = 2;
                int ligne = 2;
                string eventName = DataAccessService.Instance.CurrentEvent.Name;
                // Names longer than 28 characters are cut to their first 28 before upper-casing,
                // so a 30-character name loses its last two characters.
                string epreuveNomHeader = (eventName.Length > 28 ? eventName.Substring(0, 28) : eventName).ToUpper();
                // Heat count of the current round, shown as the total in the Série value.
                int nbSeries = 0;

                foreach (MeetingElement mElement in meeting.MeetingElements)
                {//for each epreuve
                

                    // The rounds are copied into a List so that Find can be used. Find returns the
                    // first round whose type matches.
                    Round round = mElement.Rounds.ToList().Find(r => r.RoundType == mElement.RoundType);

                    nbSeries = round.Heats.Count;

                    foreach (Heat heat in round.Heats)
                    {//for each series
                        // Each heat result produces one sheet, so sheets follow meeting element
                        // order, then heat order, then result order.
                        foreach (HeatResult hr in heat.HeatResults)
                        {
                            // Index picks one of four sheet slots in a two-by-two grid on the current
                            // page. Top rows start at row 2 of the page and bottom rows at row 25. Left
                            // sheets start at column 2 and right sheets at column 7.
                            if (index == 1)
                            {
                                // On the second page (page 45) slot 1 starts at row 47 and slot 3
                                // at row 70.
                                ligne = page + 2;
                                colonne = 2;
                            }
                            else if (index == 2)
                            {
                                ligne = page + 2;
                                colonne = 7;

                            }
                            else if (index == 3)
                            {
                                ligne = page + 25;
                                colonne = 2;
                            }
                            else if (index == 4)
                            {
                                ligne = page + 25;
                                colonne = 7;

                            }
                            // The header is merged across three columns on the sheet's first row,
                            // for example B2:D2 in slot 1.
                            Excel.Range CR = (Excel.Range)WS.Cells[ligne, colonne];
                            Excel.Range CR1 = WS.Cells[ligne, colonne + 2];
                            Excel.Range Merge_cells = WS.Range[CR, CR1];
                            Merge_cells.Merge(System.Reflection.Missing.Value);
                            Merge_cells.Value2 = epreuveNomHeader;

                            // Two increments leave one blank row under the header, and stepping
                            // one column left reaches the label column: slot 1 puts its labels in
                            // column A from row 4.
                            ligne++;
                            ligne++;
                            colonne--;
                            CR = (Excel.Range)WS.Cells[ligne, colonne];
                            // Nine rows, for example A4:A12, match the nine rows of each label
                            // array, so assigning the array to Value2 writes one label per row.
                            CR1 = WS.Cells[ligne + 8, colonne];
                            Excel.Range labelRange = WS.Range[CR, CR1];
                            // Values are written one column right of the labels, merged three
                            // columns wide.
                            colonne++;
                            // Only number 1 fills in values and timekeeper boxes. Each value sits
                            // on the same row as its label, and ligne moves down one row per
                            // field.
                            if (mElement.Epreuve.Number == 1)
                            {
                                labelRange.Value2 = individuel;

                                CR = (Excel.Range)WS.Cells[ligne, colonne];
                                CR1 = WS.Cells[ligne, colonne + 2];
                                Merge_cells = WS.Range[CR, CR1];
                                Merge_cells.Merge(System.Reflection.Missing.Value);

                                Merge_cells.Value2 = mElement.Epreuve.Name;

                                ligne++;


                                CR = (Excel.Range)WS.Cells[ligne, colonne];
                                CR1 = WS.Cells[ligne, colonne + 2];
                                Merge_cells = WS.Range[CR, CR1];
                                Merge_cells.Merge(System.Reflection.Missing.Value);

                                Merge_cells.Value2 = hr.CurrentTeam.LastName;

                                ligne++;

                                CR = (Excel.Range)WS.Cells[ligne, colonne];
                                CR1 = WS.Cells[ligne, colonne + 2];
                                Merge_cells = WS.Range[CR, CR1];
                                Merge_cells.Merge(System.Reflection.Missing.Value);

                                Merge_cells.Value2 = hr.CurrentTeam.FirstName;

                                ligne++;

                                CR = (Excel.Range)WS.Cells[ligne, colonne];
                                CR1 = WS.Cells[ligne, colonne + 2];
                                Merge_cells = WS.Range[CR, CR1];
                                Merge_cells.Merge(System.Reflection.Missing.Value);

                                Merge_cells.Value2 = hr.CurrentTeam.LicenseNumberResult;

                                ligne++;


                                CR = (Excel.Range)WS.Cells[ligne, colonne];
                                CR1 = WS.Cells[ligne, colonne + 2];
                                Merge_cells = WS.Range[CR, CR1];
                                Merge_cells.Merge(System.Reflection.Missing.Value);

                                Merge_cells.Value2 = hr.CurrentTeam.CategoryName;

                                ligne++;

                                CR = (Excel.Range)WS.Cells[ligne, colonne];
                                CR1 = WS.Cells[ligne, colonne + 2];
                                Merge_cells = WS.Range[CR, CR1];
                                Merge_cells.Merge(System.Reflection.Missing.Value);

                                Merge_cells.Value2 = hr.CurrentTeam.ClubName;

                                ligne++;

                                CR = (Excel.Range)WS.Cells[ligne, colonne];
                                CR1 = WS.Cells[ligne, colonne + 2];
                                Merge_cells = WS.Range[CR, CR1];
                                Merge_cells.Merge(System.Reflection.Missing.Value);

                                // The entry time is formatted by DateUtil.FormatTimeForExcel
                                // before it is written.
                                Merge_cells.Value2 = DateUtil.FormatTimeForExcel(hr.EngPerf);

                                ligne++;

                                CR = (Excel.Range)WS.Cells[ligne, colonne];
                                CR1 = WS.Cells[ligne, colonne + 2];
                                Merge_cells = WS.Range[CR, CR1];
                                Merge_cells.Merge(System.Reflection.Missing.Value);

                                // Heat 2 of a round with 5 heats reads "2 / 5".
                                Merge_cells.Value2 = heat.Number + " / " + nbSeries;

                                ligne++;

                                CR = (Excel.Range)WS.Cells[ligne, colonne];
                                CR1 = WS.Cells[ligne, colonne + 2];
                                Merge_cells = WS.Range[CR, CR1];
                                Merge_cells.Merge(System.Reflection.Missing.Value);

                                Merge_cells.Value2 = hr.Lane.ToString();

                                ligne++;
                                // The second increment leaves one blank row under "Ligne:". In
                                // slot 1 the last label is at row 12, so ligne reaches 14 here.
                                ligne++;

                                // Top row of the first timekeeper box (row 14 in slot 1), kept so
                                // the final-time box can line up with it.
                                int ligneChrono = ligne;
                                // Back to the label column, where the timekeeper labels go.
                                colonne--;
                                // Each timekeeper box is three rows tall. The label sits in the sheet's
                                // label column and the blank writing space is merged across the next
                                // two columns.
                                // Moving ligne on by 3 stacks the boxes with no gap between them.
                                CR = (Excel.Range)WS.Cells[ligne, colonne];
                                CR1 = WS.Cells[ligne + 2, colonne];
                                Merge_cells = WS.Range[CR, CR1];
                                Merge_cells.Merge(System.Reflection.Missing.Value);
                                Merge_cells.Value2 = "Chrono 1";

                                // The writing space spans two columns and three rows, for example
                                // B14:C16 for Chrono 1 in slot 1.
                                Excel.Range CR2 = WS.Cells[ligne, colonne + 1];
                                Excel.Range CR3 = WS.Cells[ligne + 2, colonne + 2];
                                Excel.Range MCR = WS.Range[CR2, CR3];
                                MCR.Merge(System.Reflection.Missing.Value);
                                MCR.Value2 = "";
                                // In slot 1 the three boxes fill rows 14–16, 17–19 and 20–22,
                                // which leaves rows 23 and 24 blank before the slot-3 header at
                                // row 25.
                                ligne = ligne + 3;


                                CR = (Excel.Range)WS.Cells[ligne, colonne];
                                CR1 = WS.Cells[ligne + 2, colonne];
                                Merge_cells = WS.Range[CR, CR1];
                                Merge_cells.Merge(System.Reflection.Missing.Value);
                                Merge_cells.Value2 = "Chrono 2";

                                CR2 = WS.Cells[ligne, colonne + 1];
                                CR3 = WS.Cells[ligne + 2, colonne + 2];
                                MCR = WS.Range[CR2, CR3];
                                MCR.Merge(System.Reflection.Missing.Value);
                                MCR.Value2 = "";
                                ligne = ligne + 3;

                                CR = (Excel.Range)WS.Cells[ligne, colonne];
                                CR1 = WS.Cells[ligne + 2, colonne];
                                Merge_cells = WS.Range[CR, CR1];
                                Merge_cells.Merge(System.Reflection.Missing.Value);
                                Merge_cells.Value2 = "Chrono 3";

                                CR2 = WS.Cells[ligne, colonne + 1];
                                CR3 = WS.Cells[ligne + 2, colonne + 2];
                                MCR = WS.Range[CR2, CR3];
                                MCR.Merge(System.Reflection.Missing.Value);
                                MCR.Value2 = "";
                                // The final-time label sits three columns right of the label column
                                // (column 4 on the left), spanning two rows level with
                                // the first timekeeper box. Its blank box spans the seven rows below
                                // it, down to the bottom of the third timekeeper box.
                                colonne = colonne + 3;
                                CR = (Excel.Range)WS.Cells[ligneChrono, colonne];
                                CR1 = WS.Cells[ligneChrono + 1, colonne];
                                Merge_cells = WS.Range[CR, CR1];
                                Merge_cells.Merge(System.Reflection.Missing.Value);
                                // The text has a newline, so it is stored as two lines.
                                Merge_cells.Value2 = "Temps \n définitif :";
                                // In slot 1 this gives row 16, so the blank box runs from D16 to
                                // D22, ending on the last row of Chrono 3.
                                ligneChrono = ligneChrono + 2;
                                CR = (Excel.Range)WS.Cells[ligneChrono, colonne];
                                CR1 = WS.Cells[ligneChrono + 6, colonne];
                                MCR = WS.Range[CR, CR1];
                                MCR.Merge(System.Reflection.Missing.Value);
                                MCR.Value2 = "";
                            }
                            else if (mElement.Epreuve.Number == 2)
                            {
                                // Labels only: no values, timekeeper boxes or final-time box are
                                // written for this number.
                                labelRange.Value2 = relais;
                            
                            }
                            else
                            {
                                // Every number other than 1 and 2 uses the four-name label set.
                                labelRange.Value2 = tous;
                            }

                            index++;
                            // Once four sheets have been placed, a horizontal page break is added
                            // below them (above row 46 on the first page) and the next sheet starts
                            // the next page in the first slot.
                            if (index > 4)
                            {
                                // Page offsets run 0, 45, 90 and so on, and they are added to the
                                // slot rows above.
                                page += 45;
                                WS.HPageBreaks.Add(WS.Range["A" + (page + 1), Type.Missing]);
                                index = 1;
                            }
                        }
                    }
                }

                // xlNoChange keeps the workbook's access mode unchanged while saving to the
                // meeting folder. An error during saving goes to the caller once the workbook is
                // closed and Excel released below.
                WB.SaveAs(info.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            }
            catch (Exception)
            {
                // The rethrow keeps the original stack trace, and the finally block still runs
                // first.
                throw;
            }
            finally
            {
                //close the book and release the excel application
                WB.Close(Type.Missing, Type.Missing, Type.Missing);
                // Excel is quit only after the workbook is closed, so no open workbook is left in
                // the process.
                excelApp.Quit();

                // The workbook's COM reference is released before the application that owns it.
                ReleaseComObject(WB);
                ReleaseComObject(excelApp);
                // Clearing the override returns the cursor to its normal state.
                Mouse.OverrideCursor = null;
            }

        }

	}
}
