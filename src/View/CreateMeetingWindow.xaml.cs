/*
 * Asks how many meetings to create for the current event and builds that many numbered meetings.
 * The count starts at the number of calendar days the event spans. OkCommand turns that text into
 * a fresh list in Meetings, and ValidateCommand closes the dialog with a true result once that
 * list is non-empty. The order matters: Validate is enabled only after Ok has produced at least
 * one meeting. Specialities holds the two speciality values offered to the view.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using GalneRio.Common;
using System.Collections.ObjectModel;
using GalneRio.Model;
using GalneRio.Helpers;
using GalneRio.Service;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for CreateMeetingWindow.xaml
    /// </summary>
    public partial class CreateMeetingWindow : INotifyPropertyChanged
    {
        public const string NbMeetingPropertyName = "NbMeeting";
        /// <summary>
        /// Kept as a string and parsed only when Ok runs, so any text can sit here between edits.
        /// </summary>
        private string _nbMeeting = "0";

        /// <summary>
        /// RaisePropertyChanged property.
        /// </summary>
        public string NbMeeting
        {
            get
            {
                return _nbMeeting;
            }

            set
            {
                if (_nbMeeting == value)
                {
                    return;
                }

                _nbMeeting = value;
                OnPropertyChanged(NbMeetingPropertyName);
            }
        }

        public const string MeetingsPropertyName = "Meetings";
        private ObservableCollection<Meeting> _meetings = new ObservableCollection<Meeting>();

        /// <summary>
        /// RaisePropertyChanged property.
        /// </summary>
        public ObservableCollection<Meeting> Meetings
        {
            get
            {
                return _meetings;
            }
            set
            {
                if (_meetings == value)
                {
                    return;
                }
                _meetings = value;
                OnPropertyChanged(MeetingsPropertyName);
            }
        }

        public CreateMeetingWindow()
        {
            InitializeComponent();

            // CurrentEvent must already be set on the data service, since its dates are read here
            // with no null check.
            TimeSpan duration = DataAccessService.Instance.CurrentEvent.EndDate - DataAccessService.Instance.CurrentEvent.BeginDate;
            // Days counts whole days in the span, and one is added so both end days count. An
            // event from 10:00 on one day to 10:00 two days later gives 2 + 1 = 3 meetings. Ending
            // at 09:00 on that last day gives only 1 + 1 = 2.
            int nbDays = duration.Days + 1;
            NbMeeting = nbDays.ToString();

            Specialities.Add(SpecialityType.Cotier);
            Specialities.Add(SpecialityType.EauPlate);

            DataContext = this;
        }


        #region Ok
        public ICommand OkCommand
        {
            get
            {
                if (this._okCommand == null)
                {
                    this._okCommand = new RelayCommand(param => this.Ok(), param => this.CanOk());
                }
                return _okCommand;
            }
        }
        private RelayCommand _okCommand = null;
        public void Ok()
        {
            // The same collection is cleared and refilled rather than replaced, so its own change
            // notifications update the view and each Ok discards the previous batch.
            Meetings.Clear();
            int nbMeetings = 0;
            // Text that does not parse leaves nbMeetings at 0, and a zero or negative count creates no
            // meetings, which keeps Valider disabled.
            int.TryParse(NbMeeting, out nbMeetings);
            Meeting meeting = null;
            for (int i = 1; i <= nbMeetings;i++)
            {
                // Meetings are numbered from 1 and named after their number. Each gets a new Guid
                // and the EauPlate speciality, whatever Specialities offers. With the text "3"
                // this yields Réunion 1, Réunion 2 and Réunion 3.
                meeting = new Meeting(Guid.NewGuid(), i, "Réunion " + i, SpecialityType.EauPlate);
                Meetings.Add(meeting);
            }

        }
        public bool CanOk()
        {
            // Only empty text disables Ok; text such as "abc" still enables it and then yields no
            // meetings.
            return !string.IsNullOrEmpty(NbMeeting);
        }

        #endregion

        #region Validate
        public ICommand ValidateCommand
        {
            get
            {
                if (this._validateCommand == null)
                {
                    this._validateCommand = new RelayCommand(param => this.Validate(), param => this.CanValidate());
                }
                return _validateCommand;
            }
        }
        private RelayCommand _validateCommand = null;
        public void Validate()
        {
            this.DialogResult = true;
        }
        public bool CanValidate()
        {
            return Meetings.Count > 0;
        }

        #endregion

        public const string SpecialitiesPropertyName = "Specialities";
        private ObservableCollection<SpecialityType> _specialities = new ObservableCollection<SpecialityType>();

        /// <summary>
        /// RaisePropertyChanged property.
        /// </summary>
        public ObservableCollection<SpecialityType> Specialities
        {
            get
            {
                return _specialities;
            }
            set
            {
                if (_specialities == value)
                {
                    return;
                }
                _specialities = value;
                OnPropertyChanged(SpecialitiesPropertyName);
            }
        }

        #region INotifyPropertyChanged

        protected void OnPropertyChanged(String name)
        {
            //Ensures subscribers are handled properly
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
