/*
 * Connects the application's model to a remote SOAP competition service. It logs in, downloads
 * events, clubs, epreuves with their categories, and engagements, and turns them into model
 * objects, decoding HTML entities in the text it receives. It also uploads race results. One
 * lazily created shared instance owns the SOAP proxy, and that proxy's cookie container carries
 * the login session across calls. GetTeams, GetEpreuves and SendResults read and change the shared
 * DataAccessService (current event, clubs, categories, licensed people), so the data they look up
 * there must already be loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using GalneRio.Model;
using System.Collections.ObjectModel;
using GalneRio.WSIService;
using System.Globalization;
using System.Linq;
using GalneRio.Helpers;
using System.Net;

namespace GalneRio.Service
{
    
    /// <summary>
    /// Process-wide singleton: the constructor is private, so the Instance property is the only way
    /// to get an object.
    /// </summary>
    public class WSIDataAccessService
    {
        /// <summary>
        /// Volatile, so a thread that skips the lock in Instance never sees a reference to an
        /// object that is only partly built.
        /// </summary>
        private static volatile WSIDataAccessService instance;
        /// <summary>
        /// Lock object used only by Instance while it creates the singleton.
        /// </summary>
        private static object syncroot = new Object();

        /// <summary>
        /// Reads DataAccessService's own shared instance on every access instead of holding a
        /// reference to it.
        /// </summary>
        public DataAccessService DataService
        {
            get { return DataAccessService.Instance; }
        }

        private CMS_soap_competitionService _wService;
        /// <summary>
        /// A local flag set only by Login and Logout; nothing here asks the service whether the
        /// session is still alive.
        /// </summary>
        private bool _isConnected;

        private WSIDataAccessService()
        {
            WService = new CMS_soap_competitionService();
            // Gives the proxy a cookie container, so cookies the service sets at login are sent
            // back with later calls such as getEvents or addResult.
            WService.CookieContainer = new System.Net.CookieContainer();
            IsConnected = false;
        }

        /// <summary>
        /// Double-checked locking: the lock is taken only while no instance exists, and later reads
        /// return the stored reference without locking.
        /// </summary>
        public static WSIDataAccessService Instance
        {
            get 
            {
                if (instance == null) 
                {
                    lock (syncroot)
                    {
                        // Checked again inside the lock, so two threads that both saw null before
                        // locking still create only one instance.
                        if (instance == null) 
                            instance = new WSIDataAccessService();
                    }
                }

                return instance;
            }
        }



        /// <summary>
        /// Replacing the proxy also drops its cookie container, and with it the login session,
        /// unless the new proxy has a container of its own.
        /// </summary>
        public CMS_soap_competitionService WService
        {
            get { return _wService; }
            set { _wService = value; }
        }
        public bool IsConnected
        {
            get { return _isConnected; }
            set { _isConnected = value; }
        }

        /// <summary>
        /// Logout runs first, so IsConnected is false during the service call and stays false if
        /// login throws. The flag then holds whatever the service's login returned.
        /// </summary>
        public bool Login(String login, String password)
        {
            Logout();
            IsConnected = WService.login(login, password);
            return IsConnected;
        }

        /// <summary>
        /// Only clears the local flag; it sends nothing to the service.
        /// </summary>
        public void Logout()
        {
            IsConnected = false;
        }

        /// <summary>
        /// Asks the service for the club id tied to the account that is logged in.
        /// </summary>
        public int GetConnectedClubId()
        {
            return WService.getClubId();
        }


        /// <summary>
        /// Returns false and never contacts the service; SendResults is the method that uploads
        /// results.
        /// </summary>
        public bool SendResult(Result result)
        {
            return false;
        }

        /// <summary>
        /// finalResult false sends the results as temporary.
        /// </summary>
        public bool SendResults(List<Result> results, bool finalResult = true)
        {
            // True only when there are results and every addResult call returns true; a refused
            // result does not stop the ones after it from being sent.
            bool isAdded = results.Count > 0;
            try
            {

                // The returned id is not kept. Because this call reaches the service first, a
                // session that has stopped working throws here before any addResult call.
                GetConnectedClubId();

                // Counts team entries per club in the order they appear in results. The team
                // branch uses the count to build labels such as "ClubName 1" and "ClubName 2".
                Dictionary<Club, int> relayCountByClub = new Dictionary<Club, int>();


                foreach (Result result in results)
                {
                    // An epreuve whose Number is 1 is sent per person in this branch; any other
                    // Number goes through the team branch below.
                    Epreuve epreuve = result.HeatResult.Heat.ParentRound.Epreuve;
                    if (epreuve.Number == 1)
                    {
						// The first engaged person supplies the identity, category and club that
						// are sent. First() throws if the team has no engagements.
						Licensed licensed = result.HeatResult.CurrentTeam.Engagements.First().Licensed;
                        int roundTypeCode = 1;
                        // roundTypeCode is 2 for results from a final round and 1 for every other
                        // round type.
                        if (result.HeatResult.Heat.ParentRound.RoundType == RoundType.Finales)
                        {
                            roundTypeCode = 2;
                        }

                        // A result with Position 0 is sent with a zero time; any other position
                        // sends the formatted performance.
                        String perfTime = "00'00\"00";
                        if (result.Position != 0)
                        {
                            perfTime = DateUtil.FormatTimeForWSIService(result.HeatResult.Perf);
                        }

                        // A coastal result with no position that is neither disqualified nor
                        // forfeit is sent as position 200. The perfTime was chosen above while
                        // Position was still 0, so it stays at zero time. The change is written
                        // onto the Result object itself, and the team branch has no such rule.
                        if (epreuve.Type == SpecialityType.Cotier && !result.IsDisqualified && !result.IsForfeit && result.Position == 0)
                        {
                            result.Position = 200;
                        }

                        // A licensed person is identified by licence number; anyone else is
                        // identified by "inv|LastName|FirstName". The fifth argument stays empty
                        // here, while the team branch leaves the fourth empty and fills the fifth.
                        isAdded &= WService.addResult(DataAccessService.Instance.CurrentEvent.Id.Value,
                                                         epreuve.Id.Value,
                                                         licensed.Category.Id.Value,
                                                         licensed.Type == "licencie" ? licensed.Number : ("inv|" + licensed.LastName + "|" + licensed.FirstName),
                                                         "",
                                                         perfTime,
                                                         result.Position,
                                                         licensed.Club.Id.Value,
                                                         epreuve.Gender.ToString(),
                                                         licensed.Club.Name,
                                                         result.HeatResult.Heat.Label,
                                                         roundTypeCode, finalResult);
                    }
                    else
                    {
                        // The whole team is reported with the first member's category and club.
                        Licensed licensed = result.HeatResult.CurrentTeam.Engagements.First().Licensed;

                        // The dictionary is keyed by the Club object itself, so teams count
                        // together only when their first members share a club key.
                        if (!relayCountByClub.ContainsKey(licensed.Club))
                        {
                            relayCountByClub.Add(licensed.Club, 1);
                        }
                        else
                        {
                            relayCountByClub[licensed.Club] += 1;
                        }
                        int roundTypeCode = 1;
                        if (result.HeatResult.Heat.ParentRound.RoundType == RoundType.Finales)
                        {
                            roundTypeCode = 2;
                        }
                        // For example, the second result in the list from a club named X is
                        // labelled "X 2". Numbering follows the order of results, not their rank.
                        String relayCompositionLabel = licensed.Club.Name + " " + relayCountByClub[licensed.Club];
                        String perfTime = "00'00\"00";
                        if (result.Position != 0)
                        {
                            perfTime = DateUtil.FormatTimeForWSIService(result.HeatResult.Perf);
                        }
                        // Sends the team's LicenseNumberResult in place of a personal identifier,
                        // and the numbered label in place of the club name.
                        isAdded &= WService.addResult(DataAccessService.Instance.CurrentEvent.Id.Value,
                                                         epreuve.Id.Value,
                                                         licensed.Category.Id.Value,
                                                         "",
                                                         result.HeatResult.CurrentTeam.LicenseNumberResult,
                                                         perfTime,
                                                         result.Position,
                                                         licensed.Club.Id.Value,
                                                         epreuve.Gender.ToString(),
                                                         relayCompositionLabel,
                                                         result.HeatResult.Heat.Label,
                                                         roundTypeCode, finalResult);
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            // False for an empty list, since the flag starts from results.Count > 0.
            return isAdded;
        }



        public ObservableCollection<Event> GetAvailableEvents()
        {
         
            ObservableCollection<Event> evts = new ObservableCollection<Event>();
            try
            {
                // If getEvents returns null, the foreach throws and the exception reaches the
                // caller.
                SoapEvent[] events = WService.getEvents();
                Event evt = null;
                foreach (SoapEvent soapevt in events)
                {


                    // Builds a complete Event through the constructor, and the trailing literal
                    // arguments are the same for every event. DateTime.Parse uses the current
                    // culture. The enum parses need the service value's text to be a member name
                    // or a number. limiteEngagement is parsed without HTML decoding.
                    evt = new Event(soapevt.id, WebUtility.HtmlDecode(soapevt.nom), 
                                    DataService.GetClubById(soapevt.club),
                                    DateTime.Parse(WebUtility.HtmlDecode(soapevt.debut)),
                                    DateTime.Parse(WebUtility.HtmlDecode(soapevt.fin)), 
                                    DateTime.Parse(soapevt.limiteEngagement),
                                    WebUtility.HtmlDecode(soapevt.description),
                                    WebUtility.HtmlDecode(soapevt.lieu),
                                    soapevt.nbOfficiels,
                                    WebUtility.HtmlDecode(soapevt.tarifs),
                                    Int32.Parse(soapevt.year),
                                    (TypeBassin)Enum.Parse(typeof(TypeBassin), soapevt.bassin.ToString()),
                                    (TypePlanEau)Enum.Parse(typeof(TypePlanEau), soapevt.planEau.ToString()),
                                    (SpecialityType)Enum.Parse(typeof(SpecialityType), soapevt.specialite.ToString()),
                                    5, true, false, false, true, true, false, false, true, false, "", "");

                    evts.Add(evt);

                }
           
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return evts;
        }

        /// <summary>
        /// Maps events the same way as GetAvailableEvents but keeps only those organized by the
        /// given club. It fills the Event through an initializer, so properties not listed keep
        /// their defaults. It has no catch block, so parse errors reach the caller directly.
        /// </summary>
        public ObservableCollection<Event> GetAvailableEventsForOrganizer(Club organizer)
        {
            ObservableCollection<Event> evts = new ObservableCollection<Event>();
           
            SoapEvent[] events = WService.getEvents();
            Event evt = null;
            foreach (SoapEvent soapevt in events)
            {
                // organizer.Id is compared with an int, so an organizer whose Id is null matches
                // no event and the collection comes back empty.
                if (soapevt.club == organizer.Id)
                {
                    evt = new Event
                    {
                        Id = soapevt.id,
                        TypeBassin = (TypeBassin)Enum.Parse(typeof(TypeBassin), soapevt.bassin.ToString()),
                        Organizer = DataService.GetClubById(soapevt.club),
                        BeginDate = DateTime.Parse(WebUtility.HtmlDecode(soapevt.debut)),
                        Description =  WebUtility.HtmlDecode(soapevt.description),
                        EndDate = DateTime.Parse(WebUtility.HtmlDecode(soapevt.fin)), 
                        Location = WebUtility.HtmlDecode(soapevt.lieu),
                        EntryLimiteDate = DateTime.Parse(WebUtility.HtmlDecode(soapevt.limiteEngagement)),
                        NbOfficial = soapevt.nbOfficiels,
                        Name = WebUtility.HtmlDecode(soapevt.nom),
                        TypePlanEau = (TypePlanEau)Enum.Parse(typeof(TypePlanEau), soapevt.planEau.ToString()),
                        Speciality = (SpecialityType)Enum.Parse(typeof(SpecialityType), soapevt.specialite.ToString()),
                        Tarif = WebUtility.HtmlDecode(soapevt.tarifs),
                        Year = Int32.Parse(soapevt.year)
                    };

                    evts.Add(evt);
                }
            }
            return evts;
        }



        /// <summary>
        /// A null array from the service gives an empty collection. The clubs are returned to the
        /// caller and are not added to DataService here.
        /// </summary>
        public ObservableCollection<Club> GetClubs()
        {
                ObservableCollection<Club> clubs = new ObservableCollection<Club>();
                SoapClub[] soapclubs = WService.getClubs();
                Club club = null;


                if (soapclubs != null)
                {
                    foreach (SoapClub soapclub in soapclubs)
                    {
                        club = new Club()
                        {
                            Id = soapclub.id,
                            Name = WebUtility.HtmlDecode(soapclub.name),
                            FullName =  WebUtility.HtmlDecode(soapclub.full_name),
                            Affiliation = soapclub.affiliation
                        };

                        clubs.Add(club);
                    }
                }
                return clubs;
        }


        
        /// <summary>
        /// Needs DataService.CurrentEvent. When it is null, the method returns an empty collection
        /// without calling the service.
        /// </summary>
        public ObservableCollection<Epreuve> GetEpreuves()
        {
            try
            {
                ObservableCollection<Epreuve> epreuves = new ObservableCollection<Epreuve>();
                Event evt = DataService.CurrentEvent;


                if (evt != null)
                {
                    // Casting the event's Id to int throws if that Id is null.
                    SoapEpreuve[] soapepreuves = WService.getEpreuves((int)evt.Id);
                    if (soapepreuves != null)
                    {
                        Epreuve epreuve = null;
                        Category category = null;
                        foreach (SoapEpreuve soapepreuve in soapepreuves)
                        {
                            epreuve = new Epreuve()
                            {
                                Id = soapepreuve.id,
                                Name = WebUtility.HtmlDecode(soapepreuve.nom),
                                Year = soapepreuve.annee,
                                Distance = soapepreuve.distance,
                                Gender = (Gender)Enum.Parse(typeof(Gender), soapepreuve.genre.ToString()),
                                Number = soapepreuve.nombre,
                                Unit = WebUtility.HtmlDecode(soapepreuve.unite)
                            };
                            // The type is compared after HTML decoding. Any value other than "Eau
                            // plate", empty included, becomes Cotier.
                            if (WebUtility.HtmlDecode(soapepreuve.type) == "Eau plate")
                            {
                                epreuve.Type = SpecialityType.EauPlate;
                            }
                            else
                            {
                                epreuve.Type = SpecialityType.Cotier;
                            }
                            // Runs after every field above, Type included, has been set.
                            epreuve.ComputeLabel();
                            

                            // A null categories array throws here, and the catch below rethrows
                            // it.
                            foreach (SoapCategorie soapcategory in soapepreuve.categories)
                            {

                                category = new Category
                                {
                                    Id = soapcategory.id,
                                    MaxBirth = soapcategory.naiss_max != null ? soapcategory.naiss_max : 0,
                                    MinBirth = soapcategory.naiss_min != null ? soapcategory.naiss_min : 0,
                                    Name = WebUtility.HtmlDecode(soapcategory.nom),
                                    Year = soapcategory.annee
                                };
                                epreuve.AddCategory(category);
                            }


                            epreuves.Add(epreuve);
                        }
                    }
                }
                else
                {
                    new Exception("Impossible de récupérer les épreuves: event = null");
                }
                return epreuves;


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Downloads the engagements of one epreuve in an event. Each engaged person becomes an
        /// existing or new Licensed and is registered with DataService, and the engagements are
        /// grouped into teams. On any exception it shows a message box, clears all DataService data
        /// and returns the teams completed before the failure.
        /// </summary>
        public ObservableCollection<Team> GetTeams(int epreuveId, int currentEventId)
        {
            ObservableCollection<Team> teams = new ObservableCollection<Team>();
            try
            {
                // A null array here makes the foreach below throw, which leads to the message box
                // and the clearing of data.
                SoapEquipe[] soapEquipes = WService.getEngagements(epreuveId, currentEventId);
                Team team = null;
                Licensed licensed = null;
                Engagement engagement = null;
                Epreuve epreuve = DataService.GetEpreuve(epreuveId);
                // Engagement ids count on from the highest id already held, so they are unique
                // in the event.
                int engagementId = DataService.NextEngagementId();
                foreach (SoapEquipe soapEquipe in soapEquipes)
                {
                    team = new Team();
                    team.Id = soapEquipe.id;
                    team.Epreuve = epreuve;
                    foreach (SoapEngagement engagementSoap in soapEquipe.engagements)
                    {
                        licensed = null;

                        // A licensed person not yet known is built from trimmed, decoded fields.
                        // The birth date must match "dd/MM/yyyy", so "05/03/2001" reads as 5 March
                        // 2001. The order number is one past the current maximum.
                        if (engagementSoap.type == "licencie")
                        {
                            if (!DataService.IsLicensedExist(engagementSoap.numero))
                            {
                                licensed = new Licensed(WebUtility.HtmlDecode(engagementSoap.numero.Trim()), WebUtility.HtmlDecode(engagementSoap.nom.TrimEnd()), WebUtility.HtmlDecode(engagementSoap.prenom.TrimEnd()),
                                                          DateTime.ParseExact(WebUtility.HtmlDecode(engagementSoap.dateNaissance.TrimEnd()), "dd/MM/yyyy", CultureInfo.InvariantCulture),
                                                          (Gender)System.Enum.Parse(typeof(Gender), WebUtility.HtmlDecode(engagementSoap.sexe.TrimEnd())), DataService.GetClubById(engagementSoap.club), DataService.GetMaxOrderNumber() + 1, engagementSoap.nationnalite, 
                                                          WebUtility.HtmlDecode(engagementSoap.type.TrimEnd()), false);

                                // The category is chosen from the birth year alone.
                                licensed.Category = DataService.GetCategoryByYear(licensed.BirthDate.Year);
                            }
                            else
                            {
                                licensed = DataService.GetLicensed(WebUtility.HtmlDecode(engagementSoap.numero));
                            }
                        }
                        // A sexe of "F" maps to Femme and any other value to Homme. An earlier
                        // guest is reused only when first name, last name, gender and birth date
                        // all match.
                        if (engagementSoap.type == "invite")
                        {
                            string sexe = "Homme";
                            if (engagementSoap.sexe.ToString() == "F")
                            {
                                sexe = "Femme";
                            }
                            Gender gender = (Gender)Enum.Parse(typeof(Gender), sexe);
                            Licensed existingGuest = DataService.Licenseds.ToList().Find(lic => lic.Type == "invite" && lic.FirstName == WebUtility.HtmlDecode(engagementSoap.prenom) &&
                                                lic.LastName == WebUtility.HtmlDecode(engagementSoap.nom) && lic.Gender == gender &&
                                                lic.BirthDate == DateTime.ParseExact(WebUtility.HtmlDecode(engagementSoap.dateNaissance.TrimEnd()), "dd/MM/yyyy", CultureInfo.InvariantCulture));
                            if (existingGuest == null)
                            {
                                // Guest clubs are matched by their decoded name, the name a new
                                // club is stored under.
                                Club club = DataService.Clubs.ToList().Find(c => string.Compare(c.Name, WebUtility.HtmlDecode(engagementSoap.clubInviteName)) == 0);
                                // Computed even when the club is found. Max throws on an empty
                                // club list, which sends control to the catch.
                                int maxClubId = DataService.Clubs.ToList().Max(c => c.Id.Value);
                                if (club == null)
                                {
                                    // A new guest club takes the id one past the highest; with ids
                                    // 3, 7 and 12 it gets 13.
                                    club = new Club() 
                                    {
                                        Id = maxClubId + 1,
                                        Name =  WebUtility.HtmlDecode(engagementSoap.clubInviteName),
                                        FullName =  WebUtility.HtmlDecode(engagementSoap.clubInviteName),
                                        Affiliation = 0
                                    };
                                    DataService.AddClub(club);
                                }
                                // A guest's number is one more than the guests registered so far;
                                // with four guests the new one is "5".
                                int guestCount = (DataService.Licenseds.ToList().FindAll(lic => lic.Type == "invite")).Count;
                                licensed = new Licensed()
                                {
                                    Number =  (guestCount+1).ToString(),
                                    Club = club,
                                    FirstName =  WebUtility.HtmlDecode(engagementSoap.prenom),
                                    LastName = WebUtility.HtmlDecode(engagementSoap.nom),
                                    BirthDate = DateTime.ParseExact(WebUtility.HtmlDecode(engagementSoap.dateNaissance.TrimEnd()), "dd/MM/yyyy", CultureInfo.InvariantCulture),
                                    Gender = gender,
                                    Type =  WebUtility.HtmlDecode(engagementSoap.type)
                                };
                                licensed.OrderNumber = DataService.GetMaxOrderNumber() + 1;
                            }
                            else
                            {
                                licensed = existingGuest;
                            }
                        }
                        // If the type is neither "licencie" nor "invite", licensed stays null and
                        // AddEngagement below throws, which sends control to the catch.
                        if (licensed != null)
                        {
                            // People engaged in either of the two configured official epreuves are
                            // flagged as officials.
                            if (epreuveId == GalneRio.Properties.Settings.Default.EpreuveOfficialId || epreuveId == GalneRio.Properties.Settings.Default.EpreuveOfficialBeachId)
                            {
                                licensed.IsOfficial = true;
                            }
                            DataService.AddLicensed(licensed);
                        }
                        // engagementId rises with each engagement across every team in this call,
                        // so the ids stay consecutive.
                        engagement = new Engagement()
                                     {
                                         Id = engagementId,
                                         Licensed = licensed,
                                         Team = team
                                     };
                        System.Console.WriteLine("currentengagement " + engagement.Id);
                        engagementId++;
                        
                        licensed.AddEngagement(engagement);

                        // "Membre du collectif (NT)" is replaced by an encoded 05'00"00, and any
                        // other value is taken as sent. Both branches overwrite the initial
                        // default, and decoding turns "05&#039;00&quot;00" into 05'00"00.
                        string currentperf = "00&#039;00&quot;00";
                        if(engagementSoap.perf == "Membre du collectif (NT)"){
                            currentperf = "05&#039;00&quot;00";
                        }
                        else{
                            currentperf = engagementSoap.perf;
                        }
                        string perf = WebUtility.HtmlDecode(currentperf);
                        // A null or empty perf leaves engagement.Perf unset.
                        if (!string.IsNullOrEmpty(perf))
                        {
                            System.Console.WriteLine(perf);
                            engagement.Perf = DateUtil.ParseStringToTimeWithSpecialCharacter(perf);
                        }
                        team.AddEngagement(engagement);
                        System.Console.WriteLine("fin engagement");
                    }

                    teams.Add(team);
                    System.Console.WriteLine("fin team");
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Un problème est survenu, veuillez contacter votre administrateur");
                // Runs after the message box, so DataService is emptied once the user has been
                // told of the failure.
                DataService.ClearAll();
            }
            return teams;
        }

        
    }
}
