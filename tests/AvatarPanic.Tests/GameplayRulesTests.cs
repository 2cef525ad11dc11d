/*
 * Drives the stage logic directly, without starting the program's process. Each test builds a
 * level from XML through StageHelper and starts a Stage. It subscribes to the stage's events to
 * count scores, hits or spawns, then advances the stage with StageHelper.Run, sometimes holding a
 * pad button, and checks the resulting state. Balls, platforms and enemies are placed by
 * coordinates, so each outcome depends on the layout written in that test. The last test steps
 * campaign persistent data instead of a stage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AvatarPanic.Logic;
using AvatarPanic.Logic.Mode.Campaign;
using AvatarPanic.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.Input;
using Xunit;

namespace AvatarPanic.Tests
{
    /// <summary>
    /// The rules and branches the gameplay jobs rest on.
    /// </summary>
    public class GameplayRulesTests
    {
        /// <summary>
        /// Builds a level with no platforms or stairs, the given Ball elements and any extra XML
        /// after them. Power-up chance is 0, so random drops never add power-ups the assertions do
        /// not expect.
        /// </summary>
        static string Balls(string balls, string more = "")
        {
            return StageHelper.Level("<Platforms/><Stairs/><Balls>" + balls + "</Balls>" + more + "<PowerUps chance=\"0\"/>");
        }

        [Theory]
        [InlineData("none")]
        [InlineData("shield")]
        [InlineData("stopTime")]
        public void BallTouchingPlayer(string guard)
        {
            // A size-3 ball placed at 11.5,1.2 reaches the player within the three steps that
            // follow; guard chooses which protection, if any, is switched on before that.
            Stage stage = StageHelper.Start(Balls("<Ball position=\"11.5,1.2\" size=\"3\" weight=\"1\"/>"));
            Player player = stage.Players[0];
            int score = 0;
            stage.OnGetScore += (s, p, pos, n) => score += n;
            if (guard == "shield") player.SetShield();
            if (guard == "stopTime") stage.StartStopTime(true);

            StageHelper.Run(stage, 3);

            // Expected for each guard: none kills the player and ends play with PlayerDied. Shield
            // is used up, leaves the player invulnerable and splits the ball into two. Stop time
            // keeps the single ball whole. No case awards score.
            Assert.Equal(guard != "none", player.IsAlive);
            Assert.Equal(guard == "none" ? StageState.PlayerDied : StageState.Playing, stage.StageState);
            Assert.False(player.IsShielded);
            Assert.Equal(guard == "shield", player.IsInvulnerable);
            Assert.Equal(guard == "shield" ? 2 : 1, stage.Balls.Count);
            Assert.Equal(0, score);
        }

        [Fact]
        public void HardBallNeedsTwoHits()
        {
            Stage stage = StageHelper.Start(Balls("<Ball position=\"5,5\" size=\"2\" extraFeatures=\"Hard\" weight=\"1\"/>"));
            Ball ball = stage.Balls[0];
            int hits = 0;
            stage.OnBallHit += (s, b) => hits++;

            // The first hit is reported through OnBallHit but leaves the effective count at 1;
            // only the second hit splits the hard ball into two.
            ball.Hit(stage.Players[0], true);
            Assert.Equal(1, hits);
            Assert.Equal(1, stage.EffectiveBallCount);

            ball.Hit(stage.Players[0], true);
            Assert.Equal(2, stage.EffectiveBallCount);
        }

        [Fact]
        public void SameSizeBallsInARowScoreACombo()
        {
            Stage stage = StageHelper.Start(Balls("<Ball position=\"5,5\" size=\"1\" weight=\"1\"/><Ball position=\"15,5\" size=\"1\" weight=\"1\"/><Ball position=\"8,5\" size=\"2\" weight=\"1\"/>"));
            var scores = new List<int>();
            stage.OnGetScore += (s, p, pos, n) => scores.Add(n);

            // The expected list shows the combo argument: the two size-1 balls score with 1 and
            // then 2, and the size-2 ball starts again at 1 because its size differs.
            stage.Balls[0].Hit(stage.Players[0], true);
            stage.Balls[1].Hit(stage.Players[0], true);
            stage.Balls[2].Hit(stage.Players[0], true);

            Assert.Equal(new[]
            {
                GameGlobals.BallScore(Ball.ExtraFeatures.None, Ball.MovementTypes.Standard, 1, 1),
                GameGlobals.BallScore(Ball.ExtraFeatures.None, Ball.MovementTypes.Standard, 1, 2),
                GameGlobals.BallScore(Ball.ExtraFeatures.None, Ball.MovementTypes.Standard, 2, 1)
            }, scores);
        }

        [Fact]
        public void BonusBallStopsTimeInsteadOfSplitting()
        {
            Stage stage = StageHelper.Start(Balls("<Ball position=\"5,5\" size=\"3\" extraFeatures=\"Bonus\" weight=\"1\"/>"));

            // A bonus ball leaves no pieces and starts stop time; after the single run step, 6000
            // has dropped by 35.
            stage.Balls[0].Hit(stage.Players[0], true);
            StageHelper.Run(stage, 1);

            Assert.Empty(stage.Balls);
            Assert.True(stage.IsStopTime);
            Assert.Equal(6000 - 35, stage.StopTimeLeft);
        }

        [Fact]
        public void DynamiteRepeatsUntilOnlySmallestBallsRemain()
        {
            Stage stage = StageHelper.Start(Balls("<Ball position=\"5,8\" size=\"3\" weight=\"1\"/>"));

            // Dynamite works over several steps: the size-3 ball must end as exactly four size-1
            // balls.
            stage.Dynamite();
            StageHelper.Run(stage, 30);

            Assert.Equal(4, stage.Balls.Count);
            Assert.All(stage.Balls, b => Assert.Equal(1, b.Size));
        }

        [Fact]
        public void GrappleBreaksPlatformWhichDropsItsPowerUp()
        {
            Stage stage = StageHelper.Start(StageHelper.Level(
                "<Platforms><Platform position=\"11.5,5\" width=\"3\" height=\"0.5\" canBreak=\"true\" drop=\"Shield\"/></Platforms><Stairs/><Balls/><PowerUps chance=\"0\"/>"));
            int score = 0;
            stage.OnGetScore += (s, p, pos, n) => score += n;

            // Three idle steps, then one step with X held to fire, then twenty steps for the shot
            // to reach the breakable platform.
            StageHelper.Run(stage, 3);
            StageHelper.Run(stage, 1, PadButtons.X);
            StageHelper.Run(stage, 20);

            // The Shield power-up comes from the platform's drop attribute, because the level's
            // random chance is 0.
            Assert.Empty(stage.Platforms);
            Assert.Equal(GameGlobals.PlatformBreakScore, score);
            Assert.Equal(PowerUp.PowerUpTypes.Shield, Assert.Single(stage.PowerUps).PowerUpType);
        }

        [Fact]
        public void HookSticksToCeilingAndIsRecycledByTheNextShot()
        {
            Stage stage = StageHelper.Start(StageHelper.Level(
                "<Platforms/><Stairs/><Balls/><PowerUps chance=\"0\"/>", "initialWeapon=\"Hook\""));
            StageHelper.Run(stage, 3);
            StageHelper.Run(stage, 1, PadButtons.X);
            // Sixty steps give the hook time to stick. A second X press must replace it, so the
            // stage still holds one grapple, newly fired, not hooked and with Y below 4.
            StageHelper.Run(stage, 60);
            Grapple hook = Assert.Single(stage.Grapples);
            Assert.True(hook.IsHooked);

            StageHelper.Run(stage, 1, PadButtons.X);
            StageHelper.Run(stage, 1);

            Grapple second = Assert.Single(stage.Grapples);
            Assert.False(second.IsHooked);
            Assert.True(second.Position.Y < 4);
        }

        [Fact]
        public void PowerUpRules()
        {
            Stage stage = StageHelper.Start(Balls(""));
            Player player = stage.Players[0];
            StageHelper.Run(stage, 3);

            stage.SpawnPowerUp(new Vector2(3, 2), PowerUp.PowerUpTypes.ExtraLife);
            // (6000 - 35) / 35 is 170 in integer division: the power-up must survive those steps
            // and be gone two steps later.
            StageHelper.Run(stage, (6000 - 35) / 35);
            Assert.Single(stage.PowerUps);
            StageHelper.Run(stage, 2);
            Assert.Empty(stage.PowerUps);

            // Once the player has taken an extra life, a further ExtraLife spawn is turned into
            // Score_Big.
            player.GetExtraLife();
            stage.SpawnPowerUp(new Vector2(3, 2), PowerUp.PowerUpTypes.ExtraLife);
            Assert.Equal(PowerUp.PowerUpTypes.Score_Big, Assert.Single(stage.PowerUps).PowerUpType);
        }

        [Fact]
        public void EnemiesAppearOnTheirSchedule()
        {
            Stage stage = StageHelper.Start(StageHelper.Level(
                "<Platforms/><Stairs/><Balls/><Enemies><Enemy type=\"Ghost\" position=\"3,0\" appearTime=\"1000\"/>"
                + "<Enemy type=\"Helicopter\" position=\"18,8\" appearInterval=\"1000\"/></Enemies><PowerUps chance=\"0\"/>").Replace("time=\"90000\"", "time=\"2500\""));
            var spawned = new List<Enemy.EnemyTypes>();
            stage.OnEnemySpawn += (s, e, t) => spawned.Add(t);

            // The interval-driven helicopter appears within two steps, before the ghost with its
            // appearTime of 1000. After seventy more steps the order is helicopter, ghost, then
            // two more helicopters.
            StageHelper.Run(stage, 2);
            Assert.Equal(new[] { Enemy.EnemyTypes.Helicopter }, spawned);
            StageHelper.Run(stage, 70);
            Assert.Equal(new[] { Enemy.EnemyTypes.Helicopter, Enemy.EnemyTypes.Ghost, Enemy.EnemyTypes.Helicopter, Enemy.EnemyTypes.Helicopter }, spawned);
        }

        [Fact]
        public void LevelDefaultsAndFallbacks()
        {
            // The XML leaves out background, time, size, weapon and enemies to test their
            // defaults. The ball position is written with a space and must come back as
            // Vector2.Zero. With Laser as the only listed power-up, GetRandomPowerUp is still
            // expected to return WeaponDoubleGrapple.
            LevelDefinition level = LevelDefinition.FromXml(XElement.Parse(
                "<Level><Platforms/><Stairs/><Balls><Ball position=\"1, 2\" weight=\"1\"/></Balls><PowerUps><PowerUp type=\"Laser\" weight=\"1\"/></PowerUps></Level>"));

            // StageScene loads "Scenes/" + BackgroundScene + "BGScene", so the default is a bare name.
            Assert.Equal("Snow", level.BackgroundScene);
            Assert.Equal(120000, level.LevelTime);
            Assert.Equal(new Vector2(23, 12), level.LevelSize);
            Assert.Equal(Weapon.WeaponTypes.Grapple, level.InitialWeapon);
            Assert.Equal(Vector2.Zero, level.Balls[0].Value.Position);
            Assert.Equal(PowerUp.PowerUpTypes.WeaponDoubleGrapple, level.GetRandomPowerUp());
            Assert.Empty(level.Enemies);
        }

        [Fact]
        public void LastCampaignLevelEndsTheGameWithALivesBonus()
        {
            var setup = new CampaignGameSetup();
            setup.AddPlayer(PlayerIndex.One);
            var data = new CampaignPersistentGameData(setup);

            // StageCount - 1 passes leave the game running; the final pass ends it with no retry.
            for (int i = 0; i < CampaignPersistentGameData.StageCount - 1; i++)
            {
                data.LevelPassed();
            }
            Assert.False(data.GameOver);
            data.LevelPassed();

            Assert.True(data.GameOver);
            Assert.False(data.CanRetry);
            // The expected 3 * 100000 is the bonus for the lives held at the end. That score
            // passes the campaign's 100000 extra-life threshold, which ModeTests checks, and so
            // gives the fourth life.
            Assert.Equal(3 * 100000, data.ScoreManager.Score);
            Assert.Equal(4, data.Lives);
        }
    }
}
