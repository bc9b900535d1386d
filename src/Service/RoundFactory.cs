using System;
using System.Collections.Generic;
using System.Linq;
using GalneRio.Helpers;
using GalneRio.Model;
using GalneRio.View;

namespace GalneRio.Service
{
    /// <summary>
    /// Builds the round of a meeting element: its heats and the teams seeded in their lanes.
    /// MainView.GenerateRound calls it on a BackgroundWorker, so it touches no UI and adds the
    /// finished round to the race and to the element only at the very end.
    /// </summary>
    public static class RoundFactory
    {
        /// <summary>
        /// Places 1 to 8 of the series go to the A final, 9 to 16 to the B final: ResultService
        /// ranks the series swimmers of no final behind the finals, and ExcelService.HeatSwimResultByCateg marks places
        /// 1-8 "FA" and 9-16 "FB".
        /// </summary>
        public const int FinalSize = 8;

        /// <summary>
        /// A B final is swum only when the ranked field holds at least this many teams
        /// (ExcelService.HeatSwimResultByCateg, the "FB" mark).
        /// </summary>
        public const int MinimumFieldForFinalB = 32;

        /// <summary>
        /// Creates the element's round, adds it to the race (Epreuve.AddRound) and to
        /// meetingElement.Rounds, and seeds its heats.
        /// <para>
        /// Heats from entries (series, and the finals that ResultService ranks by time over all
        /// their heats: team races in the pool): nbrTeamByHeat gives, per heat number, how many
        /// teams swim in it, heat 1 being the partial heat. The race's teams that aren't forfeit
        /// (for a category element, that category's only) are taken in entry-time order: the
        /// fastest fill the last heat, the next ones the heat before, so a shortfall (forfeits,
        /// a category smaller than the race) falls on the first heats. A heat left without a team
        /// is not created and the others are numbered on from 1. Within a heat, lanes run from 1
        /// in entry-time order.
        /// </para>
        /// <para>
        /// A and B finals (every other finals element): the dictionary is not used, since the
        /// dialog splits the race's whole entry list and no final is built from it. The series
        /// round is ranked with ResultService.ComputeResults; its first 8 ranked teams (of the
        /// element's category, if it has one) make the A final, the next 8 the B final when the
        /// field holds at least 32 teams. A final never holds more teams than the event has lanes.
        /// The B final is heat 1 and the A final heat 2 (heat 1 when there is no B final); lanes
        /// run from 1 in ranking order and EngPerf is the series time. Without a series round, or
        /// while it has no ranked team, nothing is created, so the element can be generated again
        /// later.
        /// </para>
        /// </summary>
        /// <param name="meetingElement">The race slot to build the round for.</param>
        /// <param name="nbrTeamByHeat">Heat number (1..n) to number of teams in that heat.</param>
        /// <exception cref="ArgumentException">A heat has more teams than the event has lanes, or
        /// there are more teams to seed than places in the heats.</exception>
        public static void GenerateRound(MeetingElement meetingElement, Dictionary<int, int> nbrTeamByHeat)
        {
            if (meetingElement == null)
            {
                throw new ArgumentNullException("meetingElement");
            }
            int nbLines = DataAccessService.Instance.CurrentEvent.NbLines;
            Round round = null;
            if (meetingElement.RoundType == RoundType.Finales && !IsRankedByTimeOverAllHeats(meetingElement.Epreuve))
            {
                round = CreateFinalsRound(meetingElement, nbLines);
            }
            else
            {
                if (nbrTeamByHeat == null)
                {
                    throw new ArgumentNullException("nbrTeamByHeat");
                }
                round = CreateRoundFromEntries(meetingElement, nbrTeamByHeat, nbLines);
            }
            if (round != null)
            {
                meetingElement.Epreuve.AddRound(round);
                meetingElement.Rounds.Add(round);
            }
        }

        /// <summary>
        /// A SERC round composed in AddRoundBeachWindow: the rows ticked Série make heat "Série 1",
        /// those ticked Finale B heat "Finale B", those ticked Finale A heat "Finale A", numbered
        /// from 1 in that order and left out when no row is ticked; a row ticked twice is in both.
        /// Lanes run from 1 in row order. The round is then added to the race and to its element.
        /// </summary>
        public static void ComposeRound(Round round, IEnumerable<AddRoundBeachData> rows)
        {
            int number = 0;
            AddComposedHeat(round, rows.Where(r => r.IsHeat), "Série 1", false, false, ref number);
            AddComposedHeat(round, rows.Where(r => r.IsFinalB), "Finale B", false, true, ref number);
            AddComposedHeat(round, rows.Where(r => r.IsFinalA), "Finale A", true, false, ref number);
            round.Epreuve.AddRound(round);
            round.MeetingElement.Rounds.Add(round);
        }

        private static void AddComposedHeat(Round round, IEnumerable<AddRoundBeachData> rows, string label, bool isFinalA, bool isFinalB, ref int number)
        {
            List<Team> teams = rows.Select(r => r.Team).ToList();
            if (teams.Count == 0)
            {
                return;
            }
            number++;
            Heat heat = CreateHeat(round, number, label);
            heat.IsFinalA = isFinalA;
            heat.IsFinalB = isFinalB;
            AddTeams(heat, teams);
            round.AddHeat(heat);
        }

        /// <summary>
        /// True when ResultService ranks a finals round of this race by time over all its heats:
        /// pool races that are not SERC (ComputeResults) and are team races (ComputeSwimResults,
        /// Number > 1). Such a final needs no A/B flags and is seeded from the entries.
        /// </summary>
        private static bool IsRankedByTimeOverAllHeats(Epreuve epreuve)
        {
            return epreuve.Type == SpecialityType.EauPlate
                && (epreuve.Name == null || !epreuve.Name.Contains("SERC"))
                && epreuve.Number > 1;
        }

        /// <summary>
        /// Series-style round: the heat sizes come from the dictionary.
        /// </summary>
        private static Round CreateRoundFromEntries(MeetingElement meetingElement, Dictionary<int, int> nbrTeamByHeat, int nbLines)
        {
            List<int> heatNumbers = nbrTeamByHeat.Keys.OrderBy(n => n).ToList();
            int places = 0;
            foreach (int heatNumber in heatNumbers)
            {
                int size = nbrTeamByHeat[heatNumber];
                if (size < 0 || size > nbLines)
                {
                    throw new ArgumentException("Heat " + heatNumber + " has " + size + " teams, the event has " + nbLines + " lanes.", "nbrTeamByHeat");
                }
                places += size;
            }

            List<Team> teams = GetTeamsInEntryOrder(meetingElement);
            if (teams.Count > places)
            {
                throw new ArgumentException(teams.Count + " teams to seed but only " + places + " places in the heats.", "nbrTeamByHeat");
            }

            // The last heat takes the fastest teams, the heat before the next ones, and so on.
            int[] taken = new int[heatNumbers.Count];
            int left = teams.Count;
            for (int i = heatNumbers.Count - 1; i >= 0; i--)
            {
                taken[i] = Math.Min(nbrTeamByHeat[heatNumbers[i]], left);
                left -= taken[i];
            }

            Round round = CreateRound(meetingElement);
            // teams is fastest first; the slowest, at the end of the list, swim first.
            int next = teams.Count;
            int number = 0;
            for (int i = 0; i < heatNumbers.Count; i++)
            {
                if (taken[i] == 0)
                {
                    continue;
                }
                number++;
                Heat heat = CreateHeat(round, number, "Série " + number);
                AddTeams(heat, teams.GetRange(next - taken[i], taken[i]));
                next -= taken[i];
                round.AddHeat(heat);
            }
            return round;
        }

        /// <summary>
        /// A and B finals filled from the series ranking; null when there is no one to put in.
        /// </summary>
        private static Round CreateFinalsRound(MeetingElement meetingElement, int nbLines)
        {
            Round seriesRound = FindSeriesRound(meetingElement);
            if (seriesRound == null)
            {
                return null;
            }
            List<Result> field = ResultService.ComputeResults(seriesRound);
            if (meetingElement.Category != null)
            {
                field = field.FindAll(r => r.HeatResult.CurrentTeam.Category != null
                                           && r.HeatResult.CurrentTeam.Category.Id == meetingElement.Category.Id);
            }
            // OrderBy is stable: teams sharing a place stay in ResultService's order.
            List<Result> ranked = field.Where(r => r.Position != 0 && !r.IsForfeit && !r.IsDisqualified
                                                   && !r.HeatResult.CurrentTeam.IsForfeit)
                                       .OrderBy(r => r.Position)
                                       .ToList();
            if (ranked.Count == 0)
            {
                return null;
            }

            int finalSize = Math.Min(FinalSize, nbLines);
            List<Result> finalA = ranked.Take(finalSize).ToList();
            List<Result> finalB = new List<Result>();
            if (field.Count >= MinimumFieldForFinalB)
            {
                finalB = ranked.Skip(finalSize).Take(finalSize).ToList();
            }

            Round round = CreateRound(meetingElement);
            int number = 0;
            if (finalB.Count > 0)
            {
                number++;
                Heat heatB = CreateHeat(round, number, "Finale B");
                heatB.IsFinalB = true;
                FillFinal(heatB, finalB);
                round.AddHeat(heatB);
            }
            number++;
            Heat heatA = CreateHeat(round, number, "Finale A");
            heatA.IsFinalA = true;
            FillFinal(heatA, finalA);
            round.AddHeat(heatA);
            return round;
        }

        /// <summary>
        /// The series round of the same race, searched through the meetings as
        /// ResultService.ComputeSwimResults does. For a category element, the series of that
        /// category comes first, then a series of all categories.
        /// </summary>
        private static Round FindSeriesRound(MeetingElement meetingElement)
        {
            Event evt = DataAccessService.Instance.CurrentEvent;
            List<MeetingElement> series = evt.Meetings
                .SelectMany(meeting => meeting.MeetingElements)
                .Where(me => me.Epreuve != null && me.Epreuve.Id == meetingElement.Epreuve.Id
                             && me.RoundType == RoundType.Series && me.Round != null)
                .ToList();
            MeetingElement found = null;
            if (meetingElement.Category == null)
            {
                found = series.FirstOrDefault();
            }
            else
            {
                found = series.FirstOrDefault(me => me.Category != null && me.Category.Id == meetingElement.Category.Id);
                if (found == null)
                {
                    found = series.FirstOrDefault(me => me.Category == null);
                }
            }
            return found != null ? found.Round : null;
        }

        /// <summary>
        /// Lanes from 1 in ranking order; the series time stands as the time shown in the programme.
        /// </summary>
        private static void FillFinal(Heat heat, List<Result> results)
        {
            for (int lane = 1; lane <= results.Count; lane++)
            {
                AddResult(heat, results[lane - 1].HeatResult.CurrentTeam, lane, results[lane - 1].HeatResult.Perf);
            }
        }

        /// <summary>
        /// The element's teams that aren't forfeit, fastest entry time first, no time last; equal
        /// times keep the race's order.
        /// </summary>
        private static List<Team> GetTeamsInEntryOrder(MeetingElement meetingElement)
        {
            Epreuve epreuve = meetingElement.Epreuve;
            IEnumerable<Team> teams = meetingElement.Category == null
                ? epreuve.GetAvailableTeamsByEngagements()
                : epreuve.GetAvailableTeamsByCategoryAndEngagements(meetingElement.Category);
            return teams.OrderBy(t => t, Comparer<Team>.Create(Comparer.CompareTeamByEngagementPerf)).ToList();
        }

        /// <summary>
        /// The element's new round, with no heat; MainView hands it to AddRoundBeachWindow.
        /// </summary>
        public static Round CreateRound(MeetingElement meetingElement)
        {
            Round round = new Round();
            round.Id = Guid.NewGuid();
            round.Epreuve = meetingElement.Epreuve;
            round.RoundType = meetingElement.RoundType;
            round.Category = meetingElement.Category;
            round.MeetingElement = meetingElement;
            // Round 1 is the series, round 2 the finals; the label is the word the exports put
            // in their file names (ExcelService.HeatBeachResult and DisplayBeachSheets).
            round.Number = meetingElement.RoundType == RoundType.Series ? 1 : 2;
            round.Label = meetingElement.RoundType == RoundType.Series ? "Séries" : "Finales";
            return round;
        }

        /// <summary>
        /// The category name follows the label, so the finals of several categories, which the
        /// exports pool and sort by number then label, stay apart.
        /// </summary>
        private static Heat CreateHeat(Round round, int number, string label)
        {
            Heat heat = new Heat();
            heat.Number = number;
            heat.Label = round.Category != null ? label + " " + round.Category.Name : label;
            heat.ParentRound = round;
            return heat;
        }

        /// <summary>
        /// Lanes from 1 in list order, each team with its entry time.
        /// </summary>
        private static void AddTeams(Heat heat, List<Team> teams)
        {
            for (int lane = 1; lane <= teams.Count; lane++)
            {
                AddResult(heat, teams[lane - 1], lane, EntryTime(teams[lane - 1]));
            }
        }

        private static void AddResult(Heat heat, Team team, int lane, DateTime engPerf)
        {
            HeatResult heatResult = new HeatResult();
            heatResult.CurrentTeam = team;
            heatResult.Heat = heat;
            heatResult.Lane = lane;
            heatResult.EngPerf = engPerf;
            heat.AddHeatResult(heatResult);
            heat.NumberOfTeams = heat.HeatResults.Count;
        }

        /// <summary>
        /// The first member's entry time, as Comparer.CompareTeamByEngagementPerf reads it.
        /// </summary>
        private static DateTime EntryTime(Team team)
        {
            Engagement first = team.Engagements.FirstOrDefault();
            return first != null ? first.Perf : default(DateTime);
        }
    }
}
