/*
 * Describes a swimmer category by optional identifier, name, year and birth-year bounds. ToXmi
 * writes these values out as attributes of a "Category" XML element.
 */
using System.Xml.Linq;

namespace GalneRio.Model
{
    /// <summary>
    /// Équivalent à une catégorie de nageurs LenEx
    /// </summary>
    public class Category
    {
        /// <summary>
        /// These fields are nullable, so a category can exist before its numbers are known, but
        /// ToXmi cannot be called until they are filled.
        /// </summary>
        int? _id;
        string _name;
        int? _year;
        int? _minBirth;
        int? _maxBirth;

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

        public int? Year
        {
            get { return _year; }
            set { _year = value; }
        }

        public int? MinBirth
        {
            get { return _minBirth; }
            set { _minBirth = value; }
        }

        public int? MaxBirth
        {
            get { return _maxBirth; }
            set { _maxBirth = value; }
        }

        /// <summary>
        /// Calling .Value on a null Id, Year, MinBirth or MaxBirth throws
        /// InvalidOperationException. A null Name makes XAttribute throw ArgumentNullException.
        /// </summary>
        public XElement ToXmi()
        {
            return new XElement("Category",
                                            new XAttribute("Id", Id.Value),
                                            new XAttribute("Name", Name),
                                            new XAttribute("Year", Year.Value),
                                            new XAttribute("MinBirth", MinBirth.Value),
                                            new XAttribute("MaxBirth", MaxBirth.Value));
        }
    }
}
