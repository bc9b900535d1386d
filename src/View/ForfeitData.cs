using System.ComponentModel;
using GalneRio.Model;


namespace GalneRio.View
{
    /// <summary>
    /// Row holder for one entry outside the official event; every property raises PropertyChanged
    /// only when its value actually changes.
    /// </summary>
    public class ForfeitData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // test and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #region Epreuve
        /// <summary>
        /// The <see cref="Epreuve" /> property's name.
        /// </summary>
        public const string EpreuvePropertyName = "Epreuve";

        private Epreuve _epreuve = null;

        /// <summary>
        /// Sets and gets the Epreuve property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public Epreuve Epreuve
        {
            get
            {
                return _epreuve;
            }

            set
            {
                // Reference comparison: assigning an equal but distinct Epreuve instance still
                // raises the event.
                if (_epreuve == value)
                {
                    return;
                }

                _epreuve = value;
                OnPropertyChanged(EpreuvePropertyName);
            }
        }
        #endregion Epreuve
        #region Team
        /// <summary>
        /// The <see cref="Team" /> property's name.
        /// </summary>
        public const string TeamPropertyName = "Team";

        private Team _team = null;

        /// <summary>
        /// Sets and gets the Team property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public Team Team
        {
            get
            {
                return _team;
            }

            set
            {
                if (_team == value)
                {
                    return;
                }

                _team = value;
                OnPropertyChanged(TeamPropertyName);
            }
        }
        #endregion Team
        #region Licensed
        /// <summary>
        /// The <see cref="Licensed" /> property's name.
        /// </summary>
        public const string LicensedPropertyName = "Licensed";

        private Licensed _licensed = null;

        /// <summary>
        /// Sets and gets the Licensed property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public Licensed Licensed
        {
            get
            {
                return _licensed;
            }

            set
            {
                if (_licensed == value)
                {
                    return;
                }

                _licensed = value;
                OnPropertyChanged(LicensedPropertyName);
            }
        }
        #endregion Licensed
        #region Perf
        /// <summary>
        /// The <see cref="Perf" /> property's name.
        /// </summary>
        public const string PerfPropertyName = "Perf";

        /// <summary>
        /// Defaults to DateTime.MinValue until the constructor sets it; a zero-length performance
        /// and an unset one look the same.
        /// </summary>
        private System.DateTime _perf = new System.DateTime();

        /// <summary>
        /// Sets and gets the Perf property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public System.DateTime Perf
        {
            get
            {
                return _perf;
            }

            set
            {
                // DateTime equality compares ticks only, so a value differing solely in Kind is
                // treated as unchanged and raises nothing.
                if (_perf == value)
                {
                    return;
                }

                _perf = value;
                OnPropertyChanged(PerfPropertyName);
            }
        }
        #endregion Perf


        /// <summary>
        /// Assigning through the properties raises PropertyChanged, but no handler can be attached
        /// yet, so nothing listens during construction.
        /// </summary>
        public ForfeitData(Epreuve epreuve, Team team, Licensed licensed, System.DateTime perf)
        {
            this.Epreuve = epreuve;
            this.Team = team;
            this.Licensed = licensed;
            this.Perf = perf;
        }
    }
}
