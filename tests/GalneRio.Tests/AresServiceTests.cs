/*
 * Tests reading a heat's timed results from a text file in the current event's result folder. Each
 * test gets its own temporary folder, which the constructor sets on the shared DataAccessService
 * event and Dispose deletes. The collection attribute keeps xUnit from running these in parallel
 * with other tests of that collection, which use the same singleton.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalneRio.Model;
using GalneRio.Service;
using Xunit;

namespace GalneRio.Tests
{
    [Collection("DataAccessService")]
    public class AresServiceTests : IDisposable
    {
        readonly string _folder = Path.Combine(Path.GetTempPath(), "GalneRioAres-" + Guid.NewGuid());

        public AresServiceTests()
        {
            Directory.CreateDirectory(_folder);
            DataAccessService.Instance.CurrentEvent = new Event { HasAres = true, AresPath = _folder };
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The epreuve id and heat number are the two values these tests vary to select the file,
        /// such as 12-3.txt for epreuve 12, heat 3.
        /// </summary>
        static Heat HeatOfRace(int epreuveId, int number)
        {
            var round = new Round { Id = Guid.NewGuid(), Epreuve = new Epreuve { Id = epreuveId } };
            return new Heat { Number = number, Label = "Série " + number, ParentRound = round };
        }

        [Fact]
        public void ReadsTheTimedLanesOfTheHeatExactly()
        {
            // Only lanes 1 and 4 should come back: lane 2 has no time and lane 5 is in heat 4.
            // Lane 4's line also checks that spaces around fields are trimmed, and the blank line
            // that it is skipped.
            File.WriteAllLines(Path.Combine(_folder, "12-3.txt"), new[]
            {
                "12;3;1;100;01:05.32",
                "12;3;2;100;",
                " 12 ; 3 ; 4 ; 100 ; 00:59.07 ",
                "",
                "12;4;5;100;00:58.00",
            });

            List<AresResult> results = AresService.ReadAresResultFile(HeatOfRace(12, 3));

            Assert.Equal(new[] { 1, 4 }, results.Select(r => r.Lane));
            // The time is minutes:seconds.hundredths, so "01:05.32" is 1 min 5 s 320 ms, and
            // "00:59.07" below is 59 s 70 ms.
            Assert.Equal(new DateTime().AddMinutes(1).AddSeconds(5).AddMilliseconds(320), results[0].Perf);
            Assert.Equal(new DateTime().AddSeconds(59).AddMilliseconds(70), results[1].Perf);
            Assert.All(results, r => Assert.Equal(12, r.EpreuveId));
            Assert.All(results, r => Assert.Equal(3, r.HeatNumber));
            Assert.All(results, r => Assert.Equal(100, r.Distance));
        }

        [Fact]
        public void MissingFileGivesNoResult()
        {
            File.WriteAllLines(Path.Combine(_folder, "12-3.txt"), new[] { "12;3;1;100;01:05.32" });

            // Each heat here has no file of its own, so it yields an empty list rather than an
            // error.
            Assert.Empty(AresService.ReadAresResultFile(HeatOfRace(12, 2)));
            Assert.Empty(AresService.ReadAresResultFile(HeatOfRace(13, 3)));
        }
    }
}
