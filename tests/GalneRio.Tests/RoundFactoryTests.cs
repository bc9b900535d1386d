/*
 * Checks how RoundFactory builds rounds from a race's teams. GenerateRound takes a dictionary of
 * heat sizes by heat number, and ComposeRound takes rows marking each team for the series and for
 * the A final. The tests build races directly, with no import: Race makes teams with one
 * engagement each, and Element hangs a MeetingElement on a meeting of
 * DataAccessService.CurrentEvent, where the lane count is read. SwumSeries generates a series,
 * times its results, and returns the round that a finals test starts from. The heats come back
 * with their lanes, teams and labels, and ResultService ranks them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalneRio.Model;
using GalneRio.Service;
using Xunit;

namespace GalneRio.Tests
{
    [Collection("DataAccessService")]
    public class RoundFactoryTests
    {
        /// <summary>
        /// These categories are never added to DataAccessService. Only the licensees and the
        /// element point to them.
        /// </summary>
        static readonly Category Minime = new Category { Id = 1, Name = "Minime" };
        static readonly Category Cadet = new Category { Id = 2, Name = "Cadet" };

        /// <summary>
        /// Counts from DateTime's default value, which is also the no-time value here.
        /// </summary>
        static DateTime Time(int seconds)
        {
            return new DateTime().AddSeconds(seconds);
        }

        /// <summary>
        /// Team i has entry time 30 + i seconds (0 = no time); teams are added in the given order.
        /// </summary>
        static Epreuve Race(int number, params int[] entrySeconds)
        {
            // Ids start at 1, so the value at index i of entrySeconds belongs to team i + 1, and 0
            // means no entry time. Teams at even indexes, with odd ids, are Minimes; the others
            // are Cadets.
            var epreuve = new Epreuve { Id = 7, Name = "100m", Number = number, Type = SpecialityType.EauPlate };
            for (int i = 0; i < entrySeconds.Length; i++)
            {
                var team = new Team { Id = i + 1, Epreuve = epreuve };
                var licensed = new Licensed { Number = "L" + (i + 1), Category = i % 2 == 0 ? Minime : Cadet };
                team.AddEngagement(new Engagement { Perf = entrySeconds[i] == 0 ? new DateTime() : Time(entrySeconds[i]), Licensed = licensed, Team = team });
                epreuve.AddTeam(team);
            }
            return epreuve;
        }

        static MeetingElement Element(Epreuve epreuve, RoundType type, int nbLines, Category category = null)
        {
            var element = new MeetingElement { Epreuve = epreuve, RoundType = type, Category = category };
            var meeting = new Meeting();
            meeting.MeetingElements.Add(element);
            element.Meeting = meeting;
            var evt = DataAccessService.Instance.CurrentEvent;
            // Each test sets CurrentEvent to null first, so its first element makes a new event.
            // Later elements with the same lane count join that event; a different count replaces
            // it.
            if (evt == null || evt.NbLines != nbLines)
            {
                evt = new Event { NbLines = nbLines };
                DataAccessService.Instance.CurrentEvent = evt;
            }
            evt.Meetings.Add(meeting);
            return element;
        }

        static List<int?> TeamIds(Heat heat)
        {
            // Ordered by lane, so that a list of ids reads lane 1 first.
            return heat.HeatResults.OrderBy(hr => hr.Lane).Select(hr => hr.CurrentTeam.Id).ToList();
        }

        [Fact]
        public void SeriesFillTheLastHeatWithTheFastestAndLeaveTheForfeitOut()
        {
            DataAccessService.Instance.CurrentEvent = null;
            // Team 1 is the fastest but forfeit; team 10 has no entry time.
            Epreuve race = Race(1, 30, 45, 31, 44, 32, 43, 33, 42, 34, 0);
            race.Teams[0].IsForfeit = true;
            MeetingElement element = Element(race, RoundType.Series, 4);

            // What the dialog gives for the race's 10 teams on 4 lanes.
            RoundFactory.GenerateRound(element, new Dictionary<int, int> { { 1, 2 }, { 2, 4 }, { 3, 4 } });

            // The same round is reachable from the element and from the race.
            Round round = Assert.Single(element.Rounds);
            Assert.Same(round, Assert.Single(race.Rounds));
            Assert.Same(element, round.MeetingElement);
            Assert.Same(race, round.Epreuve);
            Assert.Equal(RoundType.Series, round.RoundType);
            List<Heat> heats = round.Heats.OrderBy(h => h.Number).ToList();
            Assert.Equal(new[] { 1, 2, 3 }, heats.Select(h => h.Number));
            // 9 teams left: the shortfall falls on the partial first heat.
            Assert.Equal(new[] { 1, 4, 4 }, heats.Select(h => h.HeatResults.Count));
            Assert.Equal(new[] { 1, 4, 4 }, heats.Select(h => h.NumberOfTeams));
            // The four fastest swim the highest-numbered heat, with the fastest in lane 1.
            Assert.Equal(new int?[] { 3, 5, 7, 9 }, TeamIds(heats[2]));
            Assert.Equal(new int?[] { 8, 6, 4, 2 }, TeamIds(heats[1]));
            Assert.Equal(new int?[] { 10 }, TeamIds(heats[0]));
            Assert.Equal(new[] { 1, 2, 3, 4 }, heats[2].HeatResults.Select(hr => hr.Lane));
            // Lane 1 of the last heat holds team 3, and its EngPerf is its 31-second entry time.
            Assert.Equal(Time(31), heats[2].HeatResults.First(hr => hr.Lane == 1).EngPerf);
            Assert.All(heats, h => Assert.Same(round, h.ParentRound));
            Assert.All(heats, h => Assert.All(h.HeatResults, hr => Assert.Same(h, hr.Heat)));
            Assert.All(heats, h => Assert.NotNull(h.ToXmi()));
        }

        [Fact]
        public void CategoryElementKeepsItsTeamsAndDropsEmptyHeats()
        {
            DataAccessService.Instance.CurrentEvent = null;
            // Minimes are the teams 1, 3 and 5.
            Epreuve race = Race(1, 40, 35, 38, 33, 36, 31);
            MeetingElement element = Element(race, RoundType.Series, 4, Minime);

            // The sizes add up to 6, but only 3 Minimes enter. Heat 1 of that plan would be left
            // empty, so the single heat that remains becomes number 1.
            RoundFactory.GenerateRound(element, new Dictionary<int, int> { { 1, 2 }, { 2, 4 } });

            Heat heat = Assert.Single(element.Round.Heats);
            Assert.Equal(1, heat.Number);
            // Minime entry times: team 5 (36), team 3 (38), team 1 (40), fastest in lane 1.
            Assert.Equal(new int?[] { 5, 3, 1 }, TeamIds(heat));
            Assert.Same(Minime, element.Round.Category);
            Assert.Contains("Minime", heat.Label);
        }

        static Round SwumSeries(Epreuve race, int nbLines, Func<int, int> seriesSeconds)
        {
            MeetingElement series = Element(race, RoundType.Series, nbLines);
            var sizes = new Dictionary<int, int>();
            int teams = race.Teams.Count;
            for (int heat = 1; teams > 0; heat++)
            {
                // Only heat 1 takes the remainder. For example, 33 teams on 8 lanes give {1:1,
                // 2:8, 3:8, 4:8, 5:8}, and 10 teams on 6 lanes give {1:4, 2:6}.
                int size = heat == 1 && teams % nbLines != 0 ? teams % nbLines : nbLines;
                sizes.Add(heat, size);
                teams -= size;
            }
            RoundFactory.GenerateRound(series, sizes);
            foreach (HeatResult hr in series.Round.Heats.SelectMany(h => h.HeatResults))
            {
                // Times are set by team id, whatever heat or lane the factory chose.
                hr.Perf = Time(seriesSeconds(hr.CurrentTeam.Id.Value));
            }
            return series.Round;
        }

        [Fact]
        public void FinalsTakeTheSeriesRankingIntoFinalBThenFinalA()
        {
            DataAccessService.Instance.CurrentEvent = null;
            Epreuve race = Race(1, Enumerable.Range(1, 33).Select(i => 30 + i).ToArray());
            // In the series team i swims 100 - i seconds: team 33 is first, team 18 sixteenth.
            Round series = SwumSeries(race, 8, id => 100 - id);
            // Second in the series, team 32 is disqualified and so is kept out of both finals.
            series.Heats.SelectMany(h => h.HeatResults).Single(hr => hr.CurrentTeam.Id == 32).IsDisqualified = true;
            // It has the same 8 lanes, so it joins the series' event.
            MeetingElement finals = Element(race, RoundType.Finales, 8);

            // The sizes given are those of the series, yet only a B and an A final are made.
            RoundFactory.GenerateRound(finals, new Dictionary<int, int> { { 1, 1 }, { 2, 8 }, { 3, 8 }, { 4, 8 }, { 5, 8 } });

            Round round = Assert.Single(finals.Rounds);
            Assert.Equal(2, race.Rounds.Count);
            Assert.Equal(RoundType.Finales, round.RoundType);
            Assert.Equal(2, round.Heats.Count);
            Heat b = round.Heats.Single(h => h.IsFinalB);
            Heat a = round.Heats.Single(h => h.IsFinalA);
            Assert.Equal(1, b.Number);
            Assert.Equal(2, a.Number);
            Assert.False(a.IsFinalB);
            // The valid series places 1 to 8 skip team 32, so team 25 completes the A final.
            // Places 9 to 16 (teams 24 to 17) go to the B final.
            Assert.Equal(new int?[] { 33, 31, 30, 29, 28, 27, 26, 25 }, TeamIds(a));
            Assert.Equal(new int?[] { 24, 23, 22, 21, 20, 19, 18, 17 }, TeamIds(b));
            // In a final, EngPerf is the series time of 67 seconds, not team 33's entry time of
            // 63.
            Assert.Equal(Time(67), a.HeatResults.First(hr => hr.Lane == 1).EngPerf);
            // Swum at their series times, ResultService places the A final 1-8 and the B final 9-16.
            foreach (HeatResult hr in round.Heats.SelectMany(h => h.HeatResults))
            {
                // Each finalist swims its series time again.
                hr.Perf = hr.EngPerf;
            }
            // The results are filtered to the finals' own heats.
            List<Result> ranking = ResultService.ComputeResults(round).FindAll(r => r.HeatResult.Heat.ParentRound == round);
            Assert.Equal(33, ranking.Single(r => r.Position == 1).HeatResult.CurrentTeam.Id);
            Assert.Equal(24, ranking.Single(r => r.Position == 9).HeatResult.CurrentTeam.Id);
        }

        [Fact]
        public void SmallFieldHasOnlyAnAFinalWithinTheLanes()
        {
            DataAccessService.Instance.CurrentEvent = null;
            Epreuve race = Race(1, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40);
            // Team 1 is fastest in the series (51 seconds) and team 10 slowest.
            SwumSeries(race, 6, id => 50 + id);
            MeetingElement finals = Element(race, RoundType.Finales, 6);

            // Ten teams swam, but the finals hold only one A final, filled up to the 6 lanes.
            RoundFactory.GenerateRound(finals, new Dictionary<int, int> { { 1, 4 }, { 2, 6 } });

            Heat a = Assert.Single(finals.Round.Heats);
            Assert.True(a.IsFinalA);
            Assert.Equal(1, a.Number);
            Assert.Equal(new int?[] { 1, 2, 3, 4, 5, 6 }, TeamIds(a));
        }

        [Fact]
        public void SercRoundComposedFromTheRowsAndRankedByPosition()
        {
            DataAccessService.Instance.CurrentEvent = null;
            Epreuve race = Race(1, 31, 32, 33, 34);
            // The race name carries SERC, and this test builds its round from rows.
            race.Name = "H - SERC";
            MeetingElement element = Element(race, RoundType.Series, 6);
            var rows = race.Teams.Select(t => new GalneRio.View.AddRoundBeachData { Team = t }).ToList();
            // Team 4 is kept out of the series, and team 2 is put in the A final as well as in the
            // series.
            rows[3].IsHeat = false;
            rows[1].IsFinalA = true;

            // CreateRound makes the element's round, and ComposeRound then fills it with heats
            // from the rows.
            RoundFactory.ComposeRound(RoundFactory.CreateRound(element), rows);

            Round round = element.Round;
            Assert.Contains(round, race.Rounds);
            Assert.Equal(new[] { "Série 1", "Finale A" }, round.Heats.Select(h => h.Label));
            // The three teams marked for a heat go into lanes 1 to 3 in their row order.
            Assert.Equal(new int?[] { 1, 2, 3 }, TeamIds(round.Heats[0]));
            Assert.Equal(new[] { 1, 2, 3 }, round.Heats[0].HeatResults.Select(hr => hr.Lane));
            Assert.True(round.Heats[1].IsFinalA);
            Assert.Equal(2, round.Heats[1].Number);
            // The A final is numbered after the series and holds only team 2.
            Assert.Equal(new int?[] { 2 }, TeamIds(round.Heats[1]));

            // No times are set, so only these positions can order the heat.
            round.Heats[0].HeatResults[0].Position = 2;
            round.Heats[0].HeatResults[1].Position = 3;
            round.Heats[0].HeatResults[2].Position = 1;
            List<Result> ranking = ResultService.ComputeResults(round).FindAll(r => r.HeatResult.Heat == round.Heats[0]);
            // Positions 1, 2 and 3 go to teams 3, 1 and 2, as set just above.
            Assert.Equal(new int?[] { 3, 1, 2 }, ranking.OrderBy(r => r.Position).Select(r => r.HeatResult.CurrentTeam.Id));
            Assert.Equal(20, ranking.Single(r => r.Position == 1).Point);
        }
    }
}
