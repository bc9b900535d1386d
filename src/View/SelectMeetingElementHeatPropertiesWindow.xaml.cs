/*
 * Lets the user split each event of a meeting into heats before confirming with Ok. On load, one
 * DetailSelectHeatData per distinct event is stored in DictDetail, which every method shares; it
 * holds the lane range, team count, heat count, a heat-number-to-size map and cached per-heat
 * controls. Selecting an event computes its heats if none exist, builds or reuses one
 * ParticipantHeatUserControl per heat, and shows them in ListBoxPanel; edits in a control flow
 * back into the map. Validate rebuilds the selected event's heats from its current lane range, and
 * Ok waits until every event's heat sizes add up to its team count.
 */
using GalneRio.Common;
using GalneRio.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using GalneRio.Service;
using System.Windows.Media.Animation;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for SelectMeetingElementHeatPropertiesWindow.xaml
    /// </summary>
    public partial class SelectMeetingElementHeatPropertiesWindow : Window, INotifyPropertyChanged
    {

        #region Epreuves

        /// <summary>
        /// The <see cref="Epreuves" /> property's name.
        /// </summary>
        public const string EpreuvesPropertyName = "Epreuves";

        /// <summary>
        /// Filled by Window_Loaded in meeting order; an event used by several meeting elements is
        /// added once per element, though it shares one DictDetail entry.
        /// </summary>
        private ObservableCollection<Epreuve> _epreuves = new ObservableCollection<Epreuve>();

        /// <summary>
        /// Sets and gets the Epreuves property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public ObservableCollection<Epreuve> Epreuves
        {
            get { return _epreuves; }

            set
            {
                if (_epreuves == value)
                {
                    return;
                }

                _epreuves = value;
                OnPropertyChanged(EpreuvesPropertyName);
            }
        }

        #endregion

        #region Meeting

        /// <summary>
        /// The <see cref="Meeting" /> property's name.
        /// </summary>
        public const string MeetingPropertyName = "Meeting";

        private Meeting _meeting = null;

        /// <summary>
        /// Sets and gets the Meeting property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public Meeting Meeting
        {
            get
            {
                return _meeting;
            }

            set
            {
                if (_meeting == value)
                {
                    return;
                }

                _meeting = value;
                OnPropertyChanged(MeetingPropertyName);
            }
        }

        #endregion

        #region SelectedEpreuve

        /// <summary>
        /// The <see cref="SelectedEpreuve" /> property's name.
        /// </summary>
        public const string SelectedEpreuvePropertyName = "SelectedEpreuve";

        private Epreuve _selectedEpreuve = null;

        /// <summary>
        /// Sets and gets the SelectedEpreuve property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public Epreuve SelectedEpreuve
        {
            get
            {
                return _selectedEpreuve;
            }

            set
            {
                if (_selectedEpreuve == value)
                {
                    return;
                }

                _selectedEpreuve = value;
                // Runs before the change notification, so the heats and DetailGrid are already set
                // up for the new event when bound views react.
                DisplayEpreuveProperties();

                OnPropertyChanged(SelectedEpreuvePropertyName);
            }
        }

        #endregion

        #region DictDetail

        /// <summary>
        /// Keyed by event. Each value lives for the whole window, so user edits to heat sizes and
        /// the controls built for them survive switching to another event and back.
        /// </summary>
        private Dictionary<Epreuve, DetailSelectHeatData> _dictDetail;

        public Dictionary<Epreuve, DetailSelectHeatData> DictDetail
        {
            get { return _dictDetail; }

            set { _dictDetail = value; }
        }

        #endregion

        #region ValidateCommand

        private RelayCommand _validateCommand;

        /// <summary>
        /// Gets the ValidateCommand.
        /// </summary>
        public ICommand ValidateCommand
        {
            get
            {
                if (_validateCommand == null)
                {
                    _validateCommand = new RelayCommand((param) => Validate(), (param) => CanValidate());
                }

                return _validateCommand;
            }
        }

        public void Validate()
        {
            // Emptying both the map and the control list is what makes ComputeHeat and
            // DisplayHeatParticipantControl rebuild, since each does its work only when its
            // collection is empty. The new heats use the NbStartLine and NbEndLine now held in the
            // data.
            DetailSelectHeatData data = DictDetail[SelectedEpreuve];
            data.DictHeatParticipant.Clear();
            data.ParticipantHeatUserControls.Clear();

            ComputeHeat();
            DisplayHeatParticipantControl();


        }

        /// <summary>
        /// The selected event needs at least one lane, so its last lane may not be below its first.
        /// </summary>
        public bool CanValidate()
        {
            return SelectedEpreuve != null && DictDetail[SelectedEpreuve].NbEndLine >= DictDetail[SelectedEpreuve].NbStartLine;
        }

        #endregion

        #region OkCommand

        private RelayCommand _okCommand;

        /// <summary>
        /// Gets the OkCommand.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new RelayCommand(
                        (param) => Ok(),
                        (param) => CanOk());
                }

                return _okCommand;
            }
        }

        public void Ok()
        {
            // Setting DialogResult closes a window opened with ShowDialog and returns true to the
            // caller, who can then read DictDetail.
            DialogResult = true;

        }

        public bool CanOk()
        {
            bool result = true;

            // Every event is checked, not just the selected one. An empty dictionary leaves the
            // result true.
            foreach (var item in DictDetail)
            {
                // The team count is fetched again at each check rather than read from
                // NbParticipant, which was fixed at load. For example, heats of 3, 8 and 8 pass
                // for 19 available teams; changing one heat to 7 gives 18 and disables Ok.
                if (item.Value.DictHeatParticipant.Values.Sum() != item.Key.GetAvailableTeamsByEngagements().Count)
                {
                    result = false;
                }
            }



            return result;
        }

        #endregion

        #region Contructors

        public SelectMeetingElementHeatPropertiesWindow(Model.Meeting meeting)
        {
            InitializeComponent();

            // The window is its own binding source, so the XAML binds to Epreuves, SelectedEpreuve
            // and the commands defined here.
            DataContext = this;

            Meeting = meeting;

            // Must exist before Window_Loaded, which adds to it, and before any selection, which
            // reads it.
            DictDetail = new Dictionary<Epreuve, DetailSelectHeatData>();
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="name">The property that has a new value.</param>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region Privates

        private void DisplayEpreuveProperties()
        {
            if (SelectedEpreuve != null)
            {
                // The order matters: heats must be in the map before the controls are built,
                // because each control is seeded from its entry.
                ComputeHeat();
                DisplayHeatParticipantControl();
                // DetailGrid binds to the selected event's own data object rather than to the
                // window.
                DetailGrid.DataContext = DictDetail[SelectedEpreuve];
            }
        }

        private void ComputeHeat()
        {
            DetailSelectHeatData data = DictDetail[SelectedEpreuve];
            if (data.DictHeatParticipant.Count == 0)
            {
                data.DictHeatParticipant.Clear();
                // Lanes are counted inclusively, e.g. start 1 and end 8 give 8 lanes. Equal bounds
                // give 1; CanValidate refuses an end below the start, which would give 0 or less
                // and make the % and / below throw or misbehave.
                int nbLine = data.NbEndLine - data.NbStartLine + 1;
                int mod = data.NbParticipant % nbLine;
                int div = data.NbParticipant / nbLine;
                int heatSize = 0;
                // A remainder goes into one short first heat and every later heat is full. For 19
                // teams on lanes 1 to 8, mod is 3 and div is 2, so NbHeat is 3 with sizes 3, 8, 8;
                // for 16 teams it is 2 heats of 8. With 0 teams, NbHeat is 0 and the map stays
                // empty.
                if (mod != 0)
                {
                    data.NbHeat = 1;
                }
                else
                {
                    data.NbHeat = 0;
                }

                data.NbHeat += div;

                for (int i = 1; i <= data.NbHeat; i++)
                {
                    if (i == 1 && mod != 0)
                    {
                        heatSize = mod;
                    }
                    else
                    {
                        heatSize = nbLine;
                    }
                    // Keys run from 1 to NbHeat and are the heat numbers that
                    // DisplayHeatParticipantControl and ParticipantHeatUserControl_PropertyChanged look up.
                    data.DictHeatParticipant.Add(i, heatSize);
                }
            }
        }

        private void DisplayHeatParticipantControl()
        {
            DetailSelectHeatData data = DictDetail[SelectedEpreuve];
            // Controls are made only once per event and then reused, so a user's choices stay in
            // them when the event is shown again.
            if (data.ParticipantHeatUserControls.Count == 0)
            {
                int maxHeatSize = 0;
                // For EauPlate events, a heat can hold at most one team per lane; for any other
                // type the limit is the event's whole team count.
                if (SelectedEpreuve.Type == SpecialityType.EauPlate)
                {
                    maxHeatSize = data.NbEndLine - data.NbStartLine + 1;
                }
                else
                {
                    maxHeatSize = data.NbParticipant;
                }

                data.ParticipantHeatUserControls.Clear();
                ParticipantHeatUserControl participantHeatUserControl = null;
                for (int i = 1; i <= data.NbHeat; i++)
                {

                    participantHeatUserControl = new ParticipantHeatUserControl(i,
                        maxHeatSize,
                        data.DictHeatParticipant[i]);

                    // The handler writes back to the currently selected event's map, which matches
                    // the control's own event because only that event's controls are in
                    // ListBoxPanel.
                    participantHeatUserControl.PropertyChanged += ParticipantHeatUserControl_PropertyChanged;

                    data.ParticipantHeatUserControls.Add(participantHeatUserControl);
                }
            }

            // The panel is rebuilt from the cached list each time, so it only ever shows the
            // selected event's heats.
            ListBoxPanel.Items.Clear();
            foreach (var item in data.ParticipantHeatUserControls)
            {
                ListBoxPanel.Items.Add(item);
            }
        }

        private void ParticipantHeatUserControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var participantHeatUserControl = sender as ParticipantHeatUserControl;

            // Any property change on the control, whatever its name, copies its SelectedValue into
            // the map under its heat number, which CanOk then sums.
            DictDetail[SelectedEpreuve].DictHeatParticipant[participantHeatUserControl.NbHeat] = participantHeatUserControl.SelectedValue;

        }
        #endregion

        #region EventHandling

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Sorting a copy leaves the meeting's own MeetingElements collection in its original
            // order.
            List<MeetingElement> sortedElements = Meeting.MeetingElements.ToList();
            sortedElements.Sort(Helpers.Comparer.CompareMeetingElementByOrder);

            Epreuve epreuve = null;
            DetailSelectHeatData data = null;
            foreach (MeetingElement item in sortedElements)
            {
                epreuve = item.Epreuve;
                // A second meeting element for the same event reuses the data made for the first,
                // so both entries in Epreuves share one set of heats.
                if (DictDetail.ContainsKey(epreuve))
                {
                    data = DictDetail[epreuve];
                }
                else
                {
                    data = new DetailSelectHeatData();
                    data.NbStartLine = 1;
                    // Every new event starts with all lanes of the current event, numbered from 1,
                    // and one participant per available team counted at load time.
                    data.NbEndLine = DataAccessService.Instance.CurrentEvent.NbLines;
                    data.NbParticipant = epreuve.GetAvailableTeamsByEngagements().Count;

                    DictDetail.Add(epreuve, data);
                }

                Epreuves.Add(item.Epreuve);
            }

            // A meeting with no elements leaves no event selected. Setting SelectedEpreuve also
            // computes and shows that event's heats.
            SelectedEpreuve = Epreuves.FirstOrDefault();
        }

        #endregion

    }

    /// <summary>
    /// Per-event settings and results behind the heat view. Only NbHeat raises PropertyChanged; the
    /// lane bounds, team count and collections change silently.
    /// </summary>
    public class DetailSelectHeatData : INotifyPropertyChanged
    {
        public DetailSelectHeatData()
        {
            // Both collections start empty, so the first selection of an event always computes
            // heats and builds controls.
            DictHeatParticipant = new Dictionary<int, int>();
            ParticipantHeatUserControls = new List<ParticipantHeatUserControl>();
        }

        private int _nbParticipant;

        public int NbParticipant
        {
            get { return _nbParticipant; }

            set { _nbParticipant = value; }
        }


        #region NbHeat

        /// <summary>
        /// The <see cref="NbHeat" /> property's name.
        /// </summary>
        public const string NbHeatPropertyName = "NbHeat";

        /// <summary>
        /// Set by ComputeHeat as the number of heats, which is also the number of entries in
        /// DictHeatParticipant, keyed 1 to NbHeat.
        /// </summary>
        private int _nbHeat;

        /// <summary>
        /// Sets and gets the NbHeat property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int NbHeat
        {
            get
            {
                return _nbHeat;
            }

            set
            {
                if (_nbHeat == value)
                {
                    return;
                }

                _nbHeat = value;
                OnPropertyChanged(NbHeatPropertyName);
            }
        }

        #endregion

        #region NbStartLine

        /// <summary>
        /// First lane used, inclusive; CanValidate needs it to be no greater than NbEndLine.
        /// </summary>
        private int _nbStartLine;

        public int NbStartLine
        {
            get { return _nbStartLine; }

            set { _nbStartLine = value; }
        }

        #endregion

        #region NbEndLine

        /// <summary>
        /// Last lane used, inclusive. The lane count NbEndLine - NbStartLine + 1 sets full heat
        /// size and, for EauPlate, the control maximum.
        /// </summary>
        private int _nbEndLine;

        public int NbEndLine
        {
            get { return _nbEndLine; }

            set { _nbEndLine = value; }
        }

        #endregion

        #region DictHeatParticipant

        /// <summary>
        /// Maps heat number to the number of teams in that heat; its values must sum to the event's
        /// available team count for Ok to be enabled.
        /// </summary>
        private Dictionary<int, int> _dictHeatParticipant;

        public Dictionary<int, int> DictHeatParticipant
        {
            get { return _dictHeatParticipant; }

            set { _dictHeatParticipant = value; }
        }

        #endregion


        #region ParticipantHeatUserControls

        /// <summary>
        /// One control per heat in heat order, built once and cleared only by Validate.
        /// </summary>
        private List<ParticipantHeatUserControl> _participantHeatUserControls;

        public List<ParticipantHeatUserControl> ParticipantHeatUserControls
        {
            get { return _participantHeatUserControls; }

            set { _participantHeatUserControls = value; }
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="name">The property that has a new value.</param>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
