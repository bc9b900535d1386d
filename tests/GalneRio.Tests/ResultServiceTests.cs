/*
 * Checks how ResultService turns the heats of the shared sample into places and points, and how
 * DataAccessService enters a licensee in a race. Each test reads rounds built by SampleEvent,
 * sometimes adds heat results to them, then calls ResultService.ComputeResults or one of the club
 * totals and compares places and points by team id. The points the tests expect are 20, 18, 16, 14
 * and 13 for places one to five, and 0 for no place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalneRio.Model;
using GalneRio.Service;
using Xunit;

namespace GalneRio.Tests
{
    /// <summary>
    /// Rankings and points on the sample event, and the entry of a licensee in a race.
    /// </summary>
    [Collection("DataAccessService")]
    public class ResultServiceTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so every test starts from a sample rebuilt on
        /// a cleared DataAccessService and may change it freely.
        /// </summary>
        readonly SampleEvent sample = new SampleEvent();

        /// <summary>
        /// Single throws when no result, or more than one, belongs to the team, so a missing or
        /// doubled team fails the test here.
        /// </summary>
        static Result Of(List<Result> results, int teamId)
        {
            return results.Single(r => r.HeatResult.CurrentTeam.Id == teamId);
        }

        [Fact]
        public void PoolSeriesRankedByTimeWithPoints()
        {
            // Series times: 102 (29.00, disqualified), 100 (29.50), 101 (30.20), 103 (31.00), 104
            // (34.00), and 105 forfeit. The four valid times give places 1 to 4, and every heat
            // result still gets a Result, so there are six.
            List<Result> results = ResultService.ComputeResults(sample.Series);
            Assert.Equal(6, results.Count);
            Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { 100, 101, 103, 104 }.Select(id => Of(results, id).Position));
            Assert.Equal(new[] { 20, 18, 16, 14 }, new[] { 100, 101, 103, 104 }.Select(id => Of(results, id).Point));
            // Being disqualified overrides the fastest time: 102 gets neither a place nor points,
            // and neither does the forfeit 105.
            Assert.Equal(0, Of(results, 102).Position);
            Assert.Equal(0, Of(results, 102).Point);
            Assert.Equal(0, Of(results, 105).Position);

            // A relay's series is ranked by time too.
            List<Result> relay = ResultService.ComputeResults(sample.RelayElement.Round);
            // Team 200 swam 1'58"00 and team 201 2'01"00.
            Assert.Equal(new[] { 1, 2 }, new[] { 200, 201 }.Select(id => Of(relay, id).Position));
            Assert.Equal(20, Of(relay, 200).Point);
        }

        [Fact]
        public void FinalBPlacedAfterFinalA()
        {
            // The series swimmers in no final follow the finalists with their series places.
            List<Result> results = ResultService.ComputeResults(sample.Finals);
            // Team 104 is in no final, yet it keeps its series place of 4, after the A finalists
            // 100 and 101 and the B finalist 103.
            Assert.Equal(6, results.Count);
            Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { 100, 101, 103, 104 }.Select(id => Of(results, id).Position));
            Assert.Equal(16, Of(results, 103).Point);

            // Nine timed in the series, the ninth in the B final: the series list after the
            // finalists leaves out the B finalists too. A forfeit in a final scores nothing.
            Heat a = sample.Finals.Heats.Single(h => h.IsFinalA);
            Heat b = sample.Finals.Heats.Single(h => h.IsFinalB);
            var teams = new List<Team>();
            // Teams 106 to 110 join heat 1 in lanes 3 to 7 with times of 35 to 39 seconds.
            for (int i = 0; i < 5; i++)
            {
                teams.Add(new Team { Id = 106 + i, Epreuve = sample.Free50 });
                sample.Series.Heats[0].AddHeatResult(new HeatResult { CurrentTeam = teams[i], Heat = sample.Series.Heats[0], Lane = 3 + i, Perf = SampleEvent.Time(0, 35 + i, 0) });
            }
            b.AddHeatResult(new HeatResult { CurrentTeam = teams[4], Heat = b, Lane = 3, Perf = SampleEvent.Time(0, 30, 90) });
            b.AddHeatResult(new HeatResult { CurrentTeam = teams[0], Heat = b, Lane = 4, IsForfeit = true });
            a.AddHeatResult(new HeatResult { CurrentTeam = sample.Free50.GetTeamById(104), Heat = a, Lane = 4, IsForfeit = true });
            results = ResultService.ComputeResults(sample.Finals);
            // Team 110 swam 30.90 in the B final and is expected in fifth place.
            Assert.Equal(5, Of(results, 110).Position);
            // Each pair is a position and its points, for 104 (forfeit in the A final although
            // fourth in the series) and then for 106 (forfeit in the B final).
            Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { 104, 106 }.SelectMany(id => new[] { Of(results, id).Position, Of(results, id).Point }));
        }

        [Fact]
        public void BeachRoundRankedByPositions()
        {
            List<Result> results = ResultService.ComputeResults(sample.BeachElement.Round);
            Assert.Equal(1, Of(results, 303).Position);
            Assert.Equal(20, Of(results, 303).Point);
            Assert.Equal(14, Of(results, 300).Point);
        }

        [Fact]
        public void ClubResultsCountEachClubsThreeBestPlaces()
        {
            var finals = new Round { Id = Guid.NewGuid(), Epreuve = sample.Beach, RoundType = RoundType.Finales, Label = "Finales" };
            var finalA = new Heat { Number = 1, Label = "Finale A", IsFinalA = true, ParentRound = finals };
            finals.AddHeat(finalA);
            sample.Beach.AddRound(finals);
            // Team 300 + i gets place i + 1 in the new A final, and swimmer i belongs to team 300
            // + i.
            for (int i = 0; i < 6; i++)
            {
                finalA.AddHeatResult(new HeatResult { CurrentTeam = sample.Beach.GetTeamById(300 + i), Heat = finalA, Lane = i + 1, Position = i + 1 });
            }
            // Club A then holds swimmers 0, 2, 4 and 5, with places 1, 3, 5 and 6. Only its best
            // three count: 20 + 16 + 13. Club B holds places 2 and 4.
            sample.Swimmers[5].Club = sample.ClubA;

            Dictionary<Club, int> points = ResultService.ComputeClubResultBeach();
            Assert.Equal(20 + 16 + 13, points[sample.ClubA]);
            Assert.Equal(18 + 14, points[sample.ClubB]);
        }

        [Fact]
        public void ClubResultsRankedBothWaysCountEachRankingOnce()
        {
            // Taking the beach race out leaves only the pool races, and the flag makes the totals
            // add the rankings by category to the overall ranking.
            DataAccessService.Instance.CurrentEvent.IsRankedByCategories = true;
            DataAccessService.Instance.Epreuves.Remove(sample.Beach);
            Dictionary<Club, int> points = ResultService.ComputeClubResult();
            // Across all categories: 20 + 14 and 18 + 16; by category: Cadet 20 + 16 and 18,
            // Minime 20.
            Assert.Equal(34 + 36, points[sample.ClubA]);
            Assert.Equal(34 + 38, points[sample.ClubB]);
            // Removes the whole GalneRioTest directory that SampleEvent's folder sits in, not just
            // the event folder.
            System.IO.Directory.Delete(System.IO.Path.GetDirectoryName(sample.Folder), true);
        }

        [Fact]
        public void LicenseeEnteredInARaceByOrderNumber()
        {
            DataAccessService data = DataAccessService.Instance;
            // Order number 5 is the i + 1 argument SampleEvent gives Swimmers[4].
            Team team = data.AddEngagement(sample.Relay, 5, SampleEvent.Time(2, 10, 0));
            // The relay already holds teams 200 and 201, so the new team is expected to get 202.
            Assert.Equal(202, team.Id);
            Assert.Same(sample.Relay, team.Epreuve);
            Assert.Contains(team, sample.Relay.Teams);
            Engagement engagement = team.Engagements.Single();
            Assert.Same(sample.Swimmers[4], engagement.Licensed);
            Assert.Contains(engagement, sample.Swimmers[4].Engagements);
            Assert.Equal(SampleEvent.Time(2, 10, 0), engagement.Perf);
            // An order number that no licensee has adds no team and returns null.
            Assert.Null(data.AddEngagement(sample.Relay, 99, new DateTime()));
        }
    }
}
