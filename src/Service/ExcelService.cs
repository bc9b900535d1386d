/*
 * Builds printable Excel program sheets for a meeting through Office interop and saves each as an
 * .xlsx file in a folder named after the meeting inside the data folder. Each public method starts
 * its own Excel instance and adds a workbook, calls addSuperHeader and addHeaderBordure, then
 * inserts the program sheet and sets its print layout. It writes rows through WriteProgramElement
 * or WriteProgramElementHeats, passing a running row index from call to call, autofits the columns
 * and saves. A finally block closes and releases Excel whether or not writing succeeded. The two
 * Meeting methods save to the same file name, so whichever runs later replaces the other's file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalneRio.Model;
using GalneRio.Helpers;
using System.IO;
using Microsoft.Office.Interop.Excel;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        /// <summary>
        /// MULTIPLE EPREUVE
        /// </summary>
        public static void GenerateGeneralProgram(Meeting selectedMeeting)
        {
            // This name is used both as the tab name and inside the printed page header.
            string worksheetname = "Programme Général";

            // The meeting label is used unchanged in both the file name and the folder name, so
            // meetings sharing a label share a folder and a file.
            string filename = "ProgrammeGeneral-" + selectedMeeting.Label + ".xlsx";

            string folderPath = Path.Combine(XMIDataAccessService.Instance.DataFolder, selectedMeeting.Label);
            DirectoryInfo dirInfo = new DirectoryInfo(folderPath);
            // The folder is created only when it is missing, so an existing folder and its files
            // are left alone.
            if (!dirInfo.Exists) dirInfo.Create();

            FileInfo fileInfo = new FileInfo(folderPath + @"\" + filename);

            Microsoft.Office.Interop.Excel.Application xla = new Microsoft.Office.Interop.Excel.Application();
            // With alerts off, Excel shows no prompts, including the overwrite confirmation when
            // SaveAs targets an existing file.
            xla.DisplayAlerts = false;


            Microsoft.Office.Interop.Excel.Workbook wb = xla.Workbooks.Add(System.Type.Missing);

            try
            {
                // This first default sheet reference is replaced below by the newly inserted
                // program sheet.
                Microsoft.Office.Interop.Excel.Worksheet wsh = wb.Worksheets[1];
                Microsoft.Office.Interop.Excel.Sheets sheets = null;

                // The row index starts at 0, and each writer call returns the updated value, so
                // the next element continues where the previous one ended.
                int index = 0;

                // These helpers run before the program sheet is inserted, so that sheet is not yet
                // part of the workbook when they work on it.
                addSuperHeader(wb);
                addHeaderBordure(wb);

                sheets = wb.Sheets;
                // Adding before sheets[1] places the program sheet first in the tab order.
                wsh = sheets.Add(sheets[1], System.Type.Missing, System.Type.Missing, Microsoft.Office.Interop.Excel.XlSheetType.xlWorksheet);
                wsh.Name = worksheetname;

                // In Excel header codes, &16 sets the font size to 16 and each &B toggles bold
                // around the sheet name. In the footer, &P is the page number and &N is the total
                // page count.
                wsh.PageSetup.CenterHeader = "&16 &B" + worksheetname + "&B";
                // The footer records the local date and time at generation, formatted by the
                // current culture.
                wsh.PageSetup.LeftFooter = DateTime.Now.ToShortDateString() + "\n" + DateTime.Now.ToShortTimeString();
                wsh.PageSetup.CenterFooter = "&P / &N";
                wsh.PageSetup.LeftMargin = 0.64;
                wsh.PageSetup.RightMargin = 0.64;
                wsh.PageSetup.FooterMargin = 0.76;
                wsh.PageSetup.HeaderMargin = 0.76;

                //Zoom pour ajuster sur 1 seule page mais sans baisse de qualite !
                wsh.PageSetup.FitToPagesWide = 1;
                // Together with FitToPagesWide = 1 just above, a false height limit lets pages run
                // down freely, and Zoom must be false for Excel to apply these fit settings
                // instead of a fixed scale.
                wsh.PageSetup.FitToPagesTall = false;
                wsh.PageSetup.Zoom = false;

                wsh.PageSetup.PaperSize = XlPaperSize.xlPaperA4;

                // Copying to a list lets the sort reorder elements for output without touching the
                // meeting's own collection.
                List<MeetingElement> list = selectedMeeting.MeetingElements.ToList();
                list.Sort(Comparer.CompareMeetingElementByOrder);

                foreach (MeetingElement meetingElement in list)
                {
                    // Elements are written in sorted order, each one starting at the row index
                    // returned by the previous call.
                    index = WriteProgramElement(wsh, meetingElement, index);
                }

                // Autofit runs after every row is written, so column widths cover all the content.
                wsh.Cells.Columns.AutoFit();

                // An exception from filling the sheet or from SaveAs is passed on to the caller
                // once finally has closed Excel.
                wb.SaveAs(fileInfo.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its original stack trace once the
                // finally block has closed Excel.
                throw;
            }
            finally
            {
                // Close Excel
                wb.Close(Type.Missing, Type.Missing, Type.Missing);
                // Quitting after Close ends the Excel instance. The workbook is then released
                // before the application that owns it.
                xla.Quit();
                ReleaseComObject(wb);
                ReleaseComObject(xla);
            }
        }


        /// <summary>
        /// Writes only the final rounds, merging the heats of all finals that share an event name
        /// into one block.
        /// </summary>
        public static void GenerateGeneralProgramFinal(Meeting selectedMeeting)
        {
            string worksheetname = "Programme Général";

            string filename = "ProgrammeGeneral-" + selectedMeeting.Label + ".xlsx";

            string folderPath = Path.Combine(XMIDataAccessService.Instance.DataFolder, selectedMeeting.Label);
            DirectoryInfo dirInfo = new DirectoryInfo(folderPath);
            if (!dirInfo.Exists) dirInfo.Create();

            FileInfo fileInfo = new FileInfo(folderPath + @"\" + filename);

            Microsoft.Office.Interop.Excel.Application xla = new Microsoft.Office.Interop.Excel.Application();
            xla.DisplayAlerts = false;


            Microsoft.Office.Interop.Excel.Workbook wb = xla.Workbooks.Add(System.Type.Missing);

            try
            {
                Microsoft.Office.Interop.Excel.Worksheet wsh = wb.Worksheets[1];
                Microsoft.Office.Interop.Excel.Sheets sheets = null;

                int index = 0;

                addSuperHeader(wb);
                addHeaderBordure(wb);

                sheets = wb.Sheets;
                wsh = sheets.Add(sheets[1], System.Type.Missing, System.Type.Missing, Microsoft.Office.Interop.Excel.XlSheetType.xlWorksheet);
                wsh.Name = worksheetname;

                wsh.PageSetup.CenterHeader = "&16 &B" + worksheetname + "&B";
                wsh.PageSetup.LeftFooter = DateTime.Now.ToShortDateString() + "\n" + DateTime.Now.ToShortTimeString();
                wsh.PageSetup.CenterFooter = "&P / &N";
                wsh.PageSetup.LeftMargin = 0.64;
                wsh.PageSetup.RightMargin = 0.64;
                wsh.PageSetup.FooterMargin = 0.76;
                wsh.PageSetup.HeaderMargin = 0.76;

                //Zoom pour ajuster sur 1 seule page mais sans baisse de qualite !
                wsh.PageSetup.FitToPagesWide = 1;
                wsh.PageSetup.FitToPagesTall = false;
                wsh.PageSetup.Zoom = false;

                wsh.PageSetup.PaperSize = XlPaperSize.xlPaperA4;

                List<MeetingElement> list = selectedMeeting.MeetingElements.ToList();
                list.Sort(Comparer.CompareMeetingElementByOrder);

                //grouping by epreuve
                Dictionary<string,List<Round>> epreuves = new Dictionary<string, List<Model.Round>>();
                foreach (MeetingElement meetingElement in list)
                {
                    // Elements of any other round type are skipped entirely.
                    if (meetingElement.RoundType == RoundType.Finales)
                    {
                        string epreuveName = "";
                        // Events numbered above 1 are keyed by their Label. The others are keyed
                        // by the second dash-separated part of their Name: "100-Nage libre" gives
                        // "Nage libre", and "A-B-C" gives "B". A Name without a dash throws
                        // IndexOutOfRangeException, which reaches the caller after cleanup.
                        if (meetingElement.Epreuve.Number > 1)
                        {
                            epreuveName = meetingElement.Epreuve.Label;
                        }
                        else
                        {
                            epreuveName = meetingElement.Epreuve.Name.Split('-')[1];
                        }

                        // Rounds whose elements produce the same key are gathered under one entry.
                        if (!epreuves.ContainsKey(epreuveName)) epreuves.Add(epreuveName, new List<Round>());
                        epreuves[epreuveName].Add(meetingElement.Round);
                    }
                }

                Dictionary<string, List<Heat>> epreuvesFinales = new Dictionary<string, List<Heat>>();
                foreach (var epreuve in epreuves)
                {
                    if (!epreuvesFinales.ContainsKey(epreuve.Key)) epreuvesFinales.Add(epreuve.Key, new List<Heat>());
                    foreach (var round in epreuve.Value)
                    {
                        // All heats of every round under a key are flattened into one list.
                        epreuvesFinales[epreuve.Key].AddRange(round.Heats);
                    }
                }

                foreach (var epreuvesFinale in epreuvesFinales)
                {
                    // Within each event, heats are ordered by Number, and Label breaks ties. The
                    // block title is "Finales " followed by the key.
                    List<Heat> heats = epreuvesFinale.Value.OrderBy(h => h.Number).ThenBy(h => h.Label).ToList();
                    string roundLabel = "Finales " + epreuvesFinale.Key;

                    // Every block is written with SpecialityType.EauPlate, whatever the element's
                    // real speciality.
                    index = WriteProgramElementHeats(wsh, heats, roundLabel, SpecialityType.EauPlate, index);
                }

                wsh.Cells.Columns.AutoFit();

                // This is the same path GenerateGeneralProgram(Meeting) uses, so the two overwrite
                // each other.
                wb.SaveAs(fileInfo.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Close Excel
                wb.Close(Type.Missing, Type.Missing, Type.Missing);
                xla.Quit();
                ReleaseComObject(wb);
                ReleaseComObject(xla);
            }
        }

        /// <summary>
        /// SINGLE EPREUVE
        /// </summary>
        public static void GenerateGeneralProgram(MeetingElement meetingElement)
        {
            string worksheetname = "Programme Générale";
            // For meeting "Open" and event label "200NL", the file is
            // ProgrammeGenerale-Open-200NL.xlsx, saved in the folder DataFolder\Open. The
            // "Generale" spelling keeps it apart from the full program's file.
            string filename = "ProgrammeGenerale-" + meetingElement.Meeting.Label + "-" +meetingElement.Epreuve.Label+ ".xlsx";

            string folderPath = Path.Combine(XMIDataAccessService.Instance.DataFolder, meetingElement.Meeting.Label);
            DirectoryInfo dirInfo = new DirectoryInfo(folderPath);
            if (!dirInfo.Exists) dirInfo.Create();

            FileInfo fileInfo = new FileInfo(folderPath + @"\" + filename);

            Microsoft.Office.Interop.Excel.Application xla = new Microsoft.Office.Interop.Excel.Application();
            xla.DisplayAlerts = false;

            Microsoft.Office.Interop.Excel.Workbook wb = xla.Workbooks.Add(System.Type.Missing);

            try
            {
                Microsoft.Office.Interop.Excel.Worksheet wsh = wb.Worksheets[1];
                Microsoft.Office.Interop.Excel.Sheets sheets = null;

                int index = 0;

                addSuperHeader(wb);
                addHeaderBordure(wb);

                sheets = wb.Sheets;
                wsh = sheets.Add(sheets[1], System.Type.Missing, System.Type.Missing, Microsoft.Office.Interop.Excel.XlSheetType.xlWorksheet);
                wsh.Name = worksheetname;

                // The header prints a bold size-16 addendum title, then a second line at size 9
                // (&9) stating that this sheet replaces the event in the general program.
                wsh.PageSetup.CenterHeader = "&16 &B Additif au Programme Générale &B \n &9 (annule et remplace l'epreuve du programme générale)";
                wsh.PageSetup.LeftFooter = DateTime.Now.ToShortDateString() + "\n" + DateTime.Now.ToShortTimeString();
                wsh.PageSetup.CenterFooter = "&P / &N";
                wsh.PageSetup.LeftMargin = 0.64;
                wsh.PageSetup.RightMargin = 0.64;
                wsh.PageSetup.FooterMargin = 0.76;
                wsh.PageSetup.HeaderMargin = 0.76;

                //Zoom pour ajuster sur 1 seule page mais sans baisse de qualite !
                wsh.PageSetup.FitToPagesWide = 1;
                wsh.PageSetup.FitToPagesTall = false;
                wsh.PageSetup.Zoom = false;

                wsh.PageSetup.PaperSize = XlPaperSize.xlPaperA4;

                // One call starting at row index 0 writes the whole sheet, so the returned index
                // is not used afterward.
                index = WriteProgramElement(wsh, meetingElement, index);

                wsh.Cells.Columns.AutoFit();

                wb.SaveAs(fileInfo.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Close Excel
                wb.Close(Type.Missing, Type.Missing, Type.Missing);
                xla.Quit();
                ReleaseComObject(wb);
                ReleaseComObject(xla);
            }
        }
    }
}
