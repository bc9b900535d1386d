using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using GalneRio.Service;
using GalneRio.Common;
using GalneRio.Model;
using GalneRio.View.NewGui.Data;

namespace GalneRio.View.NewGui
{
    /// <summary>
    /// Logique d'interaction pour SelectSwimRacePropertiesView.xaml
    /// </summary>
    public partial class SelectSwimRacePropertiesView : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged
    {
        public const string SwimRacePropertiesDatasPropertyName = "SwimRacePropertiesDatas";
        private ObservableCollection<SwimRacePropertiesData> _swimRacePropertiesDatas = new ObservableCollection<SwimRacePropertiesData>();
        public ObservableCollection<SwimRacePropertiesData> SwimRacePropertiesDatas
        {
            get
            {
                return _swimRacePropertiesDatas;
            }

            set
            {
                if (_swimRacePropertiesDatas == value)
                {
                    return;
                }

                _swimRacePropertiesDatas = value;
                OnPropertyChanged(SwimRacePropertiesDatasPropertyName);
            }
        }

        public const string SelectedSwimRacePropertiesDataPropertyName = "SelectedSwimRacePropertiesData";
        private SwimRacePropertiesData _selectedSwimRacePropertiesData=null;
        public SwimRacePropertiesData SelectedSwimRacePropertiesData
        {
            get
            {
                return _selectedSwimRacePropertiesData;
            }

            set
            {
                if (_selectedSwimRacePropertiesData == value)
                {
                    return;
                }

                _selectedSwimRacePropertiesData = value;
                OnPropertyChanged(SelectedSwimRacePropertiesDataPropertyName);
            }
        }

        public const string MaxEndLinePropertyName = "MaxEndLine";
        public int MaxEndLine
        {
            get
            {
                // Read from the current event on every call. No change notification is raised, so
                // bindings see the value only when they first read it.
                return DataAccessService.Instance.CurrentEvent.NbLines;
            }
        }

        private RelayCommand _valueChangedCommand;
        public ICommand ValueChangedCommand
        {
            get
            {
                if (_valueChangedCommand == null)
                {
                    _valueChangedCommand = new RelayCommand(
                        (param) => this.ValueChanged(),
                        (param) => this.CanValueChanged());
                }

                return _valueChangedCommand;
            }
        }

        /// <summary>
        /// Runs when a lane value is edited. It rebuilds only the selected race's heats, so that
        /// race must be the selected one.
        /// </summary>
        public void ValueChanged()
        {
            // on sélectionne le groupe de couloirs que l'on désire
            ComputeHeatsDetails(SelectedSwimRacePropertiesData);
        }

        /// <summary>
        /// The selected race needs at least one lane, so its last lane may not be below its first.
        /// </summary>
        public bool CanValueChanged()
        {
            return SelectedSwimRacePropertiesData != null && SelectedSwimRacePropertiesData.EndLane >= SelectedSwimRacePropertiesData.StartLane;
        }
        private RelayCommand _validateCommand;
        public ICommand ValidateCommand
        {
            get
            {
                if (_validateCommand == null)
                {
                    _validateCommand = new RelayCommand(
                        (param) => this.Validate(),
                        (param) => this.CanValidate());
                }

                return _validateCommand;
            }
        }

        public void Validate()
        {
            // Setting DialogResult closes a window opened with ShowDialog and returns true to the
            // caller.
            this.DialogResult = true;
        }

        public bool CanValidate()
        {
            // On contrôle le nombre d'équipes rangées du nombre d'équipes prévues pour l'épreuve
            bool result = true;
            // The loop stops at the first race whose heats do not match. An empty race list lets
            // the dialog validate.
            for(int i=0;i<SwimRacePropertiesDatas.Count && result;i++)
            {
                // A race is confirmable only when its heat sizes add up to its team count. A race
                // with zero teams has no heats and passes, since the empty sum is 0.
                result= (SwimRacePropertiesDatas.ElementAt(i).RaceHeatsDetails.Sum(hDetail => hDetail.NumberOfTeams) == SwimRacePropertiesDatas.ElementAt(i).NumberOfTeams);
            }
            return result;
        }

        public SelectSwimRacePropertiesView(List<MeetingElement> meetingElements)
        {
            //On construit la liste des épreuves ainsi que le nombre total d'équipes associées et le nombre de rangées prévues
            int nbLines = DataAccessService.Instance.CurrentEvent.NbLines;
            SwimRacePropertiesData racePropertiesData = null;
            foreach(MeetingElement mElt in meetingElements)
            {
                // Races whose lower-cased name contains this text are left out of the dialog, so
                // they get no heat split.
                if (!mElt.Epreuve.Name.ToLower().Contains("serc"))
                {
                    // Each race starts on lanes 1 through the event's lane count, so it first
                    // fills the whole pool.
                    racePropertiesData = new SwimRacePropertiesData(mElt, mElt.Epreuve, mElt.Order, mElt.Epreuve.Teams.Count, 1, nbLines);
                    SwimRacePropertiesDatas.Add(racePropertiesData);
                }
            }

            // Heats are computed before InitializeComponent so that the bound lists are already
            // filled when the window first binds.
            foreach (SwimRacePropertiesData swimRacePropertiesData in SwimRacePropertiesDatas)
            {
                ComputeHeatsDetails(swimRacePropertiesData);
            }

			InitializeComponent ();
			this.DataContext = this;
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

        private void ComputeHeatsDetails(SwimRacePropertiesData racePropertiesData)
        {
            // on calcule comment répartir les nageurs dans les découpages en séries qui nous sont proposés
            int currentLaneCount = racePropertiesData.EndLane - racePropertiesData.StartLane + 1;
            // Lane count is EndLane - StartLane + 1, so lanes 3 to 6 give 4; CanValueChanged keeps
            // EndLane at or above StartLane, so the count is at least 1. The remainder is the size
            // of the partial heat, for example 10 teams on 4 lanes leaves 2.
            int teamsInNonCompletedHeat = racePropertiesData.NumberOfTeams % currentLaneCount;
            // Integer division gives the number of full heats: 10 teams on 4 lanes makes 2 full
            // heats, so 3 heats in all.
            int nbCompletedHeats = racePropertiesData.NumberOfTeams / currentLaneCount;

            int nbTeamsInHeat = 0;
            // il faut 1 chrono hors série pour la série non complète
            // nombre de chronos hors série = nombre de séries non complètes (0 à 1)
            if(teamsInNonCompletedHeat!=0)
            {
                racePropertiesData.NumberOfHeats = 1;
            }
            else
            {
                racePropertiesData.NumberOfHeats = 0;
            }

            // il faut autant de chronos que de séries complètes
            // nombre de chronos = nombre de séries complètes (calculées comme le nombre d'équipes divisé par le nombre de couloirs)
            racePropertiesData.NumberOfHeats += nbCompletedHeats;

            // Old details are cleared before rebuilding so that a change of lanes never leaves
            // stale heats behind. That would break the sum checked in CanValidate.
            racePropertiesData.ClearRaceHeatsDetails();
            for(int i=1; i<= racePropertiesData.NumberOfHeats; i++)
            {
                // Si la série est celle actuellement en cours (i=1) et que l'on a une série non complète,
                // alors on met le nombre d'équipes de la série non complète en paramètre
                // sinon on laisse le nombre d'équipes associées aux couloirs choisis à l'utilisateur
                if (i==1 && teamsInNonCompletedHeat!=0)
                {
                    nbTeamsInHeat = teamsInNonCompletedHeat;
                }
                else
                {
                    nbTeamsInHeat = currentLaneCount;
                }
                
                racePropertiesData.AddRaceHeatsDetails(i, nbTeamsInHeat);
            }
        }
    }
}
