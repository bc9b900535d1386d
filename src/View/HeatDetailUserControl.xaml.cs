using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using GalneRio.Service;
using GalneRio.Model;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using GalneRio.Common;
using System.ComponentModel;

namespace GalneRio.View
{
    public partial class HeatDetailUserControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #region CurrentHeat
        /// <summary>
        /// The <see cref="CurrentHeat" /> property's name.
        /// </summary>
        public const string CurrentHeatPropertyName = "CurrentHeat";

        private Heat _currentHeat = null;

        /// <summary>
        /// Sets and gets the CurrentHeat property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public Heat CurrentHeat
        {
            get
            {
                return _currentHeat;
            }

            set
            {
                if (_currentHeat == value)
                {
                    return;
                }

                _currentHeat = value;
                OnPropertyChanged(CurrentHeatPropertyName);
            }
        }
        #endregion CurrentHeat

        #region SortedByLaneHRList
        /// <summary>
        /// The <see cref="SortedByLaneHRList" /> property's name.
        /// </summary>
        public const string SortedByLaneHRListPropertyName = "SortedByLaneHRList";

        private ObservableCollection<HeatResult> _sortedByLaneHRList = null;

        /// <summary>
        /// Sets and gets the SortedByLaneHRList property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public ObservableCollection<HeatResult> SortedByLaneHRList
        {
            get
            {
                return _sortedByLaneHRList;
            }

            set
            {
                if (_sortedByLaneHRList == value)
                {
                    return;
                }

                _sortedByLaneHRList = value;
                OnPropertyChanged(SortedByLaneHRListPropertyName);
            }
        }
        #endregion SortedByLaneHRList

        private RelayCommand _aresCommand;

        public ICommand AresCommand
        {
            get
            {
                if (_aresCommand == null)
                {
                    _aresCommand = new RelayCommand(
                        param => this.ReadAres(),
                        param => this.CanReadAres()
                        );
                }
                return _aresCommand;
            }
        }

        /// <summary>
        /// CurrentHeat must be set. Each result takes the Perf of any imported line with the same
        /// lane; if several share a lane, the last one wins, and lanes absent from the file keep
        /// their old Perf.
        /// </summary>
        public void ReadAres()
        {
            List<AresResult> aresResultList = AresService.ReadAresResultFile(CurrentHeat);

            foreach (HeatResult hr in CurrentHeat.HeatResults.ToList())
            {
                foreach (AresResult ar in aresResultList)
                {
                    if (hr.Lane == ar.Lane)
                    {
                        hr.Perf = ar.Perf;
                    }
                }
            }
            this.UpdateView();

        }

        /// <summary>
        /// Re-evaluated by the command, so the ARES button is available only when the current event
        /// declares HasAres. A control left from a closed event is asked too, until it is collected.
        /// </summary>
        public bool CanReadAres()
        {
            return DataAccessService.Instance.CurrentEvent != null && DataAccessService.Instance.CurrentEvent.HasAres;
        }


        public HeatDetailUserControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Captures the Heat passed as DataContext before replacing it with this control so
        /// AresCommand binds here. When Loaded fires again the DataContext is already this control,
        /// so the heat captured the first time is kept.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.CurrentHeat = this.DataContext as Heat ?? this.CurrentHeat;

            this.DataContext = this;

            this.UpdateView();
        }

        /// <summary>
        /// Rebuilds every row from scratch, so edits already pushed into HeatResult objects are
        /// shown again and stale rows vanish.
        /// </summary>
        private void UpdateView()
        {
            HeatResultStackPanel.Children.Clear();
            // A copy is sorted, leaving the order of the heat's own collection untouched.
            List<HeatResult> sortedByLaneHRList = CurrentHeat.HeatResults.ToList();
            sortedByLaneHRList.Sort(Helpers.Comparer.CompareHeatResultByLane);
            foreach (HeatResult hr in sortedByLaneHRList)
            {

                // Any event whose name contains "SERC", case-sensitive, gets the SERC row layout
                // for all its lanes.
                if (this.CurrentHeat.ParentRound.Epreuve.Name.Contains("SERC"))
                {
                    this.HeatResultStackPanel.Children.Add(new HeatResultDetailSERCUserControl(hr));
                }
                else
                {
                    this.HeatResultStackPanel.Children.Add(new HeatResultDetailUserControl(hr));
                }
            }    
        }
    }
}
