using GalneRio.Common;
using GalneRio.Helpers;
using GalneRio.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for SelectTeamMemberWindow.xaml
    /// </summary>
    public partial class SelectTeamMemberWindow : Window, INotifyPropertyChanged
    {

        #region Licenseds

        /// <summary>
        /// The <see cref="Licenseds" /> property's name.
        /// </summary>
        public const string LicensedsPropertyName = "Licenseds";

        private SortableObservableCollection<Licensed> _licenseds;

        /// <summary>
        /// Sets and gets the Licenseds property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public SortableObservableCollection<Licensed> Licenseds
        {
            get { return _licenseds; }

            set
            {
                if (_licenseds == value)
                {
                    return;
                }

                _licenseds = value;
                OnPropertyChanged(LicensedsPropertyName);
            }
        }

        #endregion
        
        #region SelectedLicensed

        /// <summary>
        /// The <see cref="SelectedLicensed" /> property's name.
        /// </summary>
        public const string SelectedLicensedPropertyName = "SelectedLicensed";

        private Licensed _selectedLicensed;

        /// <summary>
        /// Sets and gets the SelectedLicensed property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public Licensed SelectedLicensed
        {
            get
            {
                return _selectedLicensed;
            }

            set
            {
                if (_selectedLicensed == value)
                {
                    return;
                }

                _selectedLicensed = value;
                OnPropertyChanged(SelectedLicensedPropertyName);
            }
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
            DialogResult = true;
            
        }

        public bool CanOk()
        {
            return true;
        }

        #endregion

        #region Contructors

        /// <summary>
        /// heatResult.CurrentTeam must not be null. The members are listed by full name and the
        /// first one is preselected; with no members, SelectedLicensed stays null and OK is still
        /// enabled.
        /// </summary>
        public SelectTeamMemberWindow(Model.HeatResult heatResult)
        {
            InitializeComponent();

            TextBlockLicensed.Text = "Select a member of the team";

            List<Licensed> licenseds = heatResult.CurrentTeam.GetRelatedLicenseds().ToList();

            Licenseds = new SortableObservableCollection<Licensed>(licenseds);
            Licenseds.Sort(lic => lic.FullName, ListSortDirection.Ascending);
            SelectedLicensed = Licenseds.FirstOrDefault();

            // DataContext is set last, after Licenseds and SelectedLicensed hold their final
            // values, so the first binding pass already sees them.
            DataContext = this;

            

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
