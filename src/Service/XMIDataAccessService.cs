/*
 * Saves the competition held by DataAccessService as one XML document and rebuilds it from that
 * document. WriteXmi puts each model's ToXmi output under a single root and writes it under a
 * lock. LoadXmi clears DataService, then reads the sections in the order their references need:
 * clubs and categories, then licensees pointing at them, then races whose teams, engagements and
 * rounds point at licensees and categories, and last the event whose meeting elements point at
 * races. References are stored as ids and resolved through DataService lookups, so each target
 * must be added before it is looked up. A round keeps a placeholder element holding only an Id
 * until the meetings have been read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GalneRio.Helpers;
using GalneRio.Model;

namespace GalneRio.Service
{
    /// <summary>
    /// Saves the open competition held by DataAccessService into the event file (.weldaren) and
    /// loads it back. The file holds, under one root, what the models' ToXmi methods write.
    /// </summary>
    public class XMIDataAccessService
    {
        /// <summary>
        /// Volatile, so a thread that sees a non-null instance also sees it fully constructed.
        /// </summary>
        private static volatile XMIDataAccessService instance;
        /// <summary>
        /// Guards only the first creation of the instance.
        /// </summary>
        private static object syncroot = new Object();
        /// <summary>
        /// Saves come from the UI thread and from background workers: one at a time.
        /// </summary>
        private static object writeLock = new Object();

        private string _dataFileName;
        private string _dataFolder;

        private XMIDataAccessService()
        {
        }

        /// <summary>
        /// Double-checked lock, as in WSIDataAccessService.
        /// </summary>
        public static XMIDataAccessService Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncroot)
                    {
                        // Checked again inside the lock, because a second thread may have created
                        // the instance while this one waited.
                        if (instance == null)
                            instance = new XMIDataAccessService();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Always reads the DataAccessService singleton, so WriteXmi and LoadXmi work on whatever
        /// it holds at call time.
        /// </summary>
        public DataAccessService DataService
        {
            get { return DataAccessService.Instance; }
        }

        /// <summary>
        /// Full path of the event file.
        /// </summary>
        public string DataFileName
        {
            get { return _dataFileName; }
            set { _dataFileName = value; }
        }

        /// <summary>
        /// The event's folder, where the sheets are written.
        /// </summary>
        public string DataFolder
        {
            get { return _dataFolder; }
            set { _dataFolder = value; }
        }

        /// <summary>
        /// Writes everything DataService holds to DataFileName, creating its folder when missing.
        /// An event without organizer writes no Event element (Event.ToXmi returns null).
        /// </summary>
        public void WriteXmi()
        {
            // Built outside the lock. The XElement constructor ignores null content, so an event
            // whose ToXmi returns null, or no event at all, leaves the Event element out.
            XElement root = new XElement("GalneRio",
                DataService.CurrentEvent != null ? DataService.CurrentEvent.ToXmi() : null,
                new XElement("Clubs", DataService.Clubs.Select(c => c.ToXmi())),
                new XElement("Categories", DataService.Categories.Select(c => c.ToXmi())),
                new XElement("Licenseds", DataService.Licenseds.Select(l => l.ToXmi())),
                new XElement("Epreuves", DataService.Epreuves.Select(e => e.ToXmi())));
            // Only the directory creation and the file write are serialized. Two saves may still
            // build their trees at the same time from the same data.
            lock (writeLock)
            {
                // GetFullPath resolves a relative DataFileName against the current directory.
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(DataFileName)));
                // Overwrites any existing file at that path.
                root.Save(DataFileName);
            }
        }

        /// <summary>
        /// Reads DataFileName into DataService, which is cleared first, relinking what the file
        /// holds as ids and recomputing what it doesn't hold (licensee categories, race labels).
        /// </summary>
        public void LoadXmi()
        {
            // The file is parsed before ClearAll, so a file that cannot be read or parsed leaves
            // the data in memory untouched. An exception after ClearAll leaves DataService holding
            // only what was read up to that point.
            XElement root = XElement.Load(DataFileName);
            DataService.ClearAll();

            // The Clubs, Categories, Licenseds and Epreuves sections must all be present: Element
            // returns null for a missing one, and calling Elements on that null throws.
            foreach (XElement x in root.Element("Clubs").Elements("Club"))
            {
                DataService.AddClub(new Club
                {
                    Id = Int(x, "Id"),
                    Name = (string)x.Attribute("Name"),
                    FullName = (string)x.Attribute("FullName"),
                    Affiliation = Int(x, "Affiliation")
                });
            }
            foreach (XElement x in root.Element("Categories").Elements("Category"))
            {
                DataService.AddCategory(new Category
                {
                    Id = Int(x, "Id"),
                    Name = (string)x.Attribute("Name"),
                    Year = Int(x, "Year"),
                    MinBirth = Int(x, "MinBirth"),
                    MaxBirth = Int(x, "MaxBirth")
                });
            }
            // Licensees are read after clubs and categories because their club comes from
            // GetClubById and their category from GetCategoryByYear.
            foreach (XElement x in root.Element("Licenseds").Elements("Licensed"))
            {
                // BirthDate goes through DateTime.Parse with the current culture, so it must be
                // written in a form that culture reads.
                Licensed licensed = new Licensed(
                    (string)x.Attribute("Number"),
                    (string)x.Attribute("LastName"),
                    (string)x.Attribute("FirstName"),
                    DateTime.Parse((string)x.Attribute("BirthDate")),
                    (Gender)Int(x, "Gender"),
                    DataService.GetClubById(Int(x, "Club")),
                    Int(x, "OrderNumber"),
                    Int(x, "Nationality"),
                    (string)x.Attribute("Type"),
                    false);
                licensed.IsForfeit = Bool(x, "IsForfeit");
                licensed.IsOfficial = Bool(x, "IsOfficial");
                // Only licencies get a category from their birth year, as on import.
                if (licensed.Type == "licencie")
                {
                    licensed.Category = DataService.GetCategoryByYear(licensed.BirthDate.Year);
                }
                DataService.AddLicensed(licensed);
            }

            // Collects every race's rounds so they can be attached to their meeting elements once
            // the event has been read.
            List<Round> rounds = new List<Round>();
            foreach (XElement x in root.Element("Epreuves").Elements("Epreuve"))
            {
                Epreuve epreuve = LoadEpreuve(x);
                rounds.AddRange(epreuve.Rounds);
                // Added straight to the Epreuves collection. LoadEvent's GetEpreuve lookups then
                // rely on every race being in it.
                DataService.Epreuves.Add(epreuve);
            }

            XElement xEvent = root.Element("Event");
            // With no Event element, CurrentEvent is not set here, and no round is attached to any
            // meeting element.
            if (xEvent != null)
            {
                DataService.CurrentEvent = LoadEvent(xEvent);
                // Each round goes back to its element, by the element's Id.
                foreach (MeetingElement me in DataService.CurrentEvent.Meetings.SelectMany(m => m.MeetingElements))
                {
                    // Matched by Id with the placeholder set in LoadEpreuve. A round with no
                    // element is skipped, and a round whose Id matches no element keeps its
                    // placeholder.
                    foreach (Round round in rounds.Where(r => r.MeetingElement != null && r.MeetingElement.Id == me.Id))
                    {
                        // Replaces the placeholder, so that the round and me.Rounds refer to the
                        // same element object. RoundFactory.ComposeRound, for instance, adds to
                        // round.MeetingElement.Rounds.
                        round.MeetingElement = me;
                        me.Rounds.Add(round);
                    }
                }
            }
        }

        private Epreuve LoadEpreuve(XElement x)
        {
            Epreuve epreuve = new Epreuve
            {
                Id = Int(x, "Id"),
                Name = (string)x.Attribute("Name"),
                Distance = Int(x, "Distance"),
                Gender = (Gender)Int(x, "Gender"),
                Number = Int(x, "Number"),
                Type = (SpecialityType)Int(x, "Type"),
                Unit = (string)x.Attribute("Unit")
            };
            // The label is not stored in the file, so it is recomputed from the fields set just
            // above.
            epreuve.ComputeLabel();
            // The attribute holds category ids separated by spaces. With RemoveEmptyEntries,
            // repeated spaces give no extra entries: "3 7" adds the category with Id 3, then the
            // one with Id 7.
            foreach (string id in ((string)x.Attribute("Categories")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                epreuve.AddCategory(GetCategory(id));
            }

            // Teams are read before rounds, because each heat result finds its team with
            // GetTeamById.
            foreach (XElement xTeam in x.Element("Teams").Elements("Team"))
            {
                Team team = new Team
                {
                    Id = Int(xTeam, "Id"),
                    Epreuve = epreuve,
                    IsHead = Bool(xTeam, "IsHead"),
                    IsForfeitFinal = Bool(xTeam, "IsForfeitFinal")
                };
                foreach (XElement xEng in xTeam.Element("Engagements").Elements("Engagement"))
                {
                    Engagement engagement = new Engagement
                    {
                        Id = Int(xEng, "Id"),
                        Perf = DateUtil.ParseMaskedStringToTime((string)xEng.Attribute("Perf")),
                        Licensed = DataService.GetLicensed((string)xEng.Attribute("Licensed")),
                        Team = team
                    };
                    // The engagement is registered on both sides, on the licensee and on the team.
                    engagement.Licensed.AddEngagement(engagement);
                    team.AddEngagement(engagement);
                }
                // Set once the engagements are in, so that it doesn't cascade before.
                team.IsForfeit = Bool(xTeam, "IsForfeit");
                epreuve.AddTeam(team);
            }

            // Each round is rebuilt with its heats and results before it is added to the race.
            foreach (XElement xRound in x.Element("Rounds").Elements("Round"))
            {
                // The Id is kept through save and load.
                Round round = new Round
                {
                    Id = Guid.Parse((string)xRound.Attribute("Id")),
                    Number = Int(xRound, "Number"),
                    QualifiedNumber = Int(xRound, "QualifiedNumber"),
                    IsFinished = Bool(xRound, "IsFinished"),
                    RoundType = (RoundType)Enum.Parse(typeof(RoundType), (string)xRound.Attribute("RoundType")),
                    Label = (string)xRound.Attribute("Label"),
                    Category = GetCategory((string)xRound.Attribute("Category")),
                    Epreuve = epreuve
                };
                // Linked for real once the meetings are read.
                string meetingElementId = (string)xRound.Attribute("MeetingElement");
                if (meetingElementId != "")
                {
                    // This placeholder carries only the Id; LoadXmi swaps it for the element read
                    // from the meetings.
                    round.MeetingElement = new MeetingElement { Id = Guid.Parse(meetingElementId) };
                }
                foreach (XElement xHeat in xRound.Element("Heats").Elements("Heat"))
                {
                    Heat heat = new Heat
                    {
                        Number = Int(xHeat, "Number"),
                        NumberOfTeams = Int(xHeat, "NumberOfTeams"),
                        IsFinished = Bool(xHeat, "IsFinished"),
                        Label = (string)xHeat.Attribute("Label"),
                        IsFinalB = Bool(xHeat, "IsFinalB"),
                        IsFinalA = Bool(xHeat, "IsFinalA"),
                        ParentRound = round
                    };
                    foreach (XElement xResult in xHeat.Element("HeatResults").Elements("HeatResult"))
                    {
                        // Perf and EngPerf are read back with the same masked format DateUtil uses
                        // for all times in this file.
                        heat.AddHeatResult(new HeatResult
                        {
                            Perf = DateUtil.ParseMaskedStringToTime((string)xResult.Attribute("Perf")),
                            EngPerf = DateUtil.ParseMaskedStringToTime((string)xResult.Attribute("EngPerf")),
                            CurrentTeam = epreuve.GetTeamById(Int(xResult, "CurrentTeam")),
                            IsDisqualified = Bool(xResult, "IsDisqualified"),
                            IsQualified = Bool(xResult, "IsQualified"),
                            Position = Int(xResult, "Position"),
                            Lane = Int(xResult, "Lane"),
                            DisqDescription = (string)xResult.Attribute("DisqDescription"),
                            IsForfeit = Bool(xResult, "IsForfeit"),
                            Heat = heat
                        });
                    }
                    // Added after its results are filled in.
                    round.AddHeat(heat);
                }
                // This race's Rounds collection is what LoadXmi gathers for relinking.
                epreuve.AddRound(round);
            }
            return epreuve;
        }

        private Event LoadEvent(XElement x)
        {
            // The dates go through DateTime.Parse with the current culture. NbOfficial is cast as
            // int? and becomes null when the attribute is absent, while every field read through
            // Int requires its attribute.
            Event evt = new Event
            {
                Id = Int(x, "Id"),
                Organizer = DataService.GetClubById(Int(x, "Club")),
                BeginDate = DateTime.Parse((string)x.Attribute("BeginDate")),
                EndDate = DateTime.Parse((string)x.Attribute("EndDate")),
                Location = (string)x.Attribute("Location"),
                Description = (string)x.Attribute("Description"),
                EntryLimiteDate = DateTime.Parse((string)x.Attribute("EntryLimiteDate")),
                NbOfficial = (int?)x.Attribute("NbOfficial"),
                Name = (string)x.Attribute("Name"),
                TypePlanEau = (TypePlanEau)Int(x, "TypePlanEau"),
                TypeBassin = (TypeBassin)Int(x, "TypeBassin"),
                Speciality = (SpecialityType)Int(x, "Speciality"),
                Tarif = (string)x.Attribute("Tarif"),
                Year = Int(x, "Year"),
                IsRoundByFinal = Bool(x, "IsRoundByFinal"),
                IsRoundByTime = Bool(x, "IsRoundByTime"),
                IsRankedAllCategories = Bool(x, "IsRankedAllCategories"),
                IsRankedByCategories = Bool(x, "IsRankedByCategories"),
                IsRelayRoundByFinal = Bool(x, "IsRelayRoundByFinal"),
                IsRelayRoundByTime = Bool(x, "IsRelayRoundByTime"),
                IsRelayRankedAllCategories = Bool(x, "IsRelayRankedAllCategories"),
                IsRelayRankedByCategories = Bool(x, "IsRelayRankedByCategories"),
                IsRegroupSeniorAndMaster = Bool(x, "IsRegroupSeniorAndMaster"),
                NbLines = Int(x, "NbLines"),
                NbLicensedByClub = Int(x, "NbLicensedByClub"),
                HasAres = Bool(x, "HasAres"),
                AresPath = (string)x.Attribute("AresPath"),
                VideoPath = (string)x.Attribute("VideoPath")
            };
            // Meeting elements look up their race with GetEpreuve, so this depends on the races
            // read earlier in LoadXmi.
            foreach (XElement xMeeting in x.Element("Meetings").Elements("Meeting"))
            {
                Meeting meeting = new Meeting(Guid.Parse((string)xMeeting.Attribute("Id")), Int(xMeeting, "Number"),
                                              (string)xMeeting.Attribute("Label"), (SpecialityType)Int(xMeeting, "SpecialityType"));
                foreach (XElement xMe in xMeeting.Element("MeetingElements").Elements("MeetingElement"))
                {
                    // Rounds are not read here; LoadXmi attaches them once the whole event exists.
                    meeting.MeetingElements.Add(new MeetingElement
                    {
                        Id = Guid.Parse((string)xMe.Attribute("Id")),
                        Order = Int(xMe, "Order"),
                        Epreuve = DataService.GetEpreuve(Int(xMe, "Epreuve")),
                        RoundType = (RoundType)Enum.Parse(typeof(RoundType), (string)xMe.Attribute("RoundType")),
                        Category = GetCategory((string)xMe.Attribute("Category")),
                        Meeting = meeting
                    });
                }
                evt.Meetings.Add(meeting);
            }
            return evt;
        }

        /// <summary>
        /// "0" stands for no category.
        /// </summary>
        private Category GetCategory(string id)
        {
            // Find returns null when no category's Id, written as a string, equals id. That
            // includes a null id from a missing attribute.
            return DataService.Categories.ToList().Find(c => c.Id.ToString() == id);
        }

        private static int Int(XElement x, string name)
        {
            // With the invariant culture, the result does not depend on the machine's settings. A
            // missing attribute casts to null and int.Parse throws.
            return int.Parse((string)x.Attribute(name), CultureInfo.InvariantCulture);
        }

        private static bool Bool(XElement x, string name)
        {
            // bool.Parse accepts "true" or "false" in any case, with surrounding whitespace. It
            // throws on anything else, including a missing attribute.
            return bool.Parse((string)x.Attribute(name));
        }
    }
}
