/*
 * Displays the computed ranking of one race inside a user control. On construction it picks the
 * rounds to rank according to the current event's flags and flattens the per-round results from
 * ResultService into Results. When the event ranks by categories, it also groups the default view
 * of Results by team category name. ComputeResults runs only from the constructor, so a control
 * shows the results as they were when it was built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalneRio.Service;
using System.ComponentModel;
using GalneRio.Model;
using Xceed.Wpf.DataGrid;
using System.Windows.Data;
using GalneRio.Helpers;
using System.Collections.ObjectModel;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for EpreuveResultDetailUC.xaml
    /// </summary>
    public partial class EpreuveResultDetailUC : UserControl, INotifyPropertyChanged
    {
        
        public const string ResultsPropertyName = "Results";
        private ObservableCollection<Result> _results = null;
        
        public const string EpreuvePropertyName = "Epreuve";
        private Epreuve _epreuve = null;

        public EpreuveResultDetailUC(Epreuve epreuve)
        {
            InitializeComponent();
            // Epreuve must be set before ComputeResults, which reads its Rounds. Results starts as
            // an empty collection, so the grid has something to bind to when no round qualifies.
            Epreuve = epreuve;
            Results = new ObservableCollection<Result>();
            // DataContext is set before ComputeResults, so the Results replacements it makes reach
            // the bindings through PropertyChanged.
            DataContext = this;
            ComputeResults();
        }

        public ObservableCollection<Result> Results
        {
            get { return _results; }

            set
            {
                if (_results == value)
                    return;
                _results = value;
                OnPropertyChanged(ResultsPropertyName);
            }
        }


        public Epreuve Epreuve
        {
            get { return _epreuve; }

            set
            {
                if (_epreuve == value)
                    return;
                _epreuve = value;
                OnPropertyChanged(EpreuvePropertyName);
            }
        }

        /// <summary>
        /// Results are the ranking of the race's series rounds (one per category element), or of
        /// its finals rounds when the event has them.
        /// </summary>
        private void ComputeResults()
        {
            Event evt = DataAccessService.Instance.CurrentEvent;
            if (evt.IsRoundByTime)
            {
                List<Round> rounds = Epreuve.Rounds.ToList().FindAll(r => r.RoundType == RoundType.Series);
                if (rounds.Count > 0)
                {
                    Results = new ObservableCollection<Result>(rounds.SelectMany(round => ResultService.ComputeResults(round)));
                }
            }
            // This is a separate check, not an else. When both flags are set and finals rounds
            // exist, the finals results replace the series results computed just above.
            if (evt.IsRoundByFinal)
            {
                List<Round> rounds = Epreuve.Rounds.ToList().FindAll(r => r.RoundType == RoundType.Finales);
                if (rounds.Count > 0)
                {
                    Results = new ObservableCollection<Result>(rounds.SelectMany(round => ResultService.ComputeResults(round)));
                }
            }
            // Grouping must follow the last Results assignment. The group description sits on the
            // view of that particular collection, and a later replacement would get a fresh,
            // ungrouped view.
            if (evt.IsRankedByCategories)
            {
                // Grouping uses the default view of Results, the same view the DataGrid binds to,
                // so the grid shows one group per team category name.
                GetListCollectionView().GroupDescriptions.Add(new PropertyGroupDescription() { PropertyName = "HeatResult.CurrentTeam.Category.Name" });
            }
        }
        
        private ListCollectionView GetListCollectionView()
        {
            // For an ObservableCollection the default WPF view is a ListCollectionView, so the
            // cast yields the view that carries the grouping.
            return CollectionViewSource.GetDefaultView(Results) as ListCollectionView;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(String name)
        {
            //Ensures subscribers are handled properly
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
        
    }
}
