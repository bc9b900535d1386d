/*
 * Runs WSIDataAccessService against a local competition server. The class fixture starts the
 * server process once for the test class, on a loopback port with its own copy of the data file,
 * and stops it and deletes the folder at the end. Each test points the service at that URL and
 * clears DataAccessService. NewEvent repeats the order of calls MainView.New makes, and the tests
 * then check the model, a guest club, a refused login, and the results the server writes to
 * results.txt.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using GalneRio.Model;
using GalneRio.Service;
using Xunit;

namespace GalneRio.Tests
{
    /// <summary>
    /// Starts the stand-in federation server (stubs/CompetitionServer) on a free loopback port,
    /// with a copy of its sample data in a temporary folder.
    /// </summary>
    public class CompetitionServerFixture : IDisposable
    {
        /// <summary>
        /// One temporary folder per fixture holds the server's data file, the results it writes,
        /// and any event file a test saves.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "GalneRioServer-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;
        readonly Process server;

        public CompetitionServerFixture()
        {
            Directory.CreateDirectory(Folder);
            string data = Path.Combine(Folder, "CompetitionData.xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CompetitionData.xml"), data);
            // Port 0 lets the system choose a free port. The listener is stopped again so that the
            // server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CompetitionServer.exe");
            bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            // On Windows the server runs directly; elsewhere mono runs it, with the path quoted.
            // The arguments are the port and the data file.
            server = Process.Start(new ProcessStartInfo(windows ? exe : "mono", (windows ? "" : "\"" + exe + "\" ") + port + " \"" + data + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Both redirected streams are read asynchronously, so the server never blocks on a
            // full output pipe.
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            // The loop polls up to 100 times, 100 ms apart, about 10 seconds in all, and stops at
            // the first successful connection.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            Url = "http://127.0.0.1:" + port + "/soap/soapServer.php";
        }

        public void Dispose()
        {
            // Waiting for the exit lets the process release its files before the folder is
            // deleted.
            server.Kill();
            server.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }

    [Collection("DataAccessService")]
    public class WSIDataAccessServiceTests : IClassFixture<CompetitionServerFixture>
    {
        readonly CompetitionServerFixture server;
        /// <summary>
        /// Both services are singletons, so each test changes the same objects. That is why this
        /// class is in the DataAccessService collection.
        /// </summary>
        readonly WSIDataAccessService wsi = WSIDataAccessService.Instance;
        readonly DataAccessService data = DataAccessService.Instance;

        public WSIDataAccessServiceTests(CompetitionServerFixture server)
        {
            this.server = server;
            // Every call in the tests goes to the fixture's server.
            wsi.WService.Url = server.Url;
            data.ClearAll();
        }

        /// <summary>
        /// The service calls of MainView.New, in its order, for the pool event.
        /// </summary>
        void NewEvent()
        {
            Assert.True(wsi.Login("asn.brest", "Kerhallet29"));
            // Clubs are first set from the service's full list. At the end they are replaced by
            // the clubs of the entered teams only.
            data.Clubs = wsi.GetClubs();
            data.CurrentEvent = wsi.GetAvailableEvents().Single(e => e.Id == 345);
            ObservableCollection<Epreuve> epreuves = wsi.GetEpreuves();
            data.Epreuves = epreuves;
            var clubs = new ObservableCollection<Club>();
            foreach (Epreuve e in epreuves)
            {
                foreach (Category c in e.Categories)
                {
                    // Categories come from the races, and AddCategory registers each of them in
                    // DataAccessService.
                    data.AddCategory(c);
                }
                e.Teams = wsi.GetTeams(e.Id.Value, data.CurrentEvent.Id.Value);
                // A club shared by several teams is added only once.
                foreach (Team t in e.Teams.Where(t => !clubs.Contains(t.Club)))
                {
                    clubs.Add(t.Club);
                }
            }
            data.Clubs = clubs;
        }

        [Fact]
        public void NewEventBuildsTheModelFromTheServer()
        {
            NewEvent();
            Assert.True(wsi.IsConnected);
            Event evt = data.CurrentEvent;
            Assert.Equal("Championnat Régional Eau Plate 2024", evt.Name);
            Assert.Equal(new DateTime(2024, 3, 16), evt.BeginDate);
            Assert.Equal(new DateTime(2024, 3, 17), evt.EndDate);
            Assert.Equal("ASN Brest", evt.Organizer.Name);
            Assert.Equal(SpecialityType.EauPlate, evt.Speciality);

            Assert.Equal(6, data.Epreuves.Count);
            // The model is checked on race 1201 and relay 1204 of event 345.
            Epreuve combine = data.GetEpreuve(1201);
            Assert.Equal("Messieurs 100m combiné", combine.Label);
            Assert.Equal(Gender.Homme, combine.Gender);
            Assert.Equal(SpecialityType.EauPlate, combine.Type);
            Assert.Equal(5, combine.Categories.Count);
            Assert.Equal(5, data.Categories.Count);
            Assert.Equal(9, combine.Teams.Count);
            Team fastest = combine.GetTeamById(120103);
            Licensed swimmer = fastest.Engagements.Single().Licensed;
            Assert.Equal("LE ROUX", swimmer.LastName);
            Assert.Equal("SC Lorient", swimmer.Club.Name);
            Assert.Equal("Seniors", swimmer.Category.Name);
            // The entry time comes back as a DateTime: 1'10"92 is Time(1, 10, 92).
            Assert.Equal(SampleEvent.Time(1, 10, 92), fastest.Engagements[0].Perf);
            Assert.Equal(SampleEvent.Time(5, 0, 0), combine.GetTeamById(120108).Engagements[0].Perf);
            // A team with no entry time gets the default DateTime.
            Assert.Equal(new DateTime(), combine.GetTeamById(120105).Engagements[0].Perf);

            Team relay = data.GetEpreuve(1204).GetTeamById(120402);
            Assert.Equal(4, relay.Engagements.Count);
            Assert.Equal("Minimes", relay.Engagements[3].Licensed.Category.Name);
            // This licensee comes in as an official.
            Assert.True(data.GetLicensed("5602005").IsOfficial);
            Assert.Equal(4, data.Clubs.Count);

            // Entered in three races, one a relay: each entry reaches the licensee, and the event
            // file keeps them.
            Assert.Equal(new[] { 1201, 1203, 1205 }, data.GetLicensed("2901001").Engagements.Select(e => e.Team.Epreuve.Id.Value));
            // The event file is written into the fixture folder, where Dispose deletes it.
            XMIDataAccessService.Instance.DataFolder = server.Folder;
            XMIDataAccessService.Instance.DataFileName = Path.Combine(server.Folder, "event.weldaren");
            XMIDataAccessService.Instance.WriteXmi();
            // Clearing before the load means the count below can only come from the file.
            data.ClearAll();
            XMIDataAccessService.Instance.LoadXmi();
            Assert.Equal(3, data.GetLicensed("2901001").Engagements.Count);
        }

        [Fact]
        public void GuestsOfOneGuestClubShareItsClub()
        {
            // Two guests of a club whose name the service sends with an HTML entity.
            string file = Path.Combine(server.Folder, "CompetitionData.xml");
            // The copy the server was started with is edited in place; the calls below then read
            // the new teams.
            XDocument doc = XDocument.Load(file);
            XElement race = doc.Descendants("epreuve").Single(e => (string)e.Attribute("id") == "4601");
            for (int i = 1; i <= 2; i++)
            {
                // Both guests carry the same guest club name, written with an HTML entity in place
                // of the apostrophe.
                race.Add(new XElement("equipe", new XAttribute("id", 460190 + i), new XAttribute("perf", ""),
                    new XElement("invite", new XAttribute("nom", "INVITE" + i), new XAttribute("prenom", "Yves"), new XAttribute("dateNaissance", "01/01/2000"),
                                 new XAttribute("sexe", "M"), new XAttribute("clubInviteName", "Club d&#039;Ys"))));
            }
            doc.Save(file);
            Assert.True(wsi.Login("asn.brest", "Kerhallet29"));
            data.Clubs = wsi.GetClubs();
            data.CurrentEvent = wsi.GetAvailableEvents().Single(e => e.Id == 358);
            data.Epreuves = wsi.GetEpreuves();
            // The return value is ignored; the test looks at the clubs it leaves in
            // DataAccessService.
            wsi.GetTeams(4601, 358);
            // The two guests give exactly one club, under the decoded name.
            Assert.Single(data.Clubs, c => c.Name == "Club d'Ys");
        }

        [Fact]
        public void RefusedLoginLeavesTheServiceDisconnected()
        {
            // A wrong password makes Login return false and leaves IsConnected false.
            Assert.False(wsi.Login("asn.brest", "wrong"));
            Assert.False(wsi.IsConnected);
        }

        static HeatResult Swim(Heat heat, Team team, int lane, DateTime perf)
        {
            // EngPerf is left unset; only the swum time matters to the ranking here.
            var result = new HeatResult { CurrentTeam = team, Heat = heat, Lane = lane, Perf = perf };
            heat.AddHeatResult(result);
            return result;
        }

        static Round OneHeat(Epreuve epreuve, RoundType type)
        {
            // The round gets no MeetingElement, only its race and one heat.
            var round = new Round { Id = Guid.NewGuid(), Epreuve = epreuve, RoundType = type };
            round.AddHeat(new Heat { Number = 1, Label = "Série 1", ParentRound = round });
            epreuve.AddRound(round);
            return round;
        }

        [Fact]
        public void SendResultsOfAnIndividualRaceAndARelay()
        {
            NewEvent();
            Epreuve combine = data.GetEpreuve(1201);
            Round individual = OneHeat(combine, RoundType.Series);
            Swim(individual.Heats[0], combine.GetTeamById(120101), 1, SampleEvent.Time(1, 11, 0));
            Swim(individual.Heats[0], combine.GetTeamById(120103), 2, SampleEvent.Time(1, 9, 50));
            // Team 120103 (1'09"50) places ahead of team 120101 (1'11"00).
            Assert.True(wsi.SendResults(ResultService.ComputeResults(individual)));

            Epreuve obstacles = data.GetEpreuve(1204);
            // A relay is ranked as a timed final.
            Round relay = OneHeat(obstacles, RoundType.Finales);
            Swim(relay.Heats[0], obstacles.GetTeamById(120402), 1, SampleEvent.Time(2, 27, 5));
            Assert.True(wsi.SendResults(ResultService.ComputeResults(relay)));

            // The server writes one line per result sent, so the two individual results and the
            // relay give three lines.
            string[] lines = File.ReadAllLines(Path.Combine(server.Folder, "results.txt"));
            Assert.Equal(3, lines.Length);
            // Times are written as minutes'seconds"hundredths, so 1:09.50 becomes 01'09"50.
            Assert.Contains(lines, l => l.Contains("5601001") && l.Contains("01'09\"50") && l.Contains("iPosition=1\t"));
            Assert.Contains(lines, l => l.Contains("2901001") && l.Contains("01'11\"00") && l.Contains("iPosition=2\t"));
            // A relay line lists its four swimmers' licence numbers joined by commas, along with
            // the team's name and iEpreuveType=2.
            Assert.Contains(lines, l => l.Contains("5601002,5601005,5601006,5601004") && l.Contains("SC Lorient 1") && l.Contains("02'27\"05") && l.Contains("iEpreuveType=2"));

            // A result the service refuses (a race of another event) fails the sending, even when
            // the last one is accepted.
            Round refused = OneHeat(new Epreuve { Id = 4601, Name = "H - Sprint plage", Number = 1, Type = SpecialityType.EauPlate }, RoundType.Series);
            Swim(refused.Heats[0], combine.GetTeamById(120106), 1, SampleEvent.Time(1, 13, 0));
            // The refused result comes first; the individual results follow and are accepted, yet
            // the whole call still returns false.
            Assert.False(wsi.SendResults(ResultService.ComputeResults(refused).Concat(ResultService.ComputeResults(individual)).ToList()));
        }
    }
}
