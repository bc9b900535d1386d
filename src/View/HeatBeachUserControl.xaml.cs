using System.Windows;
using System.Windows.Controls;
using System.Linq;
using GalneRio.Common;
using GalneRio.Model;
using GalneRio.Service;
using System.ComponentModel;
using System.Windows.Input;


namespace GalneRio.View
{
    public partial class HeatBeachUserControl : UserControl, INotifyPropertyChanged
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
        #region Enabled
        /// <summary>
        /// The <see cref="Enabled" /> property's name.
        /// </summary>
        public const string EnabledPropertyName = "Enabled";

        private bool _enabled = false;

        /// <summary>
        /// Sets and gets the Enabled property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }

            set
            {
                if (_enabled == value)
                {
                    return;
                }

                _enabled = value;
                OnPropertyChanged(EnabledPropertyName);
            }
        }
        #endregion Enabled

        /// <summary>
        /// Created once on first read of FinishHeatCommand and reused, so the binding always holds
        /// the same command object.
        /// </summary>
        private RelayCommand _finishHeatCommand;

        public ICommand FinishHeatCommand
        {
            get
            {
                if (_finishHeatCommand == null)
                {
                    _finishHeatCommand = new RelayCommand(
                        param => this.FinishHeat(),
                        param => this.CanFinishHeat()
                        );
                }
                return _finishHeatCommand;
            }
        }

        /// <summary>
        /// Disables the button first, then marks the heat finished and writes the whole competition
        /// file; CurrentHeat must be non-null here.
        /// </summary>
        public void FinishHeat()
        {
            this.Enabled = false;

            this.CurrentHeat.IsFinished = true;
            XMIDataAccessService.Instance.WriteXmi();

        }

        /// <summary>
        /// Always true, so availability is governed only by the Enabled binding on the button, not
        /// by the command.
        /// </summary>
        public bool CanFinishHeat()
        {
            return true;
        }


        public HeatBeachUserControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The incoming DataContext is the Heat; it is captured before DataContext is replaced by
        /// the control itself, and reordering these lines would lose it. When Loaded fires again
        /// the DataContext is already this control, so the heat captured the first time is kept.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.CurrentHeat = this.DataContext as Heat ?? this.CurrentHeat;

            this.DataContext = this;

            if (this.CurrentHeat != null)
            {
                // The button is enabled only if at least one result still has Position 0; an empty
                // heat, or a null CurrentHeat, leaves it disabled.
                var unrankedResult = this.CurrentHeat.HeatResults.ToList().Find(hr => hr.Position == 0);
                if (unrankedResult == default(HeatResult))
                {
                    this.Enabled = false;
                }
                else
                {
                    this.Enabled = true;
                }
            }
        }
    }
}
