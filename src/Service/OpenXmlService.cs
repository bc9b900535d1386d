/*
 * Builds printable Excel workbooks with ClosedXML: a start list covering all events of the current
 * competition, and a meeting programme that lists each heat lane by lane. GenerateStartList writes
 * one block per event onto a single sheet, with EauPlate events first and then Cotier events.
 * GenerateGeneralProgram(Meeting) calls WriteProgramElement for each meeting element, passing the
 * next free row into each call and taking the new one back. Both layouts give each team one row
 * per engagement and merge the team-wide cells (entry number or lane, club, time) vertically
 * across those rows. Files are saved under XMIDataAccessService's data folder, which is created
 * first if it is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using GalneRio.Model;
using GalneRio.Helpers;
using Xceed.Wpf.Toolkit;
using System.IO;

namespace GalneRio.Service
{
    public static class OpenXmlService
    {
        /// <summary>
        /// Writes the start list of DataAccessService's current event to "StartList -&lt;event
        /// name&gt;.xlsx" in the data folder. nrow is the next free worksheet row and carries over
        /// from one event block to the next, so each block begins one blank row below the previous
        /// one.
        /// </summary>
        public static void GenerateStartList()
        {
            var desiredSheetName = "StartList -"+DataAccessService.Instance.CurrentEvent.Name;
            var dataFolder = XMIDataAccessService.Instance.DataFolder;
            DirectoryInfo directory = new DirectoryInfo(dataFolder);
            if (!directory.Exists) directory.Create();
            FileInfo file = new FileInfo(dataFolder+"\\"+desiredSheetName+".xlsx");

            // With event tracking disabled, ClosedXML skips the bookkeeping it uses to shift
            // references when rows or cells move. This method only writes to fixed addresses.
            var workbook = new XLWorkbook(XLEventTracking.Disabled);
            
            var startWorksheet = workbook.Worksheets.Add("StartList");
            startWorksheet.PageSetup.Header.Center.AddText(desiredSheetName, XLHFOccurrence.AllPages).SetFontSize(16).SetBold();
            // These three appends build the footer text "page / pages", so their order matters.
            startWorksheet.PageSetup.Footer.Center.AddText(XLHFPredefinedText.PageNumber, XLHFOccurrence.AllPages);
            startWorksheet.PageSetup.Footer.Center.AddText(" / ", XLHFOccurrence.AllPages);
            startWorksheet.PageSetup.Footer.Center.AddText(XLHFPredefinedText.NumberOfPages, XLHFOccurrence.AllPages);
            // Fits the sheet to one page wide and as many pages tall as the content needs. The
            // margins below are in inches.
            startWorksheet.PageSetup.FitToPages(1, 0);
            startWorksheet.PageSetup.Margins.Top = 0.81;
            startWorksheet.PageSetup.Margins.Bottom = 0.81;
            startWorksheet.PageSetup.Margins.Left = 0.3;
            startWorksheet.PageSetup.Margins.Right = 0.3;
            startWorksheet.PageSetup.Margins.Footer = 0.4;
            startWorksheet.PageSetup.Margins.Header = 0.4;

            // In TITLES, the first header is empty and sits over column A, which holds the merged
            // entry number. B–E hold the athlete, F the club and G the time. TITLES_COTIER has
            // only six columns, with no time, and its "Numéro" in A is written for each athlete.
            string[] TITLES = new string[] { "", "Nom", "Prénom", "Date naiss.", "Categ", "Club", "Temps" };
            string[] TITLES_COTIER = new string[] { "Numéro", "Nom", "Prénom", "Date naiss.", "Categ", "Club" };

            var nrow = 1;
            var ncol = 1;
            // Events are split by SpecialityType, and events of any other type get no block. Each
            // list is then sorted with CompareEpreuveByName, which sets the block order.
            var eauPlates = DataAccessService.Instance.Epreuves.ToList().FindAll(ep => ep.Type == SpecialityType.EauPlate);
            var cotiers = DataAccessService.Instance.Epreuves.ToList().FindAll(ep => ep.Type == SpecialityType.Cotier);
            eauPlates.Sort(Comparer.CompareEpreuveByName);
            cotiers.Sort(Comparer.CompareEpreuveByName);
            var isFirstLicensed = false;
            Licensed licensed = null;
            var rowLocation = 1;
            var entryNumber = 0;


            var tableAddress = "";
            foreach (Epreuve ep in eauPlates)
            {
                // An event with no teams writes nothing, not even the blank separator row.
                if (ep.Teams.Count > 0)
                {
                    ncol = 1;
                    // Entry numbers restart at 1 for every event.
                    entryNumber = 1;

                    var titleCell =  startWorksheet.Cell(nrow, ncol);
                    titleCell.Value = ep.Label;
                    titleCell.Style.Font.Bold = true;
                    titleCell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    // The title is merged across A–G, the full width of this table.
                    var titleRange = startWorksheet.Range("A" + nrow + ":G" + nrow);
                    titleRange.Merge();
                    titleRange.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    titleRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    nrow++;

                    foreach (var title in TITLES)
                    {
                        startWorksheet.Cell(nrow, ncol).Value = title;
                        ncol++;
                    }
                    ncol = 1;
                    var range = startWorksheet.Range("A" + nrow + ":G" + nrow);
                    range.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    range.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    range.Style.Font.Bold = true;
                    range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    nrow++;
                    // Teams are sorted with CompareTeamByEngagementPerf before the loop, so the
                    // entry numbers follow that order.
                    var teamsList = ep.Teams.ToList();
                    teamsList.Sort(Comparer.CompareTeamByEngagementPerf);
                    // The table address is left open here. The last row is appended once all teams
                    // are written.
                    tableAddress = "A"+nrow+":G";
                    foreach (Team team in teamsList)
                    {
                        // A forfeit team writes no rows. entryNumber still advances below, so the
                        // next team's number skips the forfeit team's number.
                        if (!team.IsForfeit)
                        {
                            ncol = 1;
                            // True until this team's merged cells have been written, which happens
                            // on its first non-forfeit athlete.
                            isFirstLicensed = true;
                            foreach (Engagement engagement in team.Engagements)
                            {
                                
                                // Column A is kept for the merged entry-number cell, so athlete
                                // data starts in B.
                                ncol = 2;
                                licensed = engagement.Licensed;

                                // A forfeit athlete writes no cells but still uses a row, because
                                // nrow advances outside this check.
                                if (!licensed.IsForfeit)
                                {
                                    startWorksheet.Cell(nrow, ncol).Value = licensed.LastName;
                                    ncol++;
                                    startWorksheet.Cell(nrow, ncol).Value = licensed.FirstName;
                                    ncol++;
                                    // Only the year of the birth date is shown.
                                    startWorksheet.Cell(nrow, ncol).Value = licensed.BirthDate.Year;
                                    ncol++;
                                    // An athlete with no category gets an empty cell.
                                    if (licensed.Category == null)
                                    {
                                        startWorksheet.Cell(nrow, ncol).Value = "";
                                    }
                                    else
                                    {
                                        startWorksheet.Cell(nrow, ncol).Value = licensed.Category.Name;
                                    }
                                    ncol++;
                                    if (isFirstLicensed)
                                    {
                                        // This is the last row of the team's block. A team of 2
                                        // starting at row 8 gives 9, so the entry number, club and
                                        // time are merged over A8:A9, F8:F9 and G8:G9, or over row
                                        // 9 alone when its first athlete is a forfeit. Because
                                        // nrow also advances for forfeit athletes, the block
                                        // height is always the engagement count.
                                        rowLocation = nrow + team.Engagements.Count - team.Engagements.IndexOf(engagement) - 1;
                                        if (ep.Type == SpecialityType.EauPlate)
                                        {

                                            var entryNumberCellRange = startWorksheet.Range("A" + nrow, "A" + rowLocation);
                                            entryNumberCellRange.Merge();
                                            entryNumberCellRange.Value = entryNumber;
                                        }

                                        // The club of the first written athlete is shown for the
                                        // whole team.
                                        var clubCellRange = startWorksheet.Range("F" + nrow, "F" + rowLocation);
                                        clubCellRange.Merge();
                                        clubCellRange.Value = licensed.Club.Name;

                                        var perfCellRange = startWorksheet.Range("G" + nrow, "G" + rowLocation);
                                        perfCellRange.Merge();
                                        // The time comes from the Perf of the first written
                                        // athlete's engagement and stands for the team.
                                        perfCellRange.Value = DateUtil.FormatTimeForExcel(engagement.Perf);

                                        isFirstLicensed = false;
                                    }
                                }
                                nrow++;
                            }
                        }
                        entryNumber++;
                    }
                    // Closes the table address at the last written row. For example, data starting
                    // at row 5 with nrow now at 9 gives "A5:G8".
                    tableAddress = tableAddress + (nrow-1);
                    var tableRange = startWorksheet.Range(tableAddress);
                    tableRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    tableRange.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    // Leaves one blank row before the next block.
                    nrow++;
                }
            }

            // Cotier blocks follow every EauPlate block on the same sheet and use the six columns
            // A–F.
            foreach (Epreuve ep in cotiers)
            {
                if (ep.Teams.Count > 0)
                {
                    ncol = 1;
                    entryNumber = 1;
                    var titleCell = startWorksheet.Cell(nrow, ncol);
                    titleCell.Value = ep.Label;
                    titleCell.Style.Font.Bold = true;
                    titleCell.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    
                    var titleRange = startWorksheet.Range("A" + nrow + ":F" + nrow);
                    titleRange.Merge();
                    titleRange.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    titleRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    nrow++;
                    foreach (var title in TITLES_COTIER)
                    {
                        startWorksheet.Cell(nrow, ncol).Value = title;
                        ncol++;
                    }
                    ncol = 1;
                    var range = startWorksheet.Range("A" + nrow + ":F" + nrow);
                    range.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    range.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    range.Style.Font.Bold = true;
                    range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    nrow++;
                    // Cotier teams are ordered by club name, then by team LastName, rather than by
                    // performance.
                    var teamsList = ep.Teams.ToList().Select(team => team).OrderBy(team => team.Club.Name).ThenBy(team => team.LastName);
                    tableAddress = "A" + nrow + ":F";
                    foreach (Team team in teamsList.ToList())
                    {
                        if (!team.IsForfeit)
                        {
                            ncol = 1;
                            isFirstLicensed = true;
                            foreach (Engagement engagement in team.Engagements)
                            {
                                // Columns restart at A for every athlete, because "Numéro" is
                                // written per athlete rather than merged.
                                ncol = 1;
                                licensed = engagement.Licensed;
                                if (!licensed.IsForfeit)
                                {
                                    startWorksheet.Cell(nrow, ncol).Value = licensed.OrderNumber;
                                    ncol++;
                                    startWorksheet.Cell(nrow, ncol).Value = licensed.LastName;
                                    ncol++;
                                    startWorksheet.Cell(nrow, ncol).Value = licensed.FirstName;
                                    ncol++;
                                    startWorksheet.Cell(nrow, ncol).Value = licensed.BirthDate.Year;
                                    ncol++;
                                    if (licensed.Category == null)
                                    {
                                        startWorksheet.Cell(nrow, ncol).Value = "";
                                    }
                                    else
                                    {
                                        startWorksheet.Cell(nrow, ncol).Value = licensed.Category.Name;
                                    }
                                    ncol++;
                                    if (isFirstLicensed)
                                    {
                                        // This uses the same block-end formula as the EauPlate
                                        // loop. For example, a team of 3 whose first athlete
                                        // writes at row 12 has its club merged over F12:F14.
                                        rowLocation = nrow + team.Engagements.Count - team.Engagements.IndexOf(engagement) - 1;

                                        var clubCellRange = startWorksheet.Range("F" + nrow, "F" + rowLocation);
                                        clubCellRange.Merge();
                                        clubCellRange.Value = licensed.Club.Name;

                                        isFirstLicensed = false;
                                    }
                                }
                                nrow++;
                            }
                        }
                        entryNumber++;
                    }
                    // Closes the table address at the last written row, as in the EauPlate loop.
                    tableAddress = tableAddress + (nrow-1);
                    var tableRange = startWorksheet.Range(tableAddress);
                    tableRange.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    tableRange.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    nrow++;
                }
            }
            // Column widths are fitted once, after every block has been written.
            startWorksheet.Columns("A","G").AdjustToContents();
            workbook.SaveAs(file.FullName);
        }

        /// <summary>
        /// Writes the full programme of a meeting to "ProgrammeGenerale-&lt;meeting label&gt;.xlsx"
        /// in a subfolder named after the meeting label. Each element in MeetingElements gets its
        /// own block, in list order.
        /// </summary>
        public static void GenerateGeneralProgram(Meeting meeting)
        {

            var SHEET_NAME = "Programme Générale";
            var FILE_NAME = "ProgrammeGenerale-" + meeting.Label + ".xlsx";

            var savePath = System.IO.Path.Combine(XMIDataAccessService.Instance.DataFolder, meeting.Label);
            DirectoryInfo directory = new DirectoryInfo(savePath);
            if (!directory.Exists) directory.Create();
            FileInfo file = new FileInfo(savePath + "\\" + FILE_NAME);
            

            XLWorkbook workbook = new XLWorkbook(XLEventTracking.Disabled);
            var programWorksheet = workbook.Worksheets.Add(SHEET_NAME);
            programWorksheet.PageSetup.Margins.Top = 1.91;
            programWorksheet.PageSetup.Margins.Bottom = 1.91;
            programWorksheet.PageSetup.Margins.Left = 0.64;
            programWorksheet.PageSetup.Margins.Right = 0.64;
            programWorksheet.PageSetup.Margins.Footer = 0.76;
            programWorksheet.PageSetup.Margins.Header = 0.76;
            // Fits to one page wide and any number of pages tall. The margins are in inches, wider
            // than those of the start list.
            programWorksheet.PageSetup.FitToPages(1, 0);

            programWorksheet.PageSetup.Header.Center.AddText(SHEET_NAME, XLHFOccurrence.AllPages).SetFontSize(16).SetBold();
            programWorksheet.PageSetup.Footer.Center.AddText(XLHFPredefinedText.PageNumber, XLHFOccurrence.AllPages);
            programWorksheet.PageSetup.Footer.Center.AddText(" / ", XLHFOccurrence.AllPages);
            programWorksheet.PageSetup.Footer.Center.AddText(XLHFPredefinedText.NumberOfPages, XLHFOccurrence.AllPages);
            // The left footer shows the date and time of generation on two lines, read from the
            // local clock when this runs.
            programWorksheet.PageSetup.Footer.Left.AddText(DateTime.Now.ToShortDateString()).AddNewLine()
                .AddText(DateTime.Now.ToShortTimeString());

            var nrow = 1;
            foreach (MeetingElement meetingElement in meeting.MeetingElements)
            {
                // WriteProgramElement returns the row below the element's trailing blank row. A
                // horizontal page break is requested at that row to separate elements when
                // printed.
                nrow = WriteProgramElement(programWorksheet, nrow, meetingElement);
                programWorksheet.PageSetup.AddHorizontalPageBreak(nrow);
                // Skips one more row before the next element starts writing.
                nrow++;
            }
            // Fits every used column to its content.
            programWorksheet.Columns().AdjustToContents();
            workbook.SaveAs(file.FullName);
        }

        /// <summary>
        /// Writes an addendum workbook for one meeting element. It goes into the same meeting
        /// folder as the full programme, with the event label added to the file name. The two-line
        /// header says that it cancels and replaces that event in the general programme.
        /// </summary>
        public static void GenerateGeneralProgram(MeetingElement meetingElement)
        {
            var FILE_NAME = "ProgrammeGenerale-" + meetingElement.Meeting.Label + "-" + meetingElement.Epreuve.Label + ".xlsx";

            var savePath = System.IO.Path.Combine(XMIDataAccessService.Instance.DataFolder, meetingElement.Meeting.Label);
            DirectoryInfo directory = new DirectoryInfo(savePath);
            if (!directory.Exists) directory.Create();
            FileInfo file = new FileInfo(savePath + "\\" + FILE_NAME);

            XLWorkbook workbook = new XLWorkbook(XLEventTracking.Disabled);
            var programWorksheet = workbook.Worksheets.Add("Programme Générale");
            programWorksheet.PageSetup.Header.Center.AddText("Additif au Programme Générale", XLHFOccurrence.AllPages).SetFontSize(16).SetBold().AddNewLine()
                .AddText("(annule et remplace l'epreuve du programme générale)").SetFontSize(9);
            programWorksheet.PageSetup.Footer.Center.AddText(XLHFPredefinedText.PageNumber, XLHFOccurrence.AllPages);
            programWorksheet.PageSetup.Footer.Center.AddText(" / ", XLHFOccurrence.AllPages);
            programWorksheet.PageSetup.Footer.Center.AddText(XLHFPredefinedText.NumberOfPages, XLHFOccurrence.AllPages);
            programWorksheet.PageSetup.Footer.Left.AddText(DateTime.Now.ToShortDateString()).AddNewLine()
                .AddText(DateTime.Now.ToShortTimeString());
            programWorksheet.PageSetup.FitToPages(1, 0);

            workbook.SaveAs(file.FullName);
        }

        /// <summary>
        /// Writes one meeting element starting at row and returns the next free row. Each round
        /// gets a title row with the event label and then a blank row. Each heat, in
        /// CompareHeatByNumber order, then gets a title row, a header row, one row per engagement
        /// of its lane-sorted teams, and a trailing blank row.
        /// </summary>
        private static int WriteProgramElement(IXLWorksheet worksheet, int row, MeetingElement meetingElement)
        {
            var nrow = row;
            var ncol = 1;
            var isFirstLicensed = false;
            var heatResultsList = new List<HeatResult>();
            Epreuve epreuve = null;
            var firstRow = 0;
            var lastRow = 0;
            var rowLocation = 0;
            var heatsList = new List<Heat>();
            foreach (Round round in meetingElement.Rounds)
            {
                // The event comes from the element, not the round, so every round's title shows
                // the same label.
                epreuve = meetingElement.Epreuve;

                // This overload takes (first row, first column, last row, last column), which here
                // spans A–G on one row.
                var epreuveTitle = worksheet.Range(nrow, 1, nrow, 7);
                epreuveTitle.Value = epreuve.Label;
                epreuveTitle.Merge();
                epreuveTitle.Style.Font.Bold = true;
                epreuveTitle.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                epreuveTitle.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                epreuveTitle.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                epreuveTitle.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                nrow++;
                // The second increment leaves a blank row under the event title.
                nrow++;
                heatsList.Clear();
                heatsList = round.Heats.ToList();
                heatsList.Sort(Comparer.CompareHeatByNumber);
                foreach (Heat heat in heatsList)
                {
                    ncol = 1;
                    var heatTitle = worksheet.Range(nrow, 1, nrow, 7);
                    heatTitle.Value = heat.Label;
                    heatTitle.Merge();
                    heatTitle.Style.Font.Bold = true;
                    heatTitle.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    heatTitle.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                    heatTitle.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    heatTitle.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    nrow++;

                    // Cells are addressed relative to the range, so Cell(1, 1) is column A of this
                    // header row.
                    var columnTitles = worksheet.Range(nrow, 1, nrow, 7);
                    columnTitles.Cell(1, 1).Value = "Couloir";
                    columnTitles.Cell(1, 2).Value = "Nom";
                    columnTitles.Cell(1, 3).Value = "Prénom";
                    columnTitles.Cell(1, 4).Value = "Année";
                    columnTitles.Cell(1, 5).Value = "Club";
                    columnTitles.Cell(1, 6).Value = "Categ";
                    columnTitles.Cell(1, 7).Value = "Temps";
                    columnTitles.Style.Font.Bold = true;
                    columnTitles.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                    columnTitles.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
                    columnTitles.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
                    columnTitles.Style.Border.InsideBorder = XLBorderStyleValues.Medium;
                    nrow++;

                    heatResultsList.Clear();
                    heatResultsList = heat.HeatResults.ToList();
                    // Results are sorted by lane, so the rows follow lane order.
                    heatResultsList.Sort(Comparer.CompareHeatResultByLane);
                    foreach (HeatResult heatResult in heatResultsList)
                    {
                        // A team with either forfeit flag is skipped and takes no rows. A forfeit
                        // athlete inside a kept team still takes a row.
                        if (!heatResult.CurrentTeam.IsForfeit && !heatResult.CurrentTeam.IsForfeitFinal)
                        {
                            isFirstLicensed = true;
                            foreach (Engagement engagement in heatResult.CurrentTeam.Engagements)
                            {
                                // Column A is kept for the merged lane cell.
                                ncol = 2;
                                Licensed licensed = engagement.Licensed;

                                if (!licensed.IsForfeit)
                                {
                                    firstRow = nrow;
                                    worksheet.Cell(nrow, ncol).Value = licensed.LastName;
                                    ncol++;
                                    worksheet.Cell(nrow, ncol).Value = licensed.FirstName;
                                    ncol++;
                                    worksheet.Cell(nrow, ncol).Value = licensed.BirthDate.Year;
                                    ncol++;
                                    // The second increment skips column E, which the merged club
                                    // cell fills. This puts the category in F, under "Categ".
                                    ncol++;
                                    if (licensed.Category == null)
                                    {
                                        worksheet.Cell(nrow, ncol).Value= "";
                                    }
                                    else
                                    {
                                        worksheet.Cell(nrow, ncol).Value = licensed.Category.Name;
                                    }
                                    ncol++;
                                    // Only the first non-forfeit athlete of a team writes the
                                    // merged cells. If the first engagement is a forfeit, the
                                    // merge starts on the next row and still ends on the team's
                                    // last row.
                                    if (isFirstLicensed)
                                    {
                                        // For example, in a team of 3 whose first engagement is a
                                        // forfeit, the second athlete writes at row 20 with
                                        // IndexOf 1. That gives 20 + 3 - 1 - 1 = 21, so the merge
                                        // covers rows 20–21.
                                        rowLocation = nrow + heatResult.CurrentTeam.Engagements.Count - heatResult.CurrentTeam.Engagements.IndexOf(engagement) - 1;
                                        // Couloir
                                        if (epreuve.Type == SpecialityType.EauPlate)
                                        {
                                            // The lane is written only for EauPlate events. For
                                            // other types, column A stays empty.
                                            var laneCell = worksheet.Range("A" + nrow, "A" + rowLocation);
                                            laneCell.Value = heatResult.Lane;
                                            laneCell.Merge();
                                        }
                                        // Club
                                        var clubCell = worksheet.Range("E" + nrow, "E" + rowLocation);
                                        clubCell.Merge();
                                        clubCell.Value = licensed.Club.Name;
                                        // Performance
                                        var perfCell = worksheet.Range("G" + nrow, "G" + rowLocation);
                                        perfCell.Merge();
                                        // The time comes from the heat result's EngPerf, not from
                                        // the engagement, so each heat shows its own performance.
                                        perfCell.Value = DateUtil.FormatTimeForExcel(heatResult.EngPerf);

                                        isFirstLicensed = false;
                                    }
                                }

                                nrow++;
                            }
                        }
                    }
                    // lastRow is the row just below the heat's last athlete row.
                    lastRow = nrow;

                    worksheet.Range(firstRow, 1, lastRow, 7);
                    columnTitles.Style.Border.OutsideBorder = XLBorderStyleValues.Thin;
                    columnTitles.Style.Border.InsideBorder = XLBorderStyleValues.Thin;
                    // Leaves one blank row after each heat.
                    nrow++;
                }
            }
            // The caller uses this row to place the page break and the next element.
            return nrow;
        }
    }
}
