/*
 * Lets the user split an event's entrants into heats over an inclusive lane range and shows one
 * ParticipantHeatUserControl per heat. On load it counts entrants: from engagements when the
 * Epreuve has no rounds yet, otherwise from GetAvailableTeamsByRound. It then takes the end lane
 * from the current event and runs ComputeHeat and DisplayHeatParticipantControl in that order.
 * ComputeHeat fills NbHeat and NbParticipantHeatsDict, and DisplayHeatParticipantControl reads
 * both to rebuild ParticipantHeatUserControls and the PanelContent children. ValidateCommand
 * repeats those two steps with the lane range the user has edited, and is enabled only while the
 * end lane is not below the start lane.
 */
using GalneRio.Common;
using GalneRio.Model;
using GalneRio.Service;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalneRio.View
{
    /// <summary>
    /// Logique d'interaction pour HeatSwimPropertyUserControl.xaml
    /// </summary>
    public partial class HeatSwimPropertyUserControl : UserControl, INotifyPropertyChanged
    {
        #region Bindable Properties   
        public const string NbHeatPropertyName = "NbHeat";
        /// <summary>
        /// Set only by ComputeHeat, from the entrant count and the lane range.
        /// </summary>
        int _nbHeat;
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

                // Update bindings, no broadcast
                OnPropertyChanged(NbHeatPropertyName);
            }
        }

        public const string NbParticipantPropertyName = "NbParticipant";
        /// <summary>
        /// Set on load and kept by Validate, which reads only the lane range again.
        /// </summary>
        int _nbParticipant;
        public int NbParticipant
        {
            get
            {
                return _nbParticipant;
            }

            set
            {
                if (_nbParticipant == value)
                {
                    return;
                }

                _nbParticipant = value;

                // Update bindings, no broadcast
                OnPropertyChanged(NbParticipantPropertyName);
            }
        }

        public const string NbStartLinePropertyName = "NbStartLine";
        /// <summary>
        /// Both lane bounds start at 1, giving a one-lane range until Window_Loaded sets them.
        /// </summary>
        private int _nbStartLine = 1;
        public int NbStartLine
        {
            get
            {
                return _nbStartLine;
            }

            set
            {
                if (_nbStartLine == value)
                {
                    return;
                }

                _nbStartLine = value;
                // Update bindings, no broadcast
                OnPropertyChanged(NbStartLinePropertyName);
            }
        }

        public const string NbEndLinePropertyName = "NbEndLine";
        private int _nbEndLine = 1;
        public int NbEndLine
        {
            get
            {
                return _nbEndLine;
            }

            set
            {
                if (_nbEndLine == value)
                {
                    return;
                }

                _nbEndLine = value;
                // Update bindings, no broadcast
                OnPropertyChanged(NbEndLinePropertyName);
            }
        }

       
        public const string EpreuvePropertyName = "Epreuve";
        private Epreuve _epreuve = null;
        public Epreuve Epreuve
        {
            get
            {
                return _epreuve;
            }

            set
            {
                // Reference comparison, so only a different Epreuve object raises a notification.
                if (_epreuve == value)
                {
                    return;
                }

                _epreuve = value;
                
                // Update bindings, no broadcast
                OnPropertyChanged(EpreuvePropertyName);
            }
        }
       
        /// <summary>
        /// Rebuilt in heat order by DisplayHeatParticipantControl, so index 0 holds heat 1,
        /// matching the panel children added at the same time.
        /// </summary>
        public List<ParticipantHeatUserControl> ParticipantHeatUserControls
        {
            get;
            set;
        } = new List<ParticipantHeatUserControl>();

        /// <summary>
        /// Keys are heat numbers 1 to NbHeat, and values are the entrant counts for those heats.
        /// </summary>
        public Dictionary<int,int> NbParticipantHeatsDict
        {
            get;
            set;
        } = new Dictionary<int, int>();
        #endregion

        #region Commands
        private RelayCommand _validateCommand;
        /// <summary>
        /// Created on first read and then reused, so every binding gets the same command instance.
        /// </summary>
        public ICommand ValidateCommand
        {
            get
            {
                if (_validateCommand == null)
                {
                    // Recalculating needs at least one lane, so the last lane may not be below the
                    // first.
                    _validateCommand = new RelayCommand(param => this.Validate(), param => NbEndLine >= NbStartLine);
                }
                return _validateCommand;
            }
        }        
        #endregion
              
        public HeatSwimPropertyUserControl(Epreuve epreuve)
        {
            InitializeComponent();
            Epreuve = epreuve;
            this.DataContext = this;
        }

        #region Window events
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {     
            if (Epreuve.Rounds.Count == 0)
            {                             
                NbParticipant = Epreuve.GetAvailableTeamsByEngagements().Count;                
            }
            else {
                NbParticipant = Epreuve.GetAvailableTeamsByRound().Count;           
            }                       
            NbStartLine = 1;           
            // The end lane defaults to the event's lane count, so with 8 lanes the range is 1 to
            // 8.
            NbEndLine = DataAccessService.Instance.CurrentEvent.NbLines;
            // Must run before the display, which reads NbHeat and the dictionary filled here; in
            // the reverse order the controls would be built from the previous or empty split.
            ComputeHeat();
            DisplayHeatParticipantControl();
        }
        #endregion

        #region PRIVATE methods

        /// <summary>
        /// Splits NbParticipant entrants into heats of nbLanes each, with any remainder placed
        /// in heat 1 as a partial heat. Example: 17 entrants over 8 lanes gives 17 % 8 = 1 and 17 /
        /// 8 = 2, so 3 heats sized {1: 1, 2: 8, 3: 8}.
        /// </summary>
        private void ComputeHeat()
        {
            // Clearing first lets Validate run this again, since Dictionary.Add throws on a key
            // that is already present.
            NbParticipantHeatsDict.Clear();
            // The lane range is inclusive, so lanes 1 to 8 give 8. ValidateCommand refuses a start
            // line above the end line, which would give zero or less and break the division.
            int nbLanes = (NbEndLine - NbStartLine) + 1;
            // The remainder becomes the partial first heat. With 16 entrants over 8 lanes it is 0,
            // so no partial heat is made.
            int firstHeatParticipant = NbParticipant % nbLanes;

            int nbFullHeats =  NbParticipant / nbLanes;
            int nbParticipantHeat = 0;
            // NbHeat is reset here rather than added to, so repeated runs do not accumulate heats.
            if (firstHeatParticipant != 0)
            {
                NbHeat = 1;
            }
            else
            {
                NbHeat = 0;
            }

            // With 0 entrants both parts are 0, so NbHeat is 0, the loop does not run and the
            // dictionary stays empty.
            NbHeat += nbFullHeats;

            for (int i = 1; i <= NbHeat; i++)
            {                
                // Only heat 1 can be partial. 16 over 8 gives {1: 8, 2: 8}, while 17 over 8 puts
                // the single leftover entrant in heat 1.
                if (i == 1 && firstHeatParticipant != 0)
                {
                    nbParticipantHeat = firstHeatParticipant;
                }
                else
                {
                    nbParticipantHeat = nbLanes;
                }
                NbParticipantHeatsDict.Add(i, nbParticipantHeat);
            }                    
        }

        private void DisplayHeatParticipantControl()
        {
            // Same inclusive lane count as in ComputeHeat; it is passed to each heat control.
            int nbLanes = (NbEndLine - NbStartLine) + 1;
            // The list and the panel are cleared together, so the previous heats' controls are
            // dropped and the two stay in step.
            this.ParticipantHeatUserControls.Clear();

            ParticipantHeatUserControl participantHeatUserControl = null;
            PanelContent.Children.Clear();
            for (int i = 1; i <= NbHeat; i++)
            {
                // Each control gets its heat number, the lane count and that heat's entrant count.
                // The key exists for every i because ComputeHeat added keys 1 to NbHeat.
                participantHeatUserControl = new ParticipantHeatUserControl(i, nbLanes, NbParticipantHeatsDict[i]);
                ParticipantHeatUserControls.Add(participantHeatUserControl);
                PanelContent.Children.Add(participantHeatUserControl);
            }
        }
        #endregion

        #region NotifyChange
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

        /// <summary>
        /// Runs the same two steps as loading, in the same order, but keeps NbParticipant and uses
        /// the lane range currently bound to the view.
        /// </summary>
        public void Validate()
        {
            ComputeHeat();
            DisplayHeatParticipantControl();
        }
    }
}
