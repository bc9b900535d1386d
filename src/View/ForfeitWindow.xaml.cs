/*
 * Shows a fixed snapshot of the engagements from every epreuve except the one whose Id matches the
 * EpreuveOfficialId setting. They are sorted by epreuve name, then club name, then perf. The
 * window is its own DataContext, so the XAML binds directly to Engagements.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using GalneRio.Model;
using GalneRio.Service;
using System.ComponentModel;


namespace GalneRio.View
{
    public partial class ForfeitWindow : Window, INotifyPropertyChanged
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

        #region Engagements
        /// <summary>
        /// The <see cref="Engagements" /> property's name.
        /// </summary>
        public const string EngagementsPropertyName = "Engagements";

        /// <summary>
        /// Starts as an empty collection, so Engagements is not null before the constructor
        /// replaces it.
        /// </summary>
        private ObservableCollection<Engagement> _engagements = new ObservableCollection<Engagement>();

        /// <summary>
        /// Sets and gets the Engagements property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public ObservableCollection<Engagement> Engagements
        {
            get
            {
                return _engagements;
            }

            // Only replacing the collection raises PropertyChanged; adds and removes on the same
            // instance are reported by the collection itself.
            set
            {
                if (_engagements == value)
                {
                    return;
                }

                _engagements = value;
                OnPropertyChanged(EngagementsPropertyName);
            }
        }

        #endregion Engagements

        public ForfeitWindow()
        {
            // The query is deferred and is enumerated once by the ObservableCollection
            // constructor, so later model changes are not reflected.
            var query =
                  from ep in DataAccessService.Instance.Epreuves
                  from team in ep.Teams
                  from eng in team.Engagements
                  where ep.Id != Properties.Settings.Default.EpreuveOfficialId
                  orderby eng.Team.Epreuve.Name, eng.Licensed.Club.Name, eng.Perf
                  select eng;

            Engagements = new ObservableCollection<Engagement>(query);

            // Engagements is filled before InitializeComponent and DataContext is set last, so the
            // first binding pass sees the full list.
            this.InitializeComponent();
            this.DataContext = this;
        }
    }
}
