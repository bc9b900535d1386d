/*
 * Holds bindable settings for splitting one race's teams into heats over a lane range, plus a
 * small record for each heat. Each setter stores the new value and raises PropertyChanged with its
 * matching name constant only when the value differs. SwimRacePropertiesData owns an observable
 * list of RaceHeatDetail entries. The selection window rebuilds that list in ComputeHeatsDetails:
 * it clears the list, then adds one entry per heat, numbered from 1.
 */
using System.Collections.ObjectModel;


using GalneRio.Common;
using GalneRio.Model;
using GalneRio.Service;


namespace GalneRio.View.NewGui.Data
{
    /// <summary>
    /// One heat's number and team count, with change notifications so bindings update when either
    /// one is edited.
    /// </summary>
    public class RaceHeatDetail : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Kept equal to the property name so PropertyChanged reports a name that bindings can
        /// match.
        /// </summary>
        public const string HeatNumberPropertyName = "HeatNumber";

        private int _heatNumber;

        public const string NumberOfTeamsPropertyName = "NumberOfTeams";

        private int _numberOfTeams;

        public int HeatNumber
        {
            get
            {
                return _heatNumber;
            }

            set
            {
                // Equal values return early, so no notification fires when nothing changed.
                if (_heatNumber == value)
                {
                    return;
                }

                _heatNumber = value;
                OnPropertyChanged(HeatNumberPropertyName);
            }
        }

        public int NumberOfTeams
        {
            get
            {
                return _numberOfTeams;
            }

            set
            {
                if (_numberOfTeams == value)
                {
                    return;
                }

                _numberOfTeams = value;
                OnPropertyChanged(NumberOfTeamsPropertyName);
            }
        }

        #region INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first means a handler removed after the null check cannot make
            // the call throw.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }

    /// <summary>
    /// Settings for one race in the heat-split window: its team count, its lane range and the heats
    /// that result.
    /// </summary>
    public class SwimRacePropertiesData : System.ComponentModel.INotifyPropertyChanged
    {
        public const string MeetingElementPropertyName = "MeetingElement";

        private MeetingElement _meetingElement;

        public const string RacePropertyName = "Race";

        private Epreuve _race;

        public const string OrderPropertyName = "Order";

        /// <summary>
        /// The only constructor always overwrites this value and the lane defaults below.
        /// </summary>
        private int _order = 1;
        
        public const string NumberOfTeamsPropertyName = "NumberOfTeams";

        private int _numberOfTeams;

        public const string NumberOfHeatsPropertyName = "NumberOfHeats";

        private int _numberOfHeats;

        public const string StartLanePropertyName = "StartLane";

        private int _startLane=1;

        public const string EndLanePropertyName = "EndLane";

        private int _endLane=1;

        public const string RaceHeatsDetailsPropertyName = "RaceHeatsDetails";

        /// <summary>
        /// Created up front so Add and Clear never meet null. Edits inside the collection are
        /// announced by its own CollectionChanged event, not by PropertyChanged.
        /// </summary>
        private ObservableCollection<RaceHeatDetail> _raceHeatsDetails= new ObservableCollection<RaceHeatDetail>();

        public MeetingElement MeetingElement
        {
            get
            {
                return _meetingElement;
            }

            set
            {
                if (_meetingElement == value)
                {
                    return;
                }

                _meetingElement = value;
                OnPropertyChanged(MeetingElementPropertyName);
            }
        }

        public Epreuve Race
        {
            get
            {
                return _race;
            }

            set
            {
                if (_race == value)
                {
                    return;
                }

                _race = value;
                OnPropertyChanged(RacePropertyName);
            }
        }

        public int Order
        {
            get
            {
                return _order;
            }

            set
            {
                if (_order == value)
                {
                    return;
                }

                _order = value;
                OnPropertyChanged(OrderPropertyName);
            }
        }

        /// <summary>
        /// Total teams to place. The window's CanValidate accepts only when the team counts in the
        /// heat details add up to this number.
        /// </summary>
        public int NumberOfTeams
        {
            get
            {
                return _numberOfTeams;
            }

            set
            {
                if (_numberOfTeams == value)
                {
                    return;
                }

                _numberOfTeams = value;
                OnPropertyChanged(NumberOfTeamsPropertyName);
            }
        }

        /// <summary>
        /// Full heats plus at most one partial heat. For example, 10 teams on lanes 1 to 4 give 2
        /// full heats and 1 partial heat, so 3.
        /// </summary>
        public int NumberOfHeats
        {
            get
            {
                return _numberOfHeats;
            }

            set
            {
                if (_numberOfHeats == value)
                {
                    return;
                }

                _numberOfHeats = value;
                OnPropertyChanged(NumberOfHeatsPropertyName);
            }
        }

        /// <summary>
        /// StartLane and EndLane bound an inclusive range, so lanes 1 to 8 give 8 lanes. The
        /// window's ValueChanged command is enabled only while EndLane is at least StartLane.
        /// </summary>
        public int StartLane
        {
            get
            {
                return _startLane;
            }

            set
            {
                if (_startLane == value)
                {
                    return;
                }

                _startLane = value;
                OnPropertyChanged(StartLanePropertyName);
            }
        }

        public int EndLane
        {
            get
            {
                return _endLane;
            }

            set
            {
                if (_endLane == value)
                {
                    return;
                }
                _endLane = value;
                OnPropertyChanged(EndLanePropertyName);
            }
        }

        public ObservableCollection<RaceHeatDetail> RaceHeatsDetails
        {
            get
            {
                return _raceHeatsDetails;
            }

            set
            {
                if (_raceHeatsDetails == value)
                {
                    return;
                }

                _raceHeatsDetails = value;
                OnPropertyChanged(RaceHeatsDetailsPropertyName);
            }
        }

        /// <summary>
        /// Assigning through the setters raises no events yet, because nothing can have subscribed.
        /// NumberOfHeats stays 0 and the heat list stays empty until a caller computes them.
        /// </summary>
        public SwimRacePropertiesData(MeetingElement meetingElement, Epreuve race, int order, int numberOfTeams, int startLane, int endLane)
        {
            MeetingElement = meetingElement;
            Race = race;
            Order = order;
            NumberOfTeams = numberOfTeams;
            NumberOfHeats = 0;
            StartLane = startLane;
            EndLane = endLane;
        }

        /// <summary>
        /// Appends without checking heat numbers, so adding heats again without clearing first
        /// would repeat them.
        /// </summary>
        public void AddRaceHeatsDetails(int heatNumber,int numberOfTeams)
        {
            RaceHeatDetail raceHeatDetail = new RaceHeatDetail();
            raceHeatDetail.HeatNumber = heatNumber;
            raceHeatDetail.NumberOfTeams = numberOfTeams;
            RaceHeatsDetails.Add(raceHeatDetail);
        }

        /// <summary>
        /// Empties the same collection instance, so bindings to RaceHeatsDetails keep it and see a
        /// reset rather than a property change.
        /// </summary>
        public void ClearRaceHeatsDetails()
        {
            RaceHeatsDetails.Clear();
        }

        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
