/*
 * Checks that an event survives being written to XMI and read back: after the sample is saved, the
 * shared data service is cleared and reloaded from the file. The assertions then compare scalar
 * values against the sample and use reference identity to confirm that clubs, categories, teams,
 * licenseds, rounds and heats are linked to one another again. A second write and load shows that
 * an unset number of officials stays unset, and the sample's parent folder is then deleted.
 */
using System.IO;
using System.Linq;
using GalneRio.Model;
using GalneRio.Service;
using Xunit;

namespace GalneRio.Tests
{
    /// <summary>
    /// xUnit does not run tests in the same collection in parallel, which matters because both
    /// services are shared singletons.
    /// </summary>
    [Collection("DataAccessService")]
    public class XMIDataAccessServiceTests
    {
        [Fact]
        public void EventFileRoundTripKeepsValuesAndLinks()
        {
            var sample = new SampleEvent();
            // The folder must not exist yet, so a leftover from an earlier run fails here instead
            // of being read back.
            Assert.False(Directory.Exists(sample.Folder));
            XMIDataAccessService.Instance.WriteXmi();
            DataAccessService data = DataAccessService.Instance;
            // The store is cleared before loading, so every later assertion reflects what was read
            // from the file.
            data.ClearAll();
            XMIDataAccessService.Instance.LoadXmi();

            Event evt = data.CurrentEvent;
            Assert.Equal("Open de Test", evt.Name);
            Assert.Equal(sample.ClubA.Id, evt.Organizer.Id);
            // Assert.Same checks identity: the organizer must be the club instance held by the
            // data service, not a separate copy.
            Assert.Same(data.GetClubById(10), evt.Organizer);
            Assert.Equal(new System.DateTime(2026, 6, 14), evt.EndDate);
            Assert.Equal(4, evt.NbLines);
            Assert.Equal(sample.Folder + Path.DirectorySeparatorChar + "Video", evt.VideoPath);
            Assert.Equal(new[] { "Reunion 1", "Reunion 2" }, evt.Meetings.Select(m => m.Label));
            Assert.Equal(SpecialityType.Cotier, evt.Meetings[1].SpecialityType);

            Assert.Equal(6, data.Licenseds.Count);
            Licensed swimmer = data.GetLicensed("L3");
            Assert.Equal("Dubois", swimmer.LastName);
            Assert.Equal("Minime", swimmer.Category.Name);
            Assert.Same(data.GetClubById(10), swimmer.Club);

            Epreuve free50 = data.GetEpreuve(1);
            Assert.Equal(sample.Free50.Label, free50.Label);
            Assert.Equal(new int?[] { 1, 2 }, free50.Categories.Select(c => c.Id));
            // Categories are expected to resolve to the shared category objects, in order 1 then
            // 2.
            Assert.Same(data.Categories[0], free50.Categories[0]);
            Team forfeit = free50.GetTeamById(105);
            Assert.True(forfeit.IsForfeit);
            Assert.Same(free50, forfeit.Epreuve);
            Engagement engagement = free50.GetTeamById(102).Engagements.Single();
            Assert.Same(swimmer, engagement.Licensed);
            Assert.Same(free50.GetTeamById(102), engagement.Team);
            // The engagement must be linked from both sides, from its team and from the swimmer's
            // own list.
            Assert.Contains(engagement, swimmer.Engagements);
            Assert.Equal(SampleEvent.Time(0, 32, 10), engagement.Perf);

            Team relay = data.GetEpreuve(2).GetTeamById(200);
            // The relay keeps its swimmers in stored order, L1 before L3.
            Assert.Equal(new[] { "L1", "L3" }, relay.Engagements.Select(e => e.Licensed.Number));

            // Meeting element, round and epreuve must all point back at one another after loading.
            MeetingElement seriesElement = evt.Meetings[0].MeetingElements[0];
            Assert.Same(evt.Meetings[0], seriesElement.Meeting);
            Assert.Same(free50, seriesElement.Epreuve);
            Round series = seriesElement.Round;
            Assert.Same(seriesElement, series.MeetingElement);
            Assert.Same(free50, series.Epreuve);
            Assert.Contains(series, free50.Rounds);
            Assert.Equal(RoundType.Series, series.RoundType);
            Heat heat2 = series.Heats.Single(h => h.Number == 2);
            Assert.Same(series, heat2.ParentRound);
            HeatResult dq = heat2.HeatResults.Single(hr => hr.Lane == 3);
            Assert.Same(heat2, dq.Heat);
            Assert.Same(free50.GetTeamById(102), dq.CurrentTeam);
            Assert.True(dq.IsDisqualified);
            Assert.Equal("Virage", dq.DisqDescription);
            Assert.Equal(SampleEvent.Time(0, 29, 0), dq.Perf);
            Assert.True(series.Heats.Single(h => h.Number == 1).HeatResults.Single(hr => hr.Lane == 2).IsForfeit);

            Round finals = evt.Meetings[0].MeetingElements.Single(me => me.RoundType == RoundType.Finales).Round;
            Heat finalA = finals.Heats.Single(h => h.IsFinalA);
            Assert.Equal("Finale A", finalA.Label);
            Assert.Equal(new[] { 1, 2 }, finalA.HeatResults.Select(hr => hr.Position));
            Assert.True(finals.Heats.Single(h => h.Number == 2).IsFinalB);
            // The positions of the second meeting's first heat come back in stored order, 4, 3, 2,
            // 1.
            Assert.Equal(new[] { 4, 3, 2, 1 }, evt.Meetings[1].MeetingElements[0].Round.Heats[0].HeatResults.Select(hr => hr.Position));

            // An event whose number of officials is not set is saved and read back unset.
            Assert.Equal(2, evt.NbOfficial);
            // Clearing the value and saving again tests the unset case in the same event.
            evt.NbOfficial = null;
            XMIDataAccessService.Instance.WriteXmi();
            XMIDataAccessService.Instance.LoadXmi();
            Assert.Null(data.CurrentEvent.NbOfficial);
            // The folder's parent is removed recursively so the existence check passes on the next
            // run.
            Directory.Delete(Path.GetDirectoryName(sample.Folder), true);
        }
    }
}
