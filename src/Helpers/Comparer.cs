using System;
using System.Linq;
using GalneRio.Model;

namespace GalneRio.Helpers
{
    /// <summary>
    /// Comparisons used to sort the model for rankings, sheets and lists. A time of 00:00.00 means
    /// no time and a position of 0 means unplaced: both go after the timed and placed entries.
    /// </summary>
    public static class Comparer
    {
        public static int CompareClubByName(Club x, Club y)
        {
            return string.Compare(x.Name, y.Name);
        }

        public static int CompareEpreuveByName(Epreuve x, Epreuve y)
        {
            return string.Compare(x.Name, y.Name);
        }

        public static int CompareHeatByNumber(Heat x, Heat y)
        {
            return x.Number.CompareTo(y.Number);
        }

        public static int CompareHeatResultByLane(HeatResult x, HeatResult y)
        {
            return x.Lane.CompareTo(y.Lane);
        }

        public static int CompareMeetingElementByOrder(MeetingElement x, MeetingElement y)
        {
            return x.Order.CompareTo(y.Order);
        }

        /// <summary>
        /// By club name, then last and first name.
        /// </summary>
        public static int CompareLicensedByClub(Licensed x, Licensed y)
        {
            int res = string.Compare(x.Club.Name, y.Club.Name);
            if (res == 0)
            {
                res = string.Compare(x.LastName, y.LastName);
            }
            if (res == 0)
            {
                res = string.Compare(x.FirstName, y.FirstName);
            }
            return res;
        }

        /// <summary>
        /// Start order: the order number of the team's first member.
        /// </summary>
        public static int CompareHeatResultByFirstOrderNumber(HeatResult x, HeatResult y)
        {
            return FirstOrderNumber(x.CurrentTeam).CompareTo(FirstOrderNumber(y.CurrentTeam));
        }

        /// <summary>
        /// Fastest first; forfeits, disqualifications and results without a time come last and are
        /// equal to each other.
        /// </summary>
        public static int CompareHeatResultByPerf(HeatResult x, HeatResult y)
        {
            bool xRanked = !x.IsForfeit && !x.IsDisqualified && HasTime(x.Perf);
            bool yRanked = !y.IsForfeit && !y.IsDisqualified && HasTime(y.Perf);
            if (xRanked && yRanked)
            {
                return x.Perf.CompareTo(y.Perf);
            }
            return yRanked.CompareTo(xRanked);
        }

        public static int CompareHeatResultByPosition(HeatResult x, HeatResult y)
        {
            return ComparePosition(x.Position, y.Position);
        }

        public static int CompareResultByPosition(Result x, Result y)
        {
            return ComparePosition(x.Position, y.Position);
        }

        public static int CompareResultByTime(Result x, Result y)
        {
            return CompareHeatResultByPerf(x.HeatResult, y.HeatResult);
        }

        /// <summary>
        /// Entry time of the first member, fastest first, no time last.
        /// </summary>
        public static int CompareTeamByEngagementPerf(Team x, Team y)
        {
            return CompareTime(EntryTime(x), EntryTime(y));
        }

        public static int CompareEngagementByPerf(Engagement x, Engagement y)
        {
            return CompareTime(x.Perf, y.Perf);
        }

        private static int CompareTime(DateTime x, DateTime y)
        {
            if (HasTime(x) && HasTime(y))
            {
                return x.CompareTo(y);
            }
            return HasTime(y).CompareTo(HasTime(x));
        }

        private static int ComparePosition(int x, int y)
        {
            if (x != 0 && y != 0)
            {
                return x.CompareTo(y);
            }
            return (y != 0).CompareTo(x != 0);
        }

        private static bool HasTime(DateTime time)
        {
            return time.Minute != 0 || time.Second != 0 || time.Millisecond != 0;
        }

        private static DateTime EntryTime(Team team)
        {
            Engagement first = team.Engagements.FirstOrDefault();
            return first != null ? first.Perf : default(DateTime);
        }

        private static int FirstOrderNumber(Team team)
        {
            Engagement first = team.Engagements.FirstOrDefault();
            return first != null ? first.Licensed.OrderNumber : 0;
        }
    }
}
