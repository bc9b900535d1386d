using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace GalneRio.Model
{
    /// <summary>
    /// One race of a meeting: an épreuve, its round type and, for a race split by category, that
    /// category, at a place (Order) in the meeting's running order.
    /// </summary>
    public class MeetingElement : INotifyPropertyChanged
    {
        Guid _id;
        Epreuve _epreuve;
        /// <summary>
        /// Place in the meeting, from 1; 0 means not placed yet.
        /// </summary>
        int _order;
        Meeting _meeting;
        RoundType _roundType;
        /// <summary>
        /// Null means every category of the race.
        /// </summary>
        Category _category;
        ObservableCollection<Round> _rounds;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Rounds refer to their element by this Id in the event file.
        /// </summary>
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public Epreuve Epreuve
        {
            get { return _epreuve; }
            set { _epreuve = value; }
        }

        public int Order
        {
            get { return _order; }
            set
            {
                if (_order != value)
                {
                    _order = value;
                    OnPropertyChanged("Order");
                }
            }
        }

        public Meeting Meeting
        {
            get { return _meeting; }
            set { _meeting = value; }
        }

        public RoundType RoundType
        {
            get { return _roundType; }
            set
            {
                if (_roundType != value)
                {
                    _roundType = value;
                    OnPropertyChanged("RoundType");
                }
            }
        }

        public Category Category
        {
            get { return _category; }
            set { _category = value; }
        }

        public ObservableCollection<Round> Rounds
        {
            get { return _rounds; }
            set { _rounds = value; }
        }

        /// <summary>
        /// The element's round, null until its heats are generated.
        /// </summary>
        public Round Round
        {
            get { return Rounds.FirstOrDefault(); }
        }

        /// <summary>
        /// The race's label, then the category when the element has one, then the round type, for
        /// example "Dames  50m nage libre Minime - Finales".
        /// </summary>
        public string Label
        {
            get
            {
                string label = Epreuve.Label;
                if (Category != null)
                {
                    label += " " + Category.Name;
                }
                return label + " - " + RoundType;
            }
        }

        /// <summary>
        /// Every new element gets its own Id.
        /// </summary>
        public MeetingElement()
        {
            Id = Guid.NewGuid();
            Rounds = new ObservableCollection<Round>();
        }

        public bool HasRound()
        {
            return Rounds.Count > 0;
        }

        /// <summary>
        /// The rounds leave the race too, since the event file saves them under their race.
        /// </summary>
        public void RemoveRounds()
        {
            foreach (Round round in Rounds)
            {
                if (Epreuve != null)
                {
                    Epreuve.Rounds.Remove(round);
                }
            }
            Rounds.Clear();
        }

        /// <summary>
        /// The race and the category are written as ids, "0" for no category.
        /// </summary>
        public XElement ToXmi()
        {
            return new XElement("MeetingElement",
                new XAttribute("Id", this.Id),
                new XAttribute("Order", this.Order),
                new XAttribute("Epreuve", this.Epreuve.Id),
                new XAttribute("RoundType", this.RoundType),
                new XAttribute("Category", this.Category != null ? this.Category.Id.ToString() : "0"));
        }
    }
}
