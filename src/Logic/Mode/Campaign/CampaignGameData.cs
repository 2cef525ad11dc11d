/*
 * Runs one campaign level. PrepareNextStage hands the player list and the level definition for the
 * persistent level number to the shared StageLoader, DoLoadStage wires the stage events, and
 * Update starts the stage once it is created. Losing all players or running out of time costs a
 * life and restarts the stage, or ends it when no lives remain; destroying the last ball wins.
 * FinishStage books the result into the persistent data before notifying OnFinish subscribers.
 */
using Quasar.GameUtils.Logic.Mode;
using Microsoft.Xna.Framework;
using AvatarPanic.Logic.Stage;

namespace AvatarPanic.Logic.Mode.Campaign
{
    class CampaignGameData : CommonGameData
    {
        public delegate void GameFinishHandler(bool wonLevel);
        public event GameFinishHandler OnFinish;

        protected CampaignPersistentGameData persistentData;

        public CampaignGameData(CampaignPersistentGameData persistentData)
            : base(persistentData)
        {
            this.persistentData = persistentData;
        }

        public int CurrentLevel
        {
            get { return this.persistentData.Level; }
        }

        public long LevelScore
        {
            get { return this.levelScore; }
        }

        public override void PrepareNextStage()
        {
            Logic.Stage.StageParameters parameters = new Stage.StageParameters();
            parameters.PlayerIndices.AddRange(this.persistentData.Setup.PlayerIndices);
            parameters.Level = Logic.Stage.LevelDefinitionManager.GetDefinition(this.persistentData.Level);
            Logic.Stage.StageLoader.Instance.StageParameters = parameters;
        }
        
        protected override Quasar.GameUtils.Logic.Mode.IStage DoLoadStage()
        {
            // Assumes the base loader returns a Stage. The campaign ball time scale is set and the
            // three handlers are attached before the stage is handed back.
            Logic.Stage.Stage stage = base.DoLoadStage() as  Logic.Stage.Stage;
            stage.UsualBallTimescale = GameGlobals.Campaign_BallTimescale;
            stage.OnAllPlayersDead += new System.Action<Logic.Stage.Stage>(this.OnAllPlayersDead);
            stage.OnTimeOutEnd += new System.Action<Logic.Stage.Stage>(this.OnTimeOutEnd);
            stage.OnBallDestroyed += new System.Action<Stage.Stage, Stage.Ball>(stage_OnBallDestroyed);
            return stage;
        }

        private void OnAllPlayersDead(Logic.Stage.Stage stage)
        {
            // While lives remain, one is taken, the same stage is reset and restarted, and every
            // player of the setup is respawned. At zero lives the stage finishes with wonLevel
            // still false, which leads to LevelFailed.
            if (persistentData.Lives > 0)
            {
                persistentData.DecLives();
                stage.ResetStage();
                stage.StartGame();
                foreach (PlayerIndex pi in persistentData.Setup.PlayerIndices)
                {
                    stage.RespawnPlayer(pi);
                }
            }
            else
            {
                this.FinishStage();
            }
        }

        private void OnTimeOutEnd(Logic.Stage.Stage stage)
        {
            // A timeout is handled exactly like losing all players, so it also costs a life.
            this.OnAllPlayersDead(stage);
        }

        private void stage_OnBallDestroyed(Logic.Stage.Stage arg1, Ball arg2)
        {
            // The level counts as won only when the last effective ball is gone; this is the only
            // place where wonLevel becomes true.
            if (this.Stage.EffectiveBallCount == 0)
            {
                this.wonLevel = true;
                this.FinishStage();
            }
        }

        public override void Update()
        {
            base.Update();

            // Starts the stage on the first update that sees it in the Created state.
            switch (this.Stage.StageState)
            {
                case Logic.Stage.StageState.Created:
                    this.Stage.StartGame();
                    break;

                case Logic.Stage.StageState.Playing: break;
                default: break;
            }
        }

        private bool wonLevel = false;
        public bool WonLevel
        {
            get { return wonLevel; }
        }

        private int timeScore = 0;
        public int TimeScore
        {
            get { return this.timeScore; }
        }

        protected virtual void LevelPassed()
        {
            // Ceiling division by 1000: TimeLeft 1500 gives 2, 1000 gives 1 and 0 gives 0. Each
            // second is then worth RemainingTimeScore points.
            int seconds = (this.Stage.TimeLeft + 999) / 1000;
            this.timeScore = seconds * GameGlobals.RemainingTimeScore;
            // The score is added before LevelPassed, so the time bonus is included in any score
            // submitted when the campaign ends.
            this.persistentData.AddScore(this.timeScore);
            this.persistentData.LevelPassed();
        }

        protected virtual void LevelFailed()
        {
            this.persistentData.LostGame();
        }

        public override void FinishStage()
        {
            if (this.wonLevel)
            {
                this.LevelPassed();
            }
            else
            {
                this.LevelFailed();
            }

            // Subscribers to OnFinish run after both the persistent bookkeeping and the base
            // finish.
            base.FinishStage();

            if (this.OnFinish != null)
            {
                this.OnFinish(this.wonLevel);
            }
        }
    }
}
