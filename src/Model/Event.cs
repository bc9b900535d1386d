/*
 * Holds the settings of one competition: dates, place, organizer, pool type, lane count, and its
 * list of meetings. It also holds the rules for running rounds and ranking, kept separately for
 * individual and relay races. Values are plain stored properties with no change notification or
 * checks. ToXmi turns the whole event, meetings included, into one XML element, but only when an
 * organizer is set, because the organizer's Id is written as the Club attribute.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace GalneRio.Model
{
	public class Event
	{
		private int? _id;
		private TypeBassin _typeBassin;
		private Club _organizer;
		private DateTime _beginDate;
		private string _description;
		private DateTime _endDate;
		private string _location;
		private DateTime _entryLimiteDate;
		private int? _nbOfficial;
		private string _name;
		private TypePlanEau _typePlanEau;
		private SpecialityType _speciality;
		private string _tarif;
		private int _year;
		/// <summary>
		/// The round and ranking flags come in individual and relay pairs with the same defaults:
		/// round by time and rank over all categories on, the other two off. The constructor's
		/// optional parameters repeat these defaults, so both construction paths start alike.
		/// </summary>
		private bool _isRoundByTime = true;
		private bool _isRoundByFinal = false;
		private bool _isRankedByCategories = false;
		private bool _isRankedAllCategories = true;
		private bool _isRelayRoundByTime = true;
		private bool _isRelayRoundByFinal = false;
		private bool _isRelayRankedByCategories = false;
		private bool _isRelayRankedAllCategories = true;
		/// <summary>
		/// No constructor parameter sets this flag, so it stays false unless the setter is used;
		/// ToXmi still writes it.
		/// </summary>
		private bool _isRegroupSeniorAndMaster = false;
		/// <summary>
		/// Backs the NbLines property; 5 matches the default of the constructor's nbLane parameter.
		/// </summary>
		private int _nbLanes = 5;
		/// <summary>
		/// Like the regroup flag, this has no constructor parameter and starts at 3 on both
		/// construction paths.
		/// </summary>
		private int _nbLicensedByClub = 3;
		private bool _hasAres = false;
		private string _aresPath = "";
		private string _videoPath = "";
		/// <summary>
		/// Initialised here so an event built with the parameterless constructor already has an
		/// empty meeting list; the full constructor replaces it with a new empty one.
		/// </summary>
		private ObservableCollection<Meeting> _meetings = new ObservableCollection<Meeting>();

		public int NbLicensedByClub
		{
			get { return _nbLicensedByClub; }
			set
			{
				_nbLicensedByClub = value;
			}
		}
		public int NbLines
		{
			get { return _nbLanes; }
			set
			{
				_nbLanes = value;
			}
		}
		public bool IsRoundByTime
		{
			get { return _isRoundByTime; }
			set
			{
				_isRoundByTime = value;
			}
		}
		public bool IsRoundByFinal
		{
			get { return _isRoundByFinal; }
			set
			{
				_isRoundByFinal = value;
			}
		}
		public bool IsRankedByCategories
		{
			get { return _isRankedByCategories; }
			set
			{
				_isRankedByCategories = value;
			}
		}
		public bool IsRankedAllCategories
		{
			get { return _isRankedAllCategories; }
			set
			{
				_isRankedAllCategories = value;
			}
		}
		public bool IsRelayRoundByTime
		{
			get { return _isRelayRoundByTime; }
			set
			{
				_isRelayRoundByTime = value;
			}
		}
		public bool IsRelayRoundByFinal
		{
			get { return _isRelayRoundByFinal; }
			set
			{
				_isRelayRoundByFinal = value;
			}
		}
		public bool IsRelayRankedByCategories
		{
			get { return _isRelayRankedByCategories; }
			set
			{
				_isRelayRankedByCategories = value;
			}
		}
		public bool IsRelayRankedAllCategories
		{
			get { return _isRelayRankedAllCategories; }
			set
			{
				_isRelayRankedAllCategories = value;
			}
		}
		public bool IsRegroupSeniorAndMaster
		{
			get { return _isRegroupSeniorAndMaster; }
			set
			{
				_isRegroupSeniorAndMaster = value;
			}
		}
		public int? Id
		{
			get { return _id; }
			set
			{
				_id = value;
			}
		}
		public TypeBassin TypeBassin
		{
			get { return _typeBassin; }
			set
			{
				_typeBassin = value;
			}
		}
		public Club Organizer
		{
			get { return _organizer; }
			set
			{
				_organizer = value;
			}
		}
		public DateTime BeginDate
		{
			get { return _beginDate; }
			set
			{
				_beginDate = value;
			}
		}
		public string Description
		{
			get { return _description; }
			set
			{
				_description = value;
			}
		}
		public DateTime EndDate
		{
			get { return _endDate; }
			set
			{
				_endDate = value;
			}
		}
		public string Location
		{
			get { return _location; }
			set
			{
				_location = value;
			}
		}
		public DateTime EntryLimiteDate
		{
			get { return _entryLimiteDate; }
			set
			{
				_entryLimiteDate = value;
			}
		}
		public int? NbOfficial
		{
			get { return _nbOfficial; }
			set
			{
				_nbOfficial = value;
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
		public TypePlanEau TypePlanEau
		{
			get { return _typePlanEau; }
			set
			{
				_typePlanEau = value;
			}
		}
		public SpecialityType Speciality
		{
			get { return _speciality; }
			set
			{
				_speciality = value;
			}
		}
		public string Tarif
		{
			get { return _tarif; }
			set
			{
				_tarif = value;
			}
		}
		public int Year
		{
			get { return _year; }
			set
			{
				_year = value;
			}
		}
		public bool HasAres
		{
			get { return _hasAres; }
			set
			{
				_hasAres = value;
			}
		}
		public string AresPath
		{
			get { return _aresPath; }
			set
			{
				_aresPath = value;
			}
		}
		public string VideoPath
		{
			get { return _videoPath; }
			set
			{
				_videoPath = value;
			}
		}
		public ObservableCollection<Meeting> Meetings
		{
			get { return _meetings; }
			set
			{
				_meetings = value;
			}
		}
		/// <summary>
		/// Keeps every field initializer default; string and reference fields without one, such as
		/// Name, Location and Organizer, start as null.
		/// </summary>
		public Event()
		{
		}

		/// <summary>
		/// Copies each argument into its property. A caller may give only the first fourteen
		/// arguments and keep the defaults for lanes, the round and ranking flags, the Ares
		/// settings and the video path.
		/// </summary>
		public Event(int? id,
			string name,
			Club organizer,
			DateTime beginDate,
			DateTime endDate,
			DateTime entryDate,
			string description,
			string location,
			int? nbOfficial,
			string tarif,
			int year,
			TypeBassin typeBassin,
			TypePlanEau typePlanEau,
			SpecialityType speciality,
			int nbLane = 5,
			bool isRoundByTime = true,
			bool isRoundByFinal = false,
			bool isRankedByCategories = false,
			bool isRankedAllCategories = true,
			bool isRelayRoundByTime = true,
			bool isRelayRoundByFinal = false,
			bool isRelayRankedByCategories = false,
			bool isRelayRankedAllCategories = true,
			bool hasAres = false,
			string aresPath = "",
			string videoPath = ""
			)
		{
			this.Id = id;
			this.Name = name;
			this.Organizer = organizer;
			this.BeginDate = beginDate;
			this.EndDate = endDate;
			// The entryDate parameter feeds EntryLimiteDate.
			this.EntryLimiteDate = entryDate;
			this.NbLines = nbLane;
			this.Description = description;
			this.Location = location;
			this.NbOfficial = nbOfficial;
			this.Tarif = tarif;
			this.Year = year;
			this.TypeBassin = typeBassin;
			this.TypePlanEau = typePlanEau;
			this.Speciality = speciality;
			this.IsRoundByTime = isRoundByTime;
			this.IsRoundByFinal = isRoundByFinal;
			this.IsRankedByCategories = isRankedByCategories;
			this.IsRankedAllCategories = isRankedAllCategories;
			this.IsRelayRoundByTime = isRelayRoundByTime;
			this.IsRelayRoundByFinal = isRelayRoundByFinal;
			this.IsRelayRankedByCategories = isRelayRankedByCategories;
			this.IsRelayRankedAllCategories = isRelayRankedAllCategories;
			this.HasAres = hasAres;
			this.AresPath = aresPath;
			this.VideoPath = videoPath;
			this.Meetings = new ObservableCollection<Meeting>();
		}

		public XElement ToXmi()
		{
			// With no organizer the method returns null instead of an element, so callers must
			// expect null.
			if (this.Organizer != null)
			{
				XElement meetings = new XElement("Meetings");
				// Null meetings are skipped; each remaining one adds its own element, in list
				// order, and the Meetings element is appended last inside Event.
				foreach (Meeting m in this.Meetings)
				{
					if (m != null)
					{
						meetings.Add(m.ToXmi());
					}
				}
				// The dates use ToShortDateString, which depends on the current culture. A file
				// written under one culture may read back differently under another. The flags are
				// written as "True" or "False". An unset NbOfficial is left out.
				return new XElement("Event",
					new XAttribute("Id", this.Id),
					new XAttribute("Club", this.Organizer.Id),
					new XAttribute("BeginDate", this.BeginDate.ToShortDateString()),
					new XAttribute("EndDate", this.EndDate.ToShortDateString()),
					new XAttribute("Location", this.Location),
					new XAttribute("Description", this.Description),
					new XAttribute("EntryLimiteDate", this.EntryLimiteDate.ToShortDateString()),
					this.NbOfficial.HasValue ? new XAttribute("NbOfficial", this.NbOfficial) : null,
					new XAttribute("Name", this.Name),
					new XAttribute("TypePlanEau", (int)this.TypePlanEau),
					new XAttribute("TypeBassin", (int)this.TypeBassin),
					new XAttribute("Speciality", (int)this.Speciality),
					new XAttribute("Tarif", this.Tarif),
					new XAttribute("Year", this.Year),
					new XAttribute("IsRoundByFinal", this.IsRoundByFinal.ToString()),
					new XAttribute("IsRoundByTime", this.IsRoundByTime.ToString()),
					new XAttribute("IsRankedAllCategories", this.IsRankedAllCategories.ToString()),
					new XAttribute("IsRankedByCategories", this.IsRankedByCategories.ToString()),
					new XAttribute("IsRelayRoundByFinal", this.IsRelayRoundByFinal.ToString()),
					new XAttribute("IsRelayRoundByTime", this.IsRelayRoundByTime.ToString()),
					new XAttribute("IsRelayRankedAllCategories", this.IsRelayRankedAllCategories.ToString()),
					new XAttribute("IsRelayRankedByCategories", this.IsRelayRankedByCategories.ToString()),
					new XAttribute("IsRegroupSeniorAndMaster", this.IsRegroupSeniorAndMaster.ToString()),
					new XAttribute("NbLines", this.NbLines.ToString()),
					new XAttribute("NbLicensedByClub", this.NbLicensedByClub.ToString()),
					new XAttribute("HasAres", this.HasAres.ToString()),
					new XAttribute("AresPath", this.AresPath.ToString()),
					new XAttribute("VideoPath", this.VideoPath.ToString()),
					meetings
				);
			}
			return null;
		}
	}
}
