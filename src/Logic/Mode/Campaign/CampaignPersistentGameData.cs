/*
 * Holds the campaign state that outlives a single level: setup, current level number, lives and
 * score bookkeeping, and the game-over and retry flags. Each round gets a new CampaignGameData
 * built on this object, which reports back through LevelPassed or LostGame. Both paths submit the
 * score for every player in the setup when that score is positive. Passing the final level adds a
 * lives bonus and ends the game without retry, while losing ends it with retry allowed.
 */
using System;
using Quasar.GameUtils.Logic.Mode;
using AvatarPanic.Logic.Stage;
using Microsoft.Xna.Framework;
using AvatarPanic.Scores;

namespace AvatarPanic.Logic.Mode.Campaign
{
    /*
     * Das einzige, was den Campaign vom Arcade-Modus unterscheidet, ist
     * das Loslösen der Level von Fehlschlägen/Sieg:
     * 
     * - Geht der Spieler zur Arcade-Maschine, wird er ins Menü zurück
     *   geschickt, wenn alle seine Geräte sterben oder er das Level verliert
     * - Geht der Spieler nach Campaign, wird ein Retry-Screen angezeigt, wenn
     *   die Spielbedingungen nicht erfüllt sind
     */

    class CampaignPersistentGameData : CommonPersistentGameData
    {
        public const int REAL_STAGE_COUNT = 50;
        public static int StageCount { get { return REAL_STAGE_COUNT; } }

        private CampaignGameSetup setup;

        public CampaignGameSetup Setup
        {
            get { return setup; }
        }

        /// <summary>
        /// Level numbers start at CampaignInitialLevel and only grow through LevelPassed.
        /// </summary>
        private int level = GameGlobals.CampaignInitialLevel;

        public int Level
        {
            get { return this.level; }
        }

        public event Action OnScoreExtraLife;

        private int extraLivesGiven;
        public int ExtraLivesGiven
        {
            get { return 0; }
        }

        public CampaignPersistentGameData(CampaignGameSetup config)
            : base(config, GameGlobals.CampaignInitialLives)
        {
            this.setup = config;
        }

        public override void Retry()
        {
            // Clears the game-over state and the extra-life counter, so extra lives are earned
            // again from the first threshold.
            base.Retry();
            this.gameOver = false;
            this.extraLivesGiven = 0;
        }

        protected override GameData DoPrepareNextRound()
        {
            return new CampaignGameData(this);
        }

        public void LevelPassed()
        {
            this.level++;
            // The campaign ends once the level reaches 50; for example, passing level 49 moves to
            // 50 and triggers the bonus and the score submission.
            if (this.level >= CampaignPersistentGameData.StageCount)
            {
                // Each remaining life is worth ExtraLivesScore. This bonus goes through AddScore,
                // so it can itself award an extra life.
                this.livesScore = this.Lives * GameGlobals.ExtraLivesScore;
                this.AddScore(this.livesScore);

                if (this.ScoreManager.Score > 0)
                {
                    foreach (PlayerIndex pi in this.Setup.PlayerIndices)
                    {
                        GameP2PScoreManager.Instance.SetNewTourScore(pi, this.Level, this.Setup.PlayerIndices.Count, this.ScoreManager.Score);
                    }
                }

                this.canRetry = false;
                this.gameOver = true;
            }
        }

        public override void AddScore(long score)
        {
            base.AddScore(score);

            // At most one extra life is given per call. The counter picks the next threshold, so a
            // single large gain crossing two thresholds awards one life now and the second on the
            // next AddScore.
            if (this.ScoreManager.Score > GameGlobals.Campaign_ExtraLifeScore(this.extraLivesGiven))
            {
                this.IncLives();
                this.extraLivesGiven++;

                if (OnScoreExtraLife != null)
                {
                    this.OnScoreExtraLife();
                }
            }
        }

        private bool gameOver = false;
        public override bool GameOver
        {
            get
            {
                return this.gameOver;
            }
        }

        private bool canRetry = false;
        public override bool CanRetry
        {
            get
            {
                return this.canRetry;
            }
        }

        public void LostGame()
        {
            if (this.ScoreManager.Score > 0)
            {
                foreach (PlayerIndex pi in this.Setup.PlayerIndices)
                {
                    GameP2PScoreManager.Instance.SetNewTourScore(pi, this.Level, this.Setup.PlayerIndices.Count, this.ScoreManager.Score);
                }
            }

            // Unlike finishing the last level, a loss leaves CanRetry true.
            this.canRetry = true;
            this.gameOver = true;
        }
    }
}
