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
    }
}
