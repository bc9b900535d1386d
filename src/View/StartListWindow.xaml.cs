/*
 * Start-list window that lists licenseds, optionally narrowed by a club and an epreuve picked in
 * two combo boxes. Setting SelectedClub or SelectedEpreuve reruns UpdateListViewEngagement, which
 * picks one of four queries on DataAccessService for the null/non-null combination and leaves a
 * club-sorted result in FilteredLicenseds. Window_Loaded fills the combo boxes with sorted copies
 * of the clubs and epreuves and runs the first query. EngagementForfeit copies a licensed's
 * forfeit flag onto the team of each of his engagements.
 */
using GalneRio.Common;
using GalneRio.Helpers;
using GalneRio.Model;
using GalneRio.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace GalneRio.View
{
    /// <summary>
    /// Logique d'interaction pour StartListWindow.xaml
    /// </summary>
    public partial class StartListWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region Members 

        /// <summary>
        /// Reads the shared DataAccessService instance on every access instead of keeping a field.
        /// </summary>
        public DataAccessService DataService
        {
            get
            {
                return DataAccessService.Instance;
            }
        }

        #region SelectedClub
        public const string SelectedClubPropertyName = "SelectedClub";

        /// <summary>
        /// Null means no club filter.
        /// </summary>
        private Club _selectedClub;
        public Club SelectedClub
        {
            get
            {
                return _selectedClub;
            }

            set
            {
                if (_selectedClub == value)
                {
                    return;
                }

                _selectedClub = value;
                // Runs after the field is written, so the query sees the new club, and before this
                // property's own notification.
                UpdateListViewEngagement();
                OnPropertyChanged(SelectedClubPropertyName);
            }
        }
        #endregion

        #region SelectedEpreuve
        public const string SelectedEpreuvePropertyName = "SelectedEpreuve";

        /// <summary>
        /// Null means no epreuve filter.
        /// </summary>
        private Epreuve _selectedEpreuve;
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
                UpdateListViewEngagement();
                OnPropertyChanged(SelectedEpreuvePropertyName);
            }
        }
        #endregion
        #region FilteredEngagements
        public const string FilteredEngagementsPropertyName = "FilteredEngagements";

        private List<Engagement> _filteredEngagements;
        public List<Engagement> FilteredEngagements
        {
            get
            {
                // Sorted in place by performance on every read, so the list comes out in that
                // order even after items are added; the field must be assigned first, which the
                // constructor does before setting DataContext.
                _filteredEngagements.Sort(Comparer.CompareEngagementByPerf);
                return _filteredEngagements;
            }

            set
            {
                if (_filteredEngagements == value)
                {
                    return;
                }

                _filteredEngagements = value;
                OnPropertyChanged(FilteredEngagementsPropertyName);
            }
        }
        #endregion

        #region FilteredLicenseds
        public const string FilteredLicensedsPropertyName = "FilteredLicenseds";

        private List<Licensed> _filteredLicenseds;
        public List<Licensed> FilteredLicenseds
        {
            get
            {
                return _filteredLicenseds;
            }

            set
            {
                if (_filteredLicenseds == value)
                {
                    return;
                }

                _filteredLicenseds = value;
                OnPropertyChanged(FilteredLicensedsPropertyName);
            }
        }
        #endregion

        #region ClearSelectionCommand

        private RelayCommand _clearSelectionCommand;
        public ICommand ClearSelectionCommand
        {
            get
            {
                if (_clearSelectionCommand == null)
                {
                    _clearSelectionCommand = new RelayCommand(
                        param => ClearSelection(),
                        param => CanClearSelection()
                    );
                }
                return _clearSelectionCommand;
            }
        }

        public void ClearSelection()
        {
            // Each setter reruns the query when its value changes: clearing the club while an
            // epreuve is still chosen gives the epreuve-only list, then clearing the epreuve gives
            // the full list.
            SelectedClub = null;
            SelectedEpreuve = null;
            FilteredEngagements.Clear();
            // Needed when both selections were already null, since the setters then return early
            // and no query would run.
            UpdateListViewEngagement();
        }

        public bool CanClearSelection()
        {
            return true;
        }
        #endregion

        #region ExportSelectionCommand

        private RelayCommand _exportSelectionCommand;
        public ICommand ExportSelectionCommand
        {
            get
            {
                if (_exportSelectionCommand == null)
                {
                    _exportSelectionCommand = new RelayCommand(
                        param => ExportSelection(),
                        param => CanExportSelection()
                    );
                }
                return _exportSelectionCommand;
            }
        }

        public void ExportSelection()
        {

        }

        public bool CanExportSelection()
        {
            return false;
        }

        #endregion

        #region EngagementForfeitCommand
        private RelayCommand _engagementForfeitCommand;
        public ICommand EngagementForfeitCommand
        {
            get
            {
                if (_engagementForfeitCommand == null)
                {
                    // Built with only an execute action, taking the command parameter as the
                    // Licensed whose flag changed.
                    _engagementForfeitCommand = new RelayCommand(
                        param => EngagementForfeit(param as Licensed)
                    );
                }
                return _engagementForfeitCommand;
            }
        }

        public void EngagementForfeit(Licensed licensed)
        {
            // Sets rather than toggles: every team of the licensed's engagements gets the
            // licensed's current IsForfeit value, so that flag must already hold the new state
            // when the command runs.
            foreach (Engagement eng in licensed.Engagements)
            {
                eng.Team.IsForfeit = licensed.IsForfeit;
            }
        }
        #endregion

        #region LicensedForfeitCommand
        private RelayCommand _licensedForfeitCommand;
        public ICommand LicensedForfeitCommand
        {
            get
            {
                if (_licensedForfeitCommand == null)
                {
                    _licensedForfeitCommand = new RelayCommand(
                        param => LicensedForfeit(param as Licensed)
                    );
                }
                return _licensedForfeitCommand;
            }
        }

        public void LicensedForfeit(Licensed licensed)
        {
        }

        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor of the window. Intialize component and data provider
        /// <see cref="InitializeComponent"/>
        /// </summary>
        public StartListWindow()
        {
            InitializeComponent();
            // Assigned after InitializeComponent but before DataContext, so the
            // FilteredEngagements getter never sorts a null list on the first binding read.
            FilteredEngagements = new List<Engagement>();
            this.DataContext = this;
        }
        #endregion

        #region Methods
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

         #region EventWindow
        /// <summary>
        /// Window load event
        /// Update all the combobox and the list view
        /// <see cref="UpdateListViewEngagement"/>
        /// </summary>
        /// <param name="sender">object : The object that throw the event</param>
        /// <param name="e">arguments : The arguments thrown by the event</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ToList copies the service collections, so sorting for display leaves their own order
            // untouched.
            List<Club> clubs = DataService.FilteredClubs.ToList();
            clubs.Sort(Comparer.CompareClubByName);
            ComboBoxClub.ItemsSource = clubs;
           
            List<Epreuve> epreuves = DataService.Epreuves.ToList();
            epreuves.Sort(Comparer.CompareEpreuveByName);
            ComboBoxEpreuve.ItemsSource = epreuves;

            // With nothing selected yet, this loads every licensed.
            UpdateListViewEngagement();
        }
        #endregion

        private void UpdateListViewEngagement()
        {
            // The four conditions cover each null/non-null pair once, so exactly one query runs.
            if (SelectedClub != null && SelectedEpreuve == null)
            {
                // Clubs are matched by Id rather than by reference.
                FilteredLicenseds = DataService.Licenseds.Where(l => l.Club.Id == SelectedClub.Id).ToList();
            }
            if (SelectedClub == null && SelectedEpreuve != null)
            {
                // Pairs each licensed with each of his engagements, keeps pairs whose team belongs
                // to the chosen epreuve, then maps back to the licensed.
                FilteredLicenseds = DataService.Licenseds.SelectMany(l => l.Engagements, (l, e) => new { l, e }).Where(c => c.e.Team.Epreuve.Id == SelectedEpreuve.Id).Select(c => c.l).ToList();
            }
            if (SelectedClub != null && SelectedEpreuve != null)
            {
                // Club and epreuve together go through the service's own lookup.
                FilteredLicenseds = DataService.GetLicensedsByClubAndEpreuve(SelectedClub, SelectedEpreuve).ToList();
            }
            if (SelectedClub == null && SelectedEpreuve == null)
            {
                FilteredLicenseds = DataService.Licenseds.ToList();
            }
            // Sorts the newly assigned list in place by club, whichever branch produced it.
            FilteredLicenseds.Sort(Comparer.CompareLicensedByClub);
        }
        #endregion
    }
}
