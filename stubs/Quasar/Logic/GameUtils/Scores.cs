// Stand-in for the engine's high-score records (Quasar.GameUtils.Scores): periods, search modes, the base record.
using System;

namespace Quasar.GameUtils.Scores
{
    /// <summary>
    /// The time span a high-score list covers, in whole calendar days up to today.
    /// </summary>
    public enum ScorePeriod
    {
        /// <summary>Every score.</summary>
        AllTime,
        /// <summary>Today and the 29 days before.</summary>
        Monthly,
        /// <summary>Today and the 6 days before.</summary>
        Weekly,
        /// <summary>Today.</summary>
        Daily
    }

    /// <summary>
    /// Which scores a list query returns.
    /// </summary>
    public enum SearchMode
    {
        /// <summary>All of this console's scores.</summary>
        Local,
        /// <summary>The aggregate list (every known gamer's best; here only this console's, as there are no peers).</summary>
        Global,
        /// <summary>The aggregate entries of gamers known to this console (its local gamers).</summary>
        Friends
    }

    /// <summary>
    /// One high-score record: who, when, and whether it was made on this console.
    /// </summary>
    public class Highscore : IComparable<Highscore>
    {
        /// <summary>When set, lower scores rank first (used by subclasses' comparisons).</summary>
        public static bool ReverseOrder { get; set; }

        private string gamer = "";
        private DateTime when;
        private bool isLocal;

        /// <summary>An empty record (to be read from data).</summary>
        public Highscore()
        {
        }

        /// <summary>A record by <paramref name="gamer"/> made at <paramref name="when"/>.</summary>
        public Highscore(string gamer, DateTime when, bool isLocal)
        {
            this.gamer = gamer ?? "";
            this.when = when;
            this.isLocal = isLocal;
        }

        /// <summary>The gamer's name.</summary>
        public string Gamer { get { return gamer; } protected set { gamer = value ?? ""; } }

        /// <summary>When the score was made.</summary>
        public DateTime When { get { return when; } protected set { when = value; } }

        /// <summary>Whether the score was made on this console.</summary>
        public bool IsLocal { get { return isLocal; } set { isLocal = value; } }

        /// <summary>Whether the record belongs to the named gamer (case-insensitive).</summary>
        public bool CompareGamer(string name)
        {
            return string.Equals(gamer, name ?? "", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Whether the record falls into <paramref name="period"/> as seen on the day of <paramref name="now"/>.</summary>
        public bool IsInPeriod(ScorePeriod period, DateTime now)
        {
            switch (period)
            {
                case ScorePeriod.Daily: return when.Date > now.Date.AddDays(-1);
                case ScorePeriod.Weekly: return when.Date > now.Date.AddDays(-7);
                case ScorePeriod.Monthly: return when.Date > now.Date.AddDays(-30);
                default: return true;
            }
        }

        /// <summary>
        /// Tie-break order for records that rank equal otherwise: the older record first, then by gamer name.
        /// A negative result sorts this record first.
        /// </summary>
        public int CompareTo(Highscore other)
        {
            if (other == null)
            {
                return -1;
            }
            int byTime = when.CompareTo(other.when);
            if (byTime != 0)
            {
                return byTime;
            }
            return string.CompareOrdinal(gamer, other.gamer);
        }

        /// <summary>Same gamer and same time.</summary>
        public bool Equals(Highscore other)
        {
            return other != null && other.when == when && CompareGamer(other.gamer);
        }
    }
}
