// Stand-in for the engine's console high-score system (Quasar.GameUtils.XBLIG.Scores): records, sorted lists, local save/load; no network peers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.Storage;
using Quasar.Global;

namespace Quasar.GameUtils.XBLIG.Scores
{
    /// <summary>
    /// A high-score record that can be written to a text line ("gamer;ticks;...") or a binary stream.
    /// </summary>
    public class XBLIGHighscore : Highscore
    {
        /// <summary>An empty record (to be read from data).</summary>
        public XBLIGHighscore()
        {
        }

        /// <summary>A record by <paramref name="gamer"/> made at <paramref name="when"/>.</summary>
        public XBLIGHighscore(string gamer, DateTime when, bool isLocal)
            : base(gamer, when, isLocal)
        {
        }

        /// <summary>The record as one ';'-separated line.</summary>
        public string Encode()
        {
            var sb = new StringBuilder();
            DoEncode(sb);
            return sb.ToString();
        }

        /// <summary>Reads the record from a line made by <see cref="Encode"/>; false when malformed. The record is then not local.</summary>
        public bool Decode(string text)
        {
            if (text == null || !DoDecode(text.Split(';')))
            {
                return false;
            }
            IsLocal = false;
            return true;
        }

        /// <summary>Writes the two base fields: gamer and time (ticks).</summary>
        protected virtual void DoEncode(StringBuilder sb)
        {
            sb.Append(Gamer.Replace(';', ' '));
            sb.Append(';');
            sb.AppendNumber(When.Ticks);
        }

        /// <summary>Reads the two base fields (indexes 0 and 1); false when they are missing or malformed.</summary>
        protected virtual bool DoDecode(string[] data)
        {
            long ticks;
            if (data == null || data.Length < 2
                || !long.TryParse(data[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks)
                || ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
            {
                return false;
            }
            Gamer = data[0];
            When = new DateTime(ticks);
            return true;
        }

        /// <summary>A check value over the record's fields.</summary>
        public virtual long CheckSum
        {
            get { return When.Ticks / 10000000 + Gamer.Length; }
        }

        /// <summary>Writes gamer, time (ticks) and the local flag.</summary>
        public virtual void Write(BinaryWriter wr)
        {
            wr.Write(Gamer);
            wr.Write(When.Ticks);
            wr.Write(IsLocal);
        }

        /// <summary>Reads what <see cref="Write"/> wrote; false when the data is not valid.</summary>
        public virtual bool Read(BinaryReader rd)
        {
            string gamer = rd.ReadString();
            long ticks = rd.ReadInt64();
            bool isLocal = rd.ReadBoolean();
            if (ticks < DateTime.MinValue.Ticks || ticks > DateTime.MaxValue.Ticks)
            {
                return false;
            }
            Gamer = gamer;
            When = new DateTime(ticks);
            IsLocal = isLocal;
            return true;
        }
    }

    /// <summary>
    /// Keeps the scores sorted (best first, by the record's own comparison) and builds the lists per period:
    /// the local lists (this console's scores) and the aggregate lists (pruned with isAggregate set).
    /// </summary>
    public class ScoreOrganizer<T> where T : XBLIGHighscore, new()
    {
        private readonly List<T> scores = new List<T>();
        private readonly Dictionary<ScorePeriod, List<T>> localLists = new Dictionary<ScorePeriod, List<T>>();
        private readonly Dictionary<ScorePeriod, List<T>> aggregateLists = new Dictionary<ScorePeriod, List<T>>();
        private bool dirty = true;
        private DateTime builtDay;

        /// <summary>The manager this organizer belongs to (set by the manager's constructor).</summary>
        public XBLIGScoreManager<T> ScoreManager { get; internal set; }

        /// <summary>Every stored score of this console, best first.</summary>
        public List<T> Scores { get { return scores; } }

        /// <summary>
        /// How many entries a list of <paramref name="period"/> keeps (1000). The lists hold every mode
        /// and player count together, so the limit is generous enough that one group cannot crowd out the others.
        /// </summary>
        public virtual int MaxEntryCount(ScorePeriod period)
        {
            return 1000;
        }

        /// <summary>Tells friends about a score (nothing to tell here).</summary>
        public virtual void NotifyScores(PlayerIndex who)
        {
        }

        /// <summary>
        /// Trims a sorted list of <paramref name="period"/> (already limited to that period) to
        /// <see cref="MaxEntryCount"/> entries.
        /// </summary>
        public virtual void CheckPrune(List<T> list, ScorePeriod period, bool isAggregate)
        {
            int max = MaxEntryCount(period);
            if (list.Count > max)
            {
                list.RemoveRange(max, list.Count - max);
            }
        }

        /// <summary>
        /// Fills <paramref name="space"/> with the list for <paramref name="searchMode"/> and
        /// <paramref name="period"/> and returns how many entries it holds.
        /// </summary>
        protected virtual int GetHighscores(List<T> space, SearchMode searchMode, PlayerIndex playerIndex, ScorePeriod period)
        {
            space.Clear();
            switch (searchMode)
            {
                case SearchMode.Local:
                    space.AddRange(LocalHighscores(period));
                    break;
                case SearchMode.Friends:
                    foreach (T h in AggregateHighscores(period))
                    {
                        if (h.IsLocal)
                        {
                            space.Add(h);
                        }
                    }
                    break;
                default:
                    space.AddRange(AggregateHighscores(period));
                    break;
            }
            return space.Count;
        }

        /// <summary>Public entry to <see cref="GetHighscores"/> (as overridden by the game).</summary>
        public int QueryHighscores(List<T> space, SearchMode searchMode, PlayerIndex playerIndex, ScorePeriod period)
        {
            return GetHighscores(space, searchMode, playerIndex, period);
        }

        /// <summary>This console's scores of <paramref name="period"/>, best first, pruned.</summary>
        public List<T> LocalHighscores(ScorePeriod period)
        {
            Rebuild();
            return localLists[period];
        }

        /// <summary>The aggregate list of <paramref name="period"/>, best first, pruned with isAggregate set.</summary>
        public List<T> AggregateHighscores(ScorePeriod period)
        {
            Rebuild();
            return aggregateLists[period];
        }

        /// <summary>Inserts a score in order (after equal ones) and prunes the stored list.</summary>
        public void AddScore(T score)
        {
            if (score == null)
            {
                return;
            }
            int index = 0;
            while (index < scores.Count && Compare(scores[index], score) <= 0)
            {
                index++;
            }
            scores.Insert(index, score);
            CheckPrune(scores, ScorePeriod.AllTime, false);
            dirty = true;
        }

        private static int Compare(T a, T b)
        {
            var comparable = a as IComparable<T>;
            return comparable != null ? comparable.CompareTo(b) : a.CompareTo(b);
        }

        private void Rebuild()
        {
            DateTime now = DateTime.Now;
            if (!dirty && builtDay == now.Date && localLists.Count > 0)
            {
                return;
            }

            foreach (ScorePeriod period in (ScorePeriod[])Enum.GetValues(typeof(ScorePeriod)))
            {
                var local = new List<T>();
                foreach (T h in scores)
                {
                    if (h.IsInPeriod(period, now))
                    {
                        local.Add(h);
                    }
                }
                var aggregate = new List<T>(local);
                CheckPrune(local, period, false);
                CheckPrune(aggregate, period, true);
                localLists[period] = local;
                aggregateLists[period] = aggregate;
            }

            dirty = false;
            builtDay = now.Date;
        }
    }

    /// <summary>
    /// Records new scores into its organizer and keeps them in the save folder (loaded on the
    /// first <see cref="Update"/>, written by <see cref="Save"/>). No network peers exist here,
    /// so there is nothing to exchange.
    /// </summary>
    public class XBLIGScoreManager<T> where T : XBLIGHighscore, new()
    {
        /// <summary>Name of the scores file in the save folder.</summary>
        public const string FileName = "Highscores.dat";

        private const int FileVersion = 1;

        private readonly ScoreOrganizer<T> organizer;
        private readonly NetworkSessionProperties properties;
        private bool loaded;

        /// <summary>A manager for sessions matching <paramref name="properties"/> (may be null) using <paramref name="organizer"/>.</summary>
        public XBLIGScoreManager(NetworkSessionProperties properties, ScoreOrganizer<T> organizer)
        {
            this.properties = properties;
            this.organizer = organizer;
            organizer.ScoreManager = this;
            Enabled = true;
        }

        /// <summary>The organizer holding the lists.</summary>
        public ScoreOrganizer<T> ScoreOrganizer { get { return organizer; } }

        /// <summary>Whether scores are exchanged with peers (kept; there are no peers).</summary>
        public bool Enabled { get; set; }

        /// <summary>Records a new score (the saved scores are loaded first if that has not happened yet).</summary>
        public void SetNewScore(T score)
        {
            EnsureLoaded();
            organizer.AddScore(score);
        }

        /// <summary>Loads the saved scores on the first call; peer exchange would run here (none).</summary>
        public void Update()
        {
            EnsureLoaded();
            // The exchange with peers would run here while Enabled; there are no peers.
        }

        /// <summary>The aggregate list of <paramref name="period"/>, best first.</summary>
        public List<T> AggregateHighscores(ScorePeriod period)
        {
            return organizer.AggregateHighscores(period);
        }

        /// <summary>
        /// Writes every stored score to the save folder through the storage manager: at once, or,
        /// while saving is held back (during a stage), as soon as it is allowed again.
        /// </summary>
        public void Save()
        {
            EnsureLoaded();
            StorageManager.Instance.Post(Write);
        }

        private void Write(StorageContainer container, object state)
        {
            using (Stream stream = container.CreateFile(FileName))
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(FileVersion);
                writer.Write(organizer.Scores.Count);
                foreach (T h in organizer.Scores)
                {
                    h.Write(writer);
                }
            }
        }

        private void EnsureLoaded()
        {
            if (!loaded)
            {
                loaded = true;
                StorageManager.Instance.Exec(Read);
            }
        }

        private void Read(StorageContainer container, object state)
        {
            if (!container.FileExists(FileName))
            {
                return;
            }

            // Scores recorded before loading are kept; loaded ones are merged in order.
            try
            {
                using (Stream stream = container.OpenFile(FileName, FileMode.Open))
                using (var reader = new BinaryReader(stream, Encoding.UTF8))
                {
                    if (reader.ReadInt32() != FileVersion)
                    {
                        return;
                    }
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        var h = new T();
                        if (!h.Read(reader))
                        {
                            break;
                        }
                        organizer.AddScore(h);
                    }
                }
            }
            catch (IOException)
            {
                // A damaged or cut file keeps whatever was read before the damage.
            }
        }
    }
}
