/*
 * Lays out heats and their entered teams on an Excel worksheet through Office interop. Each heat
 * gets a merged label row, a bordered heading row and one row per team member, with the lane, club
 * and time cells merged down the team's rows. WriteProgramElement walks a meeting element's
 * rounds, WriteProgramElementRounds walks a given list of rounds, and WriteProgramElementHeats
 * writes given heats under a single title; all three share the same layout and row arithmetic.
 * Each writer starts one row below the row it is given and returns the row after its last member
 * row, so calls can be chained down one sheet. computeHeatResultsByLane separately groups the heat
 * results of several meeting elements by lane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using System.Drawing;
using GalneRio.Model;
using GalneRio.Helpers;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        /// <summary>
        /// Writes every round of meetingElem as a merged event-label row followed by its heats,
        /// sorted by number. Worked example with row = 5 and one round holding one heat with a
        /// single two-member team: event label on row 6, row 7 left blank, heat label on row 8,
        /// headings on row 9, members on rows 10 and 11, borders over A10:G11, and 12 returned.
        /// Each later heat or round leaves one blank row before its label.
        /// </summary>
        private static int WriteProgramElement(Excel.Worksheet excelWorksheet, MeetingElement meetingElem, int row)
        {
            Epreuve epreuve = null;
            // One-row, seven-column array that a single Value2 write spreads over columns A to G:
            // lane, last name, first name, year, club, category, time.
            string[,] nominatif = { { "Couloir", "Nom", "Prénom", "Année", "Club", "Categ", "Temps" } };
            int col = 1;
            foreach (Round round in meetingElem.Rounds)
            {
                // The round's event is kept because its Type, read for every team below, decides
                // whether the lane column is filled.
                epreuve = round.Epreuve;
                row += 1;
                col = 1;
                Excel.Range formatRange;
                // Event label row: A to G merged into one cell and given the HeaderBordure named
                // style.
                formatRange = excelWorksheet.get_Range("A" + row, "G" + row);
                formatRange.Merge(Type.Missing);
                formatRange.Style = "HeaderBordure";
                formatRange.Value2 = epreuve.Label;

                // This increment leaves one row empty, because the heat loop increments again
                // before it writes its label.
                row += 1;
                List<Heat> sortedHeats = round.Heats.ToList();
                // Heats are sorted on a ToList copy, so the sheet shows them by number while
                // round.Heats keeps its own order.
                sortedHeats.Sort(Helpers.Comparer.CompareHeatByNumber);
                foreach (Heat heat in sortedHeats)
                {
                    col = 1;
                    row += 1;
                    //titre
                    Excel.Range formatRange3;
                    formatRange3 = excelWorksheet.get_Range("A" + row, "G" + row);
                    formatRange3.Merge(Type.Missing);
                    formatRange3.Style = "HeaderBordure";
                    formatRange3.Value2 = heat.Label;
                    //entête
                    row += 1;
                    Excel.Range formatRange2;
                    // Heading row: unlike the label rows it is not merged, so each of the seven
                    // values lands in its own column. Every outer and inner border is set to black
                    // with weight 3.
                    formatRange2 = excelWorksheet.get_Range("A" + row, "G" + row);
                    formatRange2.Style = "HeaderBordure";
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeBottom].Weight = 3;
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeLeft].Weight = 3;
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeRight].Weight = 3;
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeTop].Weight = 3;
                    formatRange2.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Weight = 3;
                    formatRange2.Borders[Excel.XlBordersIndex.xlInsideVertical].Weight = 3;
                    formatRange2.Value2 = nominatif;
                    //engagés
                    row += 1;
                    // Results are sorted on a copy by lane, so teams are listed in lane order.
                    List<HeatResult> hp = heat.HeatResults.ToList();
                    hp.Sort(Helpers.Comparer.CompareHeatResultByLane);
                    // firstLine means the team's merged lane, club and time cells are still to be
                    // written. It is reset for each team and cleared only by the team's first
                    // non-forfeited member.
                    bool firstLine = true;
                    int endRowFormated = 0;
                    // First member row of this heat, kept for the border pass after the loop.
                    int formatedRow = row;
                    foreach (HeatResult hr in hp)
                    {
                        // Teams flagged IsForfeit or IsForfeitFinal take no rows at all, unlike
                        // forfeited members of a listed team.
                        if (!hr.CurrentTeam.IsForfeit && !hr.CurrentTeam.IsForfeitFinal)
                        {
                            firstLine = true;
                            foreach (Engagement infoEng in hr.CurrentTeam.Engagements)
                            {
                                // Member cells start at column B, because column A only holds the
                                // merged lane cell.
                                col = 2;
                                Licensed lic = infoEng.Licensed;
                                // A forfeited member writes nothing. If it comes first, the merged
                                // cells pass to the next non-forfeited member. When every member
                                // is forfeited, the team's rows stay blank, with no lane, club or
                                // time.
                                if (!lic.IsForfeit)
                                {
                                    excelWorksheet.Cells[row, col] = lic.LastName;
                                    col++;
                                    excelWorksheet.Cells[row, col] = lic.FirstName;
                                    col++;
                                    excelWorksheet.Cells[row, col] = lic.BirthDate.Year;
                                    col++;
                                    //club column, filled by the merged range below
                                    col++;
                                    // A member without a category gets an empty category cell, so
                                    // Category.Name is never read on null.
                                    if (lic.Category == null)
                                        excelWorksheet.Cells[row, col] = "";
                                    else
                                        excelWorksheet.Cells[row, col] = lic.Category.Name;
                                    col++;

                                    if (firstLine)
                                    {
                                        // The merged lane, club and time cells span one row per
                                        // engagement from this one to the team's last, since the
                                        // forfeited members before it already took their rows.
                                        // Example: 3 engagements, the first forfeited, reach here at
                                        // row 11 and give rows 11 to 12.
                                        endRowFormated = row + hr.CurrentTeam.Engagements.Count - hr.CurrentTeam.Engagements.IndexOf(infoEng) - 1;
                                        //format lane only for flat water events
                                        if (epreuve.Type == SpecialityType.EauPlate)
                                        {
                                            // For other event types column A stays empty, yet the
                                            // team still takes the same rows.
                                            formatRange3 = excelWorksheet.get_Range("A" + row, "A" + endRowFormated);
                                            formatRange3.Merge(Type.Missing);
                                            formatRange3.Value2 = hr.Lane;
                                        }
                                        //formatage club
                                        Excel.Range formatRange4;
                                        // The club is read from the first non-forfeited member and
                                        // shown once for the whole team, even if other members
                                        // belong to other clubs.
                                        formatRange4 = excelWorksheet.get_Range("E" + row, "E" + endRowFormated);
                                        formatRange4.Merge(Type.Missing);
                                        formatRange4.Value2 = lic.Club.Name;
                                        //formatage time
                                        Excel.Range formatRange5;
                                        // The time is the team's result, hr.EngPerf, passed
                                        // through DateUtil.FormatTimeForExcel and merged over the
                                        // same rows as the club.
                                        formatRange5 = excelWorksheet.get_Range("G" + row, "G" + endRowFormated);
                                        formatRange5.Merge(Type.Missing);
                                        formatRange5.Value2 = DateUtil.FormatTimeForExcel(hr.EngPerf);

                                        firstLine = false;
                                    }
                                }
                                // The row advances even for a forfeited member, so that member
                                // leaves a blank row in the team's block and the team takes
                                // Engagements.Count rows.
                                row++;
                            }
                        }
                    }
                    // Black borders, colour only with no weight set, around and between all member
                    // rows of the heat, A10:G11 in the example above. If no team was listed, row -
                    // 1 is the heading row, so the two corners given are the heading row and the
                    // empty row after it.
                    Excel.Range formatRange4B;
                    formatRange4B = excelWorksheet.get_Range("A" + formatedRow, "G" + (row - 1));
                    formatRange4B.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange4B.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange4B.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange4B.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange4B.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange4B.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                }
            }
            // row is the first row after the last member row written, which is what the caller
            // uses to place its next block.
            return row;
        }
        /// <summary>
        /// Same layout and row arithmetic as WriteProgramElement, but driven by the rounds list it
        /// is given. The list is walked in its own order, while the heats of each round are still
        /// sorted by number. Returns the row after the last member row, as its twin does.
        /// </summary>
        private static int WriteProgramElementRounds(Excel.Worksheet excelWorksheet, List<Round> rounds, int row)
        {
            Epreuve epreuve = null;
            string[,] nominatif = { { "Couloir", "Nom", "Prénom", "Année", "Club", "Categ", "Temps" } };
            int col = 1;
            foreach (Round round in rounds)
            {
                epreuve = round.Epreuve;
                row += 1;
                col = 1;
                Excel.Range formatRange;
                formatRange = excelWorksheet.get_Range("A" + row, "G" + row);
                formatRange.Merge(Type.Missing);
                formatRange.Style = "HeaderBordure";
                // Label taken from the round's event; epreuve also drives the lane decision for
                // every team of this round.
                formatRange.Value2 = epreuve.Label;

                // Leaves a blank row between the event label and the first heat label.
                row += 1;
                List<Heat> sortedHeats = round.Heats.ToList();
                sortedHeats.Sort(Helpers.Comparer.CompareHeatByNumber);
                foreach (Heat heat in sortedHeats)
                {
                    col = 1;
                    row += 1;
                    //titre
                    Excel.Range formatRange3;
                    formatRange3 = excelWorksheet.get_Range("A" + row, "G" + row);
                    formatRange3.Merge(Type.Missing);
                    formatRange3.Style = "HeaderBordure";
                    formatRange3.Value2 = heat.Label;
                    //entête
                    row += 1;
                    Excel.Range formatRange2;
                    // Heading row with heavy black borders on all sides and between cells, filled
                    // from nominatif in one write.
                    formatRange2 = excelWorksheet.get_Range("A" + row, "G" + row);
                    formatRange2.Style = "HeaderBordure";
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeBottom].Weight = 3;
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeLeft].Weight = 3;
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeRight].Weight = 3;
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeTop].Weight = 3;
                    formatRange2.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Weight = 3;
                    formatRange2.Borders[Excel.XlBordersIndex.xlInsideVertical].Weight = 3;
                    formatRange2.Value2 = nominatif;
                    //engagés
                    row += 1;
                    List<HeatResult> hp = heat.HeatResults.ToList();
                    // Teams in lane order, taken from a sorted copy of the heat's results.
                    hp.Sort(Helpers.Comparer.CompareHeatResultByLane);
                    bool firstLine = true;
                    int endRowFormated = 0;
                    int formatedRow = row;
                    foreach (HeatResult hr in hp)
                    {
                        // Forfeited teams are skipped without taking a row.
                        if (!hr.CurrentTeam.IsForfeit && !hr.CurrentTeam.IsForfeitFinal)
                        {
                            firstLine = true;
                            foreach (Engagement infoEng in hr.CurrentTeam.Engagements)
                            {
                                col = 2;
                                Licensed lic = infoEng.Licensed;
                                // As in the other writers, a forfeited member writes nothing but
                                // still takes a row, through the increment below.
                                if (!lic.IsForfeit)
                                {
                                    excelWorksheet.Cells[row, col] = lic.LastName;
                                    col++;
                                    excelWorksheet.Cells[row, col] = lic.FirstName;
                                    col++;
                                    excelWorksheet.Cells[row, col] = lic.BirthDate.Year;
                                    col++;
                                    //club cell, filled by the merged range below
                                    col++;
                                    if (lic.Category == null)
                                        excelWorksheet.Cells[row, col] = "";
                                    else
                                        excelWorksheet.Cells[row, col] = lic.Category.Name;
                                    col++;

                                    if (firstLine)
                                    {
                                        // Last row of this team's block. With 4 engagements and
                                        // the first non-forfeited one at index 0 on row 20, the
                                        // merge runs to row 20 + 4 - 0 - 1 = 23.
                                        endRowFormated = row + hr.CurrentTeam.Engagements.Count - hr.CurrentTeam.Engagements.IndexOf(infoEng) - 1;
                                        //format lane only for flat water events
                                        if (epreuve.Type == SpecialityType.EauPlate)
                                        {
                                            formatRange3 = excelWorksheet.get_Range("A" + row, "A" + endRowFormated);
                                            formatRange3.Merge(Type.Missing);
                                            formatRange3.Value2 = hr.Lane;
                                        }
                                        //formatage club
                                        Excel.Range formatRange4;
                                        // Club cell spans the same rows as the lane and time
                                        // cells, filled with this member's club.
                                        formatRange4 = excelWorksheet.get_Range("E" + row, "E" + endRowFormated);
                                        formatRange4.Merge(Type.Missing);
                                        formatRange4.Value2 = lic.Club.Name;
                                        //formatage time
                                        Excel.Range formatRange5;
                                        formatRange5 = excelWorksheet.get_Range("G" + row, "G" + endRowFormated);
                                        formatRange5.Merge(Type.Missing);
                                        formatRange5.Value2 = DateUtil.FormatTimeForExcel(hr.EngPerf);

                                        firstLine = false;
                                    }
                                }
                                // One row per engagement, forfeited or not, so the merged block
                                // and the rows used stay the same size.
                                row++;
                            }
                        }
                    }
                    Excel.Range formatRange4B;
                    // Border pass over this heat's member rows, from formatedRow down to the last
                    // row used.
                    formatRange4B = excelWorksheet.get_Range("A" + formatedRow, "G" + (row - 1));
                    formatRange4B.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange4B.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange4B.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange4B.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange4B.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange4B.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                }
            }
            return row;
        }
        /// <summary>
        /// Writes one titled block for the given heats, with each heat laid out as in
        /// WriteProgramElement. Unlike the other two writers, it writes the heats in the list's
        /// order without sorting them. roundType, instead of an event read from a round, decides
        /// whether lanes are shown. Returns the row after the last member row.
        /// </summary>
        private static int WriteProgramElementHeats(Excel.Worksheet excelWorksheet, List<Heat> heats, string title, 
            SpecialityType roundType, int row)
        {
            string[,] nominatif = { { "Couloir", "Nom", "Prénom", "Année", "Club", "Categ", "Temps" } };
            int col = 1;
           
                // The title row and the blank row after it are written once for the whole list,
                // not once per heat.
                row += 1;
                col = 1;
                Excel.Range formatRange;
                formatRange = excelWorksheet.get_Range("A" + row, "G" + row);
                formatRange.Merge(Type.Missing);
                formatRange.Style = "HeaderBordure";
                formatRange.Value2 = title;

                row += 1;
                
                // Heats go out in the caller's order; nothing here sorts them.
                foreach (Heat heat in heats)
                {
                    col = 1;
                    row += 1;
                    //titre
                    Excel.Range formatRange3;
                    formatRange3 = excelWorksheet.get_Range("A" + row, "G" + row);
                    formatRange3.Merge(Type.Missing);
                    formatRange3.Style = "HeaderBordure";
                    formatRange3.Value2 = heat.Label;
                    //entête
                    row += 1;
                    Excel.Range formatRange2;
                    formatRange2 = excelWorksheet.get_Range("A" + row, "G" + row);
                    formatRange2.Style = "HeaderBordure";
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeBottom].Weight = 3;
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeLeft].Weight = 3;
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeRight].Weight = 3;
                    formatRange2.Borders[Excel.XlBordersIndex.xlEdgeTop].Weight = 3;
                    formatRange2.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Weight = 3;
                    formatRange2.Borders[Excel.XlBordersIndex.xlInsideVertical].Weight = 3;
                    // Same seven headings as the other writers, spread across A to G.
                    formatRange2.Value2 = nominatif;
                    //engagés
                    row += 1;
                    List<HeatResult> hp = heat.HeatResults.ToList();
                    // Only the results of each heat are sorted, by lane.
                    hp.Sort(Helpers.Comparer.CompareHeatResultByLane);
                    bool firstLine = true;
                    int endRowFormated = 0;
                    int formatedRow = row;
                    foreach (HeatResult hr in hp)
                    {
                        // Teams flagged forfeit, at either level, take no rows.
                        if (!hr.CurrentTeam.IsForfeit && !hr.CurrentTeam.IsForfeitFinal)
                        {
                            firstLine = true;
                            foreach (Engagement infoEng in hr.CurrentTeam.Engagements)
                            {
                                col = 2;
                                Licensed lic = infoEng.Licensed;
                                // A forfeited member leaves an empty row but still counts toward
                                // the team's block.
                                if (!lic.IsForfeit)
                                {
                                    excelWorksheet.Cells[row, col] = lic.LastName;
                                    col++;
                                    excelWorksheet.Cells[row, col] = lic.FirstName;
                                    col++;
                                    excelWorksheet.Cells[row, col] = lic.BirthDate.Year;
                                    col++;
                                    //club col, filled by the merged range below
                                    col++;
                                    if (lic.Category == null)
                                        excelWorksheet.Cells[row, col] = "";
                                    else
                                        excelWorksheet.Cells[row, col] = lic.Category.Name;
                                    col++;

                                    if (firstLine)
                                    {
                                        // The block runs from this engagement to the team's last,
                                        // forfeited members included, which remain empty rows.
                                        endRowFormated = row + hr.CurrentTeam.Engagements.Count - hr.CurrentTeam.Engagements.IndexOf(infoEng) - 1;
                                        //format lane only for flat water events
                                        if (roundType== SpecialityType.EauPlate)
                                        {
                                            formatRange3 = excelWorksheet.get_Range("A" + row, "A" + endRowFormated);
                                            formatRange3.Merge(Type.Missing);
                                            formatRange3.Value2 = hr.Lane;
                                        }
                                        //formatage club
                                        Excel.Range formatRange4;
                                        // Merged club cell taken from the first non-forfeited
                                        // member of the team.
                                        formatRange4 = excelWorksheet.get_Range("E" + row, "E" + endRowFormated);
                                        formatRange4.Merge(Type.Missing);
                                        formatRange4.Value2 = lic.Club.Name;
                                        //formatage time
                                        Excel.Range formatRange5;
                                        formatRange5 = excelWorksheet.get_Range("G" + row, "G" + endRowFormated);
                                        formatRange5.Merge(Type.Missing);
                                        formatRange5.Value2 = DateUtil.FormatTimeForExcel(hr.EngPerf);

                                        firstLine = false;
                                    }
                                }
                                // Always advances, so a team always takes Engagements.Count rows.
                                row++;
                            }
                        }
                    }
                    Excel.Range formatRange4B;
                    // Borders on every member row of this heat, from formatedRow through the last
                    // row written.
                    formatRange4B = excelWorksheet.get_Range("A" + formatedRow, "G" + (row - 1));
                    formatRange4B.Borders[Excel.XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange4B.Borders[Excel.XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange4B.Borders[Excel.XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange4B.Borders[Excel.XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange4B.Borders[Excel.XlBordersIndex.xlInsideHorizontal].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                    formatRange4B.Borders[Excel.XlBordersIndex.xlInsideVertical].Color = ColorTranslator.ToOle(System.Drawing.Color.Black);
                }
            
            // Next free row, below the last member row of the final heat.
            return row;
        }

        /// <summary>
        /// Groups the heat results of every heat in mElements by lane number. Each lane's list
        /// follows meeting-element order, then round order, then heat number, then the order of
        /// each heat's HeatResults. mElements is sorted in place, so the caller's list is reordered
        /// too.
        /// </summary>
        private static Dictionary<int, List<HeatResult>> computeHeatResultsByLane(List<MeetingElement> mElements)
        {
            Dictionary<int, List<HeatResult>> heatResultsByLane = new Dictionary<int, List<HeatResult>>();
            mElements.Sort(GalneRio.Helpers.Comparer.CompareMeetingElementByOrder);
            List<Heat> sortedHeats = new List<Heat>();
            foreach (MeetingElement me in mElements)
            {
                foreach (Round round in me.Rounds)
                {
                    // The previous list is a ToList copy, so clearing it leaves the earlier
                    // round's heats untouched before a fresh sorted copy is taken.
                    sortedHeats.Clear();
                    sortedHeats = round.Heats.ToList();
                    sortedHeats.Sort(GalneRio.Helpers.Comparer.CompareHeatByNumber);
                    foreach (Heat heat in sortedHeats)
                    {
                        foreach (HeatResult heatResult in heat.HeatResults)
                        {
                            // The first result seen for a lane creates its list and later ones
                            // append to it, so a lane used in three heats ends with three entries
                            // in heat order. Two results on the same lane in one heat are both
                            // kept.
                            if (heatResultsByLane.Keys.Contains(heatResult.Lane))
                                heatResultsByLane[heatResult.Lane].Add(heatResult);
                            else
                            {
                                List<HeatResult> l = new List<HeatResult>();
                                l.Add(heatResult);
                                heatResultsByLane.Add(heatResult.Lane, l);
                            }
                        }
                    }
                }
            }
            // Rebuilds the dictionary from its entries taken in ascending lane order; keys met as
            // 3, 1, 2 are inserted as 1, 2, 3. The per-lane lists are carried over as the same
            // list objects, not copies.
            heatResultsByLane = heatResultsByLane.OrderBy(kvp => kvp.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            return heatResultsByLane;
        }
    }
}
