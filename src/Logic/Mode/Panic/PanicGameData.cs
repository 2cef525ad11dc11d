/*
 * Runs one round of Panic mode: a level counter, balls spawned on a countdown, and difficulty that
 * rises as balls are destroyed. PrepareNextStage picks a random panic layout. DoLoadStage hooks
 * the stage's ball-destroyed and all-players-dead events, and Update starts a newly created stage
 * and drives UpdateStage while it plays. Each destroyed ball advances levelProgress; crossing the
 * threshold raises the level, changes the stage's ball timescale and rebuilds the weighted table
 * that SpawnBall draws from. Lives and score sit in the shared PanicPersistentGameData, which
 * FinishStage marks finished before recording high scores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quasar.GameUtils.Logic.Mode;
using Microsoft.Xna.Framework;
using AvatarPanic.Logic.Stage.Weapons;
using AvatarPanic.Logic.Stage;
using AvatarPanic.Config;
using AvatarPanic.Scores;
using Quasar.Global;

namespace AvatarPanic.Logic.Mode.Panic
{
    class PanicGameData : CommonGameData
    {
        /// <summary>
        /// Spawn choices for SpawnBall. Count is not a ball; it only gives the number of entries
        /// and sizes the weight list.
        /// </summary>
        private enum BallTypes
        {
            SmallStandardBall,
            NormalStandardBall,
            BigStandardBall,
            SmallFloatingBall,
            NormalFloatingBall,
            BigFloatingBall,
            SmallLightBall,
            NormalLightBall,
            BigLightBall,
            SmallStoneBall,
            NormalStoneBall,
            BigStoneBall,
            SmallEvilBall,
            NormalEvilBall,
            BigEvilBall,
            SmallFourChildrenBall,
            NormalFourChildrenBall,
            BigFourChildrenBall,
            SmallFloatingFourChildrenBall,
            NormalFloatingFourChildrenBall,
            BigFloatingFourChildrenBall,
            Count
        }

        protected PanicPersistentGameData persistentData;

        /// <summary>
        /// Starts at 1 and only rises, one step each time levelProgress reaches the threshold.
        /// Losing a life does not lower it.
        /// </summary>
        private int level = 1;
        /// <summary>
        /// Destroyed balls counted toward the next level; set back to 0 when a life is spent.
        /// </summary>
        private int levelProgress = 0;

        /// <summary>
        /// Time left before the next spawn. UpdateStage subtracts the stage timer's last interval
        /// from it each playing update, so the first ball comes after 5000 unless the stage is
        /// empty sooner.
        /// </summary>
        private int ballSpawnTimeLeft = 5000;       

        /// <summary>
        /// Weight and ball type pairs, rebuilt from scratch by UpdateLevelWeights. The capacity
        /// covers every type.
        /// </summary>
        private List<KeyValuePair<float, BallTypes>> ballTypeWeights = new List<KeyValuePair<float, BallTypes>>((int)BallTypes.Count);
        /// <summary>
        /// Counts down regular spawns. When it is at zero or below, the next spawn is a bonus ball
        /// and the count restarts from the global value.
        /// </summary>
        private int ballsToBonus = GameGlobals.Panic_BallsToBonus;

        /// <summary>
        /// Shared templates. Each spawn passes one of them, while size and the four-children flag
        /// come from that spawn's own parameters.
        /// </summary>
        private LevelDefinition.BallData standardBall, stoneBall, lightBall, floatingBall, evilBall, bonusBall;

        public PanicGameData(PanicPersistentGameData persistentData)
            : base(persistentData)
        {
            this.persistentData = persistentData;
            // Builds the templates and the level-1 weight table before any stage can spawn.
            InitBallData();
        }

        public override void PrepareNextStage()
        {
            StageParameters config = new StageParameters();

            config.PlayerIndices.AddRange(persistentData.PanicConfig.PlayerIndices);
            // Random.Next excludes its upper bound, so the index runs from 0 to REAL_STAGE_COUNT -
            // 1.
            config.Level = LevelDefinitionManager.PanicLevels[GameMath.Random.Next(0, PanicPersistentGameData.REAL_STAGE_COUNT)];
            config.LeftMostChildCausesPause = true;           
            StageLoader.Instance.StageParameters = config;
        }

        protected override Quasar.GameUtils.Logic.Mode.IStage DoLoadStage()
        {
            Stage.Stage stage = base.DoLoadStage() as Stage.Stage;
            // Applies the current level's timescale to the fresh stage. Later level-ups change it
            // through Stage in stage_OnBallDestroyed.
            stage.UsualBallTimescale = GameGlobals.Panic_BallTimescale(level);
            stage.OnBallDestroyed += stage_OnBallDestroyed;
            stage.OnAllPlayersDead += OnAllPlayersDead;
            
            return stage;
        }

        /// <summary>
        /// With a life left, one life is spent and the same stage restarts in place: reset, start,
        /// respawn every player, then restore the 5000 spawn delay and clear level progress. The
        /// level itself is kept. With no lives left, the round ends through FinishStage.
        /// </summary>
        void OnAllPlayersDead(Stage.Stage stage)
        {
            if ( persistentData.Lives > 0)
            {
                persistentData.DecLives();
                stage.ResetStage();
                stage.StartGame();
                foreach (var playerIndex in persistentData.Setup.PlayerIndices)
                {
                    stage.RespawnPlayer(playerIndex);
                }
                ballSpawnTimeLeft = 5000;
                levelProgress = 0;
            }
            else
                FinishStage();
            
        }

        /// <summary>
        /// Subtracting instead of zeroing carries any overshoot into the next level. The threshold
        /// is 15 balls whatever the player count.
        /// </summary>
        void stage_OnBallDestroyed(Stage.Stage arg1, Ball arg2)
        {
            levelProgress++;
            if (levelProgress >= GameGlobals.Panic_BallsToLevelUp(persistentData.Setup.PlayerIndices.Count))
            {
                level++;
                levelProgress -= GameGlobals.Panic_BallsToLevelUp(persistentData.Setup.PlayerIndices.Count);

                // The level-up takes effect on the running stage at once, and the next spawn draws
                // from the rebuilt table.
                Stage.UsualBallTimescale = GameGlobals.Panic_BallTimescale(level);
                 
                UpdateLevelWeights();
            }
        }

        public override void Update()
        {
            base.Update();

            // A stage still in Created is started here, and while Playing, spawning runs on each
            // update. Other states do nothing in this class.
            switch (Stage.StageState)
            {
                case StageState.Created:
                    Stage.StartGame();
                break;

                case StageState.Playing:
                    UpdateStage();
                break;                
            }
        }

        public int CurrentLevel
        {
            get
            {
                return level;
            }
        }

        /// <summary>
        /// Fraction from 0 to 1 of the way to the next level. For example, 6 of 15 balls gives 0.4.
        /// </summary>
        public float LevelProgress
        {
            get
            {
                return (float)levelProgress / GameGlobals.Panic_BallsToLevelUp(persistentData.Setup.PlayerIndices.Count);
            }
        }

        private void InitBallData()
        {
            // Templates differ in weight and behaviour. Light weighs 0.8 and bonus 0.85 against 1
            // for the rest. Stone differs from standard only by the Hard feature, and floating and
            // evil differ by movement type.
            standardBall = new LevelDefinition.BallData();
            standardBall.ExtraFeatures = Ball.ExtraFeatures.None;
            standardBall.MovementType = Ball.MovementTypes.Standard;
            standardBall.Weight = 1;

            stoneBall = new LevelDefinition.BallData();
            stoneBall.MovementType = Ball.MovementTypes.Standard;
            stoneBall.ExtraFeatures = Ball.ExtraFeatures.Hard;
            stoneBall.Weight = 1;

            lightBall = new LevelDefinition.BallData();
            lightBall.Weight = 0.8f;
            lightBall.MovementType = Ball.MovementTypes.Standard;
            lightBall.ExtraFeatures = Ball.ExtraFeatures.None;

            floatingBall = new LevelDefinition.BallData();
            floatingBall.ExtraFeatures = Ball.ExtraFeatures.None;
            floatingBall.MovementType = Ball.MovementTypes.ZeroGravity;
            floatingBall.Weight = 1;

            evilBall = new LevelDefinition.BallData();
            evilBall.MovementType = Ball.MovementTypes.Evil;
            evilBall.ExtraFeatures = Ball.ExtraFeatures.None;
            evilBall.Weight = 1;

            bonusBall = new LevelDefinition.BallData();
            bonusBall.MovementType = Ball.MovementTypes.Standard;
            bonusBall.ExtraFeatures = Ball.ExtraFeatures.Bonus;
            bonusBall.Weight = 0.85f;
            
            UpdateLevelWeights();

        }

        /// <summary>
        /// The table always holds three base entries. Each tier of five levels past 5 adds two or
        /// three entries, one past 45. A new entry starts at weight 0.5 and grows 0.02 per level
        /// beyond its tier (0.01 for the last). Example at level 12: small standard 1, normal
        /// standard 1, small floating 0.74, big standard and normal floating 0.64 each, small
        /// four-children and small light 0.54 each.
        /// </summary>
        private void UpdateLevelWeights()
        {
            ballTypeWeights.Clear();

            ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(1f, BallTypes.SmallStandardBall));
            ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(1, BallTypes.NormalStandardBall));
            ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + level * 0.02f, BallTypes.SmallFloatingBall));

            // Thresholds are strict, so a tier first appears one level after its number; this one
            // appears at level 6.
            if (level > 5)
            {
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 5) * 0.02f, BallTypes.BigStandardBall));
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 5) * 0.02f, BallTypes.NormalFloatingBall));
            }

            if (level > 10)
            {
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 10) * 0.02f, BallTypes.SmallFourChildrenBall));
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 10) * 0.02f, BallTypes.SmallLightBall));
            }

            if (level > 15)
            {
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 15) * 0.02f, BallTypes.BigFloatingBall));
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 15) * 0.02f, BallTypes.SmallStoneBall));
            }
            
            if (level > 20)
            {
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 20) * 0.02f, BallTypes.NormalFourChildrenBall));
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 20) * 0.02f, BallTypes.SmallFloatingFourChildrenBall));
            }

            if (level > 25)
            {
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 25) * 0.02f, BallTypes.SmallEvilBall));
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 25) * 0.02f, BallTypes.NormalLightBall));
            }

            if (level > 30)
            {
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 30) * 0.02f, BallTypes.NormalStoneBall));
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 30) * 0.02f, BallTypes.BigFourChildrenBall));
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 30) * 0.02f, BallTypes.NormalFloatingFourChildrenBall));
            }

            if (level > 35)
            {
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 35) * 0.02f, BallTypes.NormalEvilBall));
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 35) * 0.02f, BallTypes.BigLightBall));
            }

            if (level > 40)
            {
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 40) * 0.02f, BallTypes.BigFloatingFourChildrenBall));
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 40) * 0.02f, BallTypes.BigStoneBall));
            }

            if (level > 45)
            {                
                ballTypeWeights.Add(new KeyValuePair<float, BallTypes>(0.5f + (level - 45) * 0.01f, BallTypes.BigEvilBall));
            }

        }
        /// <summary>
        /// Spawns one ball at a random x between 10% and 90% of the level width, at 85% of its
        /// height, with a random direction. It returns a factor that scales the next spawn delay,
        /// so bigger and four-children balls leave longer gaps before the next ball.
        /// </summary>
        private float SpawnBall()
        {
            float spawnIntervalChange = 1;

            Ball.BallSpawnParameters ballParams = new Ball.BallSpawnParameters();

            ballParams.Direction = GameMath.Random.NextBool();
            ballParams.Position = new Vector2(GameMath.Random.NextFloat(Stage.LevelDefinition.LevelSize.X * 0.1f, Stage.LevelDefinition.LevelSize.X * 0.9f), Stage.LevelDefinition.LevelSize.Y * 0.85f);
            
            LevelDefinition.BallData ballData = null;

            // Bonus spawn: size 4 up to level 30 and size 3 from 31 to 60. It returns 0.5 straight
            // away, so the next ball comes after half the usual interval.
            if (ballsToBonus <= 0)
            {
                ballsToBonus = GameGlobals.Panic_BallsToBonus;
                if (level <= 30 )
                {
                    ballParams.Size = 4;
                }
                else
                    if( level <= 60)
                    {
                        ballParams.Size = 3;
                    }

                Stage.SpawnBall(bonusBall, ballParams, 0, true, true);

                return 0.5f;
            }
            else
            {
                ballsToBonus--;

                // Draws a type from the current weighted table, so a type can only come up once
                // the level has added it.
                BallTypes ballType = GameMath.Random.RandomSelect<BallTypes>(ballTypeWeights);

                // Sizes 3, 4 and 5 mean small, normal and big. Four-children variants reuse the
                // standard or floating template and only set FourChildren. Every type the table
                // can hold has a case here, so ballData is set on this path.
                switch (ballType)
                {
                    case BallTypes.SmallStandardBall:
                        ballParams.Size = 3;
                        ballData = standardBall;
                        spawnIntervalChange = 0.5f;
                        
                    break;

                    case BallTypes.NormalStandardBall:
                        ballParams.Size = 4;
                        ballData = standardBall;
                        spawnIntervalChange = 1f;
                    break;

                    case BallTypes.BigStandardBall:
                        ballParams.Size = 5;
                        ballData = standardBall;
                        spawnIntervalChange = 1.75f;
                    break;

                    case BallTypes.SmallFloatingBall:
                        ballParams.Size = 3;
                        ballData = floatingBall;
                        spawnIntervalChange = 0.5f;
                    break;

                    case BallTypes.NormalFloatingBall:
                        ballParams.Size = 4;
                        ballData = floatingBall;
                        spawnIntervalChange = 1;
                    break;

                    case BallTypes.BigFloatingBall:
                        ballParams.Size = 5;
                        ballData = floatingBall;
                        spawnIntervalChange = 2f;
                    break;

                    case BallTypes.SmallFourChildrenBall:
                        ballParams.Size = 3;
                        ballData = standardBall;
                        ballParams.FourChildren = true;
                        spawnIntervalChange =  0.8f;
                    break;

                    case BallTypes.NormalFourChildrenBall:
                        ballParams.Size = 4;
                        ballData = standardBall;
                        ballParams.FourChildren = true;
                        spawnIntervalChange = 1.5f;
                    break;

                    case BallTypes.BigFourChildrenBall:
                        ballParams.Size = 5;
                        ballData = standardBall;
                        ballParams.FourChildren = true;
                        spawnIntervalChange = 3f;
                    break;

                    case BallTypes.SmallStoneBall:
                        ballParams.Size = 3;
                        ballData = stoneBall;
                        spawnIntervalChange = 0.75f;
                    break;

                    case BallTypes.NormalStoneBall:
                        ballParams.Size = 4;
                        ballData = stoneBall;
                        spawnIntervalChange = 1.5f;
                    break;

                    case BallTypes.BigStoneBall:
                        ballParams.Size = 5;
                        ballData = stoneBall;
                        spawnIntervalChange = 3f;
                    break;

                    case BallTypes.SmallEvilBall:
                        ballParams.Size = 3;
                        ballData = evilBall;
                        spawnIntervalChange = 0.65f;
                    break;

                    case BallTypes.NormalEvilBall:
                        ballParams.Size = 4;
                        ballData = evilBall;
                        spawnIntervalChange = 1.5f;
                    break;

                    case BallTypes.BigEvilBall:
                        ballParams.Size = 5;
                        ballData = evilBall;
                        spawnIntervalChange = 3;
                    break;

                    case BallTypes.SmallLightBall:
                        ballParams.Size = 3;
                        ballData = lightBall;
                        spawnIntervalChange = 0.5f;
                    break;

                    case BallTypes.NormalLightBall:
                        ballParams.Size = 4;
                        ballData = lightBall;
                        spawnIntervalChange = 1;
                    break;

                    case BallTypes.BigLightBall:
                        ballParams.Size = 5;
                        ballData = lightBall;
                        spawnIntervalChange = 2;
                    break;

                    case BallTypes.SmallFloatingFourChildrenBall:
                        ballParams.Size = 3;
                        ballData = floatingBall;
                        ballParams.FourChildren = true;
                        spawnIntervalChange = 0.8f;
                    break;

                    case BallTypes.NormalFloatingFourChildrenBall:
                        ballParams.Size = 4;
                        ballData = floatingBall;
                        ballParams.FourChildren = true;
                        spawnIntervalChange = 1.6f;
                    break;

                    case BallTypes.BigFloatingFourChildrenBall:
                        ballParams.Size = 5;
                        ballData = floatingBall;
                        ballParams.FourChildren = true;
                        spawnIntervalChange = 3.25f;
                    break;
                }
            }

            Stage.SpawnBall(ballData, ballParams, 0, true, true);

            return spawnIntervalChange;
        }

        private void UpdateStage()
        {
            // The spawn countdown pauses while stop time is active.
            if (!Stage.IsStopTime)
            {
                ballSpawnTimeLeft -= Stage.Timer.LastInterval;
                // An empty stage gets a ball at once, without waiting for the countdown.
                if (ballSpawnTimeLeft <= 0 || Stage.Balls.Count == 0 )
                {
                    float spawnFactor = SpawnBall();
                    ballSpawnTimeLeft = GetSpawnInterval(spawnFactor);
                }
            }
        }

        /// <summary>
        /// The base interval shrinks by 75 per level from 8000 and stops at 500, which it reaches
        /// at level 100; the factor then scales it. Example: level 20 gives 8000 - 1500 = 6500, and
        /// a big stone ball (factor 3) makes the next wait 19500.
        /// </summary>
        private int GetSpawnInterval(float intervalFactor)
        {
            return (int)(Math.Max(500f, 8000f - level * 75f)*intervalFactor);
        }

        /// <summary>
        /// Order: stop the stage, mark the persistent data finished, record high scores, then run
        /// the base finish.
        /// </summary>
        public override void FinishStage()
        {
            Stage.FinishStage();
            persistentData.Finished();



            // set the high scores
            if (persistentData.ScoreManager.Score > 0)
            {
                // Each player in the setup gets the same shared score recorded, together with the
                // level reached and the player count.
                foreach (var playerIndex in persistentData.Setup.PlayerIndices)
                {
                    GameP2PScoreManager.Instance.SetNewPanicScore(playerIndex, level, persistentData.Setup.PlayerIndices.Count, persistentData.ScoreManager.Score);
                }
            }

            // make the rest
            base.FinishStage();
        }
    
        public override void DisposeStage()
        {
            base.DisposeStage();            
        }
    }
}
