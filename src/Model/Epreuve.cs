/*
 * Holds one event entry of a competition: its identity fields, the categories, teams and rounds
 * attached to it, and queries that pick which teams may take part. Teams are filtered either from
 * their engagements or from the results of the last round's heats. The engagement filters skip
 * forfeit teams and forfeit licensed athletes. The Add methods ignore entries whose Id is already
 * present, and ToXmi writes the entry with its teams and rounds as nested XML elements.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace GalneRio.Model
{
	public class Epreuve : IEqualityComparer<Epreuve>
	{
		private int? _id;
		private string _name;
		private int? _year;
		private ObservableCollection<Category> _categories;
		private int? _distance;
		private Gender _gender;
		private int? _number;
		private SpecialityType _type;
		private string _unit;
		private ObservableCollection<Team> _teams;
		private string _label;
		private ObservableCollection<Round> _rounds;

		public int? Id
		{
			get { return _id; }
			set
			{
				_id = value;
			}
		}

		public string Label
		{
			get { return _label; }
			set
			{
				_label = value;
			}
		}
		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
			}
		}
		public int? Year
		{
			get { return _year; }
			set
			{
				_year = value;
			}
		}

		public ObservableCollection<Category> Categories
		{
			get { return _categories; }
			set
			{
				_categories = value;
			}
		}
		public ObservableCollection<Round> Rounds
		{
			get { return _rounds; }
			set
			{
				_rounds = value;
			}
		}

		public int? Distance
		{
			get { return _distance; }
			set
			{
				_distance = value;
			}
		}
		public Gender Gender
		{
			get { return _gender; }
			set
			{
				_gender = value;
			}
		}
		public int? Number
		{
			get { return _number; }
			set
			{
				_number = value;
			}
		}
		public SpecialityType Type
		{
			get { return _type; }
			set
			{
				_type = value;
			}
		}
		public string Unit
		{
			get { return _unit; }
			set
			{
				_unit = value;
			}
		}
		public ObservableCollection<Team> Teams
		{
			get { return _teams; }
			set
			{
				_teams = value;
			}
		}

		/// <summary>
		/// Starts with three empty collections so the Add and query methods can run before anything
		/// is loaded.
		/// </summary>
		public Epreuve()
		{
			this.Categories = new ObservableCollection<Category>();
			this.Teams = new ObservableCollection<Team>();
			this.Rounds = new ObservableCollection<Round>();
		}

		/// <summary>
		/// "Dames" or "Messieurs" after the Gender, then the name parts after the first '-'.
		/// </summary>
		public void ComputeLabel()
		{
			// For any Gender other than Femme or Homme the current Label is kept and the name part
			// is appended to it.
			if (this.Gender == Gender.Femme)
			{
				this.Label = "Dames";
			}
			else if (this.Gender == Gender.Homme)
			{
				this.Label = "Messieurs";
			}

			// The label is built from the name parts after the first '-'.
			string[] nameParts = this.Name.Split('-');
			// For Name "A-B-C" the parts after the first '-' give nom "B C" and Label "Dames B C";
			// a Name with no '-' leaves nom empty, so Label ends with a trailing space.
			string nom = "";
			for (int i = 1; i < nameParts.Count(); i++)
			{
				nom += " " + nameParts[i];
			}
			nom = nom.Trim();
			this.Label += " " + nom;
		}

		public void AddCategory(Category cat)
		{
			// ToList copies the collection before Find; a category whose Id is already present is
			// ignored, as is null.
			if (cat != null && this.Categories.ToList().Find(c => c.Id == cat.Id) == null)
			{
				this.Categories.Add(cat);
			}
		}
		public void AddTeam(Team team)
		{
			if (team != null && this.Teams.ToList().Find(t => t.Id == team.Id) == null)
			{
				this.Teams.Add(team);
			}
		}
		public void AddRound(Round round)
		{
			// A round counts as a duplicate only when both Id and Number match, so two rounds
			// sharing an Id but with different Numbers are both kept.
			if (round != null &&
				this.Rounds.ToList().Find(r => (r.Id == round.Id) && (r.Number == round.Number)) == null)
			{
				this.Rounds.Add(round);
			}
		}
		public Team GetTeamById(int id)
		{
			// First throws InvalidOperationException when no team has that Id; null entries in
			// Teams are skipped.
			return (from team in this.Teams
					where (team != null && team.Id == id)
					select team
				   ).First<Team>();
		}
		public ObservableCollection<Team> GetAvailableTeamsByEngagements()
		{
			ObservableCollection<Team> teams = new ObservableCollection<Team>();
			// A team is kept if it is not forfeit and has at least one non-null engagement whose
			// athlete is not forfeit. The Contains check stops a team with several such
			// engagements from being added again, and the output keeps the order of Teams.
			foreach (Team t in this.Teams)
			{
				foreach (Engagement eng in t.Engagements)
				{
					if (!teams.Contains(t) && eng != null && !t.IsForfeit && !eng.Licensed.IsForfeit)
					{
						teams.Add(t);
					}
				}
			}
			return teams;
		}
		public ObservableCollection<Team> GetAvailableTeamsByCategoryAndEngagements(Category cat)
		{
			ObservableCollection<Team> teams = new ObservableCollection<Team>();
			foreach (Team t in this.Teams)
			{
				foreach (Engagement eng in t.Engagements)
				{
					// The athlete's Category is matched by Id, so a different Category object with
					// an equal Id still counts.
					if (!teams.Contains(t) && eng != null && !t.IsForfeit && !eng.Licensed.IsForfeit && eng.Licensed.Category.Id == cat.Id)
					{
						teams.Add(t);
					}
				}
			}
			return teams;
		}
		public ObservableCollection<Team> GetAvailableHeadTeamsByEngagements()
		{
			ObservableCollection<Team> teams = new ObservableCollection<Team>();
			foreach (Team t in this.Teams)
			{
				foreach (Engagement eng in t.Engagements)
				{
					if (!teams.Contains(t) && eng != null && !t.IsForfeit && !eng.Licensed.IsForfeit && t.IsHead)
					{
						teams.Add(t);
					}
				}
			}
			return teams;
		}
		public ObservableCollection<Team> GetAvailableHeadTeamsByCatAndEngagements(Category cat)
		{
			ObservableCollection<Team> teams = new ObservableCollection<Team>();
			foreach (Team t in this.Teams)
			{
				foreach (Engagement eng in t.Engagements)
				{
					// Unlike GetAvailableTeamsByCategoryAndEngagements, the category is compared
					// with == on the Category objects rather than by Id.
					if (!teams.Contains(t) && eng != null && !t.IsForfeit && !eng.Licensed.IsForfeit && t.IsHead && eng.Licensed.Category == cat)
					{
						teams.Add(t);
					}
				}
			}
			return teams;
		}
		public ObservableCollection<Team> GetAvailableTeamsByRound()
		{
			ObservableCollection<Team> teams = new ObservableCollection<Team>();
			// Last throws InvalidOperationException when Rounds is empty; only the most recent
			// round is read.
			Round prevRound = this.Rounds.Last<Round>();
			foreach (Heat h in prevRound.Heats)
			{
				foreach (HeatResult hr in h.HeatResults)
				{
					// A Perf whose minute, second and millisecond are all zero, e.g. 00:00.000, is
					// treated as having no time and is skipped; the hour part is not checked.
					if (hr != null && !hr.IsDisqualified && (hr.Perf.Minute != 0 || hr.Perf.Second != 0 || hr.Perf.Millisecond != 0))
					{
						teams.Add(hr.CurrentTeam);
					}
				}
			}
			return teams;
		}
		public ObservableCollection<Team> GetAvailableTeamsByCategory(Category cat)
		{
			ObservableCollection<Team> teams = new ObservableCollection<Team>();
			// Starts from the engagement-filtered teams, so forfeit teams are already gone; the
			// inner loop then tests each engagement's athlete birth year against the category
			// range.
			ObservableCollection<Team> availTeams = this.GetAvailableTeamsByEngagements();
			foreach (Team t in availTeams)
			{
				foreach (Engagement eng in t.Engagements)
				{
					// Birth years are compared inclusively. With MinBirth 2005 and MaxBirth 2008,
					// athletes born in 2005 through 2008 match. The Contains check keeps a team
					// with two matching athletes from being added twice.
					if (!teams.Contains(t) && cat.MinBirth <= eng.Licensed.BirthDate.Year && cat.MaxBirth >= eng.Licensed.BirthDate.Year)
					{
						teams.Add(t);
					}
				}
			}
			return teams;
		}
		public XElement ToXmi()
		{
			// Category Ids are joined with single spaces, e.g. Ids 3 and 7 give "3 7"; an empty
			// Categories gives an empty attribute.
			string categoryIds = "";
			foreach (Category c in this.Categories)
			{
				categoryIds += c.Id + " ";
			}
			categoryIds = categoryIds.TrimEnd();
			// Gender and Type are written as their integer enum values.
			XElement epreuveXMI =
				new XElement("Epreuve",
					new XAttribute("Id", Id),
					new XAttribute("Name", Name),
					new XAttribute("Distance", Distance),
					new XAttribute("Gender", (int)Gender),
					new XAttribute("Number", Number),
					new XAttribute("Type", (int)Type),
					new XAttribute("Unit", Unit),
					new XAttribute("Categories", categoryIds)
				);
			XElement teamsXmi = new XElement("Teams");
			foreach (Team t in this.Teams)
			{
				teamsXmi.Add(t.ToXmi());
			}
			epreuveXMI.Add(teamsXmi);

			XElement roundsXmi = new XElement("Rounds");
			foreach (Round r in this.Rounds)
			{
				roundsXmi.Add(r.ToXmi());
			}
			epreuveXMI.Add(roundsXmi);
			return epreuveXMI;
		}

		/// <summary>
		/// Explicit implementation, reachable only through an IEqualityComparer&lt;Epreuve&gt;
		/// reference. Two entries are equal when their Ids are equal, including when both Ids are
		/// null.
		/// </summary>
		bool IEqualityComparer<Epreuve>.Equals(Epreuve x, Epreuve y)
		{
			return x.Id == y.Id;
		}

		int IEqualityComparer<Epreuve>.GetHashCode(Epreuve obj)
		{
			// A null Id hashes to 0, which matches Equals treating two null Ids as equal.
			return obj.Id.GetHashCode();
		}
	}
}
