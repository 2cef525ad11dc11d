/*
 * Provides a lazily created singleton score manager for GameHighscore entries, built with a
 * GameScoreOrganizer and a null session identifier. The static Enabled flag is stored separately,
 * so it can be set before the instance exists and is then applied on creation. The two Set methods
 * wrap a local player's result into a GameHighscore, stamped with the current time and the
 * player's name, and pass it to SetNewScore.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

using Quasar.Global;
using Quasar.GameUtils.XBLIG;
using Quasar.GameUtils.XBLIG.Scores;
using Quasar.GameUtils.Player;

using Microsoft.Xna.Framework.Net;

namespace AvatarPanic.Scores
{
	sealed class GameP2PScoreManager : XBLIGScoreManager<GameHighscore>
	{
		static GameP2PScoreManager instance;

		public static GameP2PScoreManager Instance
		{
			get
			{
				if (instance == null)
				{
					// The first access creates the instance with whatever Enabled value was set up
					// to then.
					instance = new GameP2PScoreManager(null, enabled);
				}

				return instance;
			}
		}

		/// <summary>
		/// The `as` cast succeeds because the constructor always supplies a GameScoreOrganizer.
		/// </summary>
		public GameScoreOrganizer ScoreOrganizer { get { return base.ScoreOrganizer as GameScoreOrganizer; } }

		public static bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				// The cast reaches the base class's instance Enabled, which this static property
				// hides.
				if (instance != null)
				{
					((XBLIGScoreManager<GameHighscore>)instance).Enabled = value;
				}

				enabled = value;
			}
		}

		static bool enabled = true;

		public void SetNewTourScore(PlayerIndex player, int level, int numPlayers, long score)
		{
			// Tour levels are stored one higher than the index passed in, so index 0 is recorded
			// as level 1.
			this.SetNewScore(
				new GameHighscore(
					Player.GetPlayerName(player),
					DateTime.Now,
					GameHighscore.Modes.Tour,
					level + 1,
					numPlayers,
					score,
					true));
		}

		public void SetNewPanicScore(PlayerIndex player, int level, int numPlayers, long score)
		{
			// Panic levels are stored exactly as passed, unlike Tour levels.
			this.SetNewScore(
				new GameHighscore(
					Player.GetPlayerName(player),
					DateTime.Now,
					GameHighscore.Modes.Panic,
					level,
					numPlayers,
					score,
					true));
		}

		protected GameP2PScoreManager(NetworkSessionProperties identifier, bool enabled)
			: base(identifier, new GameScoreOrganizer())
		{
			base.Enabled = enabled;
		}
	}
}
