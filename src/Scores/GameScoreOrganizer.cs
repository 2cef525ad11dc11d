/*
 * Adapts ScoreOrganizer to GameHighscore. It prunes aggregate lists to at most one entry per gamer
 * and a capped number of gamers in each mode and player-count group. It also filters fetched
 * highscores by a selected mode and player count, and finds the rank a new score would take within
 * its group. NotifyScores sends a localized text to the player's friends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

using Quasar.Global;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.XBLIG;
using Quasar.GameUtils.Player;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.XBLIG.Scores;

using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

using Quasar;
using Quasar.Language;
using Quasar.Elements;

using AvatarPanic.Items.Game.HUD;
using AvatarPanic.Logic.Mode.Campaign;
using AvatarPanic.Logic.Mode.Panic;

namespace AvatarPanic.Scores
{
	sealed class GameScoreOrganizer : ScoreOrganizer<GameHighscore>
	{
		/// <summary>
		/// Scratch collections reused by CheckPrune. names collects the kept entries, and usedNames
		/// records the gamers already seen in the current group.
		/// </summary>
		Dictionary<string, int> usedNames = new Dictionary<string, int>(50);
		List<GameHighscore> names = new List<GameHighscore>(50);

		/// <summary>
		/// The default filter is one player, with the mode at its default value Tour.
		/// </summary>
		int numPlayersFilter = 1;

		GameHighscore.Modes modeFilter;

		public override void NotifyScores(PlayerIndex who)
		{
			XBLIGUtils.SendToFriends(who, LanguageManager.Texts["SCORE_NOTIFY"]);
		}

		public override void CheckPrune(List<GameHighscore> scores, ScorePeriod period, bool isAggregate)
		{
			// Only aggregate lists get this pruning, and other lists use the base rule.
			if (isAggregate)
			{
				int maxEntries = this.MaxEntryCount(period);
				int userCount = 0;
				// The sentinel values cannot match a real entry, so the first entry always starts
				// a new group.
				var currentMode = (GameHighscore.Modes)(-1);
				int currentNumPlayers = -1;

				this.names.Clear();
				this.usedNames.Clear();

				foreach (var h in scores)
				{
					// Entries from the guest name are dropped entirely.
					if (!h.CompareGamer(Player.GuestName))
					{
						// Group changes are detected only between neighbours, so the list is
						// expected to be grouped by mode and player count, as CompareTo order
						// provides.
						if (h.Mode != currentMode || h.NumPlayers != currentNumPlayers)
						{
							currentMode = h.Mode;
							currentNumPlayers = h.NumPlayers;

							userCount = 0;
							this.usedNames.Clear();
						}

						// Only the first entry per gamer in a group is kept. With a cap of 10, the
						// eleventh distinct gamer and every later one are dropped.
						if (!usedNames.ContainsKey(h.Gamer))
						{
							userCount++;

							if (userCount <= maxEntries)
							{
								names.Add(h);
								usedNames.Add(h.Gamer, 1);
							}
						}
					}
				}

				// The caller's list is replaced only when pruning actually removed entries.
				if (names.Count != scores.Count)
				{
					scores.Clear();
					scores.AddRange(names);
				}
			}
			else
			{
				base.CheckPrune(scores, period, isAggregate);
			}
		}

		public int NumPlayersFilter { get { return this.numPlayersFilter; } set { this.numPlayersFilter = value; } }
		public GameHighscore.Modes ModeFilter { get { return this.modeFilter; } set { this.modeFilter = value; } }

		List<GameHighscore> tempList = new List<GameHighscore>();

		protected override int GetHighscores(
			List<GameHighscore> space,
			SearchMode searchMode,
			PlayerIndex playerIndex,
			ScorePeriod scorePeriod)
		{
			// The base fills tempList, and only entries matching both filters are copied into
			// space, whose count is returned.
			base.GetHighscores(this.tempList, searchMode, playerIndex, scorePeriod);

			space.Clear();

			foreach (GameHighscore h in this.tempList)
			{
				if (h.Mode == this.modeFilter &&
					h.NumPlayers == this.numPlayersFilter)
				{
					space.Add(h);
				}
			}

			return space.Count;
		}

		/// <summary>
		/// Counts the matching entries that rank ahead of the score and returns that count as a
		/// zero-based position. A score that ties an existing entry is placed ahead of it. For a
		/// group of 900, 700 and 500, a score of 700 gets position 1. When nothing ranks below it,
		/// the result is the group size.
		/// </summary>
		public int PositionForScore(GameHighscore.Modes mode, int numPlayers, long score, ScorePeriod scorePeriod)
		{
			int position = 0;
			var highscores = ScoreManager.AggregateHighscores(scorePeriod);

			for (int i = 0; i < highscores.Count; i++)
			{
				var h = highscores[i];

				if (h.Mode == mode && h.NumPlayers == numPlayers)
				{
					if (!Highscore.ReverseOrder)
					{
						if (h.Score <= score)
						{
							return position;
						}
					}
					else
					{
						if (h.Score >= score)
						{
							return position;
						}
					}

					position++;
				}
			}

			return position;
		}
	}
}
