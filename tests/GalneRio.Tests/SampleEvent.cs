/*
 * Builds a small competition in the DataAccessService singleton for the tests to rank and read.
 * The constructor clears the singleton, points XMIDataAccessService at a new temporary folder, and
 * then builds the model in dependency order: clubs and categories, swimmers whose category comes
 * from their birth year, races with their entered teams, the event and its meetings, and finally
 * rounds, heats and heat results. The helpers link each object both ways, to its parent and into
 * the parent's list, so that code reading from either side sees the same model. The
 * DataAccessService collection makes the test classes that use the singleton run one at a time.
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
    /// <summary>
    /// Tests that fill the DataAccessService singleton run one at a time.
    /// </summary>
    [CollectionDefinition("DataAccessService", DisableParallelization = true)]
    public class DataAccessServiceCollection
    {
    }

    /// <summary>
    /// A small competition built the way the import builds it, held in DataAccessService, with
    /// its folder in a new temporary directory: two clubs, two categories, six swimmers, a pool
    /// 50m (series of two heats, then A and B finals), a pool relay and a coastal race, and two
    /// meetings.
    /// </summary>
    public class SampleEvent
    {
        /// <summary>
        /// Fields are public so that tests can reach and change any part of the built model.
        /// </summary>
        public Club ClubA, ClubB;
        public Category Minime, Cadet;
        public List<Licensed> Swimmers = new List<Licensed>();
        public Epreuve Free50, Relay, Beach;
        public Meeting Pool, Coast;
        public MeetingElement Free50Series, Free50Finals, RelayElement, BeachElement;
        public Round Series, Finals;
        public string Folder;

        /// <summary>
        /// For example, Time(1, 10, 92) is 1 min 10.92 s counted from DateTime's default value.
        /// </summary>
        public static DateTime Time(int minutes, int seconds, int hundredths)
        {
            return new DateTime().AddMinutes(minutes).AddSeconds(seconds).AddMilliseconds(hundredths * 10);
        }

        public SampleEvent()
        {
            DataAccessService data = DataAccessService.Instance;
            // Clears data left by an earlier test before anything is added.
            data.ClearAll();
            // A new GUID directory per sample keeps each test's event files apart.
            Folder = Path.Combine(Path.GetTempPath(), "GalneRioTest-" + Guid.NewGuid().ToString("N"), "Open de Test");
            XMIDataAccessService.Instance.DataFolder = Folder;
            XMIDataAccessService.Instance.DataFileName = Path.Combine(Folder, "Open de Test.weldaren");

            ClubA = new Club { Id = 10, Name = "France", FullName = "Equipe de France", Affiliation = 1 };
            ClubB = new Club { Id = 11, Name = "Belgique", FullName = "Equipe de Belgique", Affiliation = 2 };
            data.AddClub(ClubA);
            data.AddClub(ClubB);
            Minime = new Category { Id = 1, Name = "Minime", Year = 2026, MinBirth = 2012, MaxBirth = 2013 };
            Cadet = new Category { Id = 2, Name = "Cadet", Year = 2026, MinBirth = 2010, MaxBirth = 2011 };
            data.AddCategory(Minime);
            data.AddCategory(Cadet);

            string[] names = { "Martin", "Bernard", "Dubois", "Thomas", "Robert", "Petit" };
            for (int i = 0; i < names.Length; i++)
            {
                // Swimmers at even indexes belong to club A. Birth years run 2010, 2011, 2012,
                // 2013, 2010, 2011, so swimmers 2 and 3 are Minimes and the others Cadets. The i +
                // 1 argument is the order number that AddEngagement looks up.
                var swimmer = new Licensed("L" + (i + 1), names[i], "Prenom" + (i + 1), new DateTime(2010 + i % 4, 3, 1), Gender.Homme,
                                           i % 2 == 0 ? ClubA : ClubB, i + 1, 279, "licencie", false);
                // This has to come after AddCategory, because it looks the year up among the
                // registered categories.
                swimmer.Category = data.GetCategoryByYear(swimmer.BirthDate.Year);
                data.AddLicensed(swimmer);
                Swimmers.Add(swimmer);
            }

            // The races must exist before the event, since the teams are entered in them first.
            Free50 = NewEpreuve(1, "H - 50m nage libre", 1, SpecialityType.EauPlate);
            Relay = NewEpreuve(2, "H - 4x50m nage libre", 2, SpecialityType.EauPlate);
            Beach = NewEpreuve(3, "H - Beach flags", 1, SpecialityType.Cotier);
            for (int i = 0; i < 6; i++)
            {
                // Team 100 + i has an entry time of 30.10 + i seconds. Beach teams 300 + i have no
                // entry time.
                Enter(Free50, 100 + i, Time(0, 30 + i, 10), Swimmers[i]);
                Enter(Beach, 300 + i, new DateTime(), Swimmers[i]);
            }
            // Each relay team takes two swimmers, one engagement each, so swimmers 0 to 3 end up
            // with three engagements and swimmers 4 and 5 with two.
            Enter(Relay, 200, Time(2, 0, 0), Swimmers[0], Swimmers[2]);
            Enter(Relay, 201, Time(2, 5, 0), Swimmers[1], Swimmers[3]);
            // Team 105 is forfeit as a team; its heat result is marked forfeit as well, further
            // down.
            Free50.GetTeamById(105).IsForfeit = true;

            // NbLines is 4, the lane count that RoundFactory reads from the current event.
            data.CurrentEvent = new Event
            {
                Id = 77, Name = "Open de Test", Organizer = ClubA, Location = "Rennes", Description = "Test", Tarif = "",
                BeginDate = new DateTime(2026, 6, 13), EndDate = new DateTime(2026, 6, 14), EntryLimiteDate = new DateTime(2026, 6, 1),
                NbOfficial = 2, Year = 2026, Speciality = SpecialityType.EauPlate, NbLines = 4, VideoPath = Path.Combine(Folder, "Video")
            };
            Pool = new Meeting(Guid.NewGuid(), 1, "Reunion 1", SpecialityType.EauPlate);
            Coast = new Meeting(Guid.NewGuid(), 2, "Reunion 2", SpecialityType.Cotier);
            data.CurrentEvent.Meetings.Add(Pool);
            data.CurrentEvent.Meetings.Add(Coast);
            // Order fixes the place of each element within its meeting.
            Free50Series = AddElement(Pool, Free50, RoundType.Series, 1);
            RelayElement = AddElement(Pool, Relay, RoundType.Series, 2);
            Free50Finals = AddElement(Pool, Free50, RoundType.Finales, 3);
            BeachElement = AddElement(Coast, Beach, RoundType.Series, 1);

            // Series: heat 1 lanes 1-2, heat 2 lanes 1-4; the forfeit swimmer is in heat 1.
            Series = AddRound(Free50Series);
            Heat h1 = AddHeat(Series, 1, "Série 1");
            Heat h2 = AddHeat(Series, 2, "Série 2");
            AddResult(h1, Free50.GetTeamById(104), 1, Time(0, 34, 0));
            // A forfeit swimmer has no time, only the default value.
            AddResult(h1, Free50.GetTeamById(105), 2, new DateTime()).IsForfeit = true;
            AddResult(h2, Free50.GetTeamById(100), 1, Time(0, 29, 50));
            AddResult(h2, Free50.GetTeamById(101), 2, Time(0, 30, 20));
            HeatResult dq = AddResult(h2, Free50.GetTeamById(102), 3, Time(0, 29, 0));
            dq.IsDisqualified = true;
            dq.DisqDescription = "Virage";
            AddResult(h2, Free50.GetTeamById(103), 4, Time(0, 31, 0));

            // Finals: A with the two fastest, B with the next one.
            Finals = AddRound(Free50Finals);
            Heat a = AddHeat(Finals, 1, "Finale A");
            a.IsFinalA = true;
            Heat b = AddHeat(Finals, 2, "Finale B");
            b.IsFinalB = true;
            // The finals carry places set by hand as well as times.
            AddResult(a, Free50.GetTeamById(100), 2, Time(0, 29, 10)).Position = 1;
            AddResult(a, Free50.GetTeamById(101), 3, Time(0, 29, 90)).Position = 2;
            AddResult(b, Free50.GetTeamById(103), 2, Time(0, 30, 50)).Position = 1;

            Round relayRound = AddRound(RelayElement);
            Heat r1 = AddHeat(relayRound, 1, "Série 1");
            AddResult(r1, Relay.GetTeamById(200), 1, Time(1, 58, 0));
            AddResult(r1, Relay.GetTeamById(201), 2, Time(2, 1, 0));

            Round beachRound = AddRound(BeachElement);
            Heat bh = AddHeat(beachRound, 1, "Série 1");
            for (int i = 0; i < 4; i++)
            {
                // Team 300 + i gets position 4 - i, so team 303 wins and team 300 is fourth.
                AddResult(bh, Beach.GetTeamById(300 + i), i + 1, new DateTime()).Position = 4 - i;
            }
        }

        Epreuve NewEpreuve(int id, string name, int number, SpecialityType type)
        {
            // ComputeLabel runs once the fields it reads have been set.
            var epreuve = new Epreuve { Id = id, Name = name, Distance = 50, Gender = Gender.Homme, Number = number, Type = type, Unit = "m" };
            epreuve.ComputeLabel();
            epreuve.AddCategory(Minime);
            epreuve.AddCategory(Cadet);
            // The race is added straight to the Epreuves list.
            DataAccessService.Instance.Epreuves.Add(epreuve);
            return epreuve;
        }

        static void Enter(Epreuve epreuve, int teamId, DateTime perf, params Licensed[] members)
        {
            var team = new Team { Id = teamId, Epreuve = epreuve };
            int engagementId = 1;
            foreach (Licensed member in members)
            {
                // Ids are the team id times ten plus a running count, e.g. 2001 and 2002 for team
                // 200.
                var engagement = new Engagement { Id = teamId * 10 + engagementId++, Perf = perf, Licensed = member, Team = team };
                member.AddEngagement(engagement);
                team.AddEngagement(engagement);
            }
            epreuve.AddTeam(team);
        }

        static MeetingElement AddElement(Meeting meeting, Epreuve epreuve, RoundType type, int order)
        {
            // The element's Meeting is set here, and it is added to that meeting's list.
            var element = new MeetingElement { Epreuve = epreuve, RoundType = type, Order = order, Meeting = meeting };
            meeting.MeetingElements.Add(element);
            return element;
        }

        static Round AddRound(MeetingElement element)
        {
            // Every round here is number 1 and has a QualifiedNumber of 2.
            var round = new Round
            {
                Id = Guid.NewGuid(), Number = 1, Epreuve = element.Epreuve, RoundType = element.RoundType,
                MeetingElement = element, Label = element.Epreuve.Label, QualifiedNumber = 2
            };
            element.Epreuve.AddRound(round);
            element.Rounds.Add(round);
            return round;
        }

        static Heat AddHeat(Round round, int number, string label)
        {
            var heat = new Heat { Number = number, Label = label, ParentRound = round };
            round.AddHeat(heat);
            return heat;
        }

        static HeatResult AddResult(Heat heat, Team team, int lane, DateTime perf)
        {
            // EngPerf is copied from the first engagement, which is the entry time.
            var result = new HeatResult { CurrentTeam = team, Heat = heat, Lane = lane, Perf = perf, EngPerf = team.Engagements[0].Perf };
            heat.AddHeatResult(result);
            // NumberOfTeams is reset after each add, so it always equals the number of results in
            // the heat.
            heat.NumberOfTeams = heat.HeatResults.Count;
            return result;
        }
    }
}
