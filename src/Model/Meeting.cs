using System;
using System.ComponentModel;
using System.Xml.Linq;
using GalneRio.Helpers;

namespace GalneRio.Model
{
    /// <summary>
    /// Réunion: one session of the competition, holding its races (meeting elements) in running
    /// order.
    /// </summary>
    public class Meeting : INotifyPropertyChanged
    {
        Guid _id;
        int _number;
        string _label;
        SpecialityType _specialityType;
        /// <summary>
        /// Races of the session; a flat-water meeting holds only flat-water races, a coastal one only
        /// coastal races.
        /// </summary>
        SortableObservableCollection<MeetingElement> _meetingElements;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public int Number
        {
            get { return _number; }
            set
            {
                if (_number != value)
                {
                    _number = value;
                    OnPropertyChanged("Number");
                }
            }
        }

        /// <summary>
        /// Also the name of the meeting's folder beside the event file, where its sheets go.
        /// </summary>
        public string Label
        {
            get { return _label; }
            set
            {
                if (_label != value)
                {
                    _label = value;
                    OnPropertyChanged("Label");
                }
            }
        }

        public SpecialityType SpecialityType
        {
            get { return _specialityType; }
            set
            {
                if (_specialityType != value)
                {
                    _specialityType = value;
                    OnPropertyChanged("SpecialityType");
                }
            }
        }

        public SortableObservableCollection<MeetingElement> MeetingElements
        {
            get { return _meetingElements; }
            set
            {
                if (_meetingElements != value)
                {
                    _meetingElements = value;
                    OnPropertyChanged("MeetingElements");
                }
            }
        }

        public Meeting()
        {
            MeetingElements = new SortableObservableCollection<MeetingElement>();
        }

        public Meeting(Guid id, int number, string label, SpecialityType specialityType) : this()
        {
            this.Id = id;
            this.Number = number;
            this.Label = label;
            this.SpecialityType = specialityType;
        }

        /// <summary>
        /// The elements are written inside; their rounds are saved with their race.
        /// </summary>
        public XElement ToXmi()
        {
            XElement meetingElements = new XElement("MeetingElements");
            foreach (MeetingElement me in MeetingElements)
            {
                if (me != null)
                {
                    meetingElements.Add(me.ToXmi());
                }
            }
            return new XElement("Meeting",
                new XAttribute("Id", this.Id),
                new XAttribute("Number", this.Number),
                new XAttribute("Label", this.Label),
                new XAttribute("SpecialityType", (int)this.SpecialityType),
                meetingElements);
        }
    }
}
