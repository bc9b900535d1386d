/*
 * Builds the heats and finals of a beach round from teams picked by their athletes' order numbers.
 * Each row is an AddRoundBeachData that pairs a team with heat and final flags, and the window's
 * own IsHeat, IsFinalA and IsFinalB are the flags given to the next row added. AddTeam parses the
 * typed order numbers, asks the data service for the matching team in the round's event and
 * appends a row. Rows can be removed one at a time. Validate passes the round and its rows to
 * RoundFactory.ComposeRound and then closes the dialog.
 */
using GalneRio.Common;
using GalneRio.Helpers;
using GalneRio.Model;
using GalneRio.Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;


namespace GalneRio.View
{
    /// <summary>
    /// One line of the round being built: a team, plus whether it goes to the heats, final A or
    /// final B. Each flag raises PropertyChanged so a grid row can edit it.
    /// </summary>
    public class AddRoundBeachData : INotifyPropertyChanged
    {
        /// <summary>
        /// A new row counts as a heat entry unless the caller sets otherwise; both final flags
        /// start false.
        /// </summary>
        private bool _isHeat = true;
        public bool IsHeat
        {
            get { return _isHeat; }
            set
            {
                if (_isHeat == value) return;
                _isHeat = value;
                OnPropertyChanged(IsHeatPropertyName);
            }
        }

        public const string IsHeatPropertyName = "IsHeat";

        private bool _isFinalA;
        public bool IsFinalA
        {
            get { return _isFinalA; }
            set
            {
                if (_isFinalA == value) return;
                _isFinalA = value;
                OnPropertyChanged(IsFinalAPropertyName);
            }
        }

        public const string IsFinalAPropertyName = "IsFinalA";

        private bool _isFinalB;
        public bool IsFinalB
        {
            get { return _isFinalB; }
            set
            {
                if (_isFinalB == value) return;
                _isFinalB = value;
                OnPropertyChanged(IsFinalBPropertyName);
            }
        }

        public const string IsFinalBPropertyName = "IsFinalB";


        public const string TeamPropertyName = "Team";
        private Team _team;
        public Team Team
        {
            get { return _team; }
            set
            {
                if (_team == value) return;
                _team = value;
                OnPropertyChanged(TeamPropertyName);
            }
        }
        #region NotifyChanged

        public event PropertyChangedEventHandler PropertyChanged;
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

    /// <summary>
    /// Interaction logic for AddRoundBeachWindow.xaml
    /// </summary>
    public partial class AddRoundBeachWindow : Window, INotifyPropertyChanged
    {


        public const string RoundBeachDatasPropertyName = "RoundBeachDatas";
        private SortableObservableCollection<AddRoundBeachData> _roundBeachDatas;
        public SortableObservableCollection<AddRoundBeachData> RoundBeachDatas
        {
            get { return _roundBeachDatas; }
            set
            {
                if (_roundBeachDatas == value) return;
                _roundBeachDatas = value;
                OnPropertyChanged(RoundBeachDatasPropertyName);
            }
        }


        public const string OrderNumberInputPropertyName = "OrderNumberInput";
        /// <summary>
        /// Free text of order numbers separated by ';', one per team member, read by AddTeam.
        /// </summary>
        private string _orderNumberInput = "";
        public string OrderNumberInput
        {
            get { return _orderNumberInput; }
            set
            {
                if (_orderNumberInput == value) return;
                _orderNumberInput = value;
                OnPropertyChanged(OrderNumberInputPropertyName);
            }
        }


        private RelayCommand _addTeamCommand;
        public System.Windows.Input.ICommand AddTeamCommand
        {
            get
            {
                if (_addTeamCommand == null)
                {
                    _addTeamCommand = new RelayCommand(
                        param => this.AddTeam(),
                        param => this.CanAddTeam()
                    );
                }
                return _addTeamCommand;
            }

        }

        public void AddTeam()
        {
            // Splitting keeps empty pieces, so "12;;15" yields three entries.
            var teamOrderNumberInput = OrderNumberInput.Split(';');
            // Team size comes from the round's event. Value throws when Number is null, and a size
            // of zero makes the modulo below throw.
            int numberOfMembersPerTeam = Round.Epreuve.Number.Value;
            List<Team> selectedTeams = new List<Team>();

            // The number of pieces must be a multiple of the team size: with two members, "12;15"
            // passes and "12" adds nothing.
            if (teamOrderNumberInput.Count() % numberOfMembersPerTeam == 0)
            {
                List<int> selectedTeamOrderNumber = new List<int>();
                int orderNumber;
                // Only the first team-size entries are read. With two members, "12;15;18;20"
                // passes the check above but looks up the team of 12 and 15 only.
                for (int i = 0; i < numberOfMembersPerTeam; i++)
                {
                    // An entry that is not a whole number, including an empty piece left by a
                    // trailing ';', adds no team.
                    if (!int.TryParse(teamOrderNumberInput[i], out orderNumber))
                    {
                        return;
                    }
                    selectedTeamOrderNumber.Add(orderNumber);
                }

                // A null result, when no team in the event has these order numbers, leaves the
                // list unchanged.
                var selectedTeam = DataAccessService.Instance.GetTeamByOrderNumber(Round.Epreuve, selectedTeamOrderNumber);

                if (selectedTeam != null)
                {
                    // The window's current flags are copied into the row, so changing them later
                    // affects only rows added afterwards.
                    var roundBeachData = new AddRoundBeachData { Team = selectedTeam, IsHeat = this.IsHeat, IsFinalA = this.IsFinalA, IsFinalB = this.IsFinalB };
                    if (!RoundBeachDatas.Contains(roundBeachData))
                    {
                        RoundBeachDatas.Add(roundBeachData);
                    }
                }
            }
        }
        /// <summary>
        /// Checks only that something was typed; the format and team size are checked when the
        /// command runs.
        /// </summary>
        public bool CanAddTeam()
        {
            return !string.IsNullOrEmpty(this.OrderNumberInput);
        }

        private RelayCommand _validateCommand;
        public System.Windows.Input.ICommand ValidateCommand
        {
            get
            {
                if (_validateCommand == null)
                {
                    _validateCommand = new RelayCommand(
                        param => this.Validate(),
                        param => this.CanValidate()
                    );
                }
                return _validateCommand;
            }

        }

        /// <summary>
        /// The rows become the round's heats, and the round joins its race and element.
        /// </summary>
        public void Validate()
        {
            // ComposeRound runs before the dialog closes, so if it throws, the window stays open
            // with its rows intact.
            RoundFactory.ComposeRound(this.Round, this.RoundBeachDatas);
            this.DialogResult = true;
        }

        public bool CanValidate()
        {
            // At least one team row is needed before the round can be composed.
            return this.RoundBeachDatas.Count > 0;
        }

        private RelayCommand _deleteCommandCommand;
        public System.Windows.Input.ICommand DeleteCommandCommand
        {
            get
            {
                if (_deleteCommandCommand == null)
                {
                    _deleteCommandCommand = new RelayCommand(
                        param => this.DeleteCommand(param)
                    );
                }
                return _deleteCommandCommand;
            }

        }

        /// <summary>
        /// The row arrives as the command parameter. Anything other than an AddRoundBeachData
        /// becomes null and removes nothing.
        /// </summary>
        public void DeleteCommand(object param)
        {
            var addRoundBeachData = param as AddRoundBeachData;
            this.RoundBeachDatas.Remove(addRoundBeachData);
        }

        /// <summary>
        /// Default flag for the next row added; it starts true, like the row's own default.
        /// </summary>
        public const string IsHeatPropertyName = "IsHeat";
        private bool _isHeat = true;
        public bool IsHeat
        {
            get { return _isHeat; }
            set
            {
                if (_isHeat == value) return;
                _isHeat = value;
                OnPropertyChanged(IsHeatPropertyName);
            }
        }

        public AddRoundBeachWindow(Round currentRound)
        {
            List<AddRoundBeachData> datas = new List<AddRoundBeachData>();
            // Starts with no rows; rows are added only through AddTeam.
            this.RoundBeachDatas = new SortableObservableCollection<AddRoundBeachData>(datas);
            // Round is set before the XAML loads, so the bindings and AddTeam can reach its event.
            this.Round = currentRound;
            this.InitializeComponent();
            this.DataContext = this;

        }

        public const string IsFinalAPropertyName = "IsFinalA";
        private bool _isFinalA;
        public bool IsFinalA
        {
            get { return _isFinalA; }
            set
            {
                if (_isFinalA == value) return;
                _isFinalA = value;
                OnPropertyChanged(IsFinalAPropertyName);
            }
        }
        public const string IsFinalBPropertyName = "IsFinalB";
        private bool _isFinalB;
        public bool IsFinalB
        {
            get { return _isFinalB; }
            set
            {
                if (_isFinalB == value) return;
                _isFinalB = value;
                OnPropertyChanged(IsFinalBPropertyName);
            }
        }
        public const string RoundPropertyName = "Round";
        private Round _round;
        public Round Round
        {
            get { return _round; }
            set
            {
                if (_round == value) return;
                _round = value;
                OnPropertyChanged(RoundPropertyName);
            }
        }
        
        #region NotifyChanged

        public event PropertyChangedEventHandler PropertyChanged;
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
