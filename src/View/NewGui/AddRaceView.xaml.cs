/*
 * Dialog for choosing which races (epreuves) a meeting holds and in what order. The constructor
 * builds one RaceData per epreuve of the meeting's speciality type, reusing the meeting's existing
 * MeetingElement and ticking it when present, or creating an unticked one with Order 0. MoveUp and
 * MoveDown swap Order values between ticked neighbours, and CanValidate allows validation only
 * when every ticked race has a non-zero, distinct Order. Validate then replaces the meeting's
 * elements with the ticked ones and closes the dialog with a true result. Order changes act
 * directly on the MeetingElement objects, including those already in the meeting.
 */
using GalneRio.Common;
using GalneRio.Model;
using GalneRio.Properties;
using GalneRio.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalneRio.Helpers;

namespace GalneRio.View.NewGui
{
    /// <summary>
    /// Logique d'interaction pour AddRaceView.xaml
    /// </summary>
    public partial class AddRaceView : Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region Members
        #region RaceDatas
        public const string RaceDatasPropertyName = "RaceDatas";

        /// <summary>
        /// Filled in the constructor with one row per candidate epreuve; the commands read the rows
        /// but do not add or remove any.
        /// </summary>
        private ObservableCollection<RaceData> _raceDatas= new ObservableCollection<RaceData>();
        public ObservableCollection<RaceData> RaceDatas
        {
            get
            {
                return _raceDatas;
            }

            set
            {
                if (_raceDatas == value)
                {
                    return;
                }

                _raceDatas = value;
                OnPropertyChanged(RaceDatasPropertyName);
            }
        }
        #endregion

        #region SelectedMeeting
        public const string SelectedMeetingPropertyName = "SelectedMeeting";

        /// <summary>
        /// The meeting being edited; its MeetingElements collection is rewritten by Validate.
        /// </summary>
        private Meeting _selectedMeeting;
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

        #region RoundTypes
        public const string RoundTypesPropertyName = "RoundTypes";

        /// <summary>
        /// Round types offered for a race: Series always, Finales only when the current event is
        /// run by finals.
        /// </summary>
        private ObservableCollection<RoundType> _roundTypes= new ObservableCollection<RoundType>();
        public ObservableCollection<RoundType> RoundTypes
        {
            get
            {
                return _roundTypes;
            }

            set
            {
                if (_roundTypes == value)
                {
                    return;
                }

                _roundTypes = value;
                OnPropertyChanged(RoundTypesPropertyName);
            }
        }
        #endregion

        #region SelectedRaceData
        public const string SelectedRaceDataPropertyName = "SelectedRaceData";

        private RaceData _selectedRaceData;
        public RaceData SelectedRaceData
        {
            get
            {
                return _selectedRaceData;
            }

            set
            {
                if (_selectedRaceData == value)
                {
                    return;
                }

                _selectedRaceData = value;
                OnPropertyChanged(SelectedRaceDataPropertyName);
            }
        }
        #endregion

        #region TitleWindow
        public const string TitleWindowPropertyName = "TitleWindow";

        private string _titleWindow = "";
        public string TitleWindow
        {
            get
            {
                return _titleWindow;
            }

            set
            {
                if (_titleWindow == value)
                {
                    return;
                }

                _titleWindow = value;
                OnPropertyChanged(TitleWindowPropertyName);
            }
        }
        #endregion

        #region ValidateCommand

        private RelayCommand _validateCommand;
        public ICommand ValidateCommand
        {
            get
            {
                if (_validateCommand == null)
                {
                    // Built on first read and reused afterwards; the second lambda, CanValidate,
                    // is the command's can-execute test.
                    _validateCommand = new RelayCommand(
                        param => Validate(),
                        param => CanValidate()
                    );
                }
                return _validateCommand;
            }
        }

        public void Validate()
        {
            // ToList copies the rows, so RemoveAll drops the unticked ones from the copy only and
            // RaceDatas keeps every row.
            List<RaceData> selectedRaces = RaceDatas.ToList<RaceData>();
            selectedRaces.RemoveAll(data => data.IsSelected == false);
            // Clearing before adding makes unticked races leave the meeting; the new sequence of
            // MeetingElements follows the row order of RaceDatas, not the Order values.
            SelectedMeeting.MeetingElements.Clear();
            foreach (RaceData r in selectedRaces)
            {
                SelectedMeeting.MeetingElements.Add(r.MeetingElement);
            }
            // Setting DialogResult to true closes a window shown with ShowDialog and makes that
            // call return true.
            DialogResult = true;
        }

        public bool CanValidate()
        {
            List<RaceData> selectedRaces = RaceDatas.ToList<RaceData>();
            selectedRaces = selectedRaces.FindAll(data => data.IsSelected == true);
            // A ticked race still at Order 0 has not been placed, so it blocks validation.
            bool noneUnordered = (selectedRaces.Find(data => data.MeetingElement.Order == 0) == null);
            // Counting distinct orders catches duplicates: ticked orders 1, 2, 2 give 2 distinct
            // values for 3 races, so false; orders 1 and 3 give 2 for 2, so gaps are accepted.
            bool ordersDistinct = (selectedRaces.Select(data => data.MeetingElement.Order).Distinct().Count() == selectedRaces.Count());
            return noneUnordered && ordersDistinct;
        }
        #endregion

        #region MoveUpCommand

        private RelayCommand _moveUpCommand;
        public ICommand MoveUpCommand
        {
            get
            {
                if (_moveUpCommand == null)
                {
                    _moveUpCommand = new RelayCommand(
                        param => MoveUp(),
                        param => CanMoveUp()
                    );
                }
                return _moveUpCommand;
            }
        }

        /// <summary>
        /// As in AddEpreuveWindow, the ticked race one place higher takes this race's place.
        /// </summary>
        public void MoveUp()
        {
            // Looks for a ticked row exactly one place above: with the selected race at Order 3
            // and a ticked race at 2, the other gets 3 and the selected one 2. If the ticked
            // orders have a gap there, no row is found and nothing moves.
            RaceData other = RaceDatas.ToList().Find(data => data.IsSelected && data.MeetingElement.Order == SelectedRaceData.MeetingElement.Order - 1);
            if (other != null)
            {
                other.MeetingElement.Order = SelectedRaceData.MeetingElement.Order;
                SelectedRaceData.MeetingElement.Order--;
            }
        }

        public bool CanMoveUp()
        {
            // Each test builds on the previous one, so SelectedRaceData is never dereferenced when
            // null. Order 1 is the top; an Order of 0 passes here, but MoveUp then finds no
            // neighbour at -1.
            bool b1 = (SelectedRaceData != null);
            bool b2 = b1 && (SelectedRaceData.MeetingElement.Order != 1);
            bool b3 = b2 && (SelectedRaceData.IsSelected == true);
            return b1 && b2 && b3;
        }
        #endregion

        #region MoveDownCommand

        private RelayCommand _moveDownCommand;
        public ICommand MoveDownCommand
        {
            get
            {
                if (_moveDownCommand == null)
                {
                    _moveDownCommand = new RelayCommand(
                        param => MoveDown(),
                        param => CanMoveDown()
                    );
                }
                return _moveDownCommand;
            }
        }

        /// <summary>
        /// As in AddEpreuveWindow, the ticked race one place lower takes this race's place.
        /// </summary>
        public void MoveDown()
        {
            // Mirror of MoveUp: with the selected race at 2 and a ticked race at 3, the other
            // takes 2 and the selected one 3.
            RaceData other = RaceDatas.ToList().Find(data => data.IsSelected && data.MeetingElement.Order == SelectedRaceData.MeetingElement.Order + 1);
            if (other != null)
            {
                other.MeetingElement.Order = SelectedRaceData.MeetingElement.Order;
                SelectedRaceData.MeetingElement.Order++;
            }
        }

        public bool CanMoveDown()
        {
            // Highest Order among ticked rows; DefaultIfEmpty(0) keeps Max from throwing when
            // nothing is ticked. With ticked orders 1, 2, 4 the race at 2 is enabled, though
            // MoveDown finds no row at 3 and changes nothing.
            int maxOrder = RaceDatas.ToList<RaceData>().FindAll(data => data.IsSelected == true).Select(data => data.MeetingElement.Order).DefaultIfEmpty(0).Max();
            bool b1 = SelectedRaceData != null;
            bool b2 = b1 && SelectedRaceData.IsSelected == true;
            bool b3 = b2 && SelectedRaceData.MeetingElement.Order < maxOrder;
            return b1 && b2 && b3;
        }
        #endregion
        #endregion
        #region Constructor

        /// <summary>
        /// Constructor of the window. Intialize component and data provider
        /// <see cref="InitializeComponent"/>
        /// </summary>
        public AddRaceView(Meeting meeting)
        {
            // Assigned first because the epreuve filter below reads its SpecialityType.
            SelectedMeeting = meeting;

            // Candidates are the epreuves of the meeting's speciality type, minus the two epreuves
            // whose ids are held in Settings.Default.
            List<Epreuve> races = DataAccessService.Instance.Epreuves.ToList().FindAll(ep => (ep.Type == SelectedMeeting.SpecialityType)
                && (ep.Id != Settings.Default.EpreuveOfficialId && ep.Id != Settings.Default.EpreuveOfficialBeachId));
            bool isInMeeting = true;

            foreach (Epreuve race in races)
            {
                // An epreuve is matched to the meeting by Epreuve.Id, so an existing element keeps
                // its Order, round type and category.
                MeetingElement me = SelectedMeeting.MeetingElements.ToList().Find(m => m.Epreuve.Id == race.Id);
                if (me == null)
                {
                    // A new element points to the meeting through its Meeting property but is not
                    // added to MeetingElements; it joins only if ticked when Validate runs.
                    me = new MeetingElement();
                    me.Epreuve = race;
                    me.Order = 0;
                    me.Meeting = SelectedMeeting;
                    me.RoundType = RoundType.Series;
                    me.Category = null;
                    isInMeeting = false;
                }
                else
                {
                    // Reset on each pass because isInMeeting outlives the loop.
                    isInMeeting = true;
                }
                RaceData data = new RaceData() { IsSelected = isInMeeting, MeetingElement = me };
                RaceDatas.Add(data);
            }

            RoundTypes.Add(RoundType.Series);
            if (DataAccessService.Instance.CurrentEvent.IsRoundByFinal)
            {
                RoundTypes.Add(RoundType.Finales);
            }

            // Title and lists are filled before InitializeComponent and DataContext is set last,
            // so bindings find them ready.
            TitleWindow = "Sélection des épreuves pour " + SelectedMeeting.Label;
            InitializeComponent();
            this.DataContext = this;
        }
        #endregion

        #region Events
        #region OnPropertyChanged
        /// <summary>
        /// Property changed event
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method to fire the <see cref="PropertyChanged"/> event
        /// </summary>
        /// <param name="name">name of the property which as changed</param>
        protected void OnPropertyChanged(string name)
        {
            // The local copy keeps the null test and the call on the same delegate.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion
        #endregion
    }
}
