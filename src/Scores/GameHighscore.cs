/*
 * Extends XBLIGHighscore with a mode, level, player count and score, and handles these four fields
 * in every form the entry takes: delimited text, binary stream, checksum, sort order and equality.
 * DoEncode appends them after the base fields, and DoDecode reads them back from positions 2 to 5
 * of the split data. Write and Read stream them after the base data in the same order. CompareTo
 * ranks by mode, then players, then score, then level, and leaves full ties to the base
 * comparison.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

using Quasar.Global;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.XBLIG;
using Quasar.GameUtils.XBLIG.Scores;
using System.IO;
using Quasar.ContentPipeline;

using AvatarPanic.Items.Game.HUD;
using AvatarPanic.Logic.Stage;

using AvatarPanic.Logic.Mode.Campaign;
using AvatarPanic.Logic.Mode.Panic;


namespace AvatarPanic.Scores
{
	/// <summary>
	/// XBLIGHighscore extension.
	/// Each instance in this class represents a single, individual match.
	/// </summary>
	sealed class GameHighscore : XBLIGHighscore, IComparable<GameHighscore>, IEquatable<GameHighscore>
	{
		/// <summary>
		/// Modes are stored as their integer values (Tour 0, Panic 1), so reordering them changes
		/// how saved entries decode.
		/// </summary>
		public enum Modes
		{
			Tour,
			Panic
		}

		Modes mode;
		int level;
		int numPlayers;
		long score;

		public Modes Mode { get { return this.mode; } }
		public int Level { get { return this.level; } }
		public int NumPlayers { get { return this.numPlayers; } }
		public long Score { get { return this.score; } }

		/// <summary>
		/// Leaves all four fields at their defaults until DoDecode or Read fills them.
		/// </summary>
		public GameHighscore() { }

		public GameHighscore(string gamertag, DateTime when, Modes mode, int level, int numPlayers, long score, bool isLocal)
			: base(gamertag, when, isLocal)
		{
			this.mode = mode;
			this.level = level;
			this.numPlayers = numPlayers;
			this.score = score;
		}

		protected override void DoEncode(System.Text.StringBuilder sb)
		{
			base.DoEncode(sb);

			// Each field is preceded by ';', giving the order mode, level, players, score after
			// the base text.
			sb.Append(";");
			sb.AppendNumber((int)this.mode);

			sb.Append(";");
			sb.AppendNumber(this.level);

			sb.Append(";");
			sb.AppendNumber(this.numPlayers);

			sb.Append(";");
			sb.AppendNumber(this.score);
		}

		public override long CheckSum
		{
			// All integer division. For score 1000, two players, mode Panic (1) and level 3, the
			// first term is 1003 * 3 / 7 = 429. Level 0 makes that term zero.
			get { return (this.score + this.numPlayers + (int)this.mode) * this.level / 7 + this.When.Ticks / 13687124537 + this.Gamer.GetHashCode() / 4; }
		}

		protected override bool DoDecode(string[] data)
		{
			bool res = base.DoDecode(data);
			if (!res) return false;

			// Fewer than six entries fails the decode and leaves this class's fields unchanged.
			if (data.Length < 6) return false;

			this.mode = (Modes)GameMath.ParseInt(data[2]);
			this.level = GameMath.ParseInt(data[3]);
			this.numPlayers = GameMath.ParseInt(data[4]);
			this.score = GameMath.ParseLong(data[5]);

			return true;
		}

		public override void Write(BinaryWriter wr)
		{
			// Read must consume exactly what this writes, in the order int mode, int level, int
			// players, long score; changing one side alone misreads every later field.
			base.Write(wr);
			wr.Write((int)this.mode);
			wr.Write(this.level);
			wr.Write(this.numPlayers);
			wr.Write(this.score);
		}

		public override bool Read(BinaryReader rd)
		{
			// A failed base read stops here, before any of this class's fields are read.
			bool res = base.Read(rd);
			if (!res) return false;

			this.mode = (Modes)rd.ReadInt32();
			this.level = rd.ReadInt32();
			this.numPlayers = rd.ReadInt32();
			this.score = rd.ReadInt64();

			return true;
		}

		/// <summary>
		/// Ranks higher values first unless Highscore.ReverseOrder is set, which flips every step
		/// to ascending. A null argument returns -1, placing real entries before null.
		/// </summary>
		public int CompareTo(GameHighscore ghs)
		{
			if (ghs == null) return -1;

			// Mode is compared first. A Tour entry compared with a Panic one returns 1, so the
			// Panic entry sorts ahead when the order is not reversed.
			if (ghs.mode > this.mode)
			{
				if (!Highscore.ReverseOrder)
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}
			else if (ghs.mode < this.mode)
			{
				if (!Highscore.ReverseOrder)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
			else
			{
				// Within one mode, entries split by player count, which keeps each mode and
				// player-count group contiguous after sorting.
				if (ghs.numPlayers > this.numPlayers)
				{
					if (!Highscore.ReverseOrder)
					{
						return 1;
					}
					else
					{
						return -1;
					}
				}
				else if (ghs.numPlayers < this.numPlayers)
				{
					if (!Highscore.ReverseOrder)
					{
						return -1;
					}
					else
					{
						return 1;
					}
				}
				else
				{
					// Within a group, the higher score comes first: comparing 800 against 1000
					// returns 1, so 1000 leads.
					if (ghs.score > this.score)
					{
						if (!Highscore.ReverseOrder)
						{
							return 1;
						}
						else
						{
							return -1;
						}
					}
					else if (ghs.score < this.score)
					{
						if (!Highscore.ReverseOrder)
						{
							return -1;
						}
						else
						{
							return 1;
						}
					}
					else
					{
						if (ghs.level > this.level)
						{
							if (!Highscore.ReverseOrder)
							{
								return 1;
							}
							else
							{
								return -1;
							}
						}
						else if (ghs.level < this.level)
						{
							if (!Highscore.ReverseOrder)
							{
								return -1;
							}
							else
							{
								return 1;
							}
						}

						// Equal mode, players, score and level fall back to the base comparison.
						return base.CompareTo(ghs);
					}
				}
			}
		}

		public bool Equals(GameHighscore whs)
		{
			if (whs == null) return false;

			// Equality needs all four fields equal as well as the base equality.
			return (whs.mode == this.mode &&
				whs.level == this.level &&
				whs.numPlayers == this.numPlayers &&
				whs.score == this.score &&
				base.Equals(whs));
		}
	}
}
