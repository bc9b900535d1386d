/*
 * Runs the workbook exports on a fresh SampleEvent and reads each written .xlsx back with
 * ClosedXML, checking cell text, merged ranges, page breaks or file counts. Cells and
 * BlocksRunningPast find the workbook by file-name prefix under the parent of sample.Folder and
 * use Single, so each check needs exactly one matching file at that moment. Some tests delete the
 * Video folder between exports, or rely on two exports writing the same path, to keep that count
 * at one. Dispose removes the sample tree and any folder the exports left under the user's
 * documents. The "DataAccessService" collection keeps these tests from running in parallel with
 * FoundationTests, which also uses that service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using GalneRio.Model;
using GalneRio.Service;
using Xunit;

namespace GalneRio.Tests
{
    /// <summary>
    /// The exports as the program calls them, on the sample event; each written workbook is read
    /// back with ClosedXML.
    /// </summary>
    [Collection("DataAccessService")]
    public class ExcelServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own sample event
        /// and folder; Dispose removes them afterwards.
        /// </summary>
        readonly SampleEvent sample = new SampleEvent();

        /// <summary>
        /// Cleanup order matters: the sample tree first, then the event-named folder under the
        /// documents, then the shared "GalneRio" documents folder only once it is empty.
        /// </summary>
        public void Dispose()
        {
            // Deletes the parent of Folder rather than Folder itself, because the file searches
            // below scan that parent recursively and anything written beside Folder must go too.
            Directory.Delete(Path.GetDirectoryName(sample.Folder), true);
            // Some exports write under the user's documents, in a folder named after the event:
            // the tests that run them give the event the sample folder's unique name.
            string documents = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GalneRio");
            // The folder named after the sample's unique directory is what the tests that set
            // CurrentEvent.Name to that name leave under the documents.
            string own = Path.Combine(documents, Path.GetFileName(Path.GetDirectoryName(sample.Folder)));
            if (Directory.Exists(own))
            {
                Directory.Delete(own, true);
            }
            // An empty check, so that anything else stored under the documents' "GalneRio" folder
            // is left in place.
            if (Directory.Exists(documents) && !Directory.EnumerateFileSystemEntries(documents).Any())
            {
                Directory.Delete(documents);
            }
        }

        /// <summary>
        /// Every non-empty cell text of the one workbook under the event folder whose name starts so.
        /// </summary>
        List<string> Cells(string fileNameStart)
        {
            // Single throws when no workbook or more than one workbook starts with the prefix. For
            // example, "ProgrammeGeneral-Reunion 1." has a trailing dot so that it cannot also
            // match "ProgrammeGenerale-Reunion 1-…".
            string file = Directory.GetFiles(Path.GetDirectoryName(sample.Folder), "*.xlsx", SearchOption.AllDirectories)
                                   .Single(f => Path.GetFileName(f).StartsWith(fileNameStart));
            using (var workbook = new XLWorkbook(file))
            {
                // GetFormattedString returns the text with the cell's number format applied, so
                // the assertions compare values such as "00:34,10" as they appear in the sheet.
                return workbook.Worksheets.SelectMany(ws => ws.CellsUsed()).Select(c => c.GetFormattedString()).ToList();
            }
        }

        [Fact]
        public void GeneralProgrammeOfAMeetingAndOfOneElement()
        {
            // The meeting programme must list the series heat heading, a swimmer and an entry time
            // in the Excel comma format.
            ExcelService.GenerateGeneralProgram(sample.Pool);
            List<string> cells = Cells("ProgrammeGeneral-Reunion 1.");
            Assert.Contains("Série 2", cells);
            Assert.Contains("Martin", cells);
            Assert.Contains("00:34,10", cells);

            // The element programme goes to a differently spelled file, "ProgrammeGenerale-…", so
            // the meeting file written just before does not make the Single lookup fail.
            ExcelService.GenerateGeneralProgram(sample.RelayElement);
            List<string> relay = Cells("ProgrammeGenerale-Reunion 1-");
            Assert.Contains("Dubois", relay);
            Assert.Contains("02:05,00", relay);
            // Asserts that this name, present elsewhere in the sample, is absent from the
            // element's programme.
            Assert.DoesNotContain("Robert", relay);
        }

        [Fact]
        public void ChronoSheets()
        {
            ExcelService.GenerateChronoSheet(sample.Pool);
            List<string> cells = Cells("Chrono");
            Assert.Contains("Thomas", cells);
            Assert.Contains("Série 2", cells);
        }

        [Fact]
        public void StartList()
        {
            ExcelService.GenerateStartList();
            List<string> cells = Cells("StartList");
            Assert.Contains("Bernard", cells);
            Assert.Contains("00:31,10", cells);
        }

        [Fact]
        public void PoolRoundResults()
        {
            // IndexOf returns -1 for a missing name. Requiring first >= 0 and first < second also
            // forces second to be present, and it makes Martin's cell come before Bernard's in the
            // flattened cell list.
            ExcelService.GenerateRoundSwimResult(sample.Series);
            List<string> cells = Cells("Result-");
            Assert.Contains("00:29,50", cells);
            int first = cells.IndexOf("Martin"), second = cells.IndexOf("Bernard");
            Assert.True(first >= 0 && first < second);
        }

        [Fact]
        public void BeachRoundResults()
        {
            Round beachRound = sample.BeachElement.Round;
            ExcelService.GenerateHeatBeachResult(beachRound, sample.Coast);
            // The beach results file is found by the first five characters of the trimmed epreuve
            // label; Substring throws if that label is shorter than five characters.
            List<string> cells = Cells(sample.Beach.Label.Trim().Substring(0, 5));
            int first = cells.IndexOf("Thomas"), last = cells.IndexOf("Martin");
            Assert.True(first >= 0 && first < last);
        }

        [Fact]
        public void GeneralResults()
        {
            ExcelService.GenerateGeneralResults();
            List<string> cells = Cells("Resultat Competition Complete");
            Assert.Contains("Martin", cells);
            Assert.Contains("00:29,50", cells);
        }

        [Fact]
        public void ClubAndLicenseeLists()
        {
            ExcelService.GenerateClubList();
            // Two exports in one test, each looked up by its own prefix.
            Assert.Contains("Belgique", Cells("Club List"));
            ExcelService.GenerateLicensedByClubList();
            List<string> cells = Cells("Licensed by Club");
            Assert.Contains("Petit", cells);
            Assert.Contains("Belgique", cells);
        }

        /// <summary>
        /// The club ranking and its detail, given the same title, each write the table to a file of
        /// their own.
        /// </summary>
        [Fact]
        public void ClubRankingAndItsDetailWriteTheirOwnFiles()
        {
            // A single club row; both exports get the same title, so the two files must differ by
            // the "Détail " prefix to be found separately.
            var clubs = new List<View.ResultByClubData> { new View.ResultByClubData { Position = 1, Club = "France", Point = 3 } };
            ExcelService.GenerateResultByClub(clubs, "Clubs");
            ExcelService.GenerateDetailResultByClub(clubs, "Clubs");
            foreach (string fileNameStart in new[] { "Clubs", "Détail Clubs" })
            {
                // Exactly six cells, the three headers and then one row, with Point 3 written as
                // the text "3".
                Assert.Equal(new[] { "Position", "Nom", "Point", "1", "France", "3" }, Cells(fileNameStart));
            }
        }

        [Fact]
        public void VideoResults()
        {
            ExcelService.GenerateHeatSwimResultVideo(sample.Series);
            List<string> cells = Cells("Result-");
            Assert.Contains("BEL", cells);
            Assert.Contains("Martin", cells);
            // The only Result- file must lie under Folder\Video, the video path the sample event
            // uses.
            Assert.StartsWith(Path.Combine(sample.Folder, "Video"),
                              Directory.GetFiles(Path.GetDirectoryName(sample.Folder), "Result-*", SearchOption.AllDirectories).Single());
        }

        /// <summary>
        /// The merged blocks, on every sheet of the one workbook under the event folder whose name
        /// starts so, that begin on a row where column B holds the name and run on below it.
        /// </summary>
        List<string> BlocksRunningPast(string fileNameStart, string name)
        {
            // Uses the same single-file lookup as Cells, so the same one-match rule applies.
            string file = Directory.GetFiles(Path.GetDirectoryName(sample.Folder), "*.xlsx", SearchOption.AllDirectories)
                                   .Single(f => Path.GetFileName(f).StartsWith(fileNameStart));
            using (var workbook = new XLWorkbook(file))
            {
                // Keeps only merges spanning more than one row whose first row has the name in
                // column B. Each hit is returned as "sheet!address", so a failing Assert.Empty
                // shows where the block is.
                return workbook.Worksheets.SelectMany(ws => ws.MergedRanges
                    .Where(m => m.RowCount() > 1 && ws.Cell(m.FirstRow().RowNumber(), 2).GetString() == name)
                    .Select(m => ws.Name + "!" + m.RangeAddress)).ToList();
            }
        }

        [Fact]
        public void TeamBlocksOfAForfeitFirstMemberEndWithTheTeam()
        {
            // Bernard withdraws; his teams stay in: the relay team 201 and a beach team he now
            // shares with Thomas, both with Thomas's row as their first written row.
            Team beachTeam = sample.Beach.GetTeamById(301);
            // Thomas (Swimmers[3]) joins beach team 301 with a default, empty entry time. The
            // engagement is added to both the swimmer and the team, so each side sees it.
            var engagement = new Engagement { Id = 3012, Perf = new DateTime(), Licensed = sample.Swimmers[3], Team = beachTeam };
            sample.Swimmers[3].AddEngagement(engagement);
            beachTeam.AddEngagement(engagement);
            // Bernard is a forfeit, but clearing IsForfeit on every team he belongs to keeps those
            // teams in the exports.
            sample.Swimmers[1].IsForfeit = true;
            foreach (Engagement e in sample.Swimmers[1].Engagements) e.Team.IsForfeit = false;
            sample.RelayElement.RoundType = RoundType.Finales;

            // Each export is paired with the prefix of the file it writes. The two "Chrono" and
            // the two "ProgrammeGeneral-" exports write the same path, so the second overwrites
            // the first and the Single lookup still finds one file.
            var exports = new List<Tuple<Action, string>>
            {
                Tuple.Create<Action, string>(() => ExcelService.GenerateChronoSheet(sample.Pool), "Chrono"),
                Tuple.Create<Action, string>(() => ExcelService.GenerateChronoSheetFinal(sample.Pool), "Chrono"),
                Tuple.Create<Action, string>(() => ExcelService.GenerateGeneralProgram(sample.Pool), "ProgrammeGeneral-"),
                Tuple.Create<Action, string>(() => ExcelService.GenerateGeneralProgramFinal(sample.Pool), "ProgrammeGeneral-"),
                Tuple.Create<Action, string>(() => ExcelService.GenerateStartList(), "StartList"),
                Tuple.Create<Action, string>(() => ExcelService.GenerateRoundStartList(sample.RelayElement.Round, sample.Pool), "Startlist-"),
            };
            // The check runs after each export, so any leftover block is traced to the export that
            // wrote it.
            foreach (var export in exports)
            {
                export.Item1();
                Assert.Empty(BlocksRunningPast(export.Item2, "Thomas"));
            }
        }

        [Fact]
        public void SwimSheetGivesEachTimingSheetItsOwnPlace()
        {
            // The swim sheets go to the meeting's "Chrono - Reunion 1.xlsx", which is searched
            // under Folder itself.
            ExcelService.GenerateSwimSheet(sample.Pool);
            string file = Directory.GetFiles(sample.Folder, "Chrono - Reunion 1.xlsx", SearchOption.AllDirectories).Single();
            using (var workbook = new XLWorkbook(file))
            {
                IXLWorksheet ws = workbook.Worksheet("Fiches Nage");
                // The first sheet's labels run down column A, one per row.
                Assert.Equal(new[] { "Epreuve:", "Nom:", "Ligne:" }, new[] { "A4", "A5", "A12" }.Select(a => ws.Cell(a).GetString()));
                // The second sheet, on the right, keeps its swimmer and has its own timekeeper boxes.
                Assert.Equal("Petit", ws.Cell("G5").GetString());
                // F14 and I14 hold the second sheet's own timekeeper label and time box, one
                // column block to the right of the first sheet.
                Assert.Equal("Chrono 1", ws.Cell("F14").GetString());
                Assert.StartsWith("Temps", ws.Cell("I14").GetString());
                // Four sheets a page: the fifth opens the second page, top left.
                Assert.Equal("Dubois", ws.Cell("B50").GetString());
                // Row breaks after rows 45 and 90 give 45 rows a page; four sheets fill the first
                // page, so the fifth sheet's name at B50 lies past the first break.
                Assert.Equal(new[] { 45, 90 }, ws.PageSetup.RowBreaks);
            }
        }

        [Fact]
        public void BeachVideoResultsFillCountryColumnsAndMarkDisqualifications()
        {
            Round beachRound = sample.BeachElement.Round;
            // Results are taken in heat order: the second is marked disqualified and the third
            // forfeit.
            List<HeatResult> results = beachRound.Heats.First().HeatResults.ToList();
            results[1].IsDisqualified = true;
            results[2].IsForfeit = true;
            ExcelService.GenerateHeatBeachResultVideo(beachRound);
            string file = Directory.GetFiles(sample.Folder, "Result-*", SearchOption.AllDirectories).Single();
            using (var workbook = new XLWorkbook(file))
            {
                // Finds a result row by the name in column 3; Single fails if the name is missing
                // or appears on two rows.
                Func<string, IXLRow> row = name => workbook.Worksheet("Resultat").RowsUsed().Single(r => r.Cell(3).GetString() == name);
                // Pays, Club, CIO
                Assert.Equal(new[] { "BE", "Belgique", "BEL" }, new[] { 5, 6, 7 }.Select(c => row("Thomas").Cell(c).GetString()));
                // Column 1 carries the status text in place of a place: "DQ" or "Forfeit".
                Assert.Equal("DQ", row("Bernard").Cell(1).GetString());
                Assert.Equal("Forfeit", row("Dubois").Cell(1).GetString());
            }
        }

        [Fact]
        public void VideoResultsOfEachHeatKeepItsPositionsAndCountries()
        {
            // Setting Position to Lane makes the expected places known: lane 1 is first and lane 2
            // is second.
            string video = Path.Combine(sample.Folder, "Video");
            foreach (Heat heat in sample.Series.Heats)
            {
                // ToList copies the results so the loop sets each position through its own list.
                heat.HeatResults.ToList().ForEach(hr => hr.Position = hr.Lane);
            }
            // Each export with the number of files it writes for the series round.
            var exports = new List<Tuple<Action, int>>
            {
                Tuple.Create<Action, int>(() => sample.Series.Heats.ToList().ForEach(h => ExcelService.GenerateHeatSwimResultHeatFinalVideo(h, sample.Series)), 2),
                Tuple.Create<Action, int>(() => sample.Series.Heats.ToList().ForEach(h => ExcelService.GenerateHeatBeachResultHeatFinalVideo(h, sample.Series)), 2),
                Tuple.Create<Action, int>(() => ExcelService.GenerateHeatSwimResult(sample.Series), 1),
                Tuple.Create<Action, int>(() => ExcelService.GenerateHeatSwimResultVideo(sample.Series), 1),
            };
            // Each export is run on a clean Video folder: its files are counted and read, then the
            // folder is deleted so the next export's count starts from zero.
            foreach (Tuple<Action, int> export in exports)
            {
                export.Item1();
                // The heat-by-heat exports are called once per series heat and write one file per
                // heat (two here); the whole-series exports write one file.
                string[] files = Directory.GetFiles(video);
                Assert.Equal(export.Item2, files.Length);
                foreach (string file in files)
                {
                    using (var workbook = new XLWorkbook(file))
                    {
                        // Header on row 5; lane 1 (a French swimmer) first, then lane 2 in second place.
                        IXLWorksheet ws = workbook.Worksheet("Resultat");
                        // Columns are found by their header text on row 5, so the check does not
                        // depend on column order; Single throws if a title is missing or repeated.
                        Func<string, int> column = title => ws.Row(5).CellsUsed().Single(c => c.GetString() == title).Address.ColumnNumber;
                        // Row 6 is the first data row and row 7 the second, so lane 2's place
                        // reads "2".
                        Assert.Equal("2", ws.Cell(7, column("Position")).GetString());
                        Assert.Equal("FR", ws.Cell(6, column("Pays")).GetString());
                        Assert.Equal("FRA", ws.Cell(6, column("CIO")).GetString());
                    }
                }
                Directory.Delete(video, true);
            }

            // A B-final place is typed counted from the B final's first place, and written so.
            Heat finalB = sample.Finals.Heats.Single(h => h.IsFinalB);
            // Both heat-final video exports are checked on the B final, one after the other, each
            // on a freshly emptied Video folder.
            foreach (Action<Heat, Round> export in new Action<Heat, Round>[] { ExcelService.GenerateHeatSwimResultHeatFinalVideo, ExcelService.GenerateHeatBeachResultHeatFinalVideo })
            {
                export(finalB, sample.Finals);
                using (var workbook = new XLWorkbook(Directory.GetFiles(video).Single()))
                {
                    IXLWorksheet ws = workbook.Worksheet("Resultat");
                    // The B final's first row must show place "1".
                    Assert.Equal("1", ws.Cell(6, ws.Row(5).CellsUsed().Single(c => c.GetString() == "Position").Address.ColumnNumber).GetString());
                }
                Directory.Delete(video, true);
            }
        }

        [Fact]
        public void PoolFinalsResultsInRankOrder()
        {
            // Martin, Bernard and Thomas must appear in that order; the guard on first also proves
            // all three names are present.
            ExcelService.GenerateRoundSwimResult(sample.Finals);
            List<string> cells = Cells("Result-");
            int first = cells.IndexOf("Martin"), second = cells.IndexOf("Bernard"), third = cells.IndexOf("Thomas");
            Assert.True(first >= 0 && first < second && second < third);
        }

        [Fact]
        public void DisplayBeachSheetsOfATeamWhoseFirstMemberIsForfeit()
        {
            // Relay heat: team 200 (Martin, Dubois) on rows 5-6, team 201 (Bernard forfeit, Thomas) on rows 7-8.
            sample.Swimmers[1].IsForfeit = true;
            // The display sheets for the relay round go to the pool meeting's Admin folder, where
            // only this one file is expected.
            ExcelService.GenerateDisplayBeachSheets(sample.RelayElement.Round, sample.Pool);
            string file = Directory.GetFiles(Path.Combine(sample.Folder, "Reunion 1", "Admin")).Single();
            using (var workbook = new XLWorkbook(file))
            {
                IEnumerable<string> merged = workbook.Worksheet("Affichage").MergedRanges.Select(r => r.RangeAddress.ToString());
                // Sorting the address strings makes the check independent of the order the merges
                // are listed in. Team 200's rows 5-6 are merged in A, B and G, while team 201's
                // rows 7-8 have no merges at all.
                Assert.Equal(new[] { "A3:G3", "A5:A6", "B5:B6", "G5:G6" }, merged.OrderBy(a => a));
            }
        }

        /// <summary>
        /// A team whose first member is a forfeit: its merged cells end on its own last row, so the
        /// next swimmer's row (Bernard, or Robert in his own team) starts a merge of its own.
        /// </summary>
        [Fact]
        public void TeamBlocksWithAForfeitFirstMemberKeepToTheirRows()
        {
            // One individual team (100) and one beach team (302) get the same change, so both
            // kinds of block are checked.
            foreach (Team team in new[] { sample.Free50.GetTeamById(100), sample.Beach.GetTeamById(302) })
            {
                team.Engagements[0].Licensed.IsForfeit = true;
                // The new member's id is derived from the team id, for example 100 → 1009 and 302
                // → 3029. The member reuses the first member's entry time, and Swimmers[4] becomes
                // the team's second written row.
                team.AddEngagement(new Engagement { Id = team.Id.Value * 10 + 9, Perf = team.Engagements[0].Perf, Licensed = sample.Swimmers[4], Team = team });
                // Clearing the team's forfeit keeps it in the exports even though its first member
                // withdrew.
                team.IsForfeit = false;
            }
            ExcelService.GenerateGeneralResults();
            ExcelService.GenerateGeneralBeachResults();
            // The OpenXmlService start list and programme are checked alongside the ExcelService
            // results.
            OpenXmlService.GenerateStartList();
            OpenXmlService.GenerateGeneralProgram(sample.Pool);
            // Each file prefix is paired with the column that holds swimmer names in that
            // workbook: 3 for the results, 2 for the start list and programme.
            foreach (var file in new[] { Tuple.Create("Resultat Competition Complete", 3), Tuple.Create("Résultat Compétition cotier", 3),
                                         Tuple.Create("StartList -", 2), Tuple.Create("ProgrammeGenerale-Reunion 1", 2) })
            {
                using (var workbook = new XLWorkbook(Directory.GetFiles(Path.GetDirectoryName(sample.Folder), file.Item1 + "*.xlsx", SearchOption.AllDirectories).Single()))
                {
                    // Uses the first sheet that has any used cell, skipping empty ones.
                    IXLWorksheet ws = workbook.Worksheets.First(w => w.CellsUsed().Any());
                    List<IXLCell> rows = ws.Column(file.Item2).CellsUsed(c => c.GetString() == "Bernard" || c.GetString() == "Robert").ToList();
                    // Guards against a vacuous pass when neither name is found in the column.
                    Assert.NotEmpty(rows);
                    foreach (IXLCell name in rows)
                    {
                        int row = name.Address.RowNumber;
                        // Every merge covering the name's row must begin on that row. The file
                        // prefix is added to both sides so that a failure message names the
                        // workbook.
                        Assert.All(ws.MergedRanges.Where(m => m.RangeAddress.FirstAddress.RowNumber <= row && m.RangeAddress.LastAddress.RowNumber >= row),
                                   m => Assert.Equal(file.Item1 + row, file.Item1 + m.RangeAddress.FirstAddress.RowNumber));
                    }
                }
            }
        }

        /// <summary>
        /// The beach part of the start list has its six headers over its six columns: number, names,
        /// birth year, category, club.
        /// </summary>
        [Fact]
        public void BeachStartListColumnsMatchTheirHeaders()
        {
            OpenXmlService.GenerateStartList();
            using (var workbook = new XLWorkbook(Directory.GetFiles(Path.GetDirectoryName(sample.Folder), "StartList -*.xlsx", SearchOption.AllDirectories).Single()))
            {
                IXLWorksheet ws = workbook.Worksheet("StartList");
                // The beach section starts at the row whose column A holds the beach label; the
                // headers sit one row below it and the first entry two rows below.
                int title = ws.Column(1).CellsUsed(c => c.GetString() == sample.Beach.Label).Single().Address.RowNumber;
                Assert.Equal(new[] { "Numéro", "Nom", "Prénom", "Date naiss.", "Categ", "Club", "" },
                             Enumerable.Range(1, 7).Select(c => ws.Cell(title + 1, c).GetString()));
                Assert.Equal(new[] { "2", "Bernard", "Prenom2", "2011", "Cadet", "Belgique", "" },
                             Enumerable.Range(1, 7).Select(c => ws.Cell(title + 2, c).GetFormattedString()));
            }
        }

        /// <summary>
        /// Every export whose file cannot be written (a folder stands at its path) throws, with
        /// Excel closed and the wait cursor reset; the detail by club export writes its file.
        /// </summary>
        [Fact]
        public void ExportsThatCannotSaveThrowAndResetTheCursor()
        {
            // The event takes the sample folder's unique name, for what is written under the documents.
            string name = Path.GetFileName(Path.GetDirectoryName(sample.Folder));
            // Sets the event name to the sample's unique name; Dispose relies on it to find the
            // folders written under the documents.
            DataAccessService.Instance.CurrentEvent.Name = name;
            string documents = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GalneRio");
            // Windows treats the doubled separator at the end as a single one, so the chrono file
            // names appended below resolve to ordinary paths.
            string chrono = documents + "\\" + name + "\\Chrono\\\\";
            string data = sample.Folder, meetingFolder = Path.Combine(data, sample.Pool.Label), coast = Path.Combine(data, sample.Coast.Label);
            string video = DataAccessService.Instance.CurrentEvent.VideoPath;
            string label = sample.Free50.Label, finals = label.Replace('/', '-') + "-" + sample.Finals.Label + ".xlsx";
            Heat finalA = sample.Finals.Heats.First(h => h.IsFinalA);
            Round beachRound = sample.BeachElement.Round;
            string beachLabel = beachRound.Epreuve.Label.Replace("/", "-");
            var clubs = new List<View.ResultByClubData> { new View.ResultByClubData { Position = 1, Club = "France", Point = 3 } };
            // The programmes are named after the minute: both the current one and the next are blocked.
            Func<string, string[]> stamped = file => new[] { DateTime.Now, DateTime.Now.AddMinutes(1) }
                .Select(t => file + t.Hour + "-" + t.Minute + ".xlsx").ToArray();
            Func<string, string[]> at = file => new[] { file };
            var exports = new (Action export, string[] targets)[]
            {
                (() => ExcelService.GenerateStartListByEpreuve(), at(Path.Combine(documents, name, "StartList.xlsx"))),
                (() => ExcelService.GenerateGeneralProgram(sample.Pool), at(Path.Combine(meetingFolder, "ProgrammeGeneral-Reunion 1.xlsx"))),
                (() => ExcelService.GenerateGeneralProgramFinal(sample.Pool), at(Path.Combine(meetingFolder, "ProgrammeGeneral-Reunion 1.xlsx"))),
                (() => ExcelService.GenerateGeneralProgram(sample.RelayElement), at(Path.Combine(meetingFolder, "ProgrammeGenerale-Reunion 1-" + sample.Relay.Label + ".xlsx"))),
                (() => ExcelService.GenerateChronoSheet(sample.Pool), at(Path.Combine(meetingFolder, "Chrono - Reunion 1.xlsx"))),
                (() => ExcelService.GenerateChronoSheetFinal(sample.Pool), at(Path.Combine(meetingFolder, "Chrono - Reunion 1.xlsx"))),
                (() => ExcelService.GenerateKPIProgram(), at(Path.Combine(data, "KPIProgramme -" + name + ".xlsx"))),
                (() => ExcelService.GenerateStartList(), at(Path.Combine(data, "StartList -" + name + ".xlsx"))),
                (() => ExcelService.GenerateOrderList(), at(Path.Combine(data, "OrderList -" + name + ".xlsx"))),
                (() => ExcelService.GenerateProgrammeVideo(sample.Pool), at(Path.Combine(video, "Startlist-Reunion 1.xlsx"))),
                (() => ExcelService.GenerateRoundStartList(sample.Series, sample.Pool), at(Path.Combine(meetingFolder, "Startlist-" + label + ".xlsx"))),
                (() => ExcelService.GenerateBeachProgrammeVideo(sample.Coast), stamped(video + "\\Startlist-Reunion 2")),
                (() => ExcelService.GenerateBeachProgramme(sample.Coast), stamped(coast + @"\Programme-Reunion 2")),
                (() => ExcelService.GenerateChronoSheet(sample.Series), at(chrono + "Chrono - " + label.Replace("*", "x") + ".xlsx")),
                (() => ExcelService.GenerateSwimSheet(sample.Pool), at(meetingFolder + "\\Chrono - Reunion 1.xlsx")),
                (() => ExcelService.GenerateFinalChronoSheet(finalA), at(chrono + "Chrono - Finale A.xlsx")),
                (() => ExcelService.GenerateHeatBeachResult(beachRound, sample.Coast), at(Path.Combine(coast, "Resultat") + "\\" + beachLabel.Replace(":", "-") + "-Séries.xlsx")),
                (() => ExcelService.GenerateHeatBeachResultVideo(beachRound), at(video + "\\Result-" + beachLabel + "-Series.xlsx")),
                (() => ExcelService.GenerateHeatSwimResultByCateg(sample.Series), at(Path.Combine(meetingFolder, "Resultat") + @"\Résultat-" + label.Replace("/", "-") + ".xlsx")),
                (() => ExcelService.GenerateRoundSwimResult(sample.Series), at(Path.Combine(meetingFolder, "Resultat", "Result-" + label + ".xlsx"))),
                (() => ExcelService.GenerateHeatSwimResult(sample.Series), at(Path.Combine(video, "Result-" + label + "-Series.xlsx"))),
                (() => ExcelService.GenerateHeatSwimResultVideo(sample.Series), at(Path.Combine(video, "Result-" + label + "-Series.xlsx"))),
                (() => ExcelService.GenerateHeatSwimResultHeatFinalVideo(finalA, sample.Finals), at(Path.Combine(video, "Result-" + label + "-A FINAL .xlsx"))),
                (() => ExcelService.GenerateHeatBeachResultHeatFinalVideo(finalA, sample.Finals), at(Path.Combine(video, "Result-" + label + "-A FINAL .xlsx"))),
                (() => ExcelService.GenerateDisplayBeachSheets(beachRound, sample.Coast), at(Path.Combine(coast, "Admin", sample.Beach.Label + "-Séries.xlsx"))),
                (() => ExcelService.GenerateDisplayBeachSheetsVideo(sample.Finals), at(Path.Combine(video, "Startlist-" + finals))),
                (() => ExcelService.GenerateDisplayBeachFinalASheetsVideo(sample.Finals), at(Path.Combine(video, "Startlist A Final-" + finals))),
                (() => ExcelService.GenerateDisplayBeachFinalBSheetsVideo(sample.Finals), at(Path.Combine(video, "Startlist B Final-" + finals))),
                (() => ExcelService.GenerateSecretaryBeachSheets(beachRound, sample.Coast), at(Path.Combine(coast, "Admin", "Secretariat -" + beachLabel + "-" + beachRound.Label + ".xlsx"))),
                (ExcelService.GenerateGeneralResults, at(Path.Combine(data, "Resultat Competition Complete.xlsx"))),
                (ExcelService.GenerateGeneralBeachResults, at(Path.Combine(data, "Résultat Compétition cotier.xlsx"))),
                (ExcelService.GenerateGeneralResultMaster, at(Path.Combine(data, "ResultatsGenerale.xlsx"))),
                (() => ExcelService.GenerateResultByClub(clubs, "Clubs"), at(Path.Combine(data, "Clubs -" + name + ".xlsx"))),
                (() => ExcelService.GenerateDetailResultByClub(clubs, "Detail"), at(Path.Combine(data, "Détail Detail -" + name + ".xlsx"))),
                (ExcelService.GenerateClubList, at(Path.Combine(data, "Club List " + name + ".xlsx"))),
                (ExcelService.GenerateLicensedByClubList, at(Path.Combine(data, "Licensed by Club " + name + ".xlsx"))),
                (ExcelService.GenerateResultLicensed, at(Path.Combine(data, "Resultat par licencie - " + name + ".xlsx"))),
            };
            // Exports that share a target path are fine: CreateDirectory does nothing when the
            // folder already exists.
            foreach (var (export, targets) in exports)
            {
                foreach (string target in targets)
                {
                    // A folder at the exact file path makes saving the workbook fail.
                    Directory.CreateDirectory(target);
                }
                // ThrowsAny accepts any exception type, including derived ones.
                Assert.ThrowsAny<Exception>(export);
                // The wait cursor must be cleared even on the failure path.
                Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
            }
        }

        /// <summary>
        /// An export that fails while filling its sheet throws with Excel closed and the wait cursor
        /// reset; with no video path the video exports write nothing and leave no wait cursor.
        /// </summary>
        [Fact]
        public void ExportsStoppedEarlyResetTheCursor()
        {
            // The name must be set before the exports run, for the same cleanup reason as in the
            // test above.
            DataAccessService.Instance.CurrentEvent.Name = Path.GetFileName(Path.GetDirectoryName(sample.Folder));
            Heat finalA = sample.Finals.Heats.First(h => h.IsFinalA);
            Round beachRound = sample.BeachElement.Round;
            // Each group's set-up stays in place and is not undone, so later groups run with all
            // earlier changes too. For example, Martin's club is null from the second group
            // onward.
            var failures = new List<(Action setUp, Action[] exports)>
            {
                // Martin's club is missing from the country file and he has no category.
                (() =>
                {
                    // A club with id 12 and affiliation 3 that, per the comment above, the country
                    // file lacks.
                    sample.Swimmers[0].Club = new Club { Id = 12, Name = "Atlantide", FullName = "Equipe d'Atlantide", Affiliation = 3 };
                    sample.Swimmers[0].Category = null;
                },
                new Action[]
                {
                    () => ExcelService.GenerateRoundSwimResult(sample.Series),
                    () => ExcelService.GenerateHeatSwimResult(sample.Series),
                    () => ExcelService.GenerateHeatSwimResultVideo(sample.Series),
                    () => ExcelService.GenerateHeatSwimResultHeatFinalVideo(finalA, sample.Finals),
                    () => ExcelService.GenerateHeatBeachResultHeatFinalVideo(finalA, sample.Finals),
                }),
                // A licensee whose club the import did not find.
                (() => sample.Swimmers[0].Club = null,
                new Action[]
                {
                    () => ExcelService.GenerateDisplayBeachSheets(beachRound, sample.Coast),
                    () => ExcelService.GenerateFinalChronoSheet(finalA),
                    () => ExcelService.GenerateStartListByEpreuve(),
                    () => ExcelService.GenerateOrderList(),
                    () => ExcelService.GenerateProgrammeVideo(sample.Pool),
                    () => ExcelService.GenerateRoundStartList(sample.Series, sample.Pool),
                }),
                // An element whose round is not generated yet, and a round without any result.
                (() =>
                {
                    // Adds a second beach element of finals type to the coastal meeting without
                    // adding any rounds to it.
                    sample.Coast.MeetingElements.Add(new MeetingElement { Epreuve = sample.Beach, RoundType = RoundType.Finales, Order = 2, Meeting = sample.Coast });
                    // Clears the results of every relay heat; ToList lets the loop go through a
                    // copy of the heat list.
                    sample.RelayElement.Round.Heats.ToList().ForEach(heat => heat.HeatResults.Clear());
                },
                new Action[]
                {
                    () => ExcelService.GenerateBeachProgrammeVideo(sample.Coast),
                    () => ExcelService.GenerateBeachProgramme(sample.Coast),
                    () => ExcelService.GenerateSwimSheet(sample.Coast),
                    () => ExcelService.GenerateHeatSwimResultByCateg(sample.RelayElement.Round),
                }),
                // A club with no country, a swimmer with no club.
                (() =>
                {
                    sample.ClubB.Name = "Rennes Sauvetage";
                    sample.Swimmers[2].Club = null;
                },
                new Action[]
                {
                    () => ExcelService.GenerateDisplayBeachSheetsVideo(sample.Finals),
                    () => ExcelService.GenerateDisplayBeachFinalASheetsVideo(sample.Finals),
                    () => ExcelService.GenerateDisplayBeachFinalBSheetsVideo(sample.Finals),
                    () => ExcelService.GenerateSecretaryBeachSheets(beachRound, sample.Coast),
                    ExcelService.GenerateGeneralResults, ExcelService.GenerateGeneralBeachResults, ExcelService.GenerateGeneralResultMaster,
                    ExcelService.GenerateLicensedByClubList, ExcelService.GenerateResultLicensed,
                }),
            };
            foreach (var (setUp, exports) in failures)
            {
                setUp();
                foreach (Action export in exports)
                {
                    // The same two checks as in the save-failure test: the export throws and the
                    // cursor is reset.
                    Assert.ThrowsAny<Exception>(export);
                    Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
                }
            }

            // No video folder: nothing is written.
            DataAccessService.Instance.CurrentEvent.VideoPath = "";
            foreach (Action export in new Action[]
            {
                () => ExcelService.GenerateBeachProgrammeVideo(sample.Pool),
                () => ExcelService.GenerateHeatSwimResult(sample.Series),
                () => ExcelService.GenerateHeatSwimResultVideo(sample.Series),
                () => ExcelService.GenerateHeatSwimResultHeatFinalVideo(sample.Series.Heats.First(), sample.Series),
                () => ExcelService.GenerateDisplayBeachFinalBSheetsVideo(sample.Finals),
            })
            {
                export();
                Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
            }
        }
    }
}
