/*
 * Shows a team and lets the user edit one performance time for it. The constructor starts Perf
 * from the team's first engagement. OK closes the dialog with a true result, and the edited time
 * stays in Perf; this window does not write it back to the team.
 */
using GalneRio.Common;
using GalneRio.Helpers;
using GalneRio.Model;
using GalneRio.Service;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Xceed.Wpf.Toolkit;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for ChangeTimeWindow.xaml
    /// </summary>
    public partial class ChangeTimeWindow : Window, INotifyPropertyChanged
    {

        #region Commands

        private RelayCommand _okCommand;
        public System.Windows.Input.ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new RelayCommand(
                        param => this.Validate()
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

        public const string SelectedTeamPropertyName = "SelectedTeam";
        private Team _selectedTeam;
        public Team SelectedTeam
        {
            get { return _selectedTeam; }
            set
            {
                if (_selectedTeam == value) return;
                _selectedTeam = value;
                OnPropertyChanged(SelectedTeamPropertyName);
            }
        }


        public const string PerfPropertyName = "Perf";
        /// <summary>
        /// Starts as the first engagement's time; edits through the bindings change only this copy.
        /// </summary>
        private DateTime _perf;
        public DateTime Perf
        {
            get { return _perf; }
            set
            {
                if (_perf == value) return;
                _perf = value;
                OnPropertyChanged(PerfPropertyName);
            }
        }


        public ChangeTimeWindow(Team team)
        {
            this.SelectedTeam = team;
            // First throws when the team has no engagements, so the team needs at least one.
            // Engagements after the first are not read.
            this.Perf = this.SelectedTeam.Engagements.First().Perf;
            // The data context is set before the XAML loads, so the first binding pass already
            // finds SelectedTeam and Perf.
            this.DataContext = this;
            this.InitializeComponent();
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
