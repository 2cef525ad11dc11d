/*
 * Drives whole rounds through the static GameManager instead of a single stage. Begin seeds the
 * random source, clears pad state, adds player one, applies the setup, starts the game and loads
 * the first stage, in that order. RunUntil then ticks the game data until a condition holds, and
 * tests read the campaign or panic persistent data for lives, level and score. GameManager,
 * GameMath.Random, Gamepad and the Guide trial switch are static, so state left by one test
 * carries into the next. That is why Begin resets them and the trial test restores its switch.
 */
using System;
using AvatarPanic.Logic;
using AvatarPanic.Logic.Mode;
using AvatarPanic.Logic.Mode.Campaign;
using AvatarPanic.Logic.Mode.Panic;
using AvatarPanic.Logic.Stage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Global;
using Quasar.Input;
using Xunit;

namespace AvatarPanic.Tests
{
    public class ModeTests
    {
        /// <summary>
        /// Chooses the setup, starts the game and loads its first stage, as the menu and loader do.
        /// </summary>
        static CommonGameData Begin(CommonGameSetup setup)
        {
            // Seed 1 makes whatever the game draws from GameMath.Random repeat on every run, which
            // the fixed tick limits rely on.
            GameMath.Random = new FastRandom(1);
            Gamepad.ResetAll();
            setup.AddPlayer(PlayerIndex.One);
            GameManager.SetSetup(setup);
            GameManager.StartGame();
            GameManager.PrepareNextRound().LoadStage();
            return (CommonGameData)GameManager.CurrentGame;
        }

        /// <summary>
        /// Runs the round until the condition holds (at most the given ticks); true if it did.
        /// </summary>
        static bool RunUntil(GameData game, Func<bool> done, int ticks = 3000)
        {
            // done is checked before each tick, so a condition that already holds costs no update.
            // The final call reports whether it held when the limit ran out.
            for (int i = 0; i < ticks && !done(); i++)
            {
                game.Update();
            }
            return done();
        }

        [Fact]
        public void BallKillsPlayerWhoRespawnsUntilGameOver()
        {
            CommonGameData game = Begin(new CampaignGameSetup());
            var data = (CampaignPersistentGameData)game.PersistentData;
            int finished = 0;
            game.OnStageFinished += g => finished++;

            // With no pad input the ball reaches the player and lives drop to 2. The stage then
            // restarts in Starting with one ball and the player alive.
            Assert.True(RunUntil(game, () => data.Lives == 2));
            Assert.True(game.Stage.Players[0].IsAlive);
            Assert.Equal(StageState.Starting, game.Stage.StageState);
            Assert.Single(game.Stage.Balls);

            // Further deaths use up the remaining lives: the stage finishes once, game over is set
            // and a retry is offered.
            Assert.True(RunUntil(game, () => game.Stage.IsFinished, 10000));
            Assert.Equal(0, data.Lives);
            Assert.True(data.GameOver);
            Assert.True(data.CanRetry);
            Assert.Equal(1, finished);
        }

        [Fact]
        public void LastBallGonePassesLevelAndNextOneLoads()
        {
            CommonGameData game = Begin(new CampaignGameSetup());
            var data = (CampaignPersistentGameData)game.PersistentData;
            Assert.True(RunUntil(game, () => game.Stage.IsInPlayableState));
            Player player = game.Stage.Players[0];

            // Every ball is hit on each tick until none count; pieces from splits are hit on the
            // ticks that follow.
            while (game.Stage.EffectiveBallCount > 0)
            {
                foreach (Ball b in game.Stage.Balls)
                {
                    b.Hit(player, true);
                }
                game.Update();
            }

            var campaign = (CampaignGameData)game;
            Assert.True(campaign.WonLevel);
            Assert.True(game.Stage.IsFinished);
            Assert.Equal(1, data.Level);
            // Time left is rounded up to whole seconds at 70 each: 89001 ms gives (89001 + 999) /
            // 1000 = 90, which scores 6300.
            Assert.Equal((game.Stage.TimeLeft + 999) / 1000 * 70, campaign.TimeScore);
            Assert.Equal(campaign.LevelScore + campaign.TimeScore, data.ScoreManager.Score);

            // Preparing the next round moves to level definition 1, whose stage opens with one
            // size-3 ball.
            GameManager.PrepareNextRound().LoadStage();
            Stage next = ((CommonGameData)GameManager.CurrentGame).Stage;
            Assert.Same(LevelDefinitionManager.GetDefinition(1), next.LevelDefinition);
            Assert.Equal(3, Assert.Single(next.Balls).Size);
        }

        [Theory]
        [InlineData("Campaign", 100000)]
        [InlineData("Panic", 50000)]
        public void ScorePastThresholdGivesOneExtraLife(string mode, int threshold)
        {
            CommonGameData game = Begin(mode == "Campaign" ? new CampaignGameSetup() : new PanicGameSetup());
            Player player = game.Stage.Players[0];

            // A score exactly at the threshold keeps three lives; one more point passes it and
            // adds a life.
            game.Stage.GetScore(player, Vector2.Zero, threshold);
            Assert.Equal(3, game.PersistentData.Lives);
            game.Stage.GetScore(player, Vector2.Zero, 1);
            Assert.Equal(4, game.PersistentData.Lives);
        }

        [Fact]
        public void PanicSpawnsBallsAndLevelsUpAfterItsCount()
        {
            var game = (PanicGameData)Begin(new PanicGameSetup());
            Stage stage = game.Stage;
            Assert.Empty(stage.Balls);
            Assert.Equal(GameGlobals.Panic_BallTimescale(1), stage.UsualBallTimescale);

            Assert.True(RunUntil(game, () => stage.IsInPlayableState));
            // One tick after play begins, the first ball is added, still appearing; the loop below
            // skips such balls.
            game.Update();
            Ball first = Assert.Single(stage.Balls);
            Assert.True(first.IsAppearing);

            int popped = 0;
            // Pops one ball per tick that is neither appearing nor already hit, until the level
            // moves past 1. The count must equal level 1's quota, and the timescale must become
            // level 2's.
            while (game.CurrentLevel == 1)
            {
                foreach (Ball b in stage.Balls)
                {
                    if (!b.IsAppearing && !b.IsHit)
                    {
                        b.Hit(stage.Players[0], true);
                        popped++;
                        break;
                    }
                }
                game.Update();
            }

            Assert.Equal(GameGlobals.Panic_BallsToLevelUp(1), popped);
            Assert.Equal(GameGlobals.Panic_BallTimescale(2), stage.UsualBallTimescale);
        }

        [Fact]
        public void TrialReplacesLevels4To7UntilUnlocked()
        {
            // Guide starts in trial mode, so these are the trial lookups. Levels 4, 6 and 7 return
            // the same objects as 30, 15 and 32, and level 5 is kept for comparison.
            LevelDefinition[] trial = { LevelDefinitionManager.GetDefinition(4), LevelDefinitionManager.GetDefinition(6), LevelDefinitionManager.GetDefinition(7), LevelDefinitionManager.GetDefinition(5) };
            Assert.Same(LevelDefinitionManager.GetDefinition(30), trial[0]);
            Assert.Same(LevelDefinitionManager.GetDefinition(15), trial[1]);
            Assert.Same(LevelDefinitionManager.GetDefinition(32), trial[2]);

            // Turning trial off must change what 4, 6 and 7 return, leave 5 alone and give five
            // panic levels.
            Guide.SimulateTrialMode = false;
            try
            {
                Assert.NotSame(trial[0], LevelDefinitionManager.GetDefinition(4));
                Assert.NotSame(trial[1], LevelDefinitionManager.GetDefinition(6));
                Assert.NotSame(trial[2], LevelDefinitionManager.GetDefinition(7));
                Assert.Same(trial[3], LevelDefinitionManager.GetDefinition(5));
                Assert.Equal(5, LevelDefinitionManager.PanicLevels.Count);
            }
            finally
            {
                // The switch is static; restoring true in finally keeps later tests in trial mode
                // even when an assertion fails.
                Guide.SimulateTrialMode = true;
            }
        }
    }
}
