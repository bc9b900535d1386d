/*
 * Groups a swim style's identifier, name and abbreviation with the list of Epreuve objects filed
 * under it. The properties are plain accessors with no validation.
 */
using System.Collections.Generic;

namespace GalneRio.Model
{
    /// <summary>
    /// Style de nage et épreuves associées
    /// </summary>
    public class AresStyle
    {
        int _idStyle;
        string _style = "";
        string _styleAbrev = "";
        /// <summary>
        /// The list is created with the object, so Epreuves is non-null until a caller assigns
        /// null. The setter replaces the whole list rather than its contents.
        /// </summary>
        List<Epreuve> _epreuves = new List<Epreuve>();

        public int IdStyle
        {
            get { return _idStyle; }
            set { _idStyle = value; }
        }

        public string Style
        {
            get { return _style; }
            set { _style = value; }
        }

        public string StyleAbrev
        {
            get { return _styleAbrev; }
            set { _styleAbrev = value; }
        }

        public List<Epreuve> Epreuves
        {
            get { return _epreuves; }
            set { _epreuves = value; }
        }

    }
}
