/*
 * Keeps a club's identity fields and an observable list of its Licensed swimmers, to which
 * AddLicensed adds each swimmer at most once. ToXmi writes only the identity fields to a "Club"
 * XML element. The swimmer list is left out of that element.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace GalneRio.Model
{
    /// <summary>
    /// Equivalent à une équipe/un club de natation LenEx
    /// </summary>
    public class Club
    {
        int? _id;
        string _name;
        string _fullName;
        int? _affiliation;
        /// <summary>
        /// An ObservableCollection lets anything bound to the list see swimmers added or removed.
        /// </summary>
        ObservableCollection<Licensed> _licenseds;

        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }

        public int? Affiliation
        {
            get { return _affiliation; }
            set { _affiliation = value; }
        }

        /// <summary>
        /// Liste des nageurs appareutenant au club
        /// </summary>
        public ObservableCollection<Licensed> Licenseds
        {
            get 
            { 
                return _licenseds; 
            }
            set 
            { 
                _licenseds = value; 
            }
        }

        public Club()
        {
            // The constructor creates the collection up front so AddLicensed can be called at
            // once. Without it, Contains would throw NullReferenceException.
            Licenseds = new ObservableCollection<Licensed>();
        }

        /// <summary>
        /// Ajoute un nageur à la liste des nageurs
        /// </summary>
        /// <param name="lic"></param>
        public void AddLicensed(Licensed lic)
        {
            // Contains compares items with the Licensed type's own equality. Passing the same
            // instance twice stores it once, and the second call does nothing.
            if (!Licenseds.Contains(lic))
            {
                Licenseds.Add(lic);
            }
        }

        public XElement ToXmi()
        {
            // The nullable Id and Affiliation are passed as they are. If either one, Name or
            // FullName is null, XAttribute throws ArgumentNullException.
            return new XElement("Club",
                                            new XAttribute("Id", Id), 
                                            new XAttribute("Name", Name),
                                            new XAttribute("FullName", FullName),
                                            new XAttribute("Affiliation", Affiliation));
        }
    }
}
