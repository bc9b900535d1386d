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
