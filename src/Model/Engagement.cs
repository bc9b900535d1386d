using System;
using GalneRio.Helpers;

namespace GalneRio.Model
{
    /// <summary>
    /// Définit un engagement en compéition, c'est à dire la participation d'un athlète à une épreuve
    /// </summary>
    public class Engagement
    {
        /// <summary>
        /// L'identifiant de l'engagement tel qu'il apparaît dans l'entête de la compétition (fichier ENG)
        /// </summary>
        int _id;
        /// <summary>
        /// Il s'agit de la date de l'engagement. Il est nécessaire d'avoir une date, car un athlète peut s'engager deux fois sur la
        /// même épreuve
        /// </summary>
        DateTime _perf;
        /// <summary>
        /// L'athlète engagé
        /// </summary>
        Licensed _licensed;
        /// <summary>
        /// L'équipe engagée
        /// </summary>
        Team _team;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Two engagements of one athlete in the same event are told apart by this value, as the
        /// field comment says.
        /// </summary>
        public DateTime Perf
        {
            get { return _perf; }
            set { _perf = value; }
        }

        public Licensed Licensed
        {
            get { return _licensed; }
            set { _licensed = value; }
        }

        public Team Team
        {
            get { return _team; }
            set { _team = value; }
        }

        public Engagement()
        {

        }

        /// <summary>
        /// Licensed must be set; Team is not saved, so an engagement with only a team throws here.
        /// </summary>
        public System.Xml.Linq.XElement ToXmi()
        {
            return new System.Xml.Linq.XElement("Engagement",
                                            new System.Xml.Linq.XAttribute("Id", Id),
                                            new System.Xml.Linq.XAttribute("Perf", DateUtil.FormatTime(Perf)),
                                            new System.Xml.Linq.XAttribute("Licensed", Licensed.Number));
        }
    }
}
