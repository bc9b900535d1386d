/*
 * Models one round of an event: its heats, the number of places that qualify, and links to its
 * Epreuve, Category and MeetingElement. Heats are kept in an ObservableCollection that the
 * constructor creates and AddHeat fills, refusing repeated heat numbers. The two GetAvailableTeams
 * methods walk every heat's results to collect the teams that go through, and ToXmi writes the
 * round together with each heat's own XML.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace GalneRio.Model
{
    public class Round
    {
        #region Props

        private string _label="";
        private Guid _id;

        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public ObservableCollection<Heat> Heats
        {
            get { return _heats; }
            set { _heats = value; }
        }

        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        /// <summary>
        /// Places up to and including this value qualify in GetAvailableTeams and
        /// GetAvailableTeamsByCategory.
        /// </summary>
        public int QualifiedNumber
        {
            get { return _qualifiedNumber; }
            set { _qualifiedNumber = value; }
        }

        public Epreuve Epreuve
        {
            get { return _epreuve; }
            set { _epreuve = value; }
        }

        public Category Category
        {
            get { return _category; }
            set { _category = value; }
        }

        public bool IsFinished
        {
            get { return _isFinished; }
            set { _isFinished = value; }
        }

        public RoundType RoundType
        {
            get { return _roundType; }
            set { _roundType = value; }
        }

        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        public MeetingElement MeetingElement
        {
            get { return _meetingElement; }
            set { _meetingElement = value; }
        }

        #endregion

        private ObservableCollection<Heat> _heats;
        private int _number;
        private int _qualifiedNumber;
        private Epreuve _epreuve;
        private Category _category;
        private bool _isFinished;
        private RoundType _roundType;
        private MeetingElement _meetingElement;

        /// <summary>
        /// Initializes a new instance of the <see cref="Round" /> class.
        /// </summary>
        public Round()
        {
            // Heats must exist before AddHeat, the team queries or ToXmi iterate it.
            Heats = new ObservableCollection<Heat>();
            Label = "";
        }

        /// <summary>
        /// Adds the heat.
        /// </summary>
        /// <param name="heat">The heat.</param>
        public void AddHeat(Heat heat)
        {
            // A null heat, or one whose Number is already used, is dropped silently; e.g. with
            // heats 1 and 2 present, adding another heat 2 leaves the round unchanged.
            if (heat != null && Heats.ToList().Find(h => h.Number == heat.Number) == null)
            {
                Heats.Add(heat);
            }
        }

        /// <summary>
        /// Gets the available teams.
        /// </summary>
        public ObservableCollection<Team> GetAvailableTeams()
        {
            ObservableCollection<Team> availableTeams = new ObservableCollection<Team>();
            // A result passes if its position is within QualifiedNumber or it is flagged
            // qualified, and a disqualification always excludes it; e.g. with QualifiedNumber 3,
            // positions 1 to 3 pass and position 5 passes only if IsQualified. Teams come in heat
            // order, then result order, and duplicates are not removed.
            foreach (Team team in (from h in Heats
                                   from hr in h.HeatResults
                                   where (hr.Position <= QualifiedNumber || hr.IsQualified) && !hr.IsDisqualified
                                   select hr.CurrentTeam).ToList())
                availableTeams.Add(team);
            return availableTeams;
        }

        public ObservableCollection<Team> GetAvailableTeamsByCategory(Category cat)
        {
            ObservableCollection<Team> availableTeams = new ObservableCollection<Team>();
            // Same rule, plus a category filter read from each heat's ParentRound and compared by
            // Id, so every heat needs a parent round with a category, and cat must not be null.
            foreach (Team team in (from h in Heats
                                       from hr in h.HeatResults
                                       where 
                                       (hr.Position <= QualifiedNumber || hr.IsQualified) && 
                                       !hr.IsDisqualified
                                       && h.ParentRound.Category.Id == cat.Id
                                       select hr.CurrentTeam).ToList())
                availableTeams.Add(team);
            return availableTeams;
        }

        /// <summary>
        /// Converts the round to an XML element.
        /// </summary>
        public XElement ToXmi()
        {
            var heats = new XElement("Heats");
            string categorie;
            XAttribute categoryAttribute;

            foreach (Heat x in Heats)
            {
                if (x != null)
                {
                    heats.Add(x.ToXmi());
                }
            }
            // A missing category is written as "0" and a missing meeting element as an empty
            // string, so both attributes are always present.
            categorie = "0";
            if (Category != null)
            {
                categorie = Category.Id.ToString();
            }
            string meetingElementId = "";
            if (MeetingElement != null)
            {
                meetingElementId = MeetingElement.Id.ToString();
            }
            categoryAttribute = new XAttribute("Category", categorie);
            // XAttribute converts the values itself: the booleans become lowercase "true"/"false"
            // and RoundType becomes its enum name; null heats were skipped above.
            return new XElement("Round"
                                , new XAttribute("Id", Id)
                                , new XAttribute("Number", Number)
                                , new XAttribute("QualifiedNumber", QualifiedNumber)
                                , new XAttribute("IsFinished", IsFinished)
                                , new XAttribute("RoundType", RoundType)
                                , new XAttribute("Label", Label)
                                , new XAttribute("MeetingElement", meetingElementId)
                                , categoryAttribute
                                , heats);

        }

        public void Remove()
        {
        }
    }
}
