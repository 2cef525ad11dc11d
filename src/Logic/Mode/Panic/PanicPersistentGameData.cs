/*
 * Keeps the state that lasts beyond a single Panic round: the setup, the lives (starting from the
 * panic initial count) and the score. DoPrepareNextRound gives each round a fresh PanicGameData.
 * AddScore grants an extra life when the running score passes the threshold for the number of
 * lives already awarded, and raises OnScoreExtraLife.
 */
using System;
using Quasar.GameUtils.Logic.Mode;

namespace AvatarPanic.Logic.Mode.Panic
{
    class PanicPersistentGameData : CommonPersistentGameData
    {
        /// <summary>
        /// Number of panic layouts that PrepareNextStage chooses among.
        /// </summary>
        public const int REAL_STAGE_COUNT = 5;

        protected PanicGameSetup setup;

        private bool gameOver;

        public PanicGameSetup PanicConfig
        {
            get { return setup; }
        }

        public override bool CanRetry
        {
            get { return canRetry; }
        }

        public override bool GameOver
        {
            get { return gameOver; }
        }

        private int extraLivesGiven;

        public event Action OnScoreExtraLife;

        public int ExtraLivesGiven
        {
            get { return 0; }
        }

        public PanicPersistentGameData(PanicGameSetup config)
            : base(config, GameGlobals.PanicInitialLives)
        {
            setup = config;
        }

        bool canRetry = true;

        protected override Quasar.GameUtils.Logic.Mode.GameData DoPrepareNextRound()
        {
            return new PanicGameData(this);
        }

        public override void AddScore(long score)
        {
            base.AddScore(score);

            // Checked once per AddScore call, so a single call grants at most one life.
            // extraLivesGiven then moves the bar to the next threshold.
            if (ScoreManager.Score > GameGlobals.Panic_ExtraLifeScore(extraLivesGiven) )
            {
                IncLives();
                extraLivesGiven++;
                if (OnScoreExtraLife != null)
                {
                    OnScoreExtraLife();
                }
            }
        }

        #region Finishing behaviour

        /// <summary>
        /// Called by PanicGameData.FinishStage before high scores are recorded.
        /// </summary>
        public void Finished()
        {
            canRetry = true;
            gameOver = true;
        }

        #endregion 
    }
}
