/*
 * Shows the events the WSI data service reports as available, ordered by begin date, and lets the
 * user pick one. The selection is bound to EventSelected. ValidateCommand closes the dialog with a
 * true result only once an event is selected, so after ShowDialog returns true the caller can read
 * EventSelected. If loading fails, a message is shown and Events stays null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using GalneRio.Service;
using GalneRio.Model;
using GalneRio.Helpers;
using System.Windows.Input;
using GalneRio.Common;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for ChooseNewEvent.xaml
    /// </summary>
    public partial class ChooseNewEvent : INotifyPropertyChanged
    {
        public const string EventSelectedPropertyName = "EventSelected";
        private Event _eventSelected = null;

        public const string EventsPropertyName = "Events";
        private SortableObservableCollection<Event> _events = null;

        public ChooseNewEvent()
        {
            InitializeComponent();
            // DataContext is set before Events is filled, so the later Events assignment reaches
            // the bindings through PropertyChanged.
            DataContext = this;
            EventSelected = null;
            List<Event> events = new List<Event>();
            try
            {
                // Any exception from the service or the ordering lands in the catch below. Events
                // is then never assigned and remains null rather than empty.
                events = WSIDataAccessService.Instance.GetAvailableEvents().OrderBy(e=>e.BeginDate).ToList();
                Events = new SortableObservableCollection<Event>(events);
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Un problème est survenu lors de la récupération des données. veuillez contacter votre administrateur");
            }
        }

        public Event EventSelected
        {
            get { return _eventSelected; }

            set
            {
                if (_eventSelected == value)
                    return;
                _eventSelected = value;
                OnPropertyChanged(EventSelectedPropertyName);
            }
        }

        public SortableObservableCollection<Event> Events
        {
            get { return _events; }

            set
            {
                if (_events == value)
                    return;
                _events = value;
                OnPropertyChanged(EventsPropertyName);
            }
        }

        #region Validate
        public ICommand ValidateCommand
        {
            get
            {
                if (this._validateCommand == null)
                {
                    // The second lambda is the command's can-execute test, so Validate is enabled
                    // only while CanValidate returns true.
                    this._validateCommand = new RelayCommand(param => this.Validate(), param => this.CanValidate());
                }
                return _validateCommand;
            }
        }
        private RelayCommand _validateCommand = null;
        public void Validate()
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }
        public bool CanValidate()
        {
            return EventSelected != null;
        }

        #endregion
        protected void OnPropertyChanged(String name)
        {
            //Ensures subscribers are handled properly
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;

    }


}
