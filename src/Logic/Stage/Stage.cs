using System;
using System.Collections.Generic;

using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

using Microsoft.Xna.Framework;

using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Global;

namespace AvatarPanic.Logic.Stage
{
	partial class Stage : IStage, IDisposable, ICreator<Grapple>, ICreator<Ball>, ICreator<PowerUp>
	{
		#region Constants
		/// <summary>
		/// Base length of the start countdown in milliseconds. CountdownTimeLeft adds
		/// STAGE_START_COUNTDOWN_PER_EXTRA_PLAYER for every player beyond the first, so one player
		/// waits 2000 ms and four players wait 2000 + 3 * 500 = 3500 ms.
		/// </summary>
		const long STAGE_START_COUNTDOWN_BASE = 2000;
		/// <summary>
		/// Extra countdown time per additional player. It is multiplied by (players.Count - 1), so
		/// with no players at all this term becomes -500 and the countdown gets shorter.
		/// </summary>
		const long STAGE_START_COUNTDOWN_PER_EXTRA_PLAYER = 500;
		#endregion

		#region Members
		/// <summary>
		/// Only changed by the methods of this class. Update reads it after clocking the timer, so
		/// a change made by an event handler takes effect on the next tick.
		/// </summary>
		StageState state;
		/// <summary>
		/// Capacity 4 matches the four PlayerIndex values. RespawnPlayer uses (int)Owner as an
		/// index into the level's spawn points, so each owner needs a spawn point.
		/// </summary>
		List<Player> players = new List<Player>(4);
		List<Stair> stairs = new List<Stair>(4);
		/// <summary>
		/// Pooled and filled through ICreator&lt;Ball&gt;.Create. Removal is deferred until
		/// RemovePendingEntities, so balls can be removed safely while the list is being iterated
		/// in UpdateElements.
		/// </summary>
		LazyPooledReusableEntityList<Ball> balls;
		LazyList<Platform> platforms = new LazyList<Platform>(20);
		LazyPooledList<PowerUp> powerUps;
		LazyPooledList<Grapple> grapples;
		LazyList<Enemy> enemies = new LazyList<Enemy>();
		/// <summary>
		/// Pairs of (stage time in ms, index into levelDefinition.Enemies). ResetStage fills it and
		/// UpdateElements consumes it; the entries are not kept sorted.
		/// </summary>
		List<KeyValuePair<long, int>> nextEnemyAppearances = new List<KeyValuePair<long, int>>();
		LevelDefinition levelDefinition;
		Timer stageTimer = new Timer();
		/// <summary>
		/// Stage timer value when StartGame ran. CountdownTimeLeft measures from this value.
		/// </summary>
		long countdownStart;
		/// <summary>
		/// Set once GotExtraLife is called. From then on SpawnPowerUp turns every ExtraLife drop
		/// into Score_Big. Nothing in this class resets it, not even ResetStage.
		/// </summary>
		bool gotExtraLife;
		bool isTimed;
		bool leftMostChildCausesPause;
		/// <summary>
		/// Remaining stage time in ms, counted down only while playing and only when isTimed is
		/// set. It is refilled from LevelTime on every reset.
		/// </summary>
		int timeLeft;
		World world;
		/// <summary>
		/// Static body that holds the four boundary walls built in LoadLevel.
		/// </summary>
		Body worldBody;
		bool isSlowdown;
		/// <summary>
		/// Stage timer value when Slowdown began. The effect ends 8000 ms after this.
		/// </summary>
		long slowdownStartTime;
		bool isStopTime;
		/// <summary>
		/// Remaining Stop Time in ms. It is clamped to 0 when it expires.
		/// </summary>
		int stopTimeLeft;
		/// <summary>
		/// Current ball speed factor. It eases toward its target each tick instead of jumping: 0
		/// during Stop Time, half of usualBallTimescale during Slowdown, usualBallTimescale
		/// otherwise.
		/// </summary>
		float ballTimescale = 1;
		float usualBallTimescale = 1;
		long playerDiedTime;
		long timeOutTime;
		Player deadPlayer;
		bool isDynamite;
		/// <summary>
		/// Stage time of the next automatic DoDynamite call. It is set 500 ms after each explosion.
		/// </summary>
		long nextDynamiteExplosion;
		/// <summary>
		/// While set, DoDynamite also breaks the smallest balls and keeps repeating until no balls
		/// larger than Size_20 remain.
		/// </summary>
		bool isClearStage;
		/// <summary>
		/// Size of the last ball scored. -1 means no ball has been scored yet, so the first scored
		/// ball always starts a new combo.
		/// </summary>
		int lastComboSize = -1;
		/// <summary>
		/// Number of consecutive scored balls of the same size. It is passed to the score formula.
		/// </summary>
		int comboCount = 1;
		#endregion

		#region Properties
		#region StageState
		/// <summary>
		/// The (possibly not up-to-date) state of the stage
		/// </summary>
		public StageState StageState { get { return state; } }
		#endregion

		#region IsInPlayableState
		/// <summary>
		/// Whether the game is playing or in some other state (e.g. the "Player dead" state during which the game is paused)
		/// </summary>
		public bool IsInPlayableState { get { return state == StageState.Playing; } }
		#endregion

		#region CountdownTimeLeft
		/// <summary>
		/// Gets the time that is left until the starting countdown is over
		/// </summary>
		public long CountdownTimeLeft { get { return countdownStart + STAGE_START_COUNTDOWN_BASE + STAGE_START_COUNTDOWN_PER_EXTRA_PLAYER * (players.Count - 1) - Timer.TotalTime; } }
		#endregion

		#region Players
		/// <summary>
		/// The players of this stage
		/// </summary>
		public List<Player> Players { get { return players; } }
		#endregion

		#region GetPlayer
		/// <summary>
		/// Gets the player with the given index
		/// </summary>
		/// <param name="pi">The player index</param>
		/// <returns>The player with the given index, or null if not found</returns>
		public Player GetPlayer(PlayerIndex pi) { foreach (Player p in players) if (p.Owner == pi) return p; return null; }
		#endregion

		#region Stairs
		/// <summary>
		/// Gets a list of the stairs present on this stage
		/// (should not be modified from the outside!)
		/// </summary>
		public List<Stair> Stairs { get { return stairs; } }
		#endregion

		#region Balls
		/// <summary>
		/// Gets the available balls at this stage
		/// </summary>
		public LazyPooledReusableEntityList<Ball> Balls { get { return balls; } }

		/// <summary>
		/// Event that's being dispatched when a ball has been spawned
		/// </summary>
		public event Action<Stage, Ball> OnBallSpawn;

		/// <summary>
		/// Event that's being dispatched when a ball got hit
		/// </summary>
		public event Action<Stage, Ball> OnBallHit;

		/// <summary>
		/// Event that's being dispatched when a ball has been removed
		/// </summary>
		public event Action<Stage, Ball> OnBallRemoved;

		/// <summary>
		/// Event that's being dispatched when *all* of a ball has been treated (i.e. all his pieces have been eliminated)
		/// </summary>
		public event Action<Stage, Ball> OnBallDestroyed;

		/// <summary>
		/// The number of balls that have not been removed yet
		/// </summary>
		public int EffectiveBallCount { get { return balls.EffectiveCount; } }
		#endregion

		#region Power-Ups
		/// <summary>
		/// Gets all power-ups at this stage
		/// </summary>
		public LazyPooledList<PowerUp> PowerUps { get { return powerUps; } }

		/// <summary>
		/// Event being dispatched when a power-up has been spawned
		/// </summary>
		public event Action<Stage, PowerUp> OnPowerUpSpawn;

		/// <summary>
		/// Event being dispatched when a power-up has been picked up
		/// </summary>
		public event Action<Stage, Player, PowerUp> OnPowerUpPickedUp;

		/// <summary>
		/// Event being dispatched when a power-up has been removed
		/// </summary>
		public event Action<Stage, PowerUp> OnPowerUpRemoved;
		#endregion

		#region Platforms
		/// <summary>
		/// Gets all available platforms at this stage
		/// </summary>
		public LazyList<Platform> Platforms { get { return platforms; } }

		/// <summary>
		/// Event being dispatched when a platform has been removed
		/// </summary>
		public event Action<Stage, Platform> OnPlatformRemoved;
		#endregion

		#region Grapples
		/// <summary>
		/// Gets all grapples that are currently present in the stage
		/// </summary>
		public LazyPooledList<Grapple> Grapples { get { return grapples; } }

		/// <summary>
		/// Event being dispatched when a grapple has been removed from the stage
		/// </summary>
		public event Action<Stage, Grapple> OnGrappleRemoved;

		/// <summary>
		/// Event being dispatched when a grapple has been spawned
		/// </summary>
		public event Action<Stage, Grapple> OnGrappleSpawn;

		/// <summary>
		/// Event being dispatched when a grapple has hooked onto a ball
		/// </summary>
		public event Action<Stage, Grapple> OnGrappleHooked;
		#endregion

		#region Weapons
		/// <summary>
		/// Event being dispatched when a player has shot a weapon
		/// </summary>
		public event Action<Stage, Player, Weapon.WeaponTypes> OnWeaponShoot;
		#endregion

		#region Enemies
		/// <summary>
		/// Gets the list of all present enemies
		/// </summary>
		public LazyList<Enemy> Enemies { get { return enemies; } }

		/// <summary>
		/// Event being dispatched when an enemy spawned
		/// </summary>
		public event Action<Stage, Enemy, Enemy.EnemyTypes> OnEnemySpawn;

		/// <summary>
		/// Event being dispatched when an enemy has been removed (e.g. a UFO left the stage)
		/// </summary>
		public event Action<Stage, Enemy> OnEnemyRemoved;

		/// <summary>
		/// Event being dispatched when an enemy died (e.g. the Spider Boy got hit twice)
		/// </summary>
		public event Action<Stage, Enemy> OnEnemyDie;

		/// <summary>
		/// Event being dispatched when an enemy got hit (i.e. a hit happened but the enemy is still alive)
		/// </summary>
		public event Action<Stage, Enemy> OnEnemyHit;
		#endregion

		#region LevelDefinition
		/// <summary>
		/// Gets the current level definition
		/// </summary>
		public LevelDefinition LevelDefinition { get { return levelDefinition; } }
		#endregion

		#region Game flow
		/// <summary>
		/// Event being dispatched when a player has been killed by a ball (or an enemy)
		/// </summary>
		public event Action<Stage, Player> OnPlayerDead;

		/// <summary>
		/// Event being dispatched when a player got an extra life
		/// </summary>
		public event Action<Stage, Player> OnGotExtraLife;

		/// <summary>
		/// Event being dispatched to notify the start of the stage
		/// </summary>
		public event Action<Stage> OnStageStart;

		/// <summary>
		/// Event being dispatched to notify a stage reset
		/// </summary>
		public event Action<Stage> OnStageReset;

		/// <summary>
		/// Event being dispatched to ask for resuming the game after a player has been killed
		/// </summary>
		public event Action<Stage, Player> OnResumeGameAfterPlayerDied;

		/// <summary>
		/// Event being dispatched to ask for resuming the game after a time out
		/// </summary>
		public event Action<Stage> OnTimeOutEnd;

		/// <summary>
		/// Event being dispatched when the player is awarded additional points
		/// </summary>
		public event Action<Stage, Player, Vector2, int> OnGetScore;

		/// <summary>
		/// Event being dispatched when all players died
		/// </summary>
		public event Action<Stage> OnAllPlayersDead;
		#endregion

		#region Timer
		/// <summary>
		/// Gets the game timer
		/// </summary>
		public Timer Timer { get { return stageTimer; } }

		/// <summary>
		/// Gets whether the current stage is a timed one (i.e. has a time limit)
		/// </summary>
		public bool IsTimed { get { return isTimed; } }

		/// <summary>
		/// Gets or sets whether the left-most child of a splitting ball should cause a game pause when it gets removed.
		/// Use this when the left-most child has reached the ground.
		/// </summary>
		public bool LeftMostChildCausesPause { get { return leftMostChildCausesPause; } set { leftMostChildCausesPause = value; } }

		/// <summary>
		/// Gets the time that is left over until this stage is over
		/// </summary>
		public int TimeLeft { get { return timeLeft; } }
		#endregion

		#region World
		/// <summary>
		/// Gets the physics world
		/// </summary>
		public World World { get { return world; } }
		#endregion

		#region Events
		/// <summary>
		/// Dispatched when the game is over (i.e. when only drawing logic of the stage should still be handled)
		/// </summary>
		public event Action<Stage> OnGameFinished;
		#endregion

		#region Ball stuff
		/// <summary>
		/// Gets the current timescale of balls (usually 1)
		/// </summary>
		public float BallTimescale { get { return ballTimescale; } }

		/// <summary>
		/// Gets or sets the usual timescale of balls (usually 1)
		/// </summary>
		public float UsualBallTimescale { get { return usualBallTimescale; } set { usualBallTimescale = value; } }

		/// <summary>
		/// Gets whether the Slowdown power-up is active
		/// </summary>
		public bool IsSlowdown { get { return isSlowdown; } }

		/// <summary>
		/// Gets whether the Stop Time power-up is active
		/// </summary>
		public bool IsStopTime { get { return isStopTime; } }

		/// <summary>
		/// Gets the remaining time in which the Stop Time power-up is active
		/// </summary>
		public int StopTimeLeft { get { return stopTimeLeft; } }

		/// <summary>
		/// Gets the time when the last player was killed
		/// </summary>
		public long PlayerDiedTime { get { return playerDiedTime; } }

		/// <summary>
		/// Get the time when the stage was timed out
		/// </summary>
		public long TimeOutTime { get { return timeOutTime; } }

		/// <summary>
		/// Gets the last player who was killed
		/// </summary>
		public Player DeadPlayer { get { return deadPlayer; } }

		/// <summary>
		/// Gets whether balls can hit players (i.e. whether there's no Stop Time effect active)
		/// </summary>
		public bool BallsCanHitPlayers { get { return !isStopTime; } }
		#endregion
		#endregion

		#region Events
		/// <summary>
		/// Event dispatched when a grapple has been hooked onto a ball
		/// </summary>
		/// <param name="g">The grapple</param>
		public void GrappleHooked(Grapple g) { if (OnGrappleHooked != null) OnGrappleHooked(this, g); }

		/// <summary>
		/// Event dispatched when an enemy got hit (i.e. was hit, but is still alive)
		/// </summary>
		/// <param name="enemy">The enemy</param>
		public void EnemyHit(Enemy enemy) { if (OnEnemyHit != null) OnEnemyHit(this, enemy); }

		/// <summary>
		/// Event dispatched when an enemy died
		/// </summary>
		/// <param name="enemy">The enemy</param>
		public void EnemyDie(Enemy enemy) { if (OnEnemyDie != null) OnEnemyDie(this, enemy); }

		/// <summary>
		/// Event dispatched when a player has shot a weapon
		/// </summary>
		/// <param name="p">The player</param>
		/// <param name="type">The weapon type that has been shot</param>
		public void WeaponShot(Player p, Weapon.WeaponTypes type) { if (OnWeaponShoot != null) OnWeaponShoot(this, p, type); }

		/// <summary>
		/// Event dispatched when a ball has been hit by a projectile
		/// </summary>
		/// <param name="b">The ball that has been hit</param>
		public void BallHit(Ball b) { if (OnBallHit != null) OnBallHit(this, b); }
		#endregion
	}
}
