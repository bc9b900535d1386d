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
    }
}
