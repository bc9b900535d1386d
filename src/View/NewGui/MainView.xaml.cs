/*
 * The window acts as its own binding source. It holds the header fields and the tree selection,
 * exposes each menu action as a command, and hands the work to the shared data, federation web and
 * event-file services. An event is either built from the federation (login, choose the event,
 * define meetings, fetch epreuves and teams) or loaded from a .weldaren file, and most edits write
 * the file straight away. The tree handler sets SelectedMeeting or SelectedMeetingElement, and
 * every command's enable test and action reads those two to choose its target. Round generation
 * and its documents run on a background worker while IsBusy shows the busy state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalneRio.Common;
using GalneRio.Helpers;
using GalneRio.Model;
using GalneRio.Service;
using GalneRio.View.NewGui.Data;
using Microsoft.Win32;

namespace GalneRio.View.NewGui
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window, INotifyPropertyChanged
    {

        #region Event Name Property

        /// <summary>
        /// Each property pairs with a string constant that is passed to OnPropertyChanged. The
        /// constant must match the property name, or bindings never see the change. Setters return
        /// early on an equal value, so assigning the same value raises no notification.
        /// </summary>
        public const string EventNamePropertyName = "EventName";
        /// <summary>
        /// This is the header text shown while no event is loaded. CloseEvent puts it back.
        /// </summary>
        private string _eventName = "Bienvenue";
        public string EventName
        {
            get
            {
                return _eventName;
            }
            set
            {
                if (_eventName == value)
                {
                    return;
                }
                _eventName = value;
                OnPropertyChanged(EventNamePropertyName);
            }
        }

        #endregion

        #region Date Now Property

        public const string DateNowPropertyName = "DateNow";
        /// <summary>
        /// Captured once when the window is created. Nothing in this class assigns it afterwards.
        /// </summary>
        private DateTime _dateNow = DateTime.Now;
        public DateTime DateNow
        {
            get
            {
                return _dateNow;
            }
            set
            {
                if (_dateNow == value)
                {
                    return;
                }
                _dateNow = value;
                OnPropertyChanged(DateNowPropertyName);
            }
        }
        #endregion

        #region BeginDate Property

        public const string BeginDatePropertyName = "BeginDate";
        /// <summary>
        /// Holds the default DateTime until New or Open copies the event's begin date. EndDate
        /// below works the same way.
        /// </summary>
        private DateTime _beginDate;
        public DateTime BeginDate
        {
            get
            {
                return _beginDate;
            }
            set
            {
                if (_beginDate == value)
                {
                    return;
                }
                _beginDate = value;
                OnPropertyChanged(BeginDatePropertyName);
            }
        }
        #endregion

        #region EndDate Property

        public const string EndDatePropertyName = "EndDate";
        private DateTime _endDate;
        public DateTime EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                if (_endDate == value)
                {
                    return;
                }
                _endDate = value;
                OnPropertyChanged(EndDatePropertyName);
            }
        }
        #endregion

        #region Location Property

        public const string LocationPropertyName = "Location";
        private string _location = "";
        public string Location
        {
            get
            {
                return _location;
            }
            set
            {
                if (_location == value)
                {
                    return;
                }
                _location = value;
                OnPropertyChanged(LocationPropertyName);
            }
        }
        #endregion

        #region DataService

        /// <summary>
        /// Returns the shared Instance on every read, so this window and any other user of
        /// DataAccessService.Instance work on one store: the current event, its epreuves, clubs and
        /// load flag.
        /// </summary>
        public DataAccessService DataService
        {
            get
            {
                return DataAccessService.Instance;
            }
        }

        #endregion

        #region WSIService

        /// <summary>
        /// This is the federation web service. Login state, clubs, epreuves, teams and result
        /// sending all pass through it.
        /// </summary>
        public WSIDataAccessService WSIService
        {
            get
            {
                return WSIDataAccessService.Instance;
            }
        }

        #endregion

        #region XMIDataService

        /// <summary>
        /// This service reads and writes the event file. New and Open set its DataFileName and
        /// DataFolder before they call WriteXmi or LoadXmi.
        /// </summary>
        public XMIDataAccessService XMIService
        {
            get
            {
                return XMIDataAccessService.Instance;
            }
        }

        #endregion
         
         
        #region Is Data Loaded Property

        public const string IsDataLoadedPropertyName = "IsDataLoaded";
        private bool _isDataLoaded = false;
        /// <summary>
        /// The property has no storage of its own. It reads and writes the flag on DataService, so
        /// every enable test that uses IsDataLoaded follows the service's flag.
        /// </summary>
        public bool IsDataLoaded
        {
            get
            {
                return DataService.IsDataLoaded;
            }
            set
            {
                if (DataService.IsDataLoaded == value)
                {
                    return;
                }
                // The notification comes after the service flag changes, so bindings on
                // IsDataLoaded read the new value.
                DataService.IsDataLoaded = value;
                OnPropertyChanged(IsDataLoadedPropertyName);
            }
        }
        #endregion

        #region Meetings Property

        public const string MeetingsPropertyName = "Meetings";
        private ObservableCollection<Meeting> _meetings;
        /// <summary>
        /// This is bound to the meeting tree. The constructor gives it an empty collection, and
        /// New, Open and the meeting commands point it at the event's own Meetings collection.
        /// </summary>
        public ObservableCollection<Meeting> Meetings
        {
            get
            {
                return _meetings;
            }
            set
            {
                if (_meetings == value)
                {
                    return;
                }
                _meetings = value;
                OnPropertyChanged(MeetingsPropertyName);
            }
        }
        #endregion

        #region  SelectedMeeting Property

        public const string SelectedMeetingPropertyName = "SelectedMeeting";
        private Meeting _selectedMeeting;
        /// <summary>
        /// Set by the tree selection handler. It is null unless the selected node is a meeting.
        /// </summary>
        public Meeting SelectedMeeting
        {
            get
            {
                return _selectedMeeting;
            }
            set
            {
                if (_selectedMeeting == value)
                {
                    return;
                }
                _selectedMeeting = value;
                OnPropertyChanged(SelectedMeetingPropertyName);
            }
        }
        #endregion

        #region SelectedMeetingElement Property

        public const string SelectedMeetingElementPropertyName = "SelectedMeetingElement";
        private MeetingElement _selectedMeetingElement;
        /// <summary>
        /// Set by the tree selection handler and null unless an element node is selected. Enable
        /// tests check it after SelectedMeeting, so it decides the result when it is set.
        /// </summary>
        public MeetingElement SelectedMeetingElement
        {
            get
            {
                return _selectedMeetingElement;
            }
            set
            {
                if (_selectedMeetingElement == value)
                {
                    return;
                }
                _selectedMeetingElement = value;
                OnPropertyChanged(SelectedMeetingElementPropertyName);
            }
        }
        #endregion

        #region IsBusy Property

        public const string IsBusyPropertyName = "IsBusy";
        private bool _isBusy;
        /// <summary>
        /// True while GenerateRound's background worker runs. The worker's completion handler
        /// clears it.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (_isBusy == value)
                {
                    return;
                }
                _isBusy = value;
                OnPropertyChanged(IsBusyPropertyName);
            }
        }
        #endregion

        #region BusyText Property

        public const string BusyTextPropertyName = "BusyText";
        private string _busyText = "";
        /// <summary>
        /// The worker rewrites this progress text before each race and each document it generates.
        /// </summary>
        public string BusyText
        {
            get
            {
                return _busyText;
            }
            set
            {
                if (_busyText == value)
                {
                    return;
                }
                _busyText = value;
                OnPropertyChanged(BusyTextPropertyName);
            }
        }




        #endregion
        #region New Command

        private RelayCommand _newCommand;
        public ICommand NewCommand
        {
            get
            {
                if (_newCommand == null)
                {
                    // CanNew is passed as the can-execute test, so New is offered while no event
                    // is loaded.
                    _newCommand = new RelayCommand(param => New(), param => CanNew());
                }
                return _newCommand;
            }
        }
        /// <summary>
        /// Builds a new event from the federation in this order: login, pick the event, define
        /// meetings, then pull epreuves, categories and teams, write the file and show the event. A
        /// cancelled or failed step stops the chain there.
        /// </summary>
        public void New()
        {
            LoginView login = new LoginView();
            login.ShowDialog();
            // If the service is still unconnected after the login dialog closes, New does nothing
            // more.
            if (WSIService.IsConnected)
            {
                // The federation's clubs are stored before ChooseNewEvent opens. The loop further
                // down replaces them with the clubs that actually appear in teams.
                DataService.Clubs = WSIService.GetClubs();
                ChooseNewEvent chooseEvent = new ChooseNewEvent();
                // This needs both a true dialog result and a chosen event. Otherwise the else
                // branch clears the data service.
                if (chooseEvent.ShowDialog() == true && chooseEvent.EventSelected != null)
                {
                    DataService.CurrentEvent = chooseEvent.EventSelected;
                    // Epreuves are fetched before CreateMeetingWindow opens. If none come back,
                    // the meetings are not kept even when the dialog is confirmed.
                    ObservableCollection<Epreuve> epreuves = WSIService.GetEpreuves();
                    CreateMeetingWindow createMeeting = new CreateMeetingWindow();
                    if (createMeeting.ShowDialog() == true && epreuves.Count > 0)
                    {
                        DataService.CurrentEvent.Meetings = createMeeting.Meetings;
                        DataService.Epreuves = epreuves;
                        // Get Teams for athletes
                        XMIService.DataFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"GalneRio\" + DataService.CurrentEvent.Name, DataService.CurrentEvent.Name + ".weldaren");
                        // The file goes in a per-event folder under the user's documents. For an
                        // event named "Coupe" this gives Documents\GalneRio\Coupe\Coupe.weldaren.
                        // Both paths must be set before WriteXmi below.
                        XMIService.DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"GalneRio\" + DataService.CurrentEvent.Name);
                        // For each epreuve, its categories go into DataService through AddCategory
                        // and its teams are fetched and attached. The clubs list gathers the club
                        // of every team along the way.
                        ObservableCollection<Team> teams = null;
                        ObservableCollection<Club> clubs = new ObservableCollection<Club>();
                        foreach(Epreuve e in epreuves)
                        {
                            foreach(Category c in e.Categories)
                            {
                                DataService.AddCategory(c);
                            }
                            // Both Value reads require the epreuve and the event to carry an id. Teams
                            // are fetched once per epreuve.
                            teams = WSIService.GetTeams(e.Id.Value, DataService.CurrentEvent.Id.Value);
                            e.Teams = teams;
                            foreach (Team t in teams)
                            {
                                // Contains uses Club's equality, so two teams add one entry when
                                // their Club objects compare equal. For example, three teams from
                                // two clubs leave two entries.
                                if (!clubs.Contains(t.Club))
                                {
                                    clubs.Add(t.Club);
                                }
                            }
                        }
                        // Clubs now holds each club with at least one team in any epreuve, in the
                        // order they were first met.
                        DataService.Clubs = clubs;
                        DataService.Epreuves = epreuves;
                        // Save XMI file
                        XMIService.WriteXmi();
                        // The file is written before the load flag is set and before the title and
                        // header are filled from the event.
                        DataService.IsDataLoaded = true;
                        Title = DataService.CurrentEvent.Name;
                        // The tree and the header show the new event, as after Open.
                        Meetings = DataService.CurrentEvent.Meetings;
                        EventName = DataService.CurrentEvent.Name;
                        BeginDate = DataService.CurrentEvent.BeginDate;
                        EndDate = DataService.CurrentEvent.EndDate;
                        Location = DataService.CurrentEvent.Location;
                    }
                }
                else
                {
                    // Reached when no event was chosen. ClearAll drops what DataService holds,
                    // including the clubs stored just after login.
                    DataService.ClearAll();
                }
            }           
        }
        public bool CanNew()
        {
            return !IsDataLoaded;
        }
        #endregion

        #region Open Command

        private RelayCommand _openCommand;
        public ICommand OpenCommand
        {
            get
            {
                if (_openCommand == null)
                {
                    _openCommand = new RelayCommand(param => Open(), param => CanOpen());
                }
                return _openCommand;
            }
        }
        /// <summary>
        /// Lets the user pick a .weldaren file, starting in Documents\GalneRio, loads it through
        /// XMIService and shows its event in the tree and header.
        /// </summary>
        public void Open()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.InitialDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GalneRio");
            dlg.Filter = "weldaren files (*.weldaren)|*.weldaren";
            if (dlg.ShowDialog() == true)
            {
                FileInfo fileInfo = new FileInfo(dlg.FileName);
                // The file name and folder come from the chosen file, so the service's paths point
                // at the file that was opened rather than the default per-event folder used by
                // New.
                XMIService.DataFileName = fileInfo.FullName;
                XMIService.DataFolder = fileInfo.DirectoryName;
                // The lines below read the event from DataService after LoadXmi has run.
                XMIService.LoadXmi();
                // Setting it through the property writes the service flag and notifies bindings.
                // This turns New and Open off and the event commands on.
                IsDataLoaded = true;
                Meetings = DataService.CurrentEvent.Meetings;
                EventName = DataService.CurrentEvent.Name;
                BeginDate = DataService.CurrentEvent.BeginDate;
                EndDate = DataService.CurrentEvent.EndDate;
                Location = DataService.CurrentEvent.Location;
            } 
        }
        public bool CanOpen()
        {
            return !IsDataLoaded;
        }

        #endregion

        #region Close Command

        private RelayCommand _closeCommand;
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand(param => CloseEvent(), param => CanClose());
                }
                return _closeCommand;
            }
        }
        /// <summary>
        /// Closes the current event. It saves first, because ClearAll empties DataService just
        /// after, then empties the tree and the detail pane and returns the header to its welcome
        /// text.
        /// </summary>
        public void CloseEvent()
        {
            Save();
            DataService.ClearAll();
            // Meetings still refers to the event's collection here, and clearing it empties the
            // tree.
            Meetings.Clear();
            // Clearing this keeps the detail pane from showing an element of the closed event.
            MeetingElementDetail.CurrentMeetingElement = null;
            IsDataLoaded = false;
            EventName = "Bienvenue";
            Location = "";
        }
        public bool CanClose()
        {
            return IsDataLoaded;
        }

        #endregion
        #region Save Command

        private RelayCommand _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand(param => Save(), param => CanSave());
                }
                return _saveCommand;
            }
        }
        public void Save()
        {
            XMIService.WriteXmi();
        }
        public bool CanSave()
        {
            return IsDataLoaded;
        }

        #endregion

        #region Exit Command

        private RelayCommand _exitCommand;
        public ICommand ExitCommand
        {
            get
            {
                if (_exitCommand == null)
                {
                    _exitCommand = new RelayCommand(param => Exit(), param => CanExit());
                }
                return _exitCommand;
            }
        }
        /// <summary>
        /// Saves only when an event is loaded, then shuts the application down. CanExit returns
        /// true, so the command is always enabled.
        /// </summary>
        public void Exit()
        {
            if (IsDataLoaded)
            {
                Save();
            }
            Application.Current.Shutdown();
        }
        public bool CanExit()
        {
            return true;
        }

        #endregion

        #region AddMeeting Command

        private RelayCommand _addMeetingCommand;
        public ICommand AddMeetingCommand
        {
            get
            {
                if (_addMeetingCommand == null)
                {
                    _addMeetingCommand = new RelayCommand(param => AddMeeting(), param => CanAddMeeting());
                }
                return _addMeetingCommand;
            }
        }
        public void AddMeeting()
        {
            AddMeetingWindow addWindow = new AddMeetingWindow();
            if (addWindow.ShowDialog() == true)
            {
                // The meeting gets a new Guid and the dialog's number, name and type. It is
                // appended to the event and the file is written at once.
                Meeting meeting = new Meeting(Guid.NewGuid(), addWindow.MaxMeetingNumber, addWindow.MeetingName, addWindow.MeetingType);
                DataService.CurrentEvent.Meetings.Add(meeting);
                // The collection announces the Add on its own. The assignment raises a
                // notification only when Meetings holds a different instance, such as the
                // constructor's empty collection.
                Meetings = DataService.CurrentEvent.Meetings;
                XMIService.WriteXmi();
            }     
        }
        public bool CanAddMeeting()
        {
            return IsDataLoaded;
        }
        #endregion

        #region RemoveMeeting Command

        private RelayCommand _removeMeetingCommand;
        public ICommand RemoveMeetingCommand
        {
            get
            {
                if (_removeMeetingCommand == null)
                {
                    _removeMeetingCommand = new RelayCommand(param => RemoveMeeting(), param => CanRemoveMeeting());
                }
                return _removeMeetingCommand;
            }
        }
        public void RemoveMeeting()
        {
            // DataService does the removal, then the tree is pointed at the event's collection and
            // the file is saved.
            DataService.RemoveMeeting(SelectedMeeting);
            Meetings = DataService.CurrentEvent.Meetings;
            XMIService.WriteXmi();
        }
        public bool CanRemoveMeeting()
        {
            if (SelectedMeeting != null)
            {
                // Find returns null when no element has a round, so a meeting whose elements have
                // no rounds, or a meeting with no elements at all, can be removed.
                return SelectedMeeting.MeetingElements.ToList().Find(me => me.HasRound()) == null;
            }
            return false;
        }
        #endregion


        #region AddRace Command

        private RelayCommand _addRaceCommand;
        public ICommand AddRaceCommand
        {
            get
            {
                if (_addRaceCommand == null)
                {
                    _addRaceCommand = new RelayCommand(param => AddRace(), param => CanAddRace());
                }
                return _addRaceCommand;
            }
        }
        public void AddRace()
        {
            // The selected meeting is passed to AddRaceView. On OK the file is saved and
            // SelectedMeeting is announced again so views bound to it refresh.
            AddRaceView view = new AddRaceView(SelectedMeeting);
            bool? dialogResult = view.ShowDialog();
            // ShowDialog returns null, false or true, and only true saves.
            if (dialogResult != null && (bool)dialogResult)
            {
                XMIService.WriteXmi();
                OnPropertyChanged(SelectedMeetingPropertyName);
            }
        }
        public bool CanAddRace()
        {
            if (SelectedMeeting != null)
            {
                // This is the same test as CanRemoveMeeting: races can be added while no element
                // of the meeting has a round.
                return SelectedMeeting.MeetingElements.ToList().Find(me => me.HasRound()) == null;
            }
            return false;
        }
        #endregion

        #region About Command

        private RelayCommand _aboutCommand;
        public ICommand AboutCommand
        {
            get
            {
                if (_aboutCommand == null)
                {
                    _aboutCommand = new RelayCommand(param => About());
                }
                return _aboutCommand;
            }
        }
        public void About()
        {
            AboutView view = new AboutView();
            view.ShowDialog();
        }
        #endregion

        #region EraseRound Command

        private RelayCommand _eraseRoundCommand;
        public ICommand EraseRoundCommand
        {
            get
            {
                if (_eraseRoundCommand == null)
                {
                    _eraseRoundCommand = new RelayCommand(param => EraseRound(), param => CanEraseRound());
                }
                return _eraseRoundCommand;
            }
        }
        /// <summary>
        /// Removes the rounds of every element in the selected meeting, or of the selected element,
        /// then points the detail pane at the selected element and saves.
        /// </summary>
        public void EraseRound()
        {
            if (SelectedMeeting != null)
            {
                foreach (MeetingElement me in SelectedMeeting.MeetingElements)
                {
                    me.RemoveRounds();
                }
                // Announcing the selection again lets the views bound to it redraw without rounds.
                OnPropertyChanged(SelectedMeetingPropertyName);
            }
            if (SelectedMeetingElement != null)
            {
                SelectedMeetingElement.RemoveRounds();
                OnPropertyChanged(SelectedMeetingElementPropertyName);
            }
            // After a meeting selection, SelectedMeetingElement is null, so this empties the pane.
            MeetingElementDetail.CurrentMeetingElement = SelectedMeetingElement;
            XMIService.WriteXmi();
        }
        public bool CanEraseRound()
        {
            bool canEraseRounds = false;
            if (SelectedMeeting != null)
            {
                // For a meeting, the command is enabled when at least one element has rounds. When
                // an element is selected, the element test below sets the result instead.
                canEraseRounds = SelectedMeeting.MeetingElements.ToList().Find(mElt => mElt.Rounds.Count > 0) != null;
            }
            if(SelectedMeetingElement != null)
            {
                canEraseRounds = SelectedMeetingElement.Rounds.Count > 0;
            }
            return canEraseRounds;
        }
        #endregion

        #region GenerateRound Command

        private RelayCommand _generateRoundCommand;
        public ICommand GenerateRoundCommand
        {
            get
            {
                if (_generateRoundCommand == null)
                {
                    _generateRoundCommand = new RelayCommand(param => GenerateRound(), param => CanGenerateRound());
                }
                return _generateRoundCommand;
            }
        }

       
        /// <summary>
        /// Collects the target elements and lets the user set heats per race in
        /// SelectSwimRacePropertiesView. It composes SERC rounds in AddRoundBeachWindow, then
        /// generates heats and Excel documents on a background worker.
        /// </summary>
        public void GenerateRound()
        {
            List<MeetingElement> meetingElements = new List<MeetingElement>();
            if(SelectedMeeting != null)
            {
                meetingElements = SelectedMeeting.MeetingElements.ToList();
            }
            if (SelectedMeetingElement != null)
            {
                // The tree handler sets one selection at a time, so the list holds either the
                // meeting's elements or the single selected element.
                meetingElements.Add(SelectedMeetingElement);
            }
            SelectSwimRacePropertiesView selectSwimRacePropView = new SelectSwimRacePropertiesView(meetingElements);
            bool? dialogResult = selectSwimRacePropView.ShowDialog();
            if (dialogResult != null && (bool)dialogResult)
            {
                // SERC races, left out of the dialog above, get the round composed in
                // AddRoundBeachWindow; Cancel leaves them without one.
                foreach (MeetingElement sercElement in meetingElements.FindAll(me => me.Epreuve.Name.ToLower().Contains("serc")))
                {
                    // RoundFactory.CreateRound builds the round that each SERC element's window
                    // edits. These windows run on the UI thread before the worker starts.
                    new AddRoundBeachWindow(RoundFactory.CreateRound(sercElement)).ShowDialog();
                }
                // DoWork runs on a pool thread, and RunWorkerCompleted runs back on the thread
                // that called RunWorkerAsync, here the UI thread.
                BackgroundWorker worker = new BackgroundWorker();
                // Définir l'élément à exécuter
                worker.DoWork += (o, ea) =>
                {
                    // Pour chaque épreuve   
                    foreach (SwimRacePropertiesData swimRacePropData in selectSwimRacePropView.SwimRacePropertiesDatas.ToList())
                    {
                        // Maps heat number to team count for this race. For example, heats 1 and 2
                        // with 8 and 6 teams give {1: 8, 2: 6}. Dictionary.Add throws on a
                        // repeated heat number, which ends DoWork and reaches the completion
                        // handler as ea.Error.
                        Dictionary<int, int> nbrTeamByHeat = new Dictionary<int, int>();
                        foreach (RaceHeatDetail raceHeatDetail in swimRacePropData.RaceHeatsDetails)
                        {
                            nbrTeamByHeat.Add(raceHeatDetail.HeatNumber, raceHeatDetail.NumberOfTeams);
                        }
                        // The label shows which race is being generated while this loop step runs.
                        BusyText = @"Génération des séries pour " + swimRacePropData.Race.Label + @" en cours...";
                        // Génération des séries de l'épreuve
                        RoundFactory.GenerateRound(swimRacePropData.MeetingElement, nbrTeamByHeat);

                    }
                    // The file is saved once, after every race is generated and before any
                    // document is produced.
                    XMIService.WriteXmi();
                    
                    // Generation des documents
                    if (SelectedMeeting != null)
                    {
                        // For a meeting, both the general program and the chrono sheets are
                        // produced. For a single element, further down, only its general program
                        // is produced.
                        BusyText = @"Génération du programme générale en cours...";
                        // Générer le programme général
                        ExcelService.GenerateGeneralProgram(SelectedMeeting);
                        BusyText = @"Génération des fiches chrono en cours...";
                        // Générer les fiches chrono
                        ExcelService.GenerateChronoSheet(SelectedMeeting);
                    }
                    if (SelectedMeetingElement != null)
                    {
                        BusyText = @"Génération du programme générale en cours...";
                        // Générer le programme général
                        ExcelService.GenerateGeneralProgram(SelectedMeetingElement);
                    }
                    // Both selections are announced again so the tree and detail bindings pick up
                    // the new heats.
                    OnPropertyChanged(SelectedMeetingPropertyName);
                    OnPropertyChanged(SelectedMeetingElementPropertyName);
                };
                // Définir l'évènement onComplete
                worker.RunWorkerCompleted += (o, ea) =>
                {
                    // RunWorkerCompleted is raised even when DoWork throws, so the busy state is
                    // always cleared and the pane shows the new heats; DoWork's exception is in
                    // ea.Error and is shown to the user.
                    IsBusy = false;
                    // The detail pane is refreshed after the work ends, on the UI thread.
                    MeetingElementDetail.CurrentMeetingElement = SelectedMeetingElement;
                    if (ea.Error != null)
                    {
                        MessageBox.Show("La génération des séries ou des documents a échoué : " + ea.Error.Message);
                    }
                };
                // IsBusy is set before RunWorkerAsync, so the busy state shows for the whole run.
                IsBusy = true;
                // Je démarre mon travail en tâche de fond
                worker.RunWorkerAsync();
            }
        }
        public bool CanGenerateRound()
        {
            
            // For a meeting, the command is enabled when no element has a round yet. A meeting
            // with no elements gives 0 == 0 and is enabled. A selected element sets the result by
            // its own rounds instead.
            bool canGenerateRounds = false;
            if (SelectedMeeting != null)
            {
                canGenerateRounds = SelectedMeeting.MeetingElements.ToList().FindAll(me => me.Rounds.Count == 0).Count == SelectedMeeting.MeetingElements.Count;
            }
            if (SelectedMeetingElement != null)
            {
                canGenerateRounds = SelectedMeetingElement.Rounds.Count == 0;
            }
            return canGenerateRounds;
        }
        #endregion

        #region RefreshRound Command

        private RelayCommand _refreshRoundCommand;
        public ICommand RefreshRoundCommand
        {
            get
            {
                if (_refreshRoundCommand == null)
                {
                    _refreshRoundCommand = new RelayCommand(param => RefreshRound(), param => CanRefreshRound());
                }
                return _refreshRoundCommand;
            }
        }
        public void RefreshRound()
        {
            // EraseRound saves right away, so cancelling the dialog opened by GenerateRound leaves
            // the elements without rounds in the saved file.
            EraseRound();
            GenerateRound();
        }
        public bool CanRefreshRound()
        {
            bool canRefreshRound = false;
            if (SelectedMeeting != null)
            {
                // For a meeting, every element must have rounds. With no elements, 0 == 0 enables
                // the command.
                canRefreshRound = SelectedMeeting.MeetingElements.ToList().FindAll(me => me.Rounds.Count > 0).Count == SelectedMeeting.MeetingElements.Count;
            }
            if (SelectedMeetingElement != null)
            {
                canRefreshRound = SelectedMeetingElement.Rounds.Count > 0;
            }
            return canRefreshRound;
        }

        #endregion


        #region Window Command

        private RelayCommand _windowCommand;
        /// <summary>
        /// Opens the window named by the menu item's CommandParameter, then saves.
        /// </summary>
        public ICommand WindowCommand
        {
            get
            {
                if (_windowCommand == null)
                {
                    _windowCommand = new RelayCommand(param => OpenWindow((string)param), param => CanOpenWindow((string)param));
                }
                return _windowCommand;
            }
        }
        /// <summary>
        /// Opens the window named by the parameter, then saves the event file whatever the name or
        /// the dialog result. An unknown name just saves.
        /// </summary>
        public void OpenWindow(string window)
        {
            switch (window)
            {
                case "StartList":
                    new StartListWindow().ShowDialog();
                    break;
                case "ForfeitList":
                    new ForfeitListWindow().ShowDialog();
                    break;
                case "EpreuveResult":
                    new EpreuveResultWindow().ShowDialog();
                    break;
                case "AddEpreuve":
                    new AddEpreuveWindow(SelectedMeeting).ShowDialog();
                    break;
                case "AddLicensed":
                    AddLicensedWindow addLicensed = new AddLicensedWindow();
                    // The event file saves a licensee's club, so one without club is not added.
                    if (addLicensed.ShowDialog() == true && addLicensed.Club != null)
                    {
                        // The licensee is built from the dialog fields. Its category is set from
                        // DataService before it is added.
                        Licensed licensed = new Licensed(addLicensed.LicenceNumber, addLicensed.LastName, addLicensed.FirstName, addLicensed.BirthDate,
                                                         addLicensed.Gender, addLicensed.Club, addLicensed.OrderNumber, null, "licencie", false);
                        // The category is looked up from the birth year alone, through
                        // GetCategoryByYear.
                        licensed.Category = DataService.GetCategoryByYear(licensed.BirthDate.Year);
                        DataService.AddLicensed(licensed);
                    }
                    break;
                case "AddLicensedToEpreuve":
                    AddLicensedToEpreuveWindow addToEpreuve = new AddLicensedToEpreuveWindow();
                    int orderNumber;
                    // The order number must parse as an int. For example, "12" engages licensee
                    // number 12, while "12a" or an empty field skips the engagement but still
                    // saves.
                    if (addToEpreuve.ShowDialog() == true && int.TryParse(addToEpreuve.LicensedOrderNumber, out orderNumber))
                    {
                        // The masked performance text is turned into a time by
                        // DateUtil.ParseMaskedStringToTime before the engagement is stored.
                        DataService.AddEngagement(addToEpreuve.Epreuve, orderNumber, DateUtil.ParseMaskedStringToTime(addToEpreuve.Perf));
                    }
                    break;
                case "SendResults":
                    SendResults();
                    break;
            }
            XMIService.WriteXmi();
        }
        public bool CanOpenWindow(string window)
        {
            // Each window name has its own enable test. A null or unknown name falls back to
            // IsDataLoaded.
            switch (window)
            {
                case "AddEpreuve":
                    // AddEpreuve follows the same rule as adding a race: a selected meeting with
                    // no round in any element.
                    return SelectedMeeting != null && SelectedMeeting.MeetingElements.ToList().Find(me => me.HasRound()) == null;
                case "SendResults":
                    // Results can be sent only for a selected element that has a round.
                    return SelectedMeetingElement != null && SelectedMeetingElement.Round != null;
                default:
                    return IsDataLoaded;
            }
        }

        /// <summary>
        /// Sends the selected element's results, temporary or final, logging in first when needed.
        /// </summary>
        private void SendResults()
        {
            // The connection is checked again after the login attempt. If it is still unconnected,
            // nothing is sent.
            if (!WSIService.IsConnected)
            {
                new LoginView().ShowDialog();
            }
            SelectSendResultType sendType = new SelectSendResultType();
            if (WSIService.IsConnected && sendType.ShowDialog() == true)
            {
                try
                {
                    // Results are computed from the selected element's round. IsTemporary false
                    // sends them as final. Any exception inside this try, including one from
                    // ComputeResults, shows the server message.
                    bool isSent = WSIService.SendResults(ResultService.ComputeResults(SelectedMeetingElement.Round), !sendType.IsTemporary);
                    MessageBox.Show(isSent ? "Les résultats ont été envoyés." : "La fédération n'a pas accepté les résultats.");
                }
                catch (Exception)
                {
                    MessageBox.Show("Le serveur de la fédération ne répond pas.");
                }
            }
        }
        #endregion

        #region Export Commands

        private RelayCommand _exportEventCommand;
        /// <summary>
        /// Writes the event-wide sheet named by the CommandParameter.
        /// </summary>
        public ICommand ExportEventCommand
        {
            get
            {
                if (_exportEventCommand == null)
                {
                    // The export is wrapped in ReportFailedExport so a failure shows a message.
                    // The command is enabled while an event is loaded.
                    _exportEventCommand = new RelayCommand(param => ReportFailedExport(() => ExportEvent((string)param)), param => IsDataLoaded);
                }
                return _exportEventCommand;
            }
        }
        public void ExportEvent(string export)
        {
            // An unknown export name does nothing.
            switch (export)
            {
                case "StartList": ExcelService.GenerateStartList(); break;
                case "StartList2": ExcelService.GenerateStartListByEpreuve(); break;
                case "KPIProgram": ExcelService.GenerateKPIProgram(); break;
                case "OrderList": ExcelService.GenerateOrderList(); break;
                case "ClubList": ExcelService.GenerateClubList(); break;
                case "LicensedByClubList": ExcelService.GenerateLicensedByClubList(); break;
                case "GeneralResults": ExcelService.GenerateGeneralResults(); break;
                case "GeneralBeachResults": ExcelService.GenerateGeneralBeachResults(); break;
                case "GeneralResultMaster": ExcelService.GenerateGeneralResultMaster(); break;
                case "ResultLicensed": ExcelService.GenerateResultLicensed(); break;
                // Club points from ResultService are ranked by ClubRanking and passed with the
                // sheet title. The pool and beach cases differ only in the points source and the
                // title.
                case "ResultByClubPool": ExcelService.GenerateResultByClub(ClubRanking(ResultService.ComputeClubResultPool()), "Classement des clubs eau plate"); break;
                case "ResultByClubBeach": ExcelService.GenerateResultByClub(ClubRanking(ResultService.ComputeClubResultBeach()), "Classement des clubs cotier"); break;
            }
        }

        /// <summary>
        /// Runs an export command. An export that could not fill or save its sheet throws; the
        /// user is told instead of the exception leaving the command.
        /// </summary>
        private static void ReportFailedExport(Action export)
        {
            try
            {
                export();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Le fichier n'a pas pu être écrit : " + ex.Message);
            }
        }

        /// <summary>
        /// Clubs by points, most first, placed 1, 2, 3...
        /// </summary>
        private static List<ResultByClubData> ClubRanking(Dictionary<Club, int> pointsByClub)
        {
            // The Select lambda captures position and raises it once per club while ToList walks
            // the sorted pairs. Ties get distinct places: {A: 30, B: 50, C: 30} gives B 1, then A
            // and C as 2 and 3 in the order the dictionary yields them.
            int position = 0;
            return pointsByClub.OrderByDescending(p => p.Value)
                               .Select(p => new ResultByClubData { Position = ++position, Club = p.Key.Name, Point = p.Value })
                               .ToList();
        }

        private RelayCommand _exportMeetingCommand;
        /// <summary>
        /// Writes the selected meeting's sheet named by the CommandParameter.
        /// </summary>
        public ICommand ExportMeetingCommand
        {
            get
            {
                if (_exportMeetingCommand == null)
                {
                    // The command is enabled whenever a meeting is selected.
                    _exportMeetingCommand = new RelayCommand(param => ReportFailedExport(() => ExportMeeting((string)param)), param => SelectedMeeting != null);
                }
                return _exportMeetingCommand;
            }
        }
        public void ExportMeeting(string export)
        {
            switch (export)
            {
                // This export uses OpenXmlService. The other meeting exports use ExcelService.
                case "GeneralProgramByPage": OpenXmlService.GenerateGeneralProgram(SelectedMeeting); break;
                case "GeneralProgramFinal": ExcelService.GenerateGeneralProgramFinal(SelectedMeeting); break;
                case "ChronoSheetFinal": ExcelService.GenerateChronoSheetFinal(SelectedMeeting); break;
                case "SwimSheet": ExcelService.GenerateSwimSheet(SelectedMeeting); break;
                case "BeachProgramme": ExcelService.GenerateBeachProgramme(SelectedMeeting); break;
                case "ProgrammeVideo": ExcelService.GenerateProgrammeVideo(SelectedMeeting); break;
                case "BeachProgrammeVideo": ExcelService.GenerateBeachProgrammeVideo(SelectedMeeting); break;
            }
        }

        private RelayCommand _exportRoundCommand;
        /// <summary>
        /// Writes the sheet named by the CommandParameter for the selected element's round, or
        /// for each heat of that round.
        /// </summary>
        public ICommand ExportRoundCommand
        {
            get
            {
                if (_exportRoundCommand == null)
                {
                    _exportRoundCommand = new RelayCommand(param => ReportFailedExport(() => ExportRound((string)param)), param => SelectedMeetingElement != null && SelectedMeetingElement.Round != null);
                }
                return _exportRoundCommand;
            }
        }
        public void ExportRound(string export)
        {
            // The command's can-execute test requires a selected element that has a round.
            Round round = SelectedMeetingElement.Round;
            Meeting meeting = SelectedMeetingElement.Meeting;
            // Round-wide exports take the whole round. None of their names match a case in the
            // heat loop below.
            switch (export)
            {
                case "RoundStartList": ExcelService.GenerateRoundStartList(round, meeting); break;
                case "ChronoSheet": ExcelService.GenerateChronoSheet(round); break;
                case "DisplayBeachSheets": ExcelService.GenerateDisplayBeachSheets(round, meeting); break;
                case "SecretaryBeachSheets": ExcelService.GenerateSecretaryBeachSheets(round, meeting); break;
                case "HeatBeachResult": ExcelService.GenerateHeatBeachResult(round, meeting); break;
                case "HeatSwimResultByCateg": ExcelService.GenerateHeatSwimResultByCateg(round); break;
                case "HeatSwimResult2": ExcelService.GenerateRoundSwimResult(round); break;
                case "HeatSwimResultVideo": ExcelService.GenerateHeatSwimResultVideo(round); break;
                case "HeatBeachResultVideo": ExcelService.GenerateHeatBeachResultVideo(round); break;
                case "DisplayBeachSheetsVideo": ExcelService.GenerateDisplayBeachSheetsVideo(round); break;
                case "DisplayBeachFinalASheetsVideo": ExcelService.GenerateDisplayBeachFinalASheetsVideo(round); break;
                case "DisplayBeachFinalBSheetsVideo": ExcelService.GenerateDisplayBeachFinalBSheetsVideo(round); break;
            }
            // Per-heat exports run once per heat. For example, "FinalChronoSheet" on a round with
            // 3 heats calls GenerateFinalChronoSheet three times. Round-wide names pass through
            // this loop without effect.
            foreach (Heat heat in round.Heats)
            {
                switch (export)
                {
                    case "FinalChronoSheet": ExcelService.GenerateFinalChronoSheet(heat); break;
                    case "HeatSwimResultHeatFinalVideo": ExcelService.GenerateHeatSwimResultHeatFinalVideo(heat, round); break;
                    case "HeatBeachResultHeatFinalVideo": ExcelService.GenerateHeatBeachResultHeatFinalVideo(heat, round); break;
                }
            }
        }
        #endregion

        #region Constructeur

        public MainView()
        {
            // InitializeComponent builds the XAML controls first. Meetings is set before
            // DataContext, so the tree binds to a non-null collection and CloseEvent can Clear it.
            InitializeComponent();
            Meetings = new ObservableCollection<Meeting>();
            DataContext = this;
        }

        #endregion


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        private void TreeViewMeeting_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Both selections are cleared, then the one matching the new node's type is set. A
            // node of another type, or no node, leaves both null.
            Meeting meeting = e.NewValue as Meeting;
            MeetingElement meetingElement = e.NewValue as MeetingElement;
            SelectedMeeting = null;
            SelectedMeetingElement = null;
            if (meeting != null)
            {
                SelectedMeeting = meeting;
            }
            // Si je suis un élément de reunion
            if (meetingElement != null)
            {
                SelectedMeetingElement = meetingElement;
                // Only an element selection changes the detail pane. Selecting a meeting leaves
                // the last element shown there.
                MeetingElementDetail.CurrentMeetingElement = meetingElement;
            }
        }

        private bool GenerateMeetingElementRound(MeetingElement meetingElement)
        {
            bool success = false;
            switch (meetingElement.Epreuve.Type)
            {
                case SpecialityType.EauPlate:
                    break;

                case SpecialityType.Cotier:
                    break;
            }
            return success;
        }
    }
}
