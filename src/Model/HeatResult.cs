/*
 * Records one team's entry in a heat: lane, positions, recorded and entry times, and
 * qualification, disqualification and forfeit flags. Only a change to Perf raises PropertyChanged,
 * so bindings to the other properties are not refreshed by their setters. ToXmi writes the result
 * with its team both as an Id attribute and as a nested team element.
 */
using System;
using System.ComponentModel;
using System.Xml.Linq;
using GalneRio.Helpers;

namespace GalneRio.Model
{
	public class HeatResult : INotifyPropertyChanged
	{
		private Team _currentTeam;
		private bool _isDisqualified;
		private bool _isQualified;
		private DateTime _engPerf;
		private int _position;
		private int _resultPosition;
		/// <summary>
		/// Lanes start at 1 until set.
		/// </summary>
		private int _lane = 1;
		private Heat _heat;
		private string _disqDescription = "";
		private bool _isForfeit = false;
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Copies the event to a local first so a handler removed between the null check and the
		/// call cannot cause a NullReferenceException.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}
		public const string PerfPropertyName = "Perf";
		private DateTime _perf;

		public Team CurrentTeam
		{
			get { return _currentTeam; }
			set
			{
				_currentTeam = value;
			}
		}
		public bool IsDisqualified
		{
			get { return _isDisqualified; }
			set
			{
				_isDisqualified = value;
			}
		}
		public bool IsQualified
		{
			get { return _isQualified; }
			set {
				_isQualified = value;
			}
		}
		public DateTime Perf
		{
			get { return _perf; }
			set
			{
				// Assigning the same time again raises no event.
				if (_perf != value)
				{
					_perf = value;
					OnPropertyChanged(PerfPropertyName);
				}
			}
		}
		public DateTime EngPerf
		{
			get { return _engPerf; }
			set
			{
				_engPerf = value;
			}
		}
		public int Position
		{
			get { return _position; }
			set
			{
				_position = value;
			}
		}
		public int ResultPosition
		{
			get { return _resultPosition; }
			set
			{
				_resultPosition = value;
			}
		}
		public int Lane
		{
			get { return _lane; }
			set
			{
				_lane = value;
			}
		}
		public Heat Heat
		{
			get { return _heat; }
			set
			{
				_heat = value;
			}
		}
		public string DisqDescription
		{
			get { return _disqDescription; }
			set
			{
				_disqDescription = value;
			}
		}
		public bool IsForfeit
		{
			get { return _isForfeit; }
			set
			{
				_isForfeit = value;
			}
		}
		public XElement ToXmi()
		{
			XElement curTeam = new XElement("CurrentTeam");
			// CurrentTeam must be set before serializing, because both its Id and its full XML are
			// read. Heat and ResultPosition are not written.
			curTeam.Add(this.CurrentTeam.ToXmi());

			return new XElement("HeatResult",
					new XAttribute(PerfPropertyName, DateUtil.FormatTime(this.Perf)),
					new XAttribute("EngPerf", DateUtil.FormatTime(this.EngPerf)),
					new XAttribute("CurrentTeam", this.CurrentTeam.Id),
					new XAttribute("IsDisqualified", this.IsDisqualified),
					new XAttribute("IsQualified", this.IsQualified),
					new XAttribute("Position", this.Position),
					new XAttribute("Lane", this.Lane),
					new XAttribute("DisqDescription", this.DisqDescription),
					new XAttribute("IsForfeit", this.IsForfeit),
					curTeam
				);
		}
	}
}
