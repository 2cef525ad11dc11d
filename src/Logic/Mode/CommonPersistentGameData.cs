/*
 * Keeps lives and score across stages for one game setup. Subclasses decide when the game is over
 * and whether a retry is allowed. Retry restores the starting lives given to the constructor and
 * zeroes the score.
 */
using System;
using System.Linq;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Global;
using Microsoft.Xna.Framework;
using AvatarPanic.Logic.Stage;


namespace AvatarPanic.Logic.Mode
{
	internal abstract class CommonPersistentGameData : SimplePersistentGameData<CommonGameSetup>
	{
		SingleScoreManager scoreManager;
        int initialLives;

		int lives;
		/// <summary>
		/// Only readable here through LivesScore; subclasses are the ones that set it.
		/// </summary>
		protected int livesScore;

		public abstract bool GameOver { get; }
		public abstract bool CanRetry { get; }

		public SingleScoreManager ScoreManager { get { return scoreManager; } }
		public int Lives { get { return lives; } }
		public int LivesScore { get { return livesScore; } }

		/// <summary>
		/// Clamped so lives never go negative: at 0 it stays 0.
		/// </summary>
		public void DecLives() { lives=Math.Max(0,lives-1); }
		public void IncLives() { lives++; }

		public virtual void Retry()
		{
			// Restores the value captured at construction, not the current lives.
			lives = initialLives;
            scoreManager.SetScore(0);
		}

		public virtual void AddScore(long score)
		{
            ScoreManager.AddScore(score);
		}

		protected CommonPersistentGameData(CommonGameSetup config, int initialLives)
			: base(config)
		{
            this.initialLives =initialLives;
            scoreManager= new SingleScoreManager();
			lives = initialLives;
		}

	}
}
