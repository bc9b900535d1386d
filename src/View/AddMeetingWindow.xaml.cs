/*
 * Asks for the name and speciality type of a new meeting in the current event, binding the window
 * to itself. The constructor numbers the meeting one past the highest existing meeting number and
 * uses that number in a default name. It then offers the two speciality types, with EauPlate
 * preselected. OK is enabled only while the name is non-empty, and it closes the dialog with a
 * true result.
 */
using GalneRio.Common;
using GalneRio.Model;
using GalneRio.Service;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace GalneRio.View
{
    /// <summary>
    /// Interaction logic for AddMeetingWindow.xaml
    /// </summary>
    public partial class AddMeetingWindow : Window, INotifyPropertyChanged
    {
        #region Properties
        private string _meetingName = "";
        public string MeetingName
        {
            get { return _meetingName; }
            set
            {
                if (_meetingName == value) return;
                _meetingName = value;
                OnPropertyChanged(MeetingNamePropertyName);
            }
        }

        public const string MeetingNamePropertyName = "MeetingName";


        private ObservableCollection<SpecialityType> _specialityTypes= new ObservableCollection<SpecialityType>();
        public ObservableCollection<SpecialityType> SpecialityTypes
        {
            get { return _specialityTypes; }
            set
            {
                if (_specialityTypes == value) return;
                _specialityTypes = value;
                OnPropertyChanged(SpecialityTypesPropertyName);
            }
        }

        public const string SpecialityTypesPropertyName = "SpecialityTypes";


        public const string MeetingTypePropertyName = "MeetingType";
        /// <summary>
        /// Preselected choice, matching one of the two entries the constructor adds to
        /// SpecialityTypes.
        /// </summary>
        private SpecialityType _meetingType= SpecialityType.EauPlate;
        public SpecialityType MeetingType
        {
            get { return _meetingType; }
            set
            {
                if (_meetingType == value) return;
                _meetingType = value;
                OnPropertyChanged(MeetingTypePropertyName);
            }
        }

        public void Ok()
        {
            this.DialogResult = true;
        }

        public bool CanOk()
        {
            // Only the name is checked; the meeting type keeps its default if the user does not
            // change it.
            return !string.IsNullOrEmpty(this.MeetingName);
        }

        #endregion

        #region Commands

        private RelayCommand _okCommand;
        public System.Windows.Input.ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new RelayCommand(
                        param => this.Ok(),
                        param => this.CanOk()
                    );
                }
                return _okCommand;
            }

        }
        #endregion

        public AddMeetingWindow()
        {
            int max = 0;
            // Max throws on an empty sequence, so with no meetings max stays 0 and the first
            // meeting gets number 1.
            if(DataAccessService.Instance.CurrentEvent.Meetings.Count>0)
                max = DataAccessService.Instance.CurrentEvent.Meetings.Max(m => m.Number);
            // Holds one past the highest number: meetings numbered 1, 2 and 4 give max 4 and
            // MaxMeetingNumber 5.
            this.MaxMeetingNumber = max + 1;
            // The name is only an editable default; with the example above it reads "Reunion 5".
            this.MeetingName = "Reunion " + this.MaxMeetingNumber;
            this.SpecialityTypes.Add(SpecialityType.Cotier);
            this.SpecialityTypes.Add(SpecialityType.EauPlate);
            this.InitializeComponent();
            this.DataContext = this;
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

        public const string MaxMeetingNumberPropertyName = "MaxMeetingNumber";
        private int _maxMeetingNumber;
        public int MaxMeetingNumber
        {
            get { return _maxMeetingNumber; }
            set
            {
                if (_maxMeetingNumber == value) return;
                _maxMeetingNumber = value;
                OnPropertyChanged(MaxMeetingNumberPropertyName);
            }
        }
        #endregion
    }
}
