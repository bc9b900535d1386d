/*
 * Writes a timing sheet for a final as an Excel workbook through COM Interop, saved under the
 * user's Documents folder in GalneRio\<event name>\Chrono. The heat's results are grouped by lane,
 * and each lane gets its own worksheet. Each sheet has a merged title, a header row and one row
 * per result with the heat number, the competitor names and clubs, and blank time cells to fill in
 * by hand. The wait cursor, the workbook and the Excel process are always released in the finally
 * block, even when saving fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalneRio.Service;
using System.IO;
using GalneRio.Model;
using System.Windows.Input;
using Microsoft.Office.Interop.Excel;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        public static void GenerateFinalChronoSheet(Heat heatFinal)
        {           
            Mouse.OverrideCursor = Cursors.Wait;

            Round eventRound = heatFinal.ParentRound;

            //Gestion du répertoire de standard selon les conventions de nommages            
            string dirName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"GalneRio\" + DataAccessService.Instance.CurrentEvent.Name + @"\Chrono\");
            string fileName = "Chrono - " + heatFinal.Label + ".xlsx";
            // A '*' is not allowed in Windows file names, so any '*' in the heat label is replaced
            // before the path is built.
            fileName = fileName.Replace("*", "x");
            DirectoryInfo dir = new DirectoryInfo(dirName);
            //Si le répertoire n'existe pas on le crée
            if (!dir.Exists)
                dir.Create();

            FileInfo fileNameEvent = new FileInfo(dirName + "\\" + fileName);

            //Start Excel and get Application object.
            var xlApp = new Microsoft.Office.Interop.Excel.Application();
            // Stops Excel from showing dialogs, so the later SaveAs over an existing file and the
            // Close call run without waiting for user input.
            xlApp.DisplayAlerts = false;

            // Creation d'un nouveau  classeur Excel
            var wbk = xlApp.Workbooks.Add();
            try
            {
                Worksheet wksChrono = null;

                // Groups results by lane. For example, results with lanes 4, 2, 4 give {4: [r1,
                // r3], 2: [r2]}.
                Dictionary<int, List<HeatResult>> dicRes = new Dictionary<int,List<HeatResult>>();
                foreach (HeatResult hr in heatFinal.HeatResults)
                {
                    if(dicRes.Keys.Contains(hr.Lane))
                        dicRes[hr.Lane].Add(hr);
                    else
                    {
                        List<HeatResult> lstRes = new List<HeatResult>();
                        lstRes.Add(hr);
                        dicRes.Add(hr.Lane, lstRes);
                    }
                }

                // Sorts the groups by lane number so the sheets are created in ascending lane
                // order, for example 2 and then 4.
                dicRes = dicRes.OrderBy(kvp => kvp.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                // A 1×8 two-dimensional array, so one Value2 assignment fills A through H of the
                // header row in a single call.
                string[,] titleRow = new string[1, 8] { { "Série", "Nom", "Prénom", "Club", "Temps 1 ", "Temps 2 ", "Temps 3", "Temps Total" } };
                Range xlRange = null;

                int rowNumber = 1;
                // Overwritten to 1 before each row is written, so this starting value is never
                // used for a cell.
                int columnNumber = 3;

                string rangeRow1 = "";
                string rangeRow2 = "";
                string firstName = "";
                string lastName = "";
                string clubName = "";
                int prenomNbr = 0;

                foreach (KeyValuePair<int, List<HeatResult>> kvp in dicRes)
                {
                    //Feuille des tempss par couloir
                    wksChrono = (Worksheet)wbk.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    wksChrono.Name = "Couloir " + kvp.Key;
                    // Each lane sheet restarts its layout: row 1 is the merged title, row 2 the
                    // header, and data rows begin at row 3.
                    rowNumber = 1;
                    Range range = wksChrono.get_Range("A1", "H1");
                    range.Merge(Type.Missing);
                    range.Value2 = eventRound.Epreuve.Label + " - Couloir " + kvp.Key;
                    rowNumber++;
                    rangeRow1 = "A" + rowNumber;
                    rangeRow2 = "H" + rowNumber;
                    xlRange = wksChrono.get_Range(rangeRow1, rangeRow2);
                    xlRange.Style.Font.Bold = true;
                    // Excel reads Color as blue-green-red, so the highest byte of these literals
                    // is the blue component.
                    xlRange.Font.Color = 0xFF0000;
                    xlRange.Interior.Color = 0xF5F5DC;
                    xlRange.Value2 = titleRow;
                    xlRange.Columns.AutoFit();

                    rowNumber++;

                    foreach (HeatResult hr in kvp.Value)
                    {
                        columnNumber = 1;
                        // The name and club accumulators are reset for each result so team members
                        // do not carry over from the previous row.
                        firstName = ""; lastName = ""; clubName = ""; prenomNbr = 0;
                    
                        // Joins all team members into single cells, one per line. A two-member
                        // team Dupont/Martin gives the lastName value "Dupont\nMartin". prenomNbr
                        // only suppresses the separator before the first member.
                        foreach (Licensed licenced in hr.CurrentTeam.GetRelatedLicenseds())
                        {
                            if (prenomNbr != 0)
                            {
                                lastName = lastName + "\n";
                                firstName = firstName + "\n";
                                clubName = clubName + "\n";
                            }
                            lastName = lastName + licenced.LastName;
                            firstName = firstName + licenced.FirstName;
                            clubName = clubName + licenced.Club.Name;
                            prenomNbr++;
                        }

                        wksChrono.Cells[rowNumber, columnNumber] = hr.Heat.Number;
                        wksChrono.Cells[rowNumber, columnNumber].Style.Font.Size = 16;
                        columnNumber++;
                        wksChrono.Cells[rowNumber, columnNumber] = lastName;
                        wksChrono.Cells[rowNumber, columnNumber].Style.Font.Size = 16;
                        columnNumber++;
                        wksChrono.Cells[rowNumber, columnNumber] = firstName;
                        wksChrono.Cells[rowNumber, columnNumber].Style.Font.Size = 16;
                        columnNumber++;
                        wksChrono.Cells[rowNumber, columnNumber] = clubName;
                        wksChrono.Cells[rowNumber, columnNumber].Style.Font.Size = 16;
                        columnNumber++;
                        // The four time columns (times 1–3 and total) are padded with spaces, so
                        // AutoFit leaves room to write in times on the printout.
                        wksChrono.Cells[rowNumber, columnNumber] = "           ";
                        wksChrono.Cells[rowNumber, columnNumber].Style.Font.Size = 16;
                        columnNumber++;
                        wksChrono.Cells[rowNumber, columnNumber] = "           ";
                        wksChrono.Cells[rowNumber, columnNumber].Style.Font.Size = 16;
                        columnNumber++;
                        wksChrono.Cells[rowNumber, columnNumber] = "           ";
                        wksChrono.Cells[rowNumber, columnNumber].Style.Font.Size = 16;
                        columnNumber++;
                        wksChrono.Cells[rowNumber, columnNumber] = "           ";
                        wksChrono.Cells[rowNumber, columnNumber].Style.Font.Size = 16;

                        columnNumber++;

                        // Autofits every column after each row, so the widths end up fitting the
                        // longest value in the sheet.
                        wksChrono.Cells.Columns.AutoFit();

                        rowNumber++;
                    }
                }

                // Save File as Excel file.
                wbk.SaveAs(fileNameEvent.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace. The finally block still closes Excel
                // first.
                throw;
            }
            finally
            {
                // Closes the workbook and quits Excel before the COM references are released, so
                // no hidden Excel process is left running after the method returns.
                wbk.Close(Type.Missing, Type.Missing, Type.Missing);
                xlApp.Quit();
                ReleaseComObject(wbk); 
                ReleaseComObject(xlApp); 

                // Restores the default cursor that was replaced by the wait cursor at the start,
                // on both success and failure.
                Mouse.OverrideCursor = null;
            }
        }      
    }
}
