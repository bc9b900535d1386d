/*
 * Models a team whose members are the Licensed entries of its engagements. Nearly every
 * member-based property calls GetRelatedLicenseds on each read, which rebuilds the member list
 * from Engagements in order, and then joins one value per member, mostly with newlines, so values
 * for the same member sit on the same line across properties. The forfeit flags raise
 * PropertyChanged for bound views, and ToXmi writes the team and its engagements to XML.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace GalneRio.Model
{
    public class Team : INotifyPropertyChanged
    {

        /// <summary>
        /// Taken from the first member only, or null when there are no engagements; the clubs of
        /// the other members are not compared.
        /// </summary>
        public Club Club
        {
            get
            {
                var list = GetRelatedLicenseds().ToList();
                if (list.Count > 0)
                {
                    return list.First().Club;
                }
                else { return null; }
            }
        }

        /// <summary>
        /// Same rule as Club: the first member's category, or null for a team without engagements.
        /// </summary>
        public Category Category
        {
            get
            {
                var list = GetRelatedLicenseds().ToList();
                if (list.Count > 0)
                {
                    return list.First().Category;
                }
                else { return null; }
            }
        }
        #region Props

        /// <summary>
        /// One last name per member, separated by newlines in engagement order, e.g. two members
        /// give "LAST1\nLAST2"; the counter only keeps the separator off the first entry, and an
        /// empty team gives an empty string.
        /// </summary>
        public string LastName
        {
            get
            {
                string res = "";
                var i = 0;
                foreach (Licensed lic in GetRelatedLicenseds())
                {
                    if (i != 0)
                    {
                        res += "\n";
                    }
                    res += lic.LastName;
                    i++;
                }
                return res;
            }
        }

        /// <summary>
        /// Built exactly like LastName, so line n of each property belongs to the same member.
        /// </summary>
        public string FirstName
        {
            get
            {
                string res = "";
                var i = 0;
                foreach (Licensed lic in GetRelatedLicenseds())
                {
                    if (i != 0)
                    {
                        res += "\n";
                    }
                    res += lic.FirstName;
                    i++;
                }
                return res;
            }
        }

        /// <summary>
        /// Unlike Club, this indexes the first member directly, so it needs at least one
        /// engagement, and an empty team makes the read throw.
        /// </summary>
        public string ClubName
        {
            get { return GetRelatedLicenseds()[0].Club.Name; }
        }

        public string Year
        {
            get
            {
                string res = "";
                var i = 0;
                foreach (Licensed lic in GetRelatedLicenseds())
                {
                    if (i != 0)
                    {
                        res += "\n";
                    }
                    // Only the four-digit birth year of each member is kept.
                    res += lic.BirthDate.ToString("yyyy");
                    i++;
                }
                return res;
            }
        }

        public string CategoryName
        {
            get
            {
                ObservableCollection<Licensed> licenseds = GetRelatedLicenseds();
                string res = "";
                var i = 0;
                foreach (Licensed lic in licenseds)
                {
                    if (i != 0)
                    {
                        res += "\n";
                    }
                    // One category name per member, so a team mixing categories shows several
                    // lines, while Category reports only the first.
                    res += lic.Category.Name;
                    i++;
                }
                return res;
            }
        }

        public string OrderNumber
        {
            get
            {
                string res = "";
                var i = 0;
                foreach (Licensed lic in GetRelatedLicenseds())
                {
                    if (i != 0)
                    {
                        res += "\n";
                    }
                    res += lic.OrderNumber;
                    i++;
                }
                return res;
            }
        }

        public string Nationality
        {
            get
            {
                ObservableCollection<Licensed> licenseds = GetRelatedLicenseds();
                var res = "FRA";
                // Only the first member decides: a Nationality of 279 gives "FRA" and any other
                // value gives "OTH"; an empty team makes the index throw.
                if (licenseds[0].Nationality != 279) { res = "OTH"; }
                return res;
            }
        }

        public string LicenseNumberResult
        {
            get
            {
                ObservableCollection<Licensed> licenseds = GetRelatedLicenseds();
                string res = "";
                var i = 0;
                foreach (Licensed lic in licenseds)
                {
                    if (i != 0)
                    {
                        res += ",";
                    }
                    // Members are comma-separated here: a member whose Type is "licencie"
                    // contributes its Number, and any other member contributes "inv|" with last
                    // and first name, e.g. "N,inv|LAST|FIRST" for one licensed member and one
                    // other member.
                    res += lic.Type == "licencie" ? lic.Number : "inv|" + lic.LastName + "|" + lic.FirstName;
                    i++;
                }
                return res;
            }
        }

        public ObservableCollection<Engagement> Engagements
        {
            get { return _engagements; }
            set { _engagements = value; }
        }

        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public Epreuve Epreuve
        {
            get { return _epreuve; }
            set { _epreuve = value; }
        }

        public bool IsForfeit
        {
            get { return _isForfeit; }
            set
            {
                // Only a real change updates the field and raises PropertyChanged, so assigning
                // the same value again notifies nothing.
                if (_isForfeit != value)
                {
                    _isForfeit = value;
                    OnPropertyChanged("IsForfeit");
                    if (Engagements.Count > 0)
                    {
                        foreach (Engagement eng in Engagements)
                        {
                            bool isForfeit = eng.Team.IsForfeit;
                        }
                    }
                }
            }
        }

        public bool IsHead
        {
            get { return _isHead; }
            set { _isHead = value; }
        }

        /// <summary>
        /// Separate from IsForfeit, with the same notify-on-change rule; this class never links the
        /// two.
        /// </summary>
        public bool IsForfeitFinal
        {
            get { return _isForfeitFinal; }
            set
            {
                if (_isForfeitFinal != value)
                {
                    _isForfeitFinal = value;
                    OnPropertyChanged("IsForfeitFinal");

                }
            }
        }

        #endregion

        #region Var

        private ObservableCollection<Engagement> _engagements;
        private Epreuve _epreuve;
        private int? _id;
        private bool _isForfeit;
        private bool _isHead;

        private bool _isForfeitFinal;
        private Club _club;
        private Category _category;

        /// <summary>
        /// Initializes a new instance of the <see cref="Team" /> class.
        /// </summary>
        public Team()
        {
            // Engagements is created before the flags because the IsForfeit setter reads it on a
            // change; assigning false matches the field defaults, so no event fires here.
            Engagements = new ObservableCollection<Engagement>();
            IsForfeit = false;
            IsHead = false;
            IsForfeitFinal = false;
        }

        /// <summary>
        /// Adds the engagement.
        /// </summary>
        /// <param name="eng">The eng.</param>
        public void AddEngagement(Engagement eng)
        {
            // Contains uses Engagement's default equality, so adding an engagement that is already
            // present does nothing.
            if (!Engagements.Contains(eng))
            {
                Engagements.Add(eng);
            }
        }

        /// <summary>
        /// Removes the engagement.
        /// </summary>
        /// <param name="eng">The eng.</param>
        public void RemoveEngagement(Engagement eng)
        {
            // Removing an engagement that is not present does nothing.
            if (Engagements.Contains(eng))
            {
                Engagements.Remove(eng);
            }
        }

        /// <summary>
        /// Gets the related licenseds.
        /// </summary>
        public ObservableCollection<Licensed> GetRelatedLicenseds()
        {
            // A fresh collection is built on each call, so callers get a snapshot they can change
            // without touching Engagements, and every property read repeats this walk.
            var res = new ObservableCollection<Licensed>();
            foreach (Engagement e in Engagements)
            {
                res.Add(e.Licensed);
            }
            return res;
        }

        #endregion

        /// <summary>
        /// Converts the team to an XML element.
        /// </summary>
        public XElement ToXmi()
        {
            var engagements = new XElement("Engagements");
            foreach (Engagement x in Engagements)
            {
                if (x != null)
                {
                    engagements.Add(x.ToXmi());
                }
            }

            // Unlike Round, the flags go through bool.ToString(), so they read "True"/"False" with
            // a capital; null engagements are skipped above.
            return new XElement("Team"
                                , new XAttribute("Id", Id)
                                , new XAttribute("IsForfeit", IsForfeit.ToString())
                                , new XAttribute("IsHead", IsHead.ToString())
                                , new XAttribute("IsForfeitFinal", IsForfeitFinal.ToString())
                                , engagements);
        }

        #region Events

        // Create the OnPropertyChanged method to raise the event 
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so a subscriber leaving between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
