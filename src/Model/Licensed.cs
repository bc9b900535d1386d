/*
 * Describes a licensed athlete: identity, birth date, gender, club, category, and the engagements
 * that place the athlete in teams. Marking the athlete forfeit spreads to every team reached
 * through those engagements, and the team availability queries in Epreuve then leave those teams
 * out. ToXmi writes the identity and flags as attributes, and AddEngagement ignores an engagement
 * whose Id is already listed.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace GalneRio.Model
{
	public class Licensed : INotifyPropertyChanged
	{
		private string _type;
		private string _number;
		private string _firstName;
		private string _lastName;
		private int? _nationality;
		private DateTime _birthDate;
		private Gender _gender;
		private Club _club;
		private bool _isForfeit;
		private int _orderNumber;
		private ObservableCollection<Engagement> _engagements;
		private Category _category;
		private bool _isOfficial;
		/// <summary>
		/// Last name comes first, e.g. LastName "A" and FirstName "B" give "A B".
		/// </summary>
		public string FullName
		{
			get { return this.LastName + " " + this.FirstName; }
		}

		public int OrderNumber
		{
			get { return _orderNumber; }
			set
			{
				_orderNumber = value;
			}
		}
		public bool IsOfficial
		{
			get { return _isOfficial; }
			set
			{
				_isOfficial = value;
			}
		}
		public bool IsForfeit
		{
			get { return _isForfeit; }
			set
			{
				// Notifies and cascades only on a real change; the athlete's own notification is
				// raised before the teams are updated.
				if (_isForfeit != value)
				{
					_isForfeit = value;
					OnPropertyChanged("IsForfeit");
					if (this.Engagements != null && this.Engagements.Count > 0)
						foreach (Engagement eng in this.Engagements)
						{
							// Every engaged team takes this athlete's value, so clearing forfeit
							// here also clears it on teams that another athlete's forfeit had
							// marked. Each engagement must have a Team.
							eng.Team.IsForfeit = value;
						}
				}
			}
		}
		public string Type
		{
			get { return _type; }
			set
			{
				_type = value;
			}
		}
		public string Number
		{
			get { return _number; }
			set
			{
				_number = value;
			}
		}
		public string FirstName
		{
			get { return _firstName; }
			set
			{
				_firstName = value;
			}
		}
		public string LastName
		{
			get { return _lastName; }
			set
			{
				_lastName = value;
			}
		}
		public int? Nationality
		{
			get { return _nationality; }
			set
			{
				_nationality = value;
			}
		}
		public DateTime BirthDate
		{
			get { return _birthDate; }
			set
			{
				_birthDate = value;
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
		public Club Club
		{
			get { return _club; }
			set
			{
				_club = value;
			}
		}
		public Category Category
		{
			get { return _category; }
			set
			{
				_category = value;
			}
		}
		public ObservableCollection<Engagement> Engagements
		{
			get { return _engagements; }
			set
			{
				_engagements = value;
			}
		}

		/// <summary>
		/// Setting IsForfeit to false changes nothing because the field already defaults to false,
		/// so no event is raised and no cascade runs. Type defaults to "licencie" on this path
		/// only.
		/// </summary>
		public Licensed()
		{
			IsForfeit = false;
			IsOfficial = false;
			Engagements = new ObservableCollection<Engagement>();
			Type = "licencie";
		}

		/// <summary>
		/// Category is not set here and stays null; Type comes from the caller.
		/// </summary>
		public Licensed(string number, string lastName, string firstName, DateTime birthDate, Gender gender, Club club, int orderNumber, int? nationality, string type, bool isHead)
		{
			this.Number = number;
			this.LastName = lastName;
			this.FirstName = firstName;
			this.BirthDate = birthDate;
			this.Club = club;
			this.OrderNumber = orderNumber;
			this.Nationality = nationality;
			this.Gender = gender;
			this.Type = type;
			this.IsForfeit = false;
			this.IsOfficial = false;
			this.Engagements = new ObservableCollection<Engagement>();
		}

		public XElement ToXmi()
		{
			// A null Nationality is written as 0, and Club must be set because its Id is read.
			// Category and Engagements are not written.
			return new XElement("Licensed",
				new XAttribute("Type", this.Type),
				new XAttribute("Number", this.Number),
				new XAttribute("FirstName", this.FirstName),
				new XAttribute("LastName", this.LastName),
				new XAttribute("Nationality", this.Nationality.HasValue ? this.Nationality.Value : 0),
				new XAttribute("BirthDate", this.BirthDate.ToShortDateString()),
				new XAttribute("Gender", (int)this.Gender),
				new XAttribute("Club", this.Club.Id),
				new XAttribute("IsForfeit", this.IsForfeit.ToString()),
				new XAttribute("IsOfficial", this.IsOfficial.ToString()),
				new XAttribute("OrderNumber", this.OrderNumber.ToString())
			);
		}

		public void AddEngagement(Engagement eng)
		{
			// An engagement whose Id is already in the list is ignored, as is null.
			if (eng != null && Engagements.ToList().Find(e => e.Id == eng.Id) == null)
			{
				Engagements.Add(eng);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
	}
}
