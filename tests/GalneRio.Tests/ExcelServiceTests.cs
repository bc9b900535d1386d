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
        readonly SampleEvent sample = new SampleEvent();

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(sample.Folder), true);
        }

        /// <summary>
        /// Every non-empty cell text of the one workbook under the event folder whose name starts so.
        /// </summary>
        List<string> Cells(string fileNameStart)
        {
            string file = Directory.GetFiles(Path.GetDirectoryName(sample.Folder), "*.xlsx", SearchOption.AllDirectories)
                                   .Single(f => Path.GetFileName(f).StartsWith(fileNameStart));
            using (var workbook = new XLWorkbook(file))
            {
                return workbook.Worksheets.SelectMany(ws => ws.CellsUsed()).Select(c => c.GetFormattedString()).ToList();
            }
        }

        [Fact]
        public void GeneralProgrammeOfAMeetingAndOfOneElement()
        {
            ExcelService.GenerateGeneralProgram(sample.Pool);
            List<string> cells = Cells("ProgrammeGeneral-Reunion 1.");
            Assert.Contains("Série 2", cells);
            Assert.Contains("Martin", cells);
            Assert.Contains("00:34,10", cells);

            ExcelService.GenerateGeneralProgram(sample.RelayElement);
            List<string> relay = Cells("ProgrammeGenerale-Reunion 1-");
            Assert.Contains("Dubois", relay);
            Assert.Contains("02:05,00", relay);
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
            ExcelService.GenerateHeatSwimResult2(sample.Series);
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
            Assert.Contains("Belgique", Cells("Club List"));
            ExcelService.GenerateLicensedByClubList();
            List<string> cells = Cells("Licensed by Club");
            Assert.Contains("Petit", cells);
            Assert.Contains("Belgique", cells);
        }

        [Fact]
        public void VideoResults()
        {
            ExcelService.GenerateHeatSwimResultVideo(sample.Series);
            List<string> cells = Cells("Result-");
            Assert.Contains("BEL", cells);
            Assert.Contains("Martin", cells);
            Assert.StartsWith(Path.Combine(sample.Folder, "Video"),
                              Directory.GetFiles(Path.GetDirectoryName(sample.Folder), "Result-*", SearchOption.AllDirectories).Single());
        }

        /// <summary>
        /// The merged blocks, on every sheet of the one workbook under the event folder whose name
        /// starts so, that begin on a row where column B holds the name and run on below it.
        /// </summary>
        List<string> BlocksRunningPast(string fileNameStart, string name)
        {
            string file = Directory.GetFiles(Path.GetDirectoryName(sample.Folder), "*.xlsx", SearchOption.AllDirectories)
                                   .Single(f => Path.GetFileName(f).StartsWith(fileNameStart));
            using (var workbook = new XLWorkbook(file))
            {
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
            var engagement = new Engagement { Id = 3012, Perf = new DateTime(), Licensed = sample.Swimmers[3], Team = beachTeam };
            sample.Swimmers[3].AddEngagement(engagement);
            beachTeam.AddEngagement(engagement);
            sample.Swimmers[1].IsForfeit = true;
            foreach (Engagement e in sample.Swimmers[1].Engagements) e.Team.IsForfeit = false;
            sample.RelayElement.RoundType = RoundType.Finales;

            var exports = new List<Tuple<Action, string>>
            {
                Tuple.Create<Action, string>(() => ExcelService.GenerateChronoSheet(sample.Pool), "Chrono"),
                Tuple.Create<Action, string>(() => ExcelService.GenerateChronoSheetFinal(sample.Pool), "Chrono"),
                Tuple.Create<Action, string>(() => ExcelService.GenerateGeneralProgram(sample.Pool), "ProgrammeGeneral-"),
                Tuple.Create<Action, string>(() => ExcelService.GenerateGeneralProgramFinal(sample.Pool), "ProgrammeGeneral-"),
                Tuple.Create<Action, string>(() => ExcelService.GenerateStartList(), "StartList"),
                Tuple.Create<Action, string>(() => ExcelService.GenerateRoundStartList(sample.RelayElement.Round, sample.Pool), "Startlist-"),
            };
            foreach (var export in exports)
            {
                export.Item1();
                Assert.Empty(BlocksRunningPast(export.Item2, "Thomas"));
            }
        }

        [Fact]
        public void ExportsThrowAndResetTheCursorWhenTheSaveFails()
        {
            // A unique event name keeps GenerateStartList2's folder in the home directory apart.
            string name = Path.GetFileName(Path.GetDirectoryName(sample.Folder));
            DataAccessService.Instance.CurrentEvent.Name = name;
            string meetingFolder = Path.Combine(sample.Folder, sample.Pool.Label);
            string personal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GalneRio", name);
            var exports = new List<Tuple<Action, string>>
            {
                Tuple.Create<Action, string>(() => ExcelService.GenerateStartList2(), Path.Combine(personal, "StartList.xlsx")),
                Tuple.Create<Action, string>(() => ExcelService.GenerateGeneralProgram(sample.Pool), Path.Combine(meetingFolder, "ProgrammeGeneral-Reunion 1.xlsx")),
                Tuple.Create<Action, string>(() => ExcelService.GenerateGeneralProgramFinal(sample.Pool), Path.Combine(meetingFolder, "ProgrammeGeneral-Reunion 1.xlsx")),
                Tuple.Create<Action, string>(() => ExcelService.GenerateGeneralProgram(sample.RelayElement),
                                             Path.Combine(meetingFolder, "ProgrammeGenerale-Reunion 1-" + sample.Relay.Label + ".xlsx")),
                Tuple.Create<Action, string>(() => ExcelService.GenerateChronoSheet(sample.Pool), Path.Combine(meetingFolder, "Chrono - Reunion 1.xlsx")),
                Tuple.Create<Action, string>(() => ExcelService.GenerateChronoSheetFinal(sample.Pool), Path.Combine(meetingFolder, "Chrono - Reunion 1.xlsx")),
                Tuple.Create<Action, string>(() => ExcelService.GenerateKPIProgram(), Path.Combine(sample.Folder, "KPIProgramme -" + name + ".xlsx")),
                Tuple.Create<Action, string>(() => ExcelService.GenerateStartList(), Path.Combine(sample.Folder, "StartList -" + name + ".xlsx")),
                Tuple.Create<Action, string>(() => ExcelService.GenerateOrderList(), Path.Combine(sample.Folder, "OrderList -" + name + ".xlsx")),
                Tuple.Create<Action, string>(() => ExcelService.GenerateProgrammeVideo(sample.Pool), Path.Combine(sample.Folder, "Video", "Startlist-Reunion 1.xlsx")),
                Tuple.Create<Action, string>(() => ExcelService.GenerateRoundStartList(sample.Series, sample.Pool),
                                             Path.Combine(meetingFolder, "Startlist-" + sample.Free50.Label + ".xlsx")),
            };
            try
            {
                foreach (var export in exports)
                {
                    Directory.CreateDirectory(export.Item2);
                    Assert.ThrowsAny<Exception>(export.Item1);
                    Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
                }
            }
            finally
            {
                Directory.Delete(personal, true);
            }
        }

        [Fact]
        public void ExportsResetTheCursorWhenFillingTheSheetFails()
        {
            // A licensee whose club the import did not find.
            sample.Swimmers[0].Club = null;
            string name = Path.GetFileName(Path.GetDirectoryName(sample.Folder));
            DataAccessService.Instance.CurrentEvent.Name = name;
            string personal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GalneRio", name);
            var exports = new List<Action>
            {
                () => ExcelService.GenerateStartList2(),
                () => ExcelService.GenerateOrderList(),
                () => ExcelService.GenerateProgrammeVideo(sample.Pool),
                () => ExcelService.GenerateRoundStartList(sample.Series, sample.Pool),
            };
            try
            {
                foreach (Action export in exports)
                {
                    Assert.Throws<NullReferenceException>(export);
                    Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
                }
            }
            finally
            {
                Directory.Delete(personal, true);
            }
        }

        [Fact]
        public void ProgrammesChronoSheetsAndBeachResultsReportAFailedSave()
        {
            // The event name is made unique: the chrono sheets are written under the user's documents.
            string eventName = Path.GetFileName(Path.GetDirectoryName(sample.Folder));
            DataAccessService.Instance.CurrentEvent.Name = eventName;
            string documents = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GalneRio");
            string chrono = documents + "\\" + eventName + "\\Chrono\\\\";
            string video = DataAccessService.Instance.CurrentEvent.VideoPath + "\\";
            string coast = Path.Combine(sample.Folder, "Reunion 2");
            Round beachRound = sample.BeachElement.Round;
            string beachLabel = beachRound.Epreuve.Label.Replace("/", "-");
            // The programmes are named after the minute: both the current one and the next are blocked.
            Func<string, string[]> stamped = name => new[] { DateTime.Now, DateTime.Now.AddMinutes(1) }
                .Select(t => name + t.Hour + "-" + t.Minute + ".xlsx").ToArray();
            var exports = new (Action export, string[] targets)[]
            {
                (() => ExcelService.GenerateBeachProgrammeVideo(sample.Coast), stamped(video + "Startlist-Reunion 2")),
                (() => ExcelService.GenerateBeachProgramme(sample.Coast), stamped(coast + @"\Programme-Reunion 2")),
                (() => ExcelService.GenerateChronoSheet(sample.Series), new[] { chrono + "Chrono - " + sample.Series.Epreuve.Label.Replace("*", "x") + ".xlsx" }),
                (() => ExcelService.GenerateSwimSheet(sample.Pool), new[] { Path.Combine(sample.Folder, "Reunion 1") + "\\Chrono - Reunion 1.xlsx" }),
                (() => ExcelService.GenerateFinalChronoSheet(sample.Finals.Heats.First(h => h.IsFinalA)), new[] { chrono + "Chrono - Finale A.xlsx" }),
                (() => ExcelService.GenerateHeatBeachResult(beachRound, sample.Coast), new[] { Path.Combine(coast, "Resultat") + "\\" + beachLabel.Replace(":", "-") + "-Séries.xlsx" }),
                (() => ExcelService.GenerateHeatBeachResultVideo(beachRound), new[] { video + "Result-" + beachLabel + "-Series.xlsx" }),
                (() => ExcelService.GenerateHeatSwimResultByCateg(sample.Series), new[] { Path.Combine(sample.Folder, "Reunion 1", "Resultat") + @"\Résultat-" + sample.Series.Epreuve.Label.Replace("/", "-") + ".xlsx" }),
            };
            try
            {
                foreach (var (export, targets) in exports)
                {
                    // A folder where the file should go: the save cannot write it.
                    foreach (string target in targets)
                    {
                        Directory.CreateDirectory(target);
                    }
                    Assert.ThrowsAny<Exception>(export);
                    Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
                }
            }
            finally
            {
                // Only what this test made under the documents is removed.
                if (Directory.Exists(Path.Combine(documents, eventName)))
                {
                    Directory.Delete(Path.Combine(documents, eventName), true);
                }
                if (Directory.Exists(documents) && !Directory.EnumerateFileSystemEntries(documents).Any())
                {
                    Directory.Delete(documents);
                }
            }
        }

        [Fact]
        public void ExportsStoppedEarlyResetTheWaitCursor()
        {
            // An element whose round is not generated yet, and a round without any result.
            sample.Coast.MeetingElements.Add(new MeetingElement { Epreuve = sample.Beach, RoundType = RoundType.Finales, Order = 2, Meeting = sample.Coast });
            Round relay = sample.RelayElement.Round;
            foreach (Heat heat in relay.Heats)
            {
                heat.HeatResults.Clear();
            }
            var exports = new Action[]
            {
                () => ExcelService.GenerateBeachProgrammeVideo(sample.Coast),
                () => ExcelService.GenerateBeachProgramme(sample.Coast),
                () => ExcelService.GenerateSwimSheet(sample.Coast),
                () => ExcelService.GenerateHeatSwimResultByCateg(relay),
            };
            foreach (Action export in exports)
            {
                Assert.ThrowsAny<Exception>(export);
                Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
            }

            // No video folder: nothing is written.
            DataAccessService.Instance.CurrentEvent.VideoPath = null;
            ExcelService.GenerateBeachProgrammeVideo(sample.Pool);
            Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
        }

        [Fact]
        public void SwimSheetGivesEachTimingSheetItsOwnPlace()
        {
            ExcelService.GenerateSwimSheet(sample.Pool);
            string file = Directory.GetFiles(sample.Folder, "Chrono - Reunion 1.xlsx", SearchOption.AllDirectories).Single();
            using (var workbook = new XLWorkbook(file))
            {
                IXLWorksheet ws = workbook.Worksheet("Fiches Nage");
                // The first sheet's labels run down column A, one per row.
                Assert.Equal(new[] { "Epreuve:", "Nom:", "Ligne:" }, new[] { "A4", "A5", "A12" }.Select(a => ws.Cell(a).GetString()));
                // The second sheet, on the right, keeps its swimmer and has its own timekeeper boxes.
                Assert.Equal("Petit", ws.Cell("G5").GetString());
                Assert.Equal("Chrono 1", ws.Cell("F14").GetString());
                Assert.StartsWith("Temps", ws.Cell("I14").GetString());
                // Four sheets a page: the fifth opens the second page, top left.
                Assert.Equal("Dubois", ws.Cell("B50").GetString());
                Assert.Equal(new[] { 45, 90 }, ws.PageSetup.RowBreaks);
            }
        }

        [Fact]
        public void BeachVideoResultsFillCountryColumnsAndMarkDisqualifications()
        {
            Round beachRound = sample.BeachElement.Round;
            List<HeatResult> results = beachRound.Heats.First().HeatResults.ToList();
            results[1].IsDisqualified = true;
            results[2].IsForfeit = true;
            ExcelService.GenerateHeatBeachResultVideo(beachRound);
            string file = Directory.GetFiles(sample.Folder, "Result-*", SearchOption.AllDirectories).Single();
            using (var workbook = new XLWorkbook(file))
            {
                Func<string, IXLRow> row = name => workbook.Worksheet("Resultat").RowsUsed().Single(r => r.Cell(3).GetString() == name);
                // Pays, Club, CIO
                Assert.Equal(new[] { "BE", "Belgique", "BEL" }, new[] { 5, 6, 7 }.Select(c => row("Thomas").Cell(c).GetString()));
                Assert.Equal("DQ", row("Bernard").Cell(1).GetString());
                Assert.Equal("Forfeit", row("Dubois").Cell(1).GetString());
            }
        }

        [Fact]
        public void ExportsThatCannotSaveThrowAndResetTheCursor()
        {
            string label = sample.Free50.Label, video = Path.Combine(sample.Folder, "Video");
            Heat finalA = sample.Finals.Heats.First(h => h.IsFinalA);
            Round beachRound = sample.BeachElement.Round;
            var saves = new List<Tuple<Action, string>>
            {
                Tuple.Create<Action, string>(() => ExcelService.GenerateHeatSwimResult2(sample.Series), Path.Combine(sample.Folder, "Reunion 1", "Resultat", "Result-" + label + ".xlsx")),
                Tuple.Create<Action, string>(() => ExcelService.GenerateHeatSwimResult(sample.Series), Path.Combine(video, "Result-" + label + "-Series.xlsx")),
                Tuple.Create<Action, string>(() => ExcelService.GenerateHeatSwimResultVideo(sample.Series), Path.Combine(video, "Result-" + label + "-Series.xlsx")),
                Tuple.Create<Action, string>(() => ExcelService.GenerateHeatSwimResultHeatFinalVideo(finalA, sample.Finals), Path.Combine(video, "Result-" + label + "-A FINAL .xlsx")),
                Tuple.Create<Action, string>(() => ExcelService.GenerateHeatBeachResultHeatFinalVideo(finalA, sample.Finals), Path.Combine(video, "Result-" + label + "-A FINAL .xlsx")),
                Tuple.Create<Action, string>(() => ExcelService.GenerateDisplayBeachSheets(beachRound, sample.Coast), Path.Combine(sample.Folder, "Reunion 2", "Admin", sample.Beach.Label + "-Séries.xlsx")),
            };
            foreach (Tuple<Action, string> save in saves)
            {
                // A folder where the file should go: the save cannot write it.
                Directory.CreateDirectory(save.Item2);
                Assert.ThrowsAny<Exception>(save.Item1);
                Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
            }
        }

        [Fact]
        public void ExportsThatFailWhileFillingTheSheetResetTheCursor()
        {
            Heat finalA = sample.Finals.Heats.First(h => h.IsFinalA);
            // Martin's club is missing from the country file and he has no category.
            sample.Swimmers[0].Club = new Club { Id = 12, Name = "Atlantide", FullName = "Equipe d'Atlantide", Affiliation = 3 };
            sample.Swimmers[0].Category = null;
            var exports = new List<Action>
            {
                () => ExcelService.GenerateHeatSwimResult2(sample.Series),
                () => ExcelService.GenerateHeatSwimResult(sample.Series),
                () => ExcelService.GenerateHeatSwimResultVideo(sample.Series),
                () => ExcelService.GenerateHeatSwimResultHeatFinalVideo(finalA, sample.Finals),
                () => ExcelService.GenerateHeatBeachResultHeatFinalVideo(finalA, sample.Finals),
                () => { sample.Swimmers[0].Club = null; ExcelService.GenerateDisplayBeachSheets(sample.BeachElement.Round, sample.Coast); },
            };
            foreach (Action export in exports)
            {
                Assert.ThrowsAny<Exception>(export);
                Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
            }
        }

        [Fact]
        public void VideoResultsOfRegularHeatsKeepEachHeatPositionsAndCountries()
        {
            string video = Path.Combine(sample.Folder, "Video");
            foreach (Heat heat in sample.Series.Heats)
            {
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
            foreach (Tuple<Action, int> export in exports)
            {
                export.Item1();
                string[] files = Directory.GetFiles(video);
                Assert.Equal(export.Item2, files.Length);
                foreach (string file in files)
                {
                    using (var workbook = new XLWorkbook(file))
                    {
                        // Header on row 5; lane 1 (a French swimmer) first, then lane 2 in second place.
                        IXLWorksheet ws = workbook.Worksheet("Resultat");
                        Func<string, int> column = title => ws.Row(5).CellsUsed().Single(c => c.GetString() == title).Address.ColumnNumber;
                        Assert.Equal("2", ws.Cell(7, column("Position")).GetString());
                        Assert.Equal("FR", ws.Cell(6, column("Pays")).GetString());
                        Assert.Equal("FRA", ws.Cell(6, column("CIO")).GetString());
                    }
                }
                Directory.Delete(video, true);
            }
        }

        [Fact]
        public void PoolFinalsResultsInRankOrder()
        {
            ExcelService.GenerateHeatSwimResult2(sample.Finals);
            List<string> cells = Cells("Result-");
            int first = cells.IndexOf("Martin"), second = cells.IndexOf("Bernard"), third = cells.IndexOf("Thomas");
            Assert.True(first >= 0 && first < second && second < third);
        }

        [Fact]
        public void DisplayBeachSheetsOfATeamWhoseFirstMemberIsForfeit()
        {
            // Relay heat: team 200 (Martin, Dubois) on rows 5-6, team 201 (Bernard forfeit, Thomas) on rows 7-8.
            sample.Swimmers[1].IsForfeit = true;
            ExcelService.GenerateDisplayBeachSheets(sample.RelayElement.Round, sample.Pool);
            string file = Directory.GetFiles(Path.Combine(sample.Folder, "Reunion 1", "Admin")).Single();
            using (var workbook = new XLWorkbook(file))
            {
                IEnumerable<string> merged = workbook.Worksheet("Affichage").MergedRanges.Select(r => r.RangeAddress.ToString());
                Assert.Equal(new[] { "A3:G3", "A5:A6", "B5:B6", "G5:G6" }, merged.OrderBy(a => a));
            }
        }

        [Fact]
        public void ExportsWithNoVideoPathResetTheCursor()
        {
            Directory.CreateDirectory(sample.Folder);
            DataAccessService.Instance.CurrentEvent.VideoPath = "";
            ExcelService.GenerateHeatSwimResult(sample.Series);
            Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
            ExcelService.GenerateHeatSwimResultVideo(sample.Series);
            Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
            ExcelService.GenerateHeatSwimResultHeatFinalVideo(sample.Series.Heats.First(), sample.Series);
            Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
        }

        /// <summary>
        /// Group D's exports throw when their file cannot be written (a folder stands at its path),
        /// with Excel closed and the wait cursor reset; the detail by club export saves a file.
        /// </summary>
        [Fact]
        public void GroupDExportsReportAFailedSave()
        {
            string video = Path.Combine(sample.Folder, "Video"), data = sample.Folder, name = DataAccessService.Instance.CurrentEvent.Name;
            string finals = sample.Finals.Epreuve.Label.Replace('/', '-') + "-" + sample.Finals.Label + ".xlsx";
            Round beachRound = sample.BeachElement.Round;
            var clubs = new List<View.ResultByClubData> { new View.ResultByClubData { Position = 1, Club = "France", Point = 3 } };
            var exports = new Dictionary<string, Action>
            {
                { Path.Combine(video, "Startlist-" + finals), () => ExcelService.GenerateDisplayBeachSheetsVideo(sample.Finals) },
                { Path.Combine(video, "Startlist A Final-" + finals), () => ExcelService.GenerateDisplayBeachFinalASheetsVideo(sample.Finals) },
                { Path.Combine(video, "Startlist B Final-" + finals), () => ExcelService.GenerateDisplayBeachFinalBSheetsVideo(sample.Finals) },
                { Path.Combine(data, sample.Coast.Label, "Admin", "Secretariat -" + beachRound.Epreuve.Label.Replace("/", "-") + "-" + beachRound.Label + ".xlsx"),
                  () => ExcelService.GenerateSecretaryBeachSheets(beachRound, sample.Coast) },
                { Path.Combine(data, "Resultat Competition Complete.xlsx"), ExcelService.GenerateGeneralResults },
                { Path.Combine(data, "Résultat Compétition cotier.xlsx"), ExcelService.GenerateGeneralBeachResults },
                { Path.Combine(data, "ResultatsGenerale.xlsx"), ExcelService.GenerateGeneralResultMaster },
                { Path.Combine(data, "Clubs -" + name + ".xlsx"), () => ExcelService.GenerateResultByClub(clubs, "Clubs") },
                { Path.Combine(data, "Detail -" + name + ".xlsx"), () => ExcelService.GenerateDetailResultByClub(clubs, "Detail") },
                { Path.Combine(data, "Club List " + name + ".xlsx"), ExcelService.GenerateClubList },
                { Path.Combine(data, "Licensed by Club " + name + ".xlsx"), ExcelService.GenerateLicensedByClubList },
                { Path.Combine(data, "Resultat par licencie - " + name + ".xlsx"), ExcelService.GenerateResultLicensed },
            };
            foreach (KeyValuePair<string, Action> export in exports)
            {
                Directory.CreateDirectory(export.Key);
                Assert.ThrowsAny<Exception>(export.Value);
                Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
            }

            ExcelService.GenerateDetailResultByClub(clubs, "Detail 2");
            Assert.True(File.Exists(Path.Combine(data, "Detail 2 -" + name + ".xlsx")));
        }

        /// <summary>
        /// An export that fails while filling its sheet (a club with no country, a swimmer with no
        /// club) throws with Excel closed and the wait cursor reset; with no video path the B final
        /// start list writes nothing and leaves no wait cursor either.
        /// </summary>
        [Fact]
        public void GroupDExportsCleanUpWhenTheyStopEarly()
        {
            sample.ClubB.Name = "Rennes Sauvetage";
            sample.Swimmers[2].Club = null;
            Round beachRound = sample.BeachElement.Round;
            foreach (Action export in new Action[]
            {
                () => ExcelService.GenerateDisplayBeachSheetsVideo(sample.Finals),
                () => ExcelService.GenerateDisplayBeachFinalASheetsVideo(sample.Finals),
                () => ExcelService.GenerateDisplayBeachFinalBSheetsVideo(sample.Finals),
                () => ExcelService.GenerateSecretaryBeachSheets(beachRound, sample.Coast),
                ExcelService.GenerateGeneralResults, ExcelService.GenerateGeneralBeachResults, ExcelService.GenerateGeneralResultMaster,
                ExcelService.GenerateLicensedByClubList, ExcelService.GenerateResultLicensed
            })
            {
                Assert.ThrowsAny<Exception>(export);
                Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
            }

            DataAccessService.Instance.CurrentEvent.VideoPath = "";
            ExcelService.GenerateDisplayBeachFinalBSheetsVideo(sample.Finals);
            Assert.Null(System.Windows.Input.Mouse.OverrideCursor);
        }

        /// <summary>
        /// A team whose first member is a forfeit: its merged cells end on its own last row, so the
        /// next swimmer's row (Bernard, or Robert in his own team) starts a merge of its own.
        /// </summary>
        [Fact]
        public void TeamBlocksWithAForfeitFirstMemberKeepToTheirRows()
        {
            foreach (Team team in new[] { sample.Free50.GetTeamById(100), sample.Beach.GetTeamById(302) })
            {
                team.Engagements[0].Licensed.IsForfeit = true;
                team.AddEngagement(new Engagement { Id = team.Id.Value * 10 + 9, Perf = team.Engagements[0].Perf, Licensed = sample.Swimmers[4], Team = team });
                team.IsForfeit = false;
            }
            ExcelService.GenerateGeneralResults();
            ExcelService.GenerateGeneralBeachResults();
            OpenXmlService.GenerateStartList();
            OpenXmlService.GenerateGeneralProgram(sample.Pool);
            foreach (var file in new[] { Tuple.Create("Resultat Competition Complete", 3), Tuple.Create("Résultat Compétition cotier", 3),
                                         Tuple.Create("StartList -", 2), Tuple.Create("ProgrammeGenerale-Reunion 1", 2) })
            {
                using (var workbook = new XLWorkbook(Directory.GetFiles(Path.GetDirectoryName(sample.Folder), file.Item1 + "*.xlsx", SearchOption.AllDirectories).Single()))
                {
                    IXLWorksheet ws = workbook.Worksheets.First(w => w.CellsUsed().Any());
                    List<IXLCell> rows = ws.Column(file.Item2).CellsUsed(c => c.GetString() == "Bernard" || c.GetString() == "Robert").ToList();
                    Assert.NotEmpty(rows);
                    foreach (IXLCell name in rows)
                    {
                        int row = name.Address.RowNumber;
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
                int title = ws.Column(1).CellsUsed(c => c.GetString() == sample.Beach.Label).Single().Address.RowNumber;
                Assert.Equal(new[] { "Numéro", "Nom", "Prénom", "Date naiss.", "Categ", "Club", "" },
                             Enumerable.Range(1, 7).Select(c => ws.Cell(title + 1, c).GetString()));
                Assert.Equal(new[] { "2", "Bernard", "Prenom2", "2011", "Cadet", "Belgique", "" },
                             Enumerable.Range(1, 7).Select(c => ws.Cell(title + 2, c).GetFormattedString()));
            }
        }
    }
}
