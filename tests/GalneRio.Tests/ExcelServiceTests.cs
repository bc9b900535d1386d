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
    }
}
