using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

using Microsoft.Xna.Framework;

using Quasar.GameUtils.Logic;
using Quasar.Global;

using System;
using System.Collections.Generic;

namespace AvatarPanic.Logic.Stage
{
	partial class Stage
	{
		#region Initialization
		#region Constructor
		/// <summary>
		/// Constructs a new level (mostly setting up of lists)
		/// </summary>
		public Stage()
			: base()
		{
			// Entity IDs restart for each stage, so IDs handed out here begin again from the start
			// value.
			Entity.ResetIDs();

			// Initialize physics
			world = new World(new Vector2(0, 0));
			// The world is created with zero gravity. The static body below holds the boundary
			// walls, and IgnoreGravity only matters if gravity is ever changed.
			worldBody = BodyFactory.CreateBody(world, Vector2.Zero);
			worldBody.IgnoreGravity = true;
			worldBody.BodyType = BodyType.Static;

			// Balls
			balls = new LazyPooledReusableEntityList<Ball>(this, 10);
			// Removal hooks forward list removals as stage events. They fire when RemovePending
			// runs, not when RemoveLater is called.
			balls.OnItemRemoved += ball => { if (OnBallRemoved != null) OnBallRemoved(this, ball); };

			// Platforms
			platforms.OnItemRemoved += new Action<Platform>(platforms_OnItemRemoved);

			// Enemies
			enemies.OnItemRemoved += new Action<Enemy>(enemies_OnItemRemoved);

			// Power-ups
			powerUps = new LazyPooledReusableEntityList<PowerUp>(this, 10);
			powerUps.OnItemRemoved += power => { if (OnPowerUpRemoved != null) OnPowerUpRemoved(this, power); };

			// Grapples
			grapples = new LazyPooledReusableEntityList<Grapple>(this, 10);
			grapples.OnItemRemoved += grapple => { if (OnGrappleRemoved != null) OnGrappleRemoved(this, grapple); };
		}
		#endregion

		public void AddPlayer(PlayerIndex playerIndex)
		{
			Player p = new Player(this, playerIndex);
			players.Add(p);
		}

		#region LoadLevel
		/// <summary>
		/// Loads up a given level
		/// </summary>
		/// <param name="ld">The level definition to load</param>
		public void LoadLevel(LevelDefinition ld)
		{
			levelDefinition = ld;

			// A LevelTime of 0 means no time limit.
			isTimed = ld.LevelTime != 0;

			// Separators

			Vector2 size = ld.LevelSize;

			// Four 2-unit-thick walls sit just outside the level rectangle, centred 1 unit beyond
			// each edge, so their inner faces lie exactly on the level edges. For example, a size
			// of 20x10 gives a bottom wall centred at (10, -1) and a right wall centred at (21, 5).
			// Walls from an earlier load are removed first.
			while (worldBody.FixtureList.Count > 0)
				worldBody.FixtureList[0].Dispose();
			FixtureFactory.CreateRectangle(size.X, 2, 1, new Vector2(size.X * 0.5f, -1), worldBody);
			FixtureFactory.CreateRectangle(size.X, 2, 1, new Vector2(size.X * 0.5f, size.Y + 1), worldBody);
			FixtureFactory.CreateRectangle(2, size.Y + 2, 1, new Vector2(-1, size.Y * 0.5f), worldBody);
			FixtureFactory.CreateRectangle(2, size.Y + 2, 1, new Vector2(size.X + 1, size.Y * 0.5f), worldBody);

			// Spawn balls and stuff
			ResetStage();
		}
		#endregion

		#region ClearStage
		/// <summary>
		/// Clears grappls and power-ups
		/// </summary>
		/// <param name="now">Whether to remove them right now, or later</param>
		void ClearStage(bool now)
		{
			if (now)
			{
				grapples.RemoveAllNow();
				powerUps.RemoveAllNow();
			}
			else
			{
				grapples.RemoveAllLater();
				powerUps.RemoveAllLater();
			}
		}
		#endregion

		#region ResetStage
		/// <summary>
		/// Resets the stage to its initial state
		/// </summary>
		public void ResetStage()
		{
			// Grapples and power-ups are removed immediately rather than deferred, so the stage is
			// empty before the level's entities are spawned again.
			ClearStage(true);

			// For untimed levels this is 0, but UpdateElements only counts it down when isTimed is
			// set.
			timeLeft = levelDefinition.LevelTime;

			// Balls
			balls.RemoveAllNow();

			// Platforms
			platforms.RemoveAllNow();

			// Enemies
			enemies.RemoveAllNow();

			// Destroy all stairs
			foreach (var s in stairs) s.Dispose();
			// Stairs are a plain list with no deferred removal, so they are disposed before the
			// list is cleared.
			stairs.Clear();

			// Spawn all balls for this level
			foreach (var bl in levelDefinition.Balls) SpawnBall(bl.Key, bl.Value, 0, true, false);

			// Create stairs and platforms
			foreach (var pl in levelDefinition.PlatformsData) platforms.Add(new Platform(this, pl));
			foreach (var st in levelDefinition.StairsData) stairs.Add(new Stair(this, st));

			nextEnemyAppearances.Clear();

			for (int i = 0; i < levelDefinition.Enemies.Count; i++)
			{
				var en = levelDefinition.Enemies[i];

				// An enemy with neither appearTime nor appearInterval is present from the start.
				if (en.appearInterval == 0 && en.appearTime == 0)
				{
					SpawnEnemy(en);
				}
				else if (en.appearInterval != 0) // shortcut!
				{
					// A repeating enemy is scheduled at appearTime, appearTime + interval, and so
					// on while the time is below LevelTime. For example, appearTime 1000, interval
					// 3000 and LevelTime 10000 give times 1000, 4000 and 7000. In an untimed level
					// (LevelTime 0) no appearances are scheduled at all.
					long time = en.appearTime;
					while (time < levelDefinition.LevelTime)
					{
						nextEnemyAppearances.Add(new KeyValuePair<long, int>(time, i));
						time += en.appearInterval;
					}
				}
				else // shortcut!
				{
					// A one-off enemy at appearTime. It is scheduled even if that time is past
					// LevelTime.
					nextEnemyAppearances.Add(new KeyValuePair<long, int>(en.appearTime, i));
				}
			}

			if (OnStageReset != null) OnStageReset(this);
		}
		#endregion

		#region StartGame
		/// <summary>
		/// Starts the game after the countdown has been completed
		/// </summary>
		public void StartGame()
		{
			// The timer restarts so the countdown measures from zero. Effects from the previous
			// attempt are cleared here, but stopTimeLeft and ballTimescale are left unchanged.
			stageTimer.Reset();
			stageTimer.Resume();

			countdownStart = stageTimer.CurrentTotalTime;
			state = StageState.Starting;
			isStopTime = false;
			isSlowdown = false;
			isDynamite = false;
		}
		#endregion

		#region StartStage
		/// <summary>
		/// Starts playing the stage
		/// </summary>
		private void StartStage()
		{
			state = StageState.Playing;
			// The timer is reset again when play begins, so the stage time used for enemy
			// appearances, Slowdown and dynamite starts at zero after the countdown.
			stageTimer.Reset();
			stageTimer.Resume();

			if (OnStageStart != null) OnStageStart(this);
		}
		#endregion

		#region Pause
		/// <summary>
		/// Pauses the game, if the game is in playing state
		/// </summary>
		public void Pause()
		{
			if (state != StageState.Playing)
				return;

			stageTimer.Pause();
			state = StageState.Paused;
		}
		#endregion

		#region Resume
		/// <summary>
		/// Resumes the game, if it's currently paused
		/// </summary>
		public void Resume()
		{
			if (state != StageState.Paused)
				return;

			stageTimer.Resume();
			state = StageState.Playing;
		}
		#endregion

		#region IsPaused
		/// <summary>
		/// Returns whether the game is currently paused
		/// </summary>
		public bool IsPaused { get { return state == StageState.Paused; } }
		#endregion

		#region IsFinished
		/// <summary>
		/// Returns whether the game is currently finished
		/// </summary>
		public bool IsFinished { get { return state == StageState.Finished; } }
		#endregion

		#region Update
		/// <summary>
		/// Updates the stage
		/// </summary>
		public void Update()
		{
			// Each tick advances the timer by a fixed 35 ms, not by real elapsed time.
			if (state != StageState.Paused)
				stageTimer.Clock(0.035f); // 35 ms per update

			// Deferred removals are flushed before any entity runs. Entities flagged during the
			// previous tick or by outside calls therefore never update again.
			RemovePendingEntities();

			switch(this.StageState)
			{
				case StageState.Starting:
					if (CountdownTimeLeft <= 0)
						StartStage();
					break;
				case StageState.Playing:
					UpdateElements();
					break;
				case StageState.PlayerDied:
					UpdatePlayerDied();
					break;
				case StageState.TimeOut:
					UpdateTimeOut();
					break;
				case StageState.Paused:
				case StageState.Finished:
					break;
			}
		}
		#endregion

		#region UpdateElements
		/// <summary>
		/// Updates all stage elements
		/// </summary>
		private void UpdateElements()
		{
			// Players
			foreach (Player p in players)
				p.Update();

			// Balls
			foreach (Ball b in balls)
				b.Update();

			// Grapples
			foreach (Grapple g in grapples)
				g.Update();

			// Stairs
			foreach (Stair s in stairs)
				s.Update();

			// Power-ups
			foreach (PowerUp p in powerUps)
				p.Update();

			// Enemies
			foreach (Enemy e in enemies)
				e.Update();

			// Stop Time takes precedence over Slowdown. StartStopTime also clears isSlowdown.
			if (isStopTime)
			{
				stopTimeLeft -= stageTimer.LastInterval;
				if (stopTimeLeft <= 0)
				{
					stopTimeLeft = 0;
					isStopTime = false;
				}

				// Damping toward 0 eases the balls to a halt. StartStopTime has already set the
				// timescale to 0.
				ballTimescale = (float)GameMath.Damping(ballTimescale, 0, 0.95f);
			}
			else if (isSlowdown)
			{
				if (stageTimer.TimeSince(slowdownStartTime) > GameGlobals.SlowdownDuration)
				{
					isSlowdown = false;
				}

				ballTimescale = (float)GameMath.Damping(ballTimescale, usualBallTimescale * GameGlobals.SlowdownFactor, 0.95f);
			}
			else
			{
				// Once neither effect is active, the timescale eases back to usualBallTimescale.
				// This also picks up changes made to UsualBallTimescale.
				if (ballTimescale != usualBallTimescale)
					ballTimescale = (float)GameMath.Damping(ballTimescale, usualBallTimescale, 0.95f);
			}

			if (isTimed)
			{
				timeLeft -= stageTimer.LastInterval;
				if (timeLeft <= 0)
				{
					timeLeft = 0;
					// A time-out kills every player. The state is set first, so PlayerDied sees
					// the state is not Playing and leaves it as TimeOut.
					state = StageState.TimeOut;
					timeOutTime = stageTimer.TotalTime;

					foreach (var p in players)
						p.Die();
				}
			}

			// Automatic dynamite repeats every 500 ms while the last explosion still found balls
			// to break.
			if (isDynamite && Timer.TotalTime >= nextDynamiteExplosion)
				DoDynamite();

			// An entry that spawns is removed and the index steps back, so the entry that moves
			// into slot i is checked in this same tick.
			for (int i = 0; i < nextEnemyAppearances.Count; i++)
			{
				var a = nextEnemyAppearances[i];
				if (a.Key <= Timer.TotalTime)
				{
					SpawnEnemy(levelDefinition.Enemies[a.Value]);
					nextEnemyAppearances.RemoveAt(i--);
				}
			}

			// Entities removed during this tick are flushed before the physics step, so their
			// bodies do not take part in it.
			RemovePendingEntities();

			// The physics step uses the same fixed interval as the timer. Forces are cleared
			// explicitly after each step.
			world.Step(Timer.LastIntervalSeconds);
			world.ClearForces();
		}
		#endregion

		#region PlayerDied
		/// <summary>
		/// Informs the level that a player died
		/// </summary>
		/// <param name="p">The player that died</param>
		public void PlayerDied(Player p)
		{
			// Kill grapples of the dead player
			foreach (var g in grapples)
			{
				// Grapples of the dead player are made to collide so they disappear. This happens
				// even when the stage is not in Playing state.
				if (g.Weapon.Player == p)
					g.Collide();
			}

			// Only the first death in Playing state starts the death pause. A later death, or one
			// during TimeOut, only raises OnPlayerDead.
			if (state == StageState.Playing)
			{
				state = StageState.PlayerDied;
				deadPlayer = p;
				playerDiedTime = Timer.TotalTime;
			}

			if (OnPlayerDead != null) OnPlayerDead(this, p);
		}
		#endregion

		#region GetScore
		/// <summary>
		/// Lets the player get the given score
		/// </summary>
		/// <param name="player">The player to get the score</param>
		/// <param name="position">The position where the score should be visualized</param>
		/// <param name="score">The amount of score points</param>
		public void GetScore(Player player, Vector2 position, int score)
		{
			if (OnGetScore != null) OnGetScore(this, player, position, score);
		}
		#endregion

		#region Dynamite
		/// <summary>
		/// Triggers the Dynamite power-up
		/// </summary>
		public void Dynamite()
		{
			// The Dynamite power-up makes a single explosion. Further blasts follow every 500 ms
			// from UpdateElements while large balls are still found.
			DoDynamite();
		}
		#endregion

		#region StartClearStage
		/// <summary>
		/// Starts clearing the entire stage without knowing whether something
		/// enemies shall be spawned or other still-active objects shall be
		/// resetted.
		/// </summary>
		public void StartClearStage()
		{
			// The flag must be set before DoDynamite, so the first blast already breaks balls of
			// every size.
			isClearStage = true;
			DoDynamite();
		}
		#endregion

		#region SpawnEnemy
		/// <summary>
		/// Adds a new enemy to the stage
		/// </summary>
		/// <param name="e">The enemy data</param>
		public void SpawnEnemy(LevelDefinition.EnemyData e)
		{
			Enemy enemy = Enemy.Create(this, e);

			// Event
			if (OnEnemySpawn != null) OnEnemySpawn(this, enemy, e.type);

			enemies.Add(enemy);
		}
		#endregion

		#region DoDynamite
		/// <summary>
		/// Handles the balls' hits for the Dynamite power-up
		/// </summary>
		private void DoDynamite()
		{
			bool foundOne = false;
			int n = balls.Count;
			for (int i = 0; i < n; i++)
			{
				Ball b = balls[i];
				// Balls that are still appearing or already hit are skipped, so no ball is hit
				// twice.
				if (!b.IsAppearing && !b.IsHit)
				{
					if (isClearStage)
					{
						// Repeats continue while any ball above Size_20 remains in clear mode, and
						// above Size_40 otherwise.
						if (b.Size > Ball.BallSizes.Size_20)
							foundOne = true;
					}
					else if (b.Size > Ball.BallSizes.Size_40)
						foundOne = true;

					// Outside clear mode, Size_20 balls and smaller are left alone. A hit uses all
					// remaining hits and gives no player, so nobody scores.
					if (b.Size > Ball.BallSizes.Size_20 || isClearStage) // don't hit small ones
						b.Hit(null, b.RemainingHits, false);
				}
			}

			// The repeat and clear mode stop once a blast finds no ball that is large enough.
			isDynamite = foundOne;
			if (!foundOne)
				isClearStage = false;

			nextDynamiteExplosion = stageTimer.TotalTime + GameGlobals.DynamiteInterval;
		}
		#endregion

		#region RespawnPlayer
		/// <summary>
		/// Respawns the player with the given player index at its position
		/// </summary>
		/// <param name="pi"></param>
		public void RespawnPlayer(PlayerIndex pi)
		{
			Player p = GetPlayer(pi);
			if (p != null)
			{
				// Indexed by the owner's PlayerIndex, so SpawnPoints needs an entry for every
				// active index.
				Vector2 pos = levelDefinition.SpawnPoints[(int)p.Owner];
				p.Respawn(pos);
			}
		}
		#endregion

		#region GotExtraLife
		public void GotExtraLife(Player p)
		{
			gotExtraLife = true;
			if (OnGotExtraLife != null) OnGotExtraLife(this, p);
		}
		#endregion

		#region PlayersAlive
		/// <summary>
		/// Gets the number of players currently alive
		/// </summary>
		public int PlayersAlive { get { int c = 0; foreach (var p in players) if (p.IsAlive) c++; return c; } }
		#endregion

		#region UpdatePlayerDied
		/// <summary>
		/// (Currently) Handles the time after the game pause when a player is dead
		/// </summary>
		private void UpdatePlayerDied()
		{
			// Wait 2.5 seconds after player-died and resume
			if (Timer.TimeSince(playerDiedTime) >= GameGlobals.PlayerDiedDuration)
			{
				// This runs only once, because the state leaves PlayerDied either way, except when
				// no players are alive, in which case the state stays PlayerDied and the event
				// fires again on every tick.
				if (OnResumeGameAfterPlayerDied != null) OnResumeGameAfterPlayerDied(this, deadPlayer);

				if (PlayersAlive > 0)
				{
					state = StageState.Playing;
					// The survivors get 2000 ms of Stop Time as a grace period. Passing reset=true
					// keeps a longer Stop Time that is already running.
					StartStopTime(GameGlobals.PlayerDiedStopTime, true);
				}
				else
				{
					if (OnAllPlayersDead != null) OnAllPlayersDead(this);
				}
			}
		}
		#endregion
		#region UpdateTimeOut
		/// <summary>
		/// Handles the time after a time out
		/// </summary>
		private void UpdateTimeOut()
		{
			// Wait 2.5 seconds after time-out and resume
			if (Timer.TimeSince(timeOutTime) >= GameGlobals.TimeOutDuration)
			{
				// This fires on every tick after the 2500 ms wait until the state is changed from
				// outside.
				if (OnTimeOutEnd != null) OnTimeOutEnd(this);
			}
		}
		#endregion

		#region StartSlowdown
		/// <summary>
		/// Begins the Slowdown power-up
		/// </summary>
		public void StartSlowdown()
		{
			isSlowdown = true;
			slowdownStartTime = stageTimer.TotalTime;
		}
		#endregion

		#region StartStopTime
		/// <summary>
		/// Starts the stop time power-up for the given amount of time
		/// </summary>
		/// <param name="reset">Whether the time left should be reset to the given amount of time or extended by the amount of time given</param>
		public void StartStopTime(bool reset) { StartStopTime(GameGlobals.StopTimeDuration, reset); }
		/// <summary>
		/// Starts the stop time power-up for the given amount of time
		/// </summary>
		/// <param name="duration">The duration for which the stop time power-up will be active</param>
		/// <param name="reset">Whether the time left should be reset to the given amount of time or extended by the amount of time given</param>
		public void StartStopTime(int duration, bool reset)
		{
			isStopTime = true;
			isSlowdown = false;
			// With reset, the remaining time becomes the larger of the current remaining time and
			// the new duration. Without reset, the duration is added. For example, 3000 left plus
			// a 5000 duration gives 5000 with reset and 8000 without.
			if (reset)
				stopTimeLeft = Math.Max(stopTimeLeft, duration);
			else
				stopTimeLeft += duration;

			// Balls stop at once instead of easing down.
			ballTimescale = 0;
		}
		#endregion

		#region RemovePendingEntities
		/// <summary>
		/// Removes entities that are currently flagged as removable
		/// </summary>
		private void RemovePendingEntities()
		{
			// The order is grapples, balls, platforms, power-ups, then enemies. Removal events
			// fire in this order within one flush.
			grapples.RemovePending();
			balls.RemovePending();
			platforms.RemovePending();
			powerUps.RemovePending();
			enemies.RemovePending();
		}
		#endregion
		#endregion
		#region Grapples
		#region SpawnGrapple
		/// <summary>
		/// Creates a new grapple at the given position of the given type for the given weapon
		/// </summary>
		/// <param name="position">The position</param>
		/// <param name="grappleType">The grapple type</param>
		/// <param name="weapon">The weapon that shall own the grapple</param>
		/// <param name="parameters">The spawn parameters</param>
		/// <returns>A new grapple with the given parameters</returns>
		public Grapple SpawnGrapple(Microsoft.Xna.Framework.Vector2 position, Grapple.GrappleTypes grappleType, Weapon weapon, Object parameters)
		{
			Grapple g = grapples.FetchAndAdd();
			g.Init(grappleType, position, weapon, parameters);

			if (OnGrappleSpawn != null)
				OnGrappleSpawn(this, g);

			return g;
		}
		#endregion

		#region RemoveGrapple
		/// <summary>
		/// Removes the given grapple efficiently
		/// </summary>
		/// <param name="g">The grapple to remove</param>
		public void RemoveGrapple(Grapple g)
		{
			grapples.RemoveLater(g);
		}
		#endregion
		#endregion
		#region Platforms
		#region RemovePlatform
		/// <summary>
		/// Removes the given platform
		/// </summary>
		/// <param name="p">The platform</param>
		public void RemovePlatform(Platform p)
		{
			platforms.RemoveLater(p);
		}
		#endregion

		#region platforms_OnItemRemoved
		/// <summary>
		/// Handles the removal of a platform
		/// </summary>
		/// <param name="obj">The platform why was removed</param>
		void platforms_OnItemRemoved(Platform obj)
		{
			// The Released check makes a repeated removal of the same platform release it and
			// raise the event only once.
			if (!obj.Released)
			{
				obj.Release();
				if (OnPlatformRemoved != null)
					OnPlatformRemoved(this, obj);
			}
		}
		#endregion
		#endregion

		#region Enemies
		#region enemies_OnItemRemoved
		/// <summary>
		/// Handles the impending removal of an enemy
		/// </summary>
		/// <param name="obj">The enemy to be removed</param>
		void enemies_OnItemRemoved(Enemy obj)
		{
			if (!obj.Released)
			{
				obj.Release();

				if (OnEnemyRemoved != null)
					OnEnemyRemoved(this, obj);
			}
		}
		#endregion
		#endregion
		#region Balls
		#region SpawnBall
		/// <summary>
		/// Adds a new ball to the stage
		/// </summary>
		/// <param name="data">The ball data</param>
		/// <param name="spawnParameters">The ball's spawn parameters</param>
		/// <param name="childIndex">The index of the ball</param>
		/// <param name="isParentLeftMost">Whether the ball is the left-most in a group of split-off balls spawned at the same moment</param>
		/// <param name="appear">Whether the ball shall appear instead of starting "normally"</param>
		public void SpawnBall(LevelDefinition.BallData data, Ball.BallSpawnParameters spawnParameters, int childIndex, bool isParentLeftMost, bool appear)
		{
			Ball b = balls.FetchAndAdd();
			b.Init(data, ref spawnParameters, childIndex, isParentLeftMost, appear);

			if (OnBallSpawn != null) OnBallSpawn(this, b);
		}
		#endregion

		#region RemoveBall
		/// <summary>
		/// Removes the given ball from the stage effectively
		/// </summary>
		/// <param name="b">The ball to remove</param>
		/// <param name="player">The player to get some score</param>
		/// <param name="score">Whether to give the player score</param>
		public void RemoveBall(Ball b, Player player, bool score)
		{
			if (score)
			{
				// Consecutive scored balls of the same size build up a combo, and any other size
				// restarts it at 1. Balls removed without score leave the combo unchanged.
				if (lastComboSize == b.Size)
					comboCount++;
				else
				{
					lastComboSize = b.Size;
					comboCount = 1;
				}

				GetScore(player, b.Position, GameGlobals.BallScore(b.Data.ExtraFeatures, b.Data.MovementType, b.Size, comboCount));
			}

			// Removal is deferred, but OnBallDestroyed fires right away, while the ball is still
			// in the list.
			balls.RemoveLater(b);

			if (OnBallDestroyed != null) OnBallDestroyed(this, b);
		}
		#endregion
		#endregion
		#region Power-ups
		#region RemoveEnemy
		public void RemoveEnemy(Enemy e)
		{
			enemies.RemoveLater(e);
		}
		#endregion

		#region RemovePowerUp
		/// <summary>
		/// Removes the given power-up effectively
		/// </summary>
		/// <param name="powerUp">The power-up to remove</param>
		public void RemovePowerUp(PowerUp powerUp)
		{
			powerUps.RemoveLater(powerUp);
		}
		#endregion

		#region CheckSpawnPowerUp
		/// <summary>
		/// Randomly creates a new power-up if the chance is adequate
		/// </summary>
		/// <param name="position">The position where the power-up may be spawned</param>
		/// <param name="randomFactor">An adjustment to the spawn chance (i.e. the power-up will spawn more often if this value is greater than one and less often if this value is smaller than one)</param>
		public void CheckSpawnPowerUp(Vector2 position, float randomFactor)
		{
			// Only create power-up if there's no more than the allowed amount of them already available
			if (powerUps.EffectiveCount >= GameGlobals.MaxSimultaneousPowerUps(players.Count))
				return;

			if (GameMath.Random.RollDice(levelDefinition.PowerUpChance * randomFactor))
			{
				PowerUp.PowerUpTypes p = levelDefinition.GetRandomPowerUp();
				SpawnPowerUp(position, p);
			}
		}
		#endregion

		#region SpawnPowerUp
		/// <summary>
		/// Creates a new power-up of the given type at the given position
		/// </summary>
		/// <param name="position">The position</param>
		/// <param name="powerUpType">The type of the power-up</param>
		public void SpawnPowerUp(Vector2 position, PowerUp.PowerUpTypes powerUpType)
		{
			// Once an extra life has been picked up on this stage, further ones drop as Score_Big.
			if (powerUpType == PowerUp.PowerUpTypes.ExtraLife && gotExtraLife)
				powerUpType = PowerUp.PowerUpTypes.Score_Big;

			PowerUp p = powerUps.FetchAndAdd();
			p.Init(position, powerUpType);

			if (OnPowerUpSpawn != null) OnPowerUpSpawn(this, p);
		}
		#endregion

		#region PowerUpPickedUp
		/// <summary>
		/// Informs the level that a power-up has been picked up -
		/// the event OnPowerUpPickedUp gets dispatched when not null.
		/// </summary>
		/// <param name="player">The player</param>
		/// <param name="p">The picked-up power-up</param>
		public void PowerUpPickedUp(Player player, PowerUp p)
		{
			if (OnPowerUpPickedUp != null)
				OnPowerUpPickedUp(this, player, p);
		}
		#endregion
		#endregion
		#region Utils
		#region WorldPosition
		/// <summary>
		/// Transforms a stage position into a 3D world position
		/// </summary>
		/// <param name="stagePosition">The stage position</param>
		/// <returns>The 3D world position</returns>
		public static Vector3 WorldPosition(Vector2 stagePosition)
		{
			return new Vector3(stagePosition.X, stagePosition.Y, 0);
		}
		#endregion
		#endregion

		#region Stage flow
		#region FinishStage
		/// <summary>
		/// Finishes the stage (i.e. goes to "game over" state)
		/// </summary>
		public void FinishStage()
		{
			state = StageState.Finished;
			ClearStage(false);

			// Event!
			if (OnGameFinished != null) OnGameFinished(this);
		}
		#endregion

		#region ~Stage
		/// <summary>
		/// Destroys the stage
		/// </summary>
		~Stage()
		{
			// The finalizer calls Dispose, which touches the managed lists and may run on the
			// finalizer thread.
			Dispose();
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Destroys the stage
		/// </summary>
		public void Dispose()
		{
			RemovePendingEntities();

			// After Dispose the Timer property returns null, so the stage must not be updated
			// again.
			stageTimer = null;
			state = AvatarPanic.Logic.Stage.StageState.Finished;
		}
		#endregion
		#endregion

		#region Creators
		Grapple ICreator<Grapple>.Create()
		{
			return new Grapple(this);
		}

		Ball ICreator<Ball>.Create()
		{
			return new Ball(this);
		}

		PowerUp ICreator<PowerUp>.Create()
		{
			return new PowerUp(this);
		}
		#endregion
	}
}
