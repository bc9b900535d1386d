/*
 * Lets the user pick who replaces an athlete in an event's team. The constructor builds the
 * candidate list from the service's athletes, sorts it by full name and preselects the first
 * candidate. It also names the athlete being replaced in a text block. OK is enabled only while a
 * candidate is selected and closes the dialog with a true result. The choice is left in
 * SelectedLicensed and the replaced athlete in LicensedToBeReplaced.
 */
using GalneRio.Common;
using GalneRio.Helpers;
using GalneRio.Model;
using GalneRio.Service;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for ChangeTeamWindow.xaml
    /// </summary>
    public partial class ChangeTeamWindow : Window, INotifyPropertyChanged
    {
        public const string LicensedsPropertyName = "Licenseds";
        private SortableObservableCollection<Licensed> _licenseds;
        public SortableObservableCollection<Licensed> Licenseds
        {
            get { return _licenseds; }
            set
            {
                if (_licenseds == value) return;
                _licenseds = value;
                OnPropertyChanged(LicensedsPropertyName);
            }
        }


        public const string SelectedLicensedPropertyName = "SelectedLicensed";
        private Licensed _selectedLicensed;
        public Licensed SelectedLicensed
        {
            get { return _selectedLicensed; }
            set
            {
                if (_selectedLicensed == value) return;
                _selectedLicensed = value;
                OnPropertyChanged(SelectedLicensedPropertyName);
            }
        }

        public const string LicensedToBeReplacedPropertyName = "LicensedToBeReplaced";
        private Licensed _licensedToBeReplaced;
        public Licensed LicensedToBeReplaced
        {
            get { return _licensedToBeReplaced; }
            set
            {
                if (_licensedToBeReplaced == value) return;
                _licensedToBeReplaced = value;
                OnPropertyChanged(LicensedToBeReplacedPropertyName);
            }
        }

        public ChangeTeamWindow(Licensed licensed, Epreuve epreuve)
        {
            // The XAML loads first here because TextBlockLicensed, set just below, is only
            // assigned by InitializeComponent.
            InitializeComponent();
            
            this.LicensedToBeReplaced = licensed;
            // The prompt is built from the replaced athlete's FullName, so licensed must not be
            // null.
            this.TextBlockLicensed.Text = string.Format("Remplacer {0} par :", licensed.FullName);
            var allLicenseds = DataAccessService.Instance.Licenseds;
            // Everyone entered in any team of this event, gathered once into a list for the filter
            // below to check against.
            var alreadyInEpreuveLicenseds = epreuve.Teams.SelectMany(team => team.Engagements).Select(eng => eng.Licensed).ToList();
            // Candidates are clubmates of the athlete being replaced not yet entered in the event,
            // so neither that athlete nor anyone already in a team; both clubs must be non-null or
            // this throws.
            var licenseds = allLicenseds.Where(lic => lic.Number != this.LicensedToBeReplaced.Number && lic.Club.Id == this.LicensedToBeReplaced.Club.Id && !alreadyInEpreuveLicenseds.Contains(lic)).ToList();
            this.Licenseds = new SortableObservableCollection<Licensed>(licenseds);
            // Sorted by full name in ascending order, before the first item is taken as the
            // default selection.
            this.Licenseds.Sort(lic => lic.FullName, ListSortDirection.Ascending);
            // Preselects the first candidate; with no candidate this stays null, and OK stays off.
            this.SelectedLicensed = this.Licenseds.FirstOrDefault();
            // The data context is set last, after every property the bindings read has its value.
            this.DataContext = this;
        }
        #region Commands

        private RelayCommand _okCommand;
        public System.Windows.Input.ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new RelayCommand(
                        param => this.Validate(),
                        param => this.SelectedLicensed != null
                    );
                }
                return _okCommand;
            }

        }

        public void Validate()
        {
            this.DialogResult = true;
        }

        #endregion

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
