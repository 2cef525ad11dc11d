/*
 * Tests single stage rules on levels built by StageHelper, each of which starts in the Playing
 * state with pad 1's player spawned. A test subscribes to stage events before ticking, so its
 * counters and lists see only what happens during its own ticks. Input is a button mask held for a
 * given number of ticks; a press is one tick with the button held, usually after a few idle ticks.
 * Each StageHelper.Start reseeds the random stream and resets the pads, so runs are repeatable.
 */
using System.Collections.Generic;
using AvatarPanic.Logic;
using AvatarPanic.Logic.Stage;
using AvatarPanic.Logic.Stage.Enemies;
using Microsoft.Xna.Framework;
using Quasar.Input;
using Xunit;

namespace AvatarPanic.Tests
{
    public class StageTests
    {
        /// <summary>
        /// A level with no platforms, stairs, balls or enemies, and a power-up chance of 0.
        /// </summary>
        const string Empty = "<Platforms/><Stairs/><Balls/><PowerUps chance=\"0\"/>";

        [Fact]
        public void GrappleHitSplitsBallAndScores()
        {
            Stage stage = StageHelper.Start(StageHelper.Level(
                "<Platforms/><Stairs/><Balls><Ball position=\"13,6\" size=\"3\" weight=\"1\"/></Balls><PowerUps chance=\"0\"/>"));
            int score = 0;
            stage.OnGetScore += (s, p, pos, n) => score += n;

            StageHelper.Run(stage, 3);
            // One tick with X held fires one grapple.
            StageHelper.Run(stage, 1, PadButtons.X);
            StageHelper.Run(stage, 60);

            // The size-3 ball splits into two size-2 balls, and the score equals BallScore for one
            // standard size-3 ball with no extra features at weight 1.
            Assert.Equal(2, stage.Balls.Count);
            Assert.All(stage.Balls, b => Assert.Equal(2, b.Size));
            Assert.Equal(GameGlobals.BallScore(Ball.ExtraFeatures.None, Ball.MovementTypes.Standard, 3, 1), score);
        }

        [Fact]
        public void SmallestBallPopsWithoutChildrenAndScores()
        {
            Stage stage = StageHelper.Start(StageHelper.Level(
                "<Platforms/><Stairs/><Balls><Ball position=\"14,5\" size=\"1\" weight=\"1\"/></Balls><PowerUps chance=\"0\"/>"));
            int score = 0, destroyed = 0;
            stage.OnGetScore += (s, p, pos, n) => score += n;
            stage.OnBallDestroyed += (s, b) => destroyed++;

            StageHelper.Run(stage, 3);
            // This test presses A, and one tick of it shoots the size-1 ball.
            StageHelper.Run(stage, 1, PadButtons.A);
            StageHelper.Run(stage, 40);

            // A size-1 ball is removed with no children, raising exactly one OnBallDestroyed.
            Assert.Equal(0, stage.Balls.Count);
            Assert.Equal(1, destroyed);
            Assert.Equal(GameGlobals.BallScore(Ball.ExtraFeatures.None, Ball.MovementTypes.Standard, 1, 1), score);
        }

        [Fact]
        public void PadMovesPlayerWhichStopsAtWall()
        {
            Stage stage = StageHelper.Start(StageHelper.Level(Empty));
            Player player = stage.Players[0];
            StageHelper.Run(stage, 5);
            float x = player.Position.X;

            StageHelper.Run(stage, 10, PadButtons.Left);
            // Ten ticks of Left must move the player 10 * 6 * 0.035 = 2.1 units, checked to 2
            // decimal places.
            Assert.Equal(x - 10 * 6 * 0.035f, player.Position.X, 2);

            StageHelper.Run(stage, 100, PadButtons.Right);
            // After 100 ticks of Right the player stops at the wall: at most 23 minus half the
            // player's width, and no lower than 22.7.
            Assert.InRange(player.Position.X, 22.7f, 23 - GameGlobals.PlayerSize.X / 2);
        }

        [Fact]
        public void PlayerClimbsStairAndStandsOnTop()
        {
            Stage stage = StageHelper.Start(StageHelper.Level(
                "<Platforms/><Stairs><Stair position=\"11.5,3.125\" height=\"6.25\"/></Stairs><Balls/><PowerUps chance=\"0\"/>"));
            Player player = stage.Players[0];
            StageHelper.Run(stage, 5);

            StageHelper.Run(stage, 10, PadButtons.Up);
            // Ten ticks of Up put the player on the stair.
            Assert.Equal(Player.AirStates.Stair, player.AirState);

            StageHelper.Run(stage, 50, PadButtons.Up);
            StageHelper.Run(stage, 20);
            // After climbing and 20 idle ticks, the player stands on the stair top, between 6.25
            // and 6.3.
            Assert.Equal(Player.AirStates.Ground, player.AirState);
            Assert.InRange(player.Position.Y, 6.25f, 6.3f);
        }

        /// <summary>
        /// Each row gives the weapon set by initialWeapon, the grapple type it spawns, and how many
        /// grapples spawn in four ticks of RT.
        /// </summary>
        [Theory]
        [InlineData("Grapple", "Grapple", 1)]
        [InlineData("DoubleGrapple", "Grapple", 2)]
        [InlineData("FastGrapple", "Fast", 2)]
        [InlineData("Hook", "Hook", 1)]
        [InlineData("DoubleHook", "Hook", 2)]
        [InlineData("DiagonalGrapple", "Diagonal", 2)]
        [InlineData("Machinegun", "MachinegunShot", 6)]
        [InlineData("Shotgun", "ShotgunShot", 8)]
        public void EachWeaponShootsItsShots(string weapon, string shotType, int shots)
        {
            var shot = System.Enum.Parse<Grapple.GrappleTypes>(shotType);
            Stage stage = StageHelper.Start(StageHelper.Level(Empty, "initialWeapon=\"" + weapon + "\""));
            var spawned = new List<Grapple>();
            var fired = new List<Weapon.WeaponTypes>();
            stage.OnGrappleSpawn += (s, g) => spawned.Add(g);
            stage.OnWeaponShoot += (s, p, w) => fired.Add(w);

            StageHelper.Run(stage, 22);
            StageHelper.Run(stage, 4, PadButtons.RT);

            Assert.Equal(shots, spawned.Count);
            Assert.All(spawned, g => Assert.Equal(shot, g.GrappleType));
            // Every OnWeaponShoot event carried the same weapon type, which is the player's
            // current weapon.
            Assert.Equal(stage.Players[0].CurrentWeapon.WeaponType, Assert.Single(new HashSet<Weapon.WeaponTypes>(fired)));
        }

        /// <summary>
        /// Points are the score each pickup gives. With a chance of 0, the spawned power-up is the
        /// only one.
        /// </summary>
        [Theory]
        [InlineData("Shield", 750)]
        [InlineData("ExtraLife", 1000)]
        [InlineData("Dynamite", 2000)]
        [InlineData("Slowdown", 750)]
        [InlineData("StopTime", 750)]
        [InlineData("WeaponShotgun", 500)]
        [InlineData("Score_Medium", 3000)]
        public void PickedPowerUpTakesEffect(string powerUp, int points)
        {
            var type = System.Enum.Parse<PowerUp.PowerUpTypes>(powerUp);
            Stage stage = StageHelper.Start(StageHelper.Level(
                "<Platforms/><Stairs/><Balls><Ball position=\"2,9\" size=\"3\" weight=\"1\"/></Balls><PowerUps chance=\"0\"/>"));
            Player player = stage.Players[0];
            int score = 0, lives = 0;
            stage.OnGetScore += (s, p, pos, n) => score += n;
            stage.OnGotExtraLife += (s, p) => lives++;
            StageHelper.Run(stage, 3);

            // Spawned 3 units above the player, and the 20 ticks that follow must see it
            // collected.
            stage.SpawnPowerUp(player.Position + new Vector2(0, 3), type);
            StageHelper.Run(stage, 20);

            Assert.Equal(0, stage.PowerUps.Count);
            Assert.Equal(points, score);
            Assert.Equal(type == PowerUp.PowerUpTypes.Shield, player.IsShielded);
            Assert.Equal(type == PowerUp.PowerUpTypes.ExtraLife ? 1 : 0, lives);
            // Dynamite leaves two balls from the size-3 one, and every other power-up leaves one.
            Assert.Equal(type == PowerUp.PowerUpTypes.Dynamite ? 2 : 1, stage.Balls.Count);
            Assert.Equal(type == PowerUp.PowerUpTypes.Slowdown, stage.IsSlowdown);
            Assert.Equal(type == PowerUp.PowerUpTypes.StopTime, stage.IsStopTime);
            Assert.Equal(type == PowerUp.PowerUpTypes.WeaponShotgun ? Weapon.WeaponTypes.Shotgun : Weapon.WeaponTypes.Grapple, player.CurrentWeapon.WeaponType);
        }

        [Fact]
        public void GhostWalksAndTurnsAtWall()
        {
            // The ghost starts at x 20 with direction true, so it first moves right, towards the
            // wall at 23.
            Stage stage = StageHelper.Start(StageHelper.Level(
                "<Platforms/><Stairs/><Balls/><Enemies><Enemy type=\"Ghost\" position=\"20,0\" direction=\"true\"/></Enemies><PowerUps chance=\"0\"/>"));
            GhostEnemy ghost = Assert.IsType<GhostEnemy>(Assert.Single(stage.Enemies));

            StageHelper.Run(stage, 10);
            Assert.Equal(GameGlobals.GhostSpeed, ghost.Speed.X, 2);

            StageHelper.Run(stage, 60);
            // Within the next 60 ticks it reaches the wall and its horizontal speed flips sign,
            // while x stays below 22.5.
            Assert.Equal(-GameGlobals.GhostSpeed, ghost.Speed.X, 2);
            Assert.True(ghost.Position.X < 22.5f);
        }

        [Fact]
        public void HelicopterHitByGrappleFlees()
        {
            Stage stage = StageHelper.Start(StageHelper.Level(
                "<Platforms/><Stairs/><Balls/><Enemies><Enemy type=\"Helicopter\" position=\"11.5,4\"/></Enemies><PowerUps chance=\"0\"/>"));
            HelicopterEnemy heli = Assert.IsType<HelicopterEnemy>(Assert.Single(stage.Enemies));
            int hits = 0;
            stage.OnEnemyHit += (s, e) => hits++;

            StageHelper.Run(stage, 3);
            StageHelper.Run(stage, 1, PadButtons.X);
            StageHelper.Run(stage, 15);

            Assert.Equal(1, hits);
            Assert.Equal(HelicopterEnemy.States.Fleeing, heli.State);
            // Only the length of the velocity is checked, so the flee direction is not
            // constrained.
            Assert.Equal(GameGlobals.HelicopterFleeSpeed, heli.Speed.Length(), 1);
        }

        [Fact]
        public void UfoFliesItsPathAndLeaves()
        {
            Stage stage = StageHelper.Start(StageHelper.Level(
                "<Platforms/><Stairs/><Balls/><Enemies><Enemy type=\"Ufo\" position=\"4,9\" path=\"8,9;8,5\"/></Enemies><PowerUps chance=\"0\"/>"));
            UFOEnemy ufo = Assert.IsType<UFOEnemy>(Assert.Single(stage.Enemies));
            Enemy removed = null;
            stage.OnEnemyRemoved += (s, e) => removed = e;

            StageHelper.Run(stage, 10);
            Assert.Equal(GameGlobals.UFOSpeed, ufo.Speed.X, 3);

            StageHelper.Run(stage, 25);
            // By tick 35 the UFO has left, raising OnEnemyRemoved with itself and emptying the
            // enemy list.
            Assert.Same(ufo, removed);
            Assert.Empty(stage.Enemies);
        }

        [Fact]
        public void GrappleThatKillsUfoIsUsedUp()
        {
            Stage stage = StageHelper.Start(StageHelper.Level(
                "<Platforms/><Stairs/><Balls/><Enemies><Enemy type=\"Ufo\" position=\"2,6\" path=\"22,6\"/></Enemies><PowerUps chance=\"0\"/>"));

            // The UFO flies into the rising grapple's trail well below the ceiling.
            StageHelper.Run(stage, 3);
            StageHelper.Run(stage, 1, PadButtons.X);
            StageHelper.Run(stage, 32);

            Assert.Empty(stage.Enemies);
            // The grapple that hit the UFO is removed along with it.
            Assert.Empty(stage.Grapples);
        }

        [Fact]
        public void LevelTimerRunsOutKillingEveryone()
        {
            // The time limit is 1000 instead of 90000. Within 30 ticks the clock reaches 0, the
            // state becomes TimeOut and no player is alive.
            Stage stage = StageHelper.Start(StageHelper.Level(Empty).Replace("time=\"90000\"", "time=\"1000\""));
            int timeOutEnds = 0;
            stage.OnTimeOutEnd += s => timeOutEnds++;

            StageHelper.Run(stage, 30);
            Assert.Equal(StageState.TimeOut, stage.StageState);
            Assert.Equal(0, stage.TimeLeft);
            Assert.Equal(0, stage.PlayersAlive);

            StageHelper.Run(stage, 60);
            // OnTimeOutEnd has not fired 90 ticks after the start of the test, and it has fired by
            // tick 105.
            Assert.Equal(0, timeOutEnds);
            StageHelper.Run(stage, 15);
            Assert.True(timeOutEnds > 0);
        }

        [Fact]
        public void ReloadedLevelKeepsOnlyItsOwnTimeLimitAndWalls()
        {
            // A 13-wide level is loaded first, then the 23-wide level with time 0. After 100 ticks
            // the state is still Playing and the player is past x 20, so neither the earlier wall
            // nor an earlier limit applies.
            Stage stage = StageHelper.Start(StageHelper.Level(Empty).Replace("time=\"90000\"", "time=\"0\""), 1,
                StageHelper.Level(Empty).Replace("size=\"23,12\"", "size=\"13,12\""));

            StageHelper.Run(stage, 100, PadButtons.Right);
            Assert.Equal(StageState.Playing, stage.StageState);
            Assert.True(stage.Players[0].Position.X > 20);
        }
    }
}
