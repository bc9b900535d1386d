/*
 * Unit tests, on small in-memory models, for DateUtil's time formats and parsing, Comparer's sort
 * orders, SortableObservableCollection, DataAccessService's lookups and the round and team helpers
 * of Epreuve and MeetingElement. The class shares the "DataAccessService" collection with
 * ExcelServiceTests, so the two never run in parallel, and DataAccessServiceLookups clears the
 * service both before and after its checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalneRio.Helpers;
using GalneRio.Model;
using GalneRio.Service;
using Xunit;

namespace GalneRio.Tests
{
    [Collection("DataAccessService")]
    public class FoundationTests
    {
        /// <summary>
        /// Builds a time on the default date (year 1). Hundredths are stored as milliseconds, so
        /// Time(1, 5, 32) is 1 min 5 s 320 ms.
        /// </summary>
        static DateTime Time(int minutes, int seconds, int hundredths)
        {
            return new DateTime().AddMinutes(minutes).AddSeconds(seconds).AddMilliseconds(hundredths * 10);
        }

        [Fact]
        public void TimesConvertBothWays()
        {
            DateTime t = Time(1, 5, 32);
            // The same time in three text forms: a dot before the hundredths, a comma for Excel,
            // and apostrophe and quote marks for the WSI service.
            Assert.Equal("01:05.32", DateUtil.FormatTime(t));
            Assert.Equal("01:05,32", DateUtil.FormatTimeForExcel(t));
            Assert.Equal("01'05\"32", DateUtil.FormatTimeForWSIService(t));
            // Two round trips: the dot form and the special-character form both parse back to the
            // same DateTime.
            Assert.Equal(t, DateUtil.ParseMaskedStringToTime(DateUtil.FormatTime(t)));
            Assert.Equal(t, DateUtil.ParseStringToTimeWithSpecialCharacter("01'05\"32"));
        }

        [Fact]
        public void MaskedInputHalfTypedDoesNotThrow()
        {
            // A blank mask or an empty string parses to the default DateTime instead of throwing.
            Assert.Equal(new DateTime(), DateUtil.ParseMaskedStringToTime("  :  .  "));
            Assert.Equal(new DateTime(), DateUtil.ParseMaskedStringToTime(""));
            // Blank mask positions count as zeros: "01:  .  " is one minute, and in "00:31.5 " the
            // blank after the 5 makes 50 hundredths, so 31.50 s.
            Assert.Equal(Time(1, 0, 0), DateUtil.ParseMaskedStringToTime("01:  .  "));
            Assert.Equal(Time(0, 31, 50), DateUtil.ParseMaskedStringToTime("00:31.5 "));
        }

        static HeatResult Result(int lane, DateTime perf, bool dq = false, bool forfeit = false, int position = 0)
        {
            return new HeatResult { Lane = lane, Perf = perf, IsDisqualified = dq, IsForfeit = forfeit, Position = position };
        }

        [Fact]
        public void PerfOrderPutsTimesFirstThenNoTimeDqAndForfeit()
        {
            var list = new List<HeatResult>
            {
                Result(1, new DateTime()),
                Result(2, Time(0, 40, 0), dq: true),
                Result(3, Time(0, 35, 0)),
                Result(4, Time(0, 30, 0), forfeit: true),
                Result(5, Time(0, 32, 0)),
            };
            // Timed entries sort first, fastest first: lane 5 (32 s) and then lane 3 (35 s). The
            // forfeit's 30 s time does not put it ahead.
            list.Sort(Comparer.CompareHeatResultByPerf);
            Assert.Equal(new[] { 5, 3 }, list.Take(2).Select(r => r.Lane));
            // After the sort, the entries at indexes 2 and 4, taken from the no-time, DQ and
            // forfeit group, compare as equal.
            Assert.Equal(0, Comparer.CompareHeatResultByPerf(list[2], list[4]));
        }

        [Fact]
        public void PositionOrderPutsUnplacedLast()
        {
            var list = new List<Result>
            {
                new Result { Position = 0 }, new Result { Position = 3 }, new Result { Position = 1 }
            };
            // Position 0, meaning no place, sorts after every real place.
            list.Sort(Comparer.CompareResultByPosition);
            Assert.Equal(new[] { 1, 3, 0 }, list.Select(r => r.Position));
            var heatResults = new List<HeatResult> { Result(1, new DateTime(), position: 0), Result(2, new DateTime(), position: 2) };
            heatResults.Sort(Comparer.CompareHeatResultByPosition);
            Assert.Equal(2, heatResults[0].Position);
        }

        static Team TeamWithEntry(int id, DateTime perf, int orderNumber = 1)
        {
            var team = new Team { Id = id };
            // Each team has one engagement whose licensee carries the given order number.
            team.AddEngagement(new Engagement { Perf = perf, Team = team, Licensed = new Licensed { OrderNumber = orderNumber } });
            return team;
        }

        [Fact]
        public void EntryTimeOrderPutsNoTimeLast()
        {
            var teams = new List<Team> { TeamWithEntry(1, new DateTime()), TeamWithEntry(2, Time(1, 0, 0)), TeamWithEntry(3, Time(0, 50, 0)) };
            // The default DateTime counts as no entry time and sorts last; 50 s comes before 1
            // min.
            teams.Sort(Comparer.CompareTeamByEngagementPerf);
            Assert.Equal(new int?[] { 3, 2, 1 }, teams.Select(t => t.Id));
            // The engagements are reversed first, so the engagement comparer has to reorder them
            // to get 3, 2, 1.
            var engagements = teams.Select(t => t.Engagements[0]).Reverse().ToList();
            engagements.Sort(Comparer.CompareEngagementByPerf);
            Assert.Equal(new int?[] { 3, 2, 1 }, engagements.Select(e => e.Team.Id));
        }

        [Fact]
        public void SortIsStableAndMovesNothingWhenInOrder()
        {
            var heat = new Heat();
            heat.HeatResults.Add(Result(2, Time(0, 1, 0)));
            heat.HeatResults.Add(Result(1, Time(0, 2, 0)));
            heat.HeatResults.Add(Result(1, Time(0, 3, 0)));
            // The two lane-1 results keep the order they were added in, 2 s and then 3 s.
            Assert.Equal(new[] { 2, 3 }, heat.HeatResults.Where(r => r.Lane == 1).Select(r => r.Perf.Second));
            int changes = 0;
            // The handler counts CollectionChanged events, so simply enumerating the results must
            // not change the collection.
            heat.HeatResults.CollectionChanged += (s, e) => changes++;
            foreach (HeatResult hr in heat.HeatResults)
            {
                Assert.NotNull(heat.HeatResults);
            }
            Assert.Equal(0, changes);
            var names = new SortableObservableCollection<string>(new[] { "b", "a", "c" });
            // Sorts by a key selector in the given direction, here descending.
            names.Sort(n => n, ListSortDirection.Descending);
            Assert.Equal(new[] { "c", "b", "a" }, names);
        }

        [Fact]
        public void DataAccessServiceLookups()
        {
            var data = DataAccessService.Instance;
            // Clears the singleton first so that data from other tests cannot affect the counts
            // and lookups below.
            data.ClearAll();
            var club = new Club { Id = 7, Name = "Club A" };
            data.AddClub(club);
            data.AddCategory(new Category { Id = 1, Name = "Minime", MinBirth = 2012, MaxBirth = 2013 });
            data.AddCategory(new Category { Id = 2, Name = "Cadet", MinBirth = 2010, MaxBirth = 2011 });
            Assert.Same(club, data.GetClubById(7));
            Assert.Null(data.GetClubById(8));
            // Birth-year ranges include both ends: 2011 is Cadet, 2012 is Minime, and 2009 falls
            // in neither, so the lookup returns null.
            Assert.Equal("Cadet", data.GetCategoryByYear(2011).Name);
            Assert.Equal("Minime", data.GetCategoryByYear(2012).Name);
            Assert.Null(data.GetCategoryByYear(2009));
            Assert.Equal(0, data.GetMaxOrderNumber());

            var a = new Licensed { Number = "A1", Club = club, OrderNumber = 4 };
            var b = new Licensed { Number = "B2", Club = club, OrderNumber = 9 };
            data.AddLicensed(a);
            data.AddLicensed(b);
            // Adding the same licensee again leaves the count at two.
            data.AddLicensed(a);
            Assert.Equal(2, data.Licenseds.Count);
            Assert.Same(b, data.GetLicensed("B2"));
            Assert.False(data.IsLicensedExist("C3"));
            Assert.Equal(9, data.GetMaxOrderNumber());

            var epreuve = new Epreuve { Id = 3 };
            var relay = new Team { Id = 1, Epreuve = epreuve };
            relay.AddEngagement(new Engagement { Id = 1, Licensed = b, Team = relay });
            relay.AddEngagement(new Engagement { Id = 2, Licensed = a, Team = relay });
            var single = new Team { Id = 2, Epreuve = epreuve };
            single.AddEngagement(new Engagement { Id = 3, Licensed = a, Team = single });
            epreuve.AddTeam(single);
            epreuve.AddTeam(relay);
            // A team matches only on its exact set of members' order numbers: {4, 9} is the relay,
            // {4} is the single team, and {9} matches no team.
            Assert.Same(relay, data.GetTeamByOrderNumber(epreuve, new List<int> { 4, 9 }));
            Assert.Same(single, data.GetTeamByOrderNumber(epreuve, new List<int> { 4 }));
            Assert.Null(data.GetTeamByOrderNumber(epreuve, new List<int> { 9 }));
            // Cleared again so the next test sharing the service starts empty.
            data.ClearAll();
        }

        [Fact]
        public void AvailableTeamsOfACategoryListATeamOnce()
        {
            var epreuve = new Epreuve { Id = 1 };
            var relay = new Team { Id = 1, Epreuve = epreuve };
            foreach (int year in new[] { 2010, 2011, 2014 })
            {
                // Members born in 2010, 2011 and 2014; two of them fall within the 2010–2011
                // category.
                relay.AddEngagement(new Engagement { Licensed = new Licensed { BirthDate = new DateTime(year, 1, 1) }, Team = relay });
            }
            epreuve.AddTeam(relay);
            // Single proves the team is listed once even though two of its members match the
            // category.
            Assert.Same(relay, epreuve.GetAvailableTeamsByCategory(new Category { MinBirth = 2010, MaxBirth = 2011 }).Single());
        }

        [Fact]
        public void RemoveRoundsAlsoLeavesTheRace()
        {
            var epreuve = new Epreuve { Id = 1 };
            var element = new MeetingElement { Epreuve = epreuve };
            var round = new Round { Id = Guid.NewGuid(), Epreuve = epreuve, MeetingElement = element };
            // The round is registered on both the epreuve and the element, so RemoveRounds must
            // detach it from both.
            epreuve.AddRound(round);
            element.Rounds.Add(round);
            Assert.True(element.HasRound());
            element.RemoveRounds();
            Assert.False(element.HasRound());
            Assert.Empty(epreuve.Rounds);
        }
    }
}
