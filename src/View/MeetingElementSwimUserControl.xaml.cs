using GalneRio.Model;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GalneRio.View
{
    /// <summary>
    /// Logique d'interaction pour MeetingElementSwimUserControl.xaml
    /// </summary>
    public partial class MeetingElementSwimUserControl : UserControl, INotifyPropertyChanged
    {
        #region Bindable Properties  
        public const string MeetingElementHeatsPropertyName = "MeetingElementHeats";        
        private ObservableCollection<Heat> _meetingElementHeats = new ObservableCollection<Heat>();
        public ObservableCollection<Heat> MeetingElementHeats
        {
            get
            {
                return _meetingElementHeats;
            }

            set
            {
                if (_meetingElementHeats == value)
                {
                    return;
                }

                _meetingElementHeats = value;

                // Update bindings, no broadcast
                OnPropertyChanged(MeetingElementHeatsPropertyName);
            }
        }

        public const string CurrentMeetingElementPropertyName = "CurrentMeetingElement";
        private MeetingElement _currentMeetingElement;
        public MeetingElement CurrentMeetingElement
        {
            get
            {
                return _currentMeetingElement;
            }

            set
            {
                // Setting the same element again shows its heats as they now are.
                _currentMeetingElement = value;

                // The heats shown are those of the element's own round. With none, or no element,
                // an empty list is shown, and it is not attached to the event.
                Round round = value != null ? value.Round : null;
                if (round != null)
                {
                    MeetingElementHeats = round.Heats;
                }
                else
                {
                    MeetingElementHeats = new ObservableCollection<Heat>();
                }
                 
                // Update bindings, no broadcast
                OnPropertyChanged(CurrentMeetingElementPropertyName);
            }
        }
      
        #endregion
        public MeetingElementSwimUserControl()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        #region NotifyChange       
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

        #region Window Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion
    }
}
